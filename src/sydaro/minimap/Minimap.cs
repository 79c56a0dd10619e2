using System;
using System.Collections.Generic;

using Vectormath.Aos;

using cynovik;
using cynovik.layout;
using sydaro.car;
using sydaro.debug;
using sydaro.event_;
using sydaro.layers;
using sydaro.powerups;
using sydaro.track;

namespace sydaro.minimap
{
	// The HUD radar: the main path and the icons (player, opponents, check lines, power-ups) around the
	// player, turned so that the player heads up the map
	public class Minimap
	{
		/// <summary>
		/// The order here gives the layer numbers. AddIcon sorts ascending, so check lines are
		/// drawn first and the player icon last, on top. MinimapLayer_Count sizes the disabled-time
		/// array.
		/// </summary>
		public enum MinimapLayer
		{
			MinimapLayer_CheckLineIcon,
			MinimapLayer_PowerUpIcon,
			MinimapLayer_EnemyIcon,
			MinimapLayer_PlayerIcon,
			MinimapLayer_Count
		}

		private const string LAYOUT = "HUD_MINIMAP";
		private const string MAP_ENTITY = "MINIMAP";
		/// <summary>
		/// The layout rectangle is resolved in this fixed 480x800 space.
		/// </summary>
		private const int SCREEN_WIDTH = 480;
		private const int SCREEN_HEIGHT = 800;
		/// <summary>
		/// The main path is sampled every 10 world units. For example, distances 0 to 1000 give 101
		/// points.
		/// </summary>
		private const float TRACK_SAMPLE_DISTANCE = 10.0f;

		public Minimap(NFSScene scene)
		{
			m_Scene = scene;
			m_Created = false;
			m_Icons = new List<MinimapIcon>();
			m_PlayerIcon = null;
			m_TrackPoints = new List<Vector3>();
			m_LayerDisabledTime = new float[(int)MinimapLayer.MinimapLayer_Count];
			m_AlphaFactor = 1.0f;
			m_CentreX = 0.0f;
			m_CentreY = 0.0f;
			m_Radius = 1.0f;
		}

		/// <summary>
		/// Create does not clear the icon list, so this must run between two Create calls to avoid
		/// duplicate icons. Track points are kept until the next Create.
		/// </summary>
		public void Destructor()
		{
			foreach (MinimapIcon icon in m_Icons)
			{
				icon.Destructor();
			}
			m_Icons.Clear();
			m_PlayerIcon = null;
			m_Created = false;
		}

		public bool IsCreated()
		{
			return m_Created;
		}

		/// <summary>
		/// Every other RaycastDriver gets an opponent icon. Cops also get a ring icon when the
		/// local driver is not a cop. Drivers that are not RaycastDrivers are skipped.
		/// </summary>
		public void Create(Task task, RaceComponent raceComponent, bool playTutorial)
		{
			RaycastDriver localDriver = raceComponent.GetLocalDriver();
			foreach (Driver driver in raceComponent.GetDrivers())
			{
				RaycastDriver raycastDriver = driver as RaycastDriver;
				if (raycastDriver == null || raycastDriver == localDriver)
				{
					continue;
				}
				Color color = raycastDriver.IsCop() ? Color.BLUE : Color.RED;
				AddIcon(new CarIcon(MinimapIconType.OpponentDriverIcon, "/published/ui/texture_hud_minimap_opponent.m3g", color,
				                    (int)MinimapLayer.MinimapLayer_EnemyIcon, true, raycastDriver.GetVehicleActor().GetTransformComponent()));
				if (raycastDriver.IsCop() && !localDriver.IsCop())
				{
					AddIcon(new CarIcon(MinimapIconType.CopRadiusIcon, "/published/ui/texture_hud_minimap_ring.m3g", Color.BLUE,
					                    (int)MinimapLayer.MinimapLayer_EnemyIcon, false, raycastDriver.GetVehicleActor().GetTransformComponent()));
				}
			}

			foreach (CheckLineComponent checkLine in m_Scene.GetCheckLineCollection())
			{
				TrackFixedPositionComponent position = checkLine.GetTrackFixedPositionComponent();
				// The check line icon sits at the path centre (lateral 0) at the check line's
				// distance, facing along the path tangent.
				TrackSplinePointInfo info = position.GetPathComponent().GetSplinePointInfo(new TrackSplineCoordinate(position.GetDistance(), 0.0f));
				AddIcon(new CheckLineIcon(MinimapIconType.CheckLineIcon, "/published/ui/texture_hud_minimap_checkpoint.m3g", Color.YELLOW,
				                          (int)MinimapLayer.MinimapLayer_CheckLineIcon, false, info.GetPosition(), info.GetTangent()));
			}

			// Only these three power-ups, and only those the local driver holds, get an icon.
			foreach (PowerUpID powerUpID in new PowerUpID[] { PowerUpID.Roadblock, PowerUpID.SpikeStrip, PowerUpID.OilSlick })
			{
				if (localDriver.GetPowerUpManager().GetPowerUpUnsafe(powerUpID) != null)
				{
					AddIcon(new PowerUpIcon(MinimapIconType.PowerUpIcon, "/published/ui/texture_hud_minimap_powerup.m3g", Color.WHITE,
					                        (int)MinimapLayer.MinimapLayer_PowerUpIcon, false, powerUpID));
				}
			}

			m_PlayerIcon = new CarIcon(MinimapIconType.PlayerDriverIcon, "/published/ui/texture_hud_minimap_player.m3g", Color.WHITE,
			                           (int)MinimapLayer.MinimapLayer_PlayerIcon, false, localDriver.GetVehicleActor().GetTransformComponent());
			AddIcon(m_PlayerIcon);

			m_TrackPoints.Clear();
			PathComponent mainPath = m_Scene.GetTrackComponent().GetMainPath();
			if (mainPath != null)
			{
				// The end distance is inclusive, but the last sample can fall up to 10 units short
				// of it. With no main path, no track is drawn.
				for (float distance = mainPath.GetStartDistance(); distance <= mainPath.GetEndDistance(); distance += TRACK_SAMPLE_DISTANCE)
				{
					m_TrackPoints.Add(mainPath.GetSplinePointInfo(new TrackSplineCoordinate(distance, 0.0f)).GetPosition());
				}
			}

			m_Created = true;
		}

		/// <summary>
		/// The new icon goes after every icon whose layer is the same or lower, so insertion order
		/// within a layer is kept. For example, with layers [0,2,2,3], a new layer-2 icon lands at
		/// index 3.
		/// </summary>
		private void AddIcon(MinimapIcon icon)
		{
			int index = 0;
			while (index < m_Icons.Count && m_Icons[index].GetLayer() <= icon.GetLayer())
			{
				++index;
			}
			m_Icons.Insert(index, icon);
		}

		public void SetAlphaFactor(float alphaFactor)
		{
			m_AlphaFactor = alphaFactor;
		}

		// Hides the icons of a layer for a while (the jammer and EMP blank the enemy icons)
		public void DisableLayer(MinimapLayer layer, float duration)
		{
			// This overwrites the countdown, so a shorter duration replaces a longer one that is
			// still running.
			m_LayerDisabledTime[(int)layer] = duration;
		}

		private bool IsLayerEnabled(int layer)
		{
			// Layer numbers outside the array are always treated as enabled.
			return layer < 0 || layer >= m_LayerDisabledTime.Length || m_LayerDisabledTime[layer] <= 0.0f;
		}

		public void OnUpdate(Timestep timestep)
		{
			if (!m_Created)
			{
				return;
			}

			for (int i = 0; i < m_LayerDisabledTime.Length; ++i)
			{
				m_LayerDisabledTime[i] = Math.Max(0.0f, m_LayerDisabledTime[i] - timestep.GetSeconds());
			}

			Vector3 playerPosition = m_PlayerIcon.GetWorldPosition();
			// Heights are dropped, so icon distances are measured flat in XZ.
			playerPosition.mY = 0.0f;
			foreach (MinimapIcon icon in m_Icons)
			{
				Vector3 offset = icon.GetWorldPosition() - playerPosition;
				offset.mY = 0.0f;
				// Each icon gets the player position and its squared flat distance before its own
				// OnUpdate runs.
				icon.SetPlayerIconPosition(playerPosition);
				icon.SetDistanceFromPlayerIconSqr(Vector3.lengthSqr(offset));
				icon.OnUpdate(timestep);
			}
		}

		// Places the map on the HUD layout (the HUD calls it while the race itself is paused too)
		public void RenderMinimapTexture()
		{
			Layout layout = LayoutData.GetInstance().GetLayout(LAYOUT);
			// With no layout, the previous centre and radius stay in place. Before the first
			// layout these are (0,0) and 1.
			if (layout == null)
			{
				return;
			}
			FloatRectangle rect = layout.GetEntityRect(MAP_ENTITY, 0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
			m_CentreX = (rect.Left + rect.Right()) * 0.5f;
			m_CentreY = (rect.Top + rect.Bottom()) * 0.5f;
			// The radius is half the shorter side. For example, a 200x160 rect gives 80.
			m_Radius = Math.Min(rect.Right() - rect.Left, rect.Bottom() - rect.Top) * 0.5f;
		}

		public void OnDraw(SpriteGraphics sg)
		{
			if (!m_Created)
			{
				return;
			}
			RenderMinimapTexture();

			Vector3 playerPosition = m_PlayerIcon.GetWorldPosition();
			float yaw = m_PlayerIcon.GetYaw();
			// Scale is pixels per world unit. For example, a radius of 80 with a world range of
			// 400 gives 0.2.
			float scale = m_Radius / (float)Math.Sqrt(GetWorldRangeSqr());

			// The main path
			Color trackColor = Color.WHITE;
			// Alpha comes first in this constructor and is scaled by the alpha factor. For
			// example, a factor of 0.5 gives 127.
			sg.SetColor(new Color((int)(255 * m_AlphaFactor), trackColor.GetRed(), trackColor.GetGreen(), trackColor.GetBlue()));
			for (int i = 1; i < m_TrackPoints.Count; ++i)
			{
				Vector2 from = ToMap(m_TrackPoints[i - 1], playerPosition, yaw, scale);
				Vector2 to = ToMap(m_TrackPoints[i], playerPosition, yaw, scale);
				// A segment is drawn when either end is inside, so segments can cross the rim.
				if (IsInside(from) || IsInside(to))
				{
					sg.DrawLine(from, to);
				}
			}

			// The icons, lowest layer first; those out of range show as an arrow on the rim
			foreach (MinimapIcon icon in m_Icons)
			{
				// An icon that is not enabled is still drawn when it has an indicator. It then
				// appears as an arrow on the rim instead of its own image.
				if (!icon.IsEnabled() && !icon.DrawIndicator())
				{
					continue;
				}
				if (!IsLayerEnabled(icon.GetLayer()))
				{
					continue;
				}

				Vector2 centre = ToMap(icon.GetWorldPosition(), playerPosition, yaw, scale);
				Color color = icon.GetColor();
				sg.SetColor(new Color((int)(color.GetAlpha() * m_AlphaFactor), color.GetRed(), color.GetGreen(), color.GetBlue()));
				if (icon.IsEnabled())
				{
					// The player icon is 1.5 times larger. The value is a half size, as DrawQuad
					// takes it.
					float size = Tweaks.GetMinimapIconScale() * scale * (icon.GetType() == MinimapIconType.PlayerDriverIcon ? 1.5f : 1.0f);
					DrawQuad(sg, centre, size, icon.GetYaw() - yaw, icon.GetIconTextureImage());
				}
				else
				{
					Vector2 direction = new Vector2(centre.mX - m_CentreX, centre.mY - m_CentreY);
					// Clamped so an icon exactly at the centre does not divide by zero.
					float length = Math.Max(0.001f, (float)Math.Sqrt(direction.mX * direction.mX + direction.mY * direction.mY));
					Vector2 rim = new Vector2(m_CentreX + direction.mX / length * m_Radius, m_CentreY + direction.mY / length * m_Radius);
					// The angle is 0 when the arrow points straight up the screen (negative Y).
					DrawQuad(sg, rim, Tweaks.GetMinimapIndicatorIconScale() * scale, (float)Math.Atan2(direction.mX, -direction.mY), icon.GetIndicatorIconTextureImage());
				}
			}
			// The colour is reset so later drawing with sg is not tinted or faded.
			sg.SetColor(Color.WHITE);
		}

		// World XZ to the map: the player in the centre, heading up
		private Vector2 ToMap(Vector3 worldPosition, Vector3 playerPosition, float yaw, float scale)
		{
			float dx = worldPosition.mX - playerPosition.mX;
			float dz = worldPosition.mZ - playerPosition.mZ;
			float cos = (float)Math.Cos(yaw);
			float sin = (float)Math.Sin(yaw);
			float x = dx * cos - dz * sin;
			float z = dx * sin + dz * cos;
			return new Vector2(m_CentreX - x * scale, m_CentreY - z * scale);
		}

		private bool IsInside(Vector2 point)
		{
			float dx = point.mX - m_CentreX;
			float dy = point.mY - m_CentreY;
			// Points exactly on the rim count as inside.
			return dx * dx + dy * dy <= m_Radius * m_Radius;
		}

		/// <summary>
		/// Draws a square with sides of twice halfSize, rotated by angle about centre. At angle 0
		/// the corners run top-left, top-right, bottom-right, bottom-left, matching texCoords. A
		/// null texture draws nothing.
		/// </summary>
		private static void DrawQuad(SpriteGraphics sg, Vector2 centre, float halfSize, float angle, microedition.m3g.Texture2D texture)
		{
			if (texture == null)
			{
				return;
			}
			float cos = (float)Math.Cos(angle) * halfSize;
			float sin = (float)Math.Sin(angle) * halfSize;
			float[] vertices = new float[]
			{
				centre.mX - cos + sin, centre.mY - sin - cos,
				centre.mX + cos + sin, centre.mY + sin - cos,
				centre.mX + cos - sin, centre.mY + sin + cos,
				centre.mX - cos - sin, centre.mY - sin + cos
			};
			float[] texCoords = new float[] { 0.0f, 0.0f, 1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
			sg.DrawTextureRegion(vertices, texCoords, texture);
		}

		// Squared world distance from the player to the rim of the map
		private float GetWorldRangeSqr()
		{
			// For example, a fovy max of 200 with a distance check scale of 0.5 gives a range of
			// 400 and returns 160000.
			float range = Tweaks.GetMinimapFovyMax() / Tweaks.GetMinimapDistanceCheckScale();
			return range * range;
		}

		private NFSScene m_Scene;
		private bool m_Created;
		private List<MinimapIcon> m_Icons;
		private MinimapIcon m_PlayerIcon;
		private List<Vector3> m_TrackPoints;
		private float[] m_LayerDisabledTime;
		private float m_AlphaFactor;
		private float m_CentreX;
		private float m_CentreY;
		private float m_Radius;
	}
}
