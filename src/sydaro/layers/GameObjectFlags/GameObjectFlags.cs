using System;

namespace sydaro.layers.GameObjectFlags
{
	/// <summary>
	/// Enumeration of different object types that can be excluded in layers.
	/// </summary>
	[Flags]
	public enum GameObjectFlags
    {
        None               = 0,
        RaycastDrivers  = 1 << 0,
        TrafficDrivers  = 1 << 1,
        OilSlicks       = 1 << 2,
        RoadBlocks      = 1 << 3,
        SpikeStrips     = 1 << 4,

        /// <summary>
        /// All must list every flag above, because the three-argument IsSpawnPointClear overload
        /// checks everything through All.
        /// </summary>
        All                = RaycastDrivers | TrafficDrivers | OilSlicks | RoadBlocks | SpikeStrips
    }
}
