using System.Collections.Generic;
using Vectormath.Aos;

using general.math;

namespace sydaro.track
{
	// Shows the track pieces whose bounds meet the camera frustum and hides the rest
	public class TrackCuller
	{
		public TrackCuller()
		{
			m_TrackComponent = null;
			m_VisibleTrackPieces = new List<TrackPieceComponent>();
		}

		public void SetTrackComponent(TrackComponent trackComponent)
		{
			m_TrackComponent = trackComponent;
		}

		public List<TrackPieceComponent> GetVisibleTrackPieces()
		{
			return m_VisibleTrackPieces;
		}

		// alwaysVisible: pieces to keep shown whatever the frustum (may be null)
		public void Update(Matrix4 cameraTransform, CullingFrustum frustum, List<TrackPieceComponent> alwaysVisible)
		{
			// Cleared on every call, so the list holds only this frame's result. It stays empty
			// when no track is set.
			m_VisibleTrackPieces.Clear();
			if (m_TrackComponent == null)
			{
				return;
			}

			foreach (TrackPieceComponent trackPiece in m_TrackComponent.GetTrackPieces())
			{
				bool visible = IsInFrustum(frustum, trackPiece.GetBoundsMin(), trackPiece.GetBoundsMax())
				               || (alwaysVisible != null && alwaysVisible.Contains(trackPiece));
				if (visible)
				{
					m_VisibleTrackPieces.Add(trackPiece);
				}
				// SetVisible is called only on a change. Scenery is toggled together with the
				// mesh, so a piece with no mesh never toggles its scenery.
				if (trackPiece.GetMesh() != null && trackPiece.GetMesh().IsVisible() != visible)
				{
					trackPiece.GetMesh().SetVisible(visible);
					foreach (cynovik.componentsold.m3g.MeshComponent scenery in trackPiece.GetSceneryMeshes())
					{
						scenery.SetVisible(visible);
					}
				}
			}
		}

		/// <summary>
		/// For each plane this takes the box corner furthest along the normal. If even that corner
		/// is on the negative side, the whole box is outside. A box near a corner of the frustum
		/// can still pass the test.
		/// </summary>
		private static bool IsInFrustum(CullingFrustum frustum, Vector3 min, Vector3 max)
		{
			for (int i = 0; i < 6; ++i)
			{
				Plane plane = frustum.GetPlane((general.math.FrustumPlane.FrustumPlane)i);
				Vector3 normal = plane.GetNormal();
				Vector3 p = new Vector3(normal.mX >= 0 ? max.mX : min.mX,
				                        normal.mY >= 0 ? max.mY : min.mY,
				                        normal.mZ >= 0 ? max.mZ : min.mZ);
				if (Vector3.dot(normal, p) + plane.GetDistance() < 0.0f)
				{
					return false;
				}
			}
			return true;
		}

		private TrackComponent m_TrackComponent;
		private List<TrackPieceComponent> m_VisibleTrackPieces;
	}
}
