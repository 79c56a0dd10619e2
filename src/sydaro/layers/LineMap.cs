/*
 * Positions markers on a horizontal progress strip in the HUD. Reset places checkpoint or
 * lap-boundary ticks once, and OnDraw moves the player's arrow and car markers each frame to the
 * local driver's completion fraction. The race component is cast once to the checkpoint, hot
 * pursuit and road race types, and the casts that succeed select the tick layout and the progress
 * formula. The player offset is clamped to the 0 to 1 range.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.layout;
using cynovik.math;
using microedition.m3g;
using Vectormath.Aos;
using sydaro.event_;
using sydaro.debug;

namespace sydaro.layers
{
    public class LineMap
    {
        Layout m_Layout;
        List<ImageRegion> m_CheckPointImages;
        List<float> m_RelativeCheckpointPositions;
        FloatRectangle m_Rect;
        TexturePack m_TexturePack;
        RaceComponent m_RaceComponent;
        CheckpointRaceComponent m_CheckpointRaceComponent;
        HotPursuitComponent m_HotPursuitComponent;
        RoadRaceComponent m_RoadRaceComponent;

        const String CHECKPOINT_1 = "CHECKPOINT_1";
        const String CHECKPOINT_2 = "CHECKPOINT_2";
        const String CHECKPOINT_3 = "CHECKPOINT_3";
        const String CHECKPOINT_4 = "CHECKPOINT_4";
        const String CHECKPOINT_5 = "CHECKPOINT_5";
        const String CHECKPOINT_6 = "CHECKPOINT_6";
        const String CHECKPOINT_7 = "CHECKPOINT_7";
        const String CHECKPOINT_8 = "CHECKPOINT_8";
        const String CHECKPOINT_9 = "CHECKPOINT_9";
        const String CHECKPOINT_10 = "CHECKPOINT_10";

        public LineMap(RaceComponent raceComponent, TexturePack texturePack)
        {
            m_Layout = null;
            m_RaceComponent = raceComponent;
            m_RelativeCheckpointPositions = new List<float>();
            m_CheckPointImages = new List<ImageRegion>();
            m_TexturePack = texturePack;
            m_CheckpointRaceComponent = null;
            m_HotPursuitComponent = null;
            m_RoadRaceComponent = null;
            // Each as-cast is null unless the component has that type. Reset and
            // GetPlayerRelativePosition choose their branch from which casts are set, and both
            // check the checkpoint race first.
            m_CheckpointRaceComponent = m_RaceComponent as CheckpointRaceComponent;
            m_HotPursuitComponent = m_RaceComponent as HotPursuitComponent;
            m_RoadRaceComponent = m_RaceComponent as RoadRaceComponent;
            // Reset reads the M3G view size and layout data, so both must be available when this
            // constructor runs.
            Reset();
        }

        /// <summary>
        /// Leaves every field null, including both lists. Reset and OnDraw rely on the other
        /// constructor having set them.
        /// </summary>
        public LineMap()
        {
        }

        public void Reset()
        {
            float width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
            float height = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
            
            m_Layout = cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_SPEEDTRAP");

            m_Rect = cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_MINIMAP").GetEntityRect("HUD_SPEEDTRAP", 0, 0, width, height);

            m_RelativeCheckpointPositions.Clear();
            m_CheckPointImages.Clear();

            int iImages = 10;

            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_1));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_2));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_3));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_4));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_5));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_6));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_7));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_8));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_9));
            m_CheckPointImages.Add(m_Layout.GetImageRegion(CHECKPOINT_10));

            // All ten markers are hidden first so that markers from an earlier Reset don't stay
            // visible.
            for (int i = 0; i < iImages; i++)
            {
                m_CheckPointImages[i].SetVisible(false);
            }

            if (m_CheckpointRaceComponent != null)
            {
                cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_MINIMAP").SetEntityVisible("HUD_SPEEDTRAP", true);

                int numCheckpoints = m_CheckpointRaceComponent.GetNumCheckpoints();

                numCheckpoints = Math.Min(numCheckpoints, iImages);

                // Markers go to the first numCheckpoints − 1 locations. Four checkpoints give
                // three markers, and twelve are capped to ten, giving nine.
                for (int i = 0; i < numCheckpoints - 1; i++)
                {
                    float location = m_CheckpointRaceComponent.GetCheckpointLocation(i);

                    m_CheckPointImages[i].SetVisible(true);
                    // The location is used as-is as the first vertex's horizontal anchor offset.
                    m_CheckPointImages[i].GetVertex(0).SetAnchorOffsetX(location);
                }
            }
            else if (m_HotPursuitComponent != null || m_RoadRaceComponent != null)
            {
                // Hot pursuit shows the strip with no tick markers; only road races add lap
                // boundaries.
                cynovik.layout.LayoutData.GetInstance().GetLayout("HUD_MINIMAP").SetEntityVisible("HUD_SPEEDTRAP", true);

                if (m_RoadRaceComponent != null)
                {
                    float numLaps = m_RoadRaceComponent.GetNumLapsRequired();

                    for (int i = 0; i < numLaps - 1; i++)
                    {
                        m_CheckPointImages[i].SetVisible(true);
                        // Lap boundaries sit at (i + 1) / numLaps. Three laps give ticks at 1/3
                        // and 2/3, and a one-lap race gives none.
                        m_CheckPointImages[i].GetVertex(0).SetAnchorOffsetX(((float)i + 1) / numLaps);
                    }
                }
            }
        }

        public void OnDraw(SpriteGraphics sg)
        {
            float playerRelPos = GetPlayerRelativePosition();

            // The arrow and the car share the player's offset; the car moves both of its vertices,
            // the arrow only its first.
            m_Layout.GetEntity("ARROW").GetVertex(0).SetAnchorOffsetX(playerRelPos);
            m_Layout.GetEntity("CAR").GetVertex(0).SetAnchorOffsetX(playerRelPos);
            m_Layout.GetEntity("CAR").GetVertex(1).SetAnchorOffsetX(playerRelPos);
        }

        float GetPlayerRelativePosition()
        {
            if (m_CheckpointRaceComponent != null)
            {
                return math.clamp(m_CheckpointRaceComponent.GetLocalDriverPercentComplete() , 0.0f, 1.0f);
            }
            else if (m_HotPursuitComponent != null)
            {
                return math.clamp(m_HotPursuitComponent.GetLocalDriverPercentComplete() , 0.0f, 1.0f);
            }
            else if (m_RoadRaceComponent != null)
            {
                // The lap percent is on a 0–100 scale, so it is divided by 100 and added to the
                // completed laps before dividing by the lap count. For example, 50% into lap 2 of
                // 3 gives (0.5 + 1) / 3 = 0.5.
                return math.clamp((((m_RoadRaceComponent.GetPercentCompleteForCurrentLap(m_RoadRaceComponent.GetLocalDriver()) / 100.0f) + (float)m_RoadRaceComponent.GetLapsCompleted(m_RoadRaceComponent.GetLocalDriver())) / m_RoadRaceComponent.GetNumLapsRequired()), 0.0f, 1.0f);
            }
            // With no recognised race component, the player stays at the start of the strip.
            return 0.0f;
        }
    }
}
