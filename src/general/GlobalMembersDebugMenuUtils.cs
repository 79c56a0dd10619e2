/*
 * Joins two debug menu path segments, adding a slash only when the base is non-empty and lacks a
 * trailing one, so "a" and "b" give "a/b".
 */
namespace general
{
	public static class GlobalMembersDebugMenuUtils
	{
		public static string CombineDebugMenuItemNames(string base_, string value)
		{
			string combinedName = "";
			if(base_.Length > 0 && base_[base_.Length - 1] != '/')
			{
				combinedName = base_ + "/" + value;
			}
			else
			{
				combinedName = base_ + value;
			}

			return combinedName;
		}
	}
}
