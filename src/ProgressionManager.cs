/*
 * Returns the save game's "Tips" object from the database root, creating an empty one and
 * attaching it to the root the first time it is missing.
 */
using cynovik.app;
using cynovik.serialization;

public static class GlobalMembersProgressionManager
{
	public static Object GetTipsObject()
	{
		Object root = Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
		Object tipsObject = root.GetObject( "Tips" );
		if( !tipsObject.IsValid() )
		{
			tipsObject = Application.GetApplication().GetSaveGame().GetDatabase().CreateObject();
			root.Set<Object>( "Tips",tipsObject );
		}

		return tipsObject;
	}
}
