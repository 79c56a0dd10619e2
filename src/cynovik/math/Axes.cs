/*
 * Bit flags for the X, Y and Z axes and their combinations, with static helpers to test that a set
 * holds given axes, count its axes, and map it to a component index.
 */
using System;

namespace cynovik.math
{
	public class Axis
	{
		[Flags]
		public enum AxisFlag
		{
			None = 0,

			X    = (1<<0),
			Y    = (1<<1),
			Z    = (1<<2),

			XY   = (X + Y),
			XZ   = (X + Z),
			YZ   = (Y + Z),

			All  = (X + Y + Z)
		}

		public static bool ContainsAxes(AxisFlag flags, AxisFlag axes)
		{
			// We must contain all the specified axes.
			return ((flags & axes) == axes); 
		}

		public static int Count(AxisFlag axisFlags)
		{
			int countOfFlags = 0;

			if (ContainsAxes(axisFlags, AxisFlag.X))
			{
				++countOfFlags;
			}

			if (ContainsAxes(axisFlags, AxisFlag.Y))
			{
				++countOfFlags;
			}

			if (ContainsAxes(axisFlags, AxisFlag.Z))
			{
				++countOfFlags;
			}

			return countOfFlags;
		}

		public static int AxisToIndex(AxisFlag axisFlags)
		{
			// The lowest axis wins: XY gives 0 and YZ gives 1. None also gives 0, the same as X.
			if ((axisFlags & AxisFlag.X) == AxisFlag.X)
			{
				return 0;
			}
			if ((axisFlags & AxisFlag.Y) == AxisFlag.Y)
			{
				return 1;
			}
			if ((axisFlags & AxisFlag.Z) == AxisFlag.Z)
			{
				return 2;
			}

			return 0;
		}

		/// <summary>
		/// The private constructor means the class is used only through its static members.
		/// </summary>
		private Axis()
		{
		}
	}
} /* namespace cynovik.math */
