/*
 * A minimap icon pinned to a fixed world position, with its yaw taken from a direction vector.
 * Each update re-enables it after the base visibility pass, so the icon mesh stays visible at any
 * distance.
 */
using System;
using microedition.m3g;
using cynovik;
using Vectormath.Aos;

namespace sydaro.minimap
{
	public class CheckLineIcon : MinimapIcon
	{
		public CheckLineIcon( MinimapIconType type, string iconFilename, Color color, int layer, bool createIndicator, Vector3 pos, Vector3 dir )
												: base( type, iconFilename, color, layer, createIndicator )
		{
			m_Position = pos;
			// Atan2(x, z) measures yaw from +Z toward +X, so dir (1, 0, 0) gives π/2.
			m_Yaw = (float)Math.Atan2( dir.mX, dir.mZ );
		}
		
		public override Vector3 GetWorldPosition()
		{
			return  m_Position;
		}
		
		public override void SetWorldPosition( Vector3 worldPos )
		{
			m_Position = worldPos;
		}
		
		public override float GetYaw()
		{
			return m_Yaw;
		}
								
		public override void OnUpdate( Timestep timestep )
		{
			base.OnUpdate( timestep );
			SetEnabled( true );
		}
			
		private float	m_Yaw;
		private Vector3 m_Position;		
	}
}
