using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.debug;
using cynovik.physics;
using cynovik.m3g;

using general.math;

using microedition.m3g;

using Vectormath.Aos;

using sydaro.minimap;
using sydaro.powerups;
using sydaro.track;


namespace sydaro.minimap
{
/// <summary>
/// Special object to represent the position of a power-up on the minimap.  The power-up special object manager tracks
/// all power-ups in a track.  This means that this icon doesn't need to track any positions, as they are
/// provided by that system.  If the power-up the icon is representing is not on the currently active track,
/// it will disable itself.
/// </summary>
public class PowerUpIcon : MinimapIcon
{
    /// <summary>
    /// Initialize the icon for displaying a power-up.  Note that there should be one of these per power-up type,
    /// as each type shows up only the once on the minimap.
    /// </summary>
    /// <param name="type">Type of minimap icon.</param>
    /// <param name="iconFilename">Filename of the texture to use as the icon.</param>
    /// <param name="color">Color to modulate the icon by, if .PNG or similar.  Not used for .DDS.</param>
    /// <param name="layer">Relative order in which the icon should render.</param>
    /// <param name="createIndicator">Does this minimap icon need a compass indicator when offscreen?</param>
    /// <param name="powerUpID">ID of the power-up type this is minimapping.</param>
    public PowerUpIcon(MinimapIconType type, string iconFilename, Color color, int layer, bool createIndicator, PowerUpID powerUpID)
        : base(type, iconFilename, color, layer, createIndicator)
    {
        m_PowerUpID = powerUpID;
        m_RoadblockRadarImage = null;

        // The ring texture is loaded only for the roadblock power-up, after the base constructor
        // has built the icon.
        if (powerUpID == PowerUpID.Roadblock)
        {
            ObjectCache cache = Application.GetApplication().GetM3GCache();
            List<Object3D> objs = cache.GetObjects("/published/ui/texture_hud_minimap_ring.m3g");
            // An empty list throws here. The first object must cast to Image2D.
            Object3D blockade = objs[0];
            Image2D roadblockRadarImage = Image2D.m3g_cast(blockade);
            roadblockRadarImage.LoadTexture();
            m_RoadblockRadarImage = new Texture2D(roadblockRadarImage);
            m_RoadblockRadarImage.SetFiltering(m_RoadblockRadarImage.GetLevelFilter(), Texture2D.FILTER_LINEAR);
            m_RoadblockRadarImage.SetWrapping(Texture2D.WRAP_CLAMP, Texture2D.WRAP_CLAMP);
        }
    }

    /// <summary>
    /// Get the world position of the power-up(s).
    /// </summary>
    /// <returns>Position.</returns>
    public override Vector3 GetWorldPosition()
    {
        SpecialObjectManager specialMgr = Application.GetApplication().GetSpecialObjectManager();

        // Only instance 0 of the type is shown. Falls back to the origin when the type is
        // untracked or inactive.
        if (specialMgr.IsPowerUpTypeTracked(m_PowerUpID) && specialMgr.ArePowerUpsActive(m_PowerUpID))
        {
            return specialMgr.GetPowerUpWorldPosition(m_PowerUpID, 0);
        }

        return new Vector3(0.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Set the world position of the minimap icon.  This is overridden to do nothing - the position is
    /// provided by the power-up special object manager tracking all power-ups.
    /// </summary>
    /// <param name="worldPos">World position.</param>
    public override void SetWorldPosition(Vector3 worldPos)
    {
        //! Nothing to do
    }

    /// <summary>
    /// Get the yaw angle to rotate the icon.
    /// </summary>
    /// <returns>Rotation in radians.</returns>
    public override float GetYaw()
    {
        SpecialObjectManager specialMgr = Application.GetApplication().GetSpecialObjectManager();

        if (specialMgr.IsPowerUpTypeTracked(m_PowerUpID) && specialMgr.ArePowerUpsActive(m_PowerUpID))
        {
            // Yaw comes from the facing vector of the same instance 0 used for the position.
            return MathUtilities.GetYawAngleFromVector(specialMgr.GetPowerUpWorldFacing(m_PowerUpID, 0));
        }

        return 0.0f;
    }

    /// <summary>
    /// Tick the icon.
    /// </summary>
    /// <param name="timestep">Amount of time that elapsed since last call.</param>
    public override void OnUpdate(Timestep timestep)
    {
        SpecialObjectManager specialMgr = Application.GetApplication().GetSpecialObjectManager();

        // For an untracked type the enabled state is left as it was.
        if (specialMgr.IsPowerUpTypeTracked(m_PowerUpID))
        {
            if (specialMgr.ArePowerUpsActive(m_PowerUpID))
            {
                SetEnabled(specialMgr.ArePowerUpsActive(m_PowerUpID));
            }
            else
            {
                SetEnabled(false);
            }
        }

        // Runs after enabling, so this frame's placement uses the updated state. The base does
        // nothing while disabled.
        base.OnUpdate(timestep);
    }
    /// <summary>
    /// ID of the power-up type this icon is representing on the minimap.
    /// </summary>
    private PowerUpID m_PowerUpID;

    // Temporary roadblock indicator on the minimap
    private Texture2D m_RoadblockRadarImage;
}

}
