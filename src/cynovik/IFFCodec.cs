/*
 * Rounds up to the next power of two: 5 gives 8, and 8 stays 8.
 */
using System;

namespace cynovik {
	public static class NextPowerOfTwo
	{
		public static int nextPowerOfTwo(UInt32 v)
		{
			v--;
			v |= v>>1;
			v |= v>>2;
			v |= v>>4;
			v |= v>>8;
			v |= v>>16;
			v++;
			return (int)v;
		}
	}


}
