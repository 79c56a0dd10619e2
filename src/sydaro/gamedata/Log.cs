using System;

namespace sydaro.gamedata
{
	/**
	 * Debug trace of the progression (written only while its showDebug is on).
	 **/
	public static class Log
	{
		public static void LogMessage( Object message )
		{
			// Debug.WriteLine is conditional on DEBUG, so builds without that symbol drop these
			// calls.
			System.Diagnostics.Debug.WriteLine( message );
		}
	}
}
