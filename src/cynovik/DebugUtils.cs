/*
 * Wraps System.Diagnostics.Debug.Assert, which is checked only in builds that define DEBUG.
 */
namespace cynovik
{
	public static class DebugUtils
	{
		public static void Assert(bool condition)
		{
			System.Diagnostics.Debug.Assert(condition);
		}
	}
}
