/*
 * Assigns M3G render layers to the active track pieces on each Update, walking the list in order.
 * Each piece's main mesh gets its own layer, counting up from just above the skydome (-99, -98,
 * …). All opaque scenery meshes of a piece share one layer, counting up from -20 per piece. All
 * blended scenery meshes go on layer 0.
 */
using System;
using System.Collections.Generic;
using microedition.m3g;
using cynovik.componentsold.m3g;

namespace sydaro
{
namespace rendering
{
public class TrackLayerer
{
	public const int LAYER_SCENERY = -20;
	public const int LAYER_SCENERY_ALPHA = 0;
	public const int LAYER_SHADOWS = 2;
	public const int LAYER_SKYDOME = -100;

    
    
    public static void Update(List<sydaro.track.TrackPieceComponent> activeTrackPieces)
    {
        int currentLayerArrowObjects = LAYER_SKYDOME + 1;
        int currentLayerSceneryObjects = LAYER_SCENERY;
        int currentLayerSceneryObjectsAlpha = LAYER_SCENERY_ALPHA;
        
        foreach (sydaro.track.TrackPieceComponent trackPieceComponent in activeTrackPieces)
        {
            cynovik.componentsold.Actor actor = trackPieceComponent.GetActor();
            if (actor != null)
            {
            	// The track piece component is fetched again from the actor, and its meshes are
            	// read from that component.
            	var track = actor.GetComponent<sydaro.track.TrackPieceComponent>(sydaro.track.TrackPieceComponent.Type());
            	var mesh = track.GetMesh();
				if (mesh != null)
				{
					// Only the first appearance of the main mesh is given a layer.
					Appearance appearance = mesh.GetMesh().GetAppearance(0);
					appearance.SetLayer(currentLayerArrowObjects);
					currentLayerArrowObjects += 1;
				}
				List<MeshComponent> sceneryMeshes = track.GetSceneryMeshes();
				foreach (MeshComponent sceneryMesh in sceneryMeshes)
				{
					Mesh sceneryM3gMesh = sceneryMesh.GetMesh();
					if (sceneryM3gMesh != null)
					{
						Appearance sceneryAppearance = sceneryM3gMesh.GetAppearance(0);
						if (sceneryAppearance != null)
						{
							// Blending other than REPLACE counts as transparent. An appearance
							// with no compositing mode is treated as opaque.
							if (sceneryAppearance.GetCompositingMode() != null && sceneryAppearance.GetCompositingMode().GetBlending() != CompositingMode.REPLACE)
							{
								sceneryAppearance.SetLayer(currentLayerSceneryObjectsAlpha);
							}
							else
							{
								sceneryAppearance.SetLayer(currentLayerSceneryObjects);
							}
						}
					}
				}
				// The opaque scenery layer moves on once for every piece that has an actor, even
				// one without scenery. The blended layer never moves.
				currentLayerSceneryObjects += 1;
            }
        }
    }
}
}
}
