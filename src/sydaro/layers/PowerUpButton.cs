/*
 * Drives one power-up button on the race HUD. The constructor prepares its own copy of a
 * sub-layout, fetches the fill, jammed, glow, frame and icon image regions, binds the tap entity
 * and picks cop blue or racer orange from the power-up ID. Update runs each frame. It reads this
 * power-up's charge from the local driver's power-up manager and sets the fill clip, colours and
 * alphas. Everything is blended toward the jammed look by a factor set from outside. A tap starts
 * the power-up through the driving input layer only when the manager reports it ready.
 */
using cynovik;
using cynovik.app;
using cynovik.layout;

using sydaro.powerups;
using sydaro.layers;
using sydaro.ui;

namespace sydaro.layers
{
    public class PowerUpButton
    {
        public PowerUpButton(PowerUpID powerUpID, SubLayout subLayout, Entity tapRect)
        {
            m_SubLayout = subLayout;
            m_PowerUpID = powerUpID;
            m_Color = new Color();
            
            m_TapRect = tapRect;
            m_FillImage = null;
            m_JammedIcon = null;
            m_JammerOrEMPEffectFactor = 0;
            m_IconImage = null;
            m_FullyChargedTimer = 0f;
            m_PrevDisplayLevel = 0f;
            m_FrameImage = null;
            m_JammedColor = Color.RED;
            m_PlayerIsCop = false;
            m_GlowAlphaFactor = 0;
            m_GlowImage = null;
            
            // This runs before any region lookup, so the regions fetched below come from the
            // cloned and reset layout.
            m_SubLayout.CloneReferencedLayout();
            m_SubLayout.GetLayout().Reset();
            
            m_FillImage = m_SubLayout.GetLayout().GetImageRegion("PU_FILL");
            m_FillImage.SetVisible(true);

            m_JammedIcon = m_SubLayout.GetLayout().GetImageRegion("PU_JAMMED");
            m_JammedIcon.SetVisible(true);
            m_JammedIcon.SetColor(m_JammedColor);

            m_GlowImage = m_SubLayout.GetLayout().GetImageRegion("PU_GLOW");
            m_GlowImage.SetVisible(true);

            m_FrameImage = m_SubLayout.GetLayout().GetImageRegion("PU_FRAME");
            m_FrameImage.SetVisible(true);

            m_SubLayout.SetVisible(true);
            
            m_TapRect.SetOnTapCallback(new EntityOnTapCallback(OnTap));
            
            m_IconImage = m_SubLayout.GetLayout().GetImageRegion(GetIconImageName());
            m_IconImage.SetVisible(true);

            LayoutData layoutData = LayoutData.GetInstance();
            // Only Jammer, OilSlick and Overdrive count as the racer side. Every other ID, such as
            // Roadblock, EMP or SpikeStrip, marks the button as cop and gives it COP_BLUE.
            m_PlayerIsCop = (m_PowerUpID != PowerUpID.Jammer) && (m_PowerUpID != PowerUpID.OilSlick) && (m_PowerUpID != PowerUpID.Overdrive);
            m_Color = m_PlayerIsCop ? layoutData.GetColorByID("COP_BLUE") : layoutData.GetColorByID("RACER_ORANGE");
        }

        public void Update(Timestep timestep)
        {
            LayoutData layoutData = LayoutData.GetInstance();
            // The timer counts down every frame and may go below zero; only a positive value
            // triggers flashing.
            m_FullyChargedTimer -= timestep.GetSeconds();  // count down

            float displayLevel = GetPowerUpDisplayLevel();
            // This fires on a rising edge only: the flash restarts when the level reaches 1 after
            // being below 1 on the previous Update. m_PrevDisplayLevel starts at 0, so a button
            // that is already full on its first Update flashes too.
            if (displayLevel >= 1f && m_PrevDisplayLevel < 1f)
            {
                m_FullyChargedTimer = PowerUpButton.FULLY_CHARGED_FLASH_DURATION;
            }

            bool flashIconsWithWhite = true;
            if (m_FullyChargedTimer > 0)
            {
                // The icon toggles every 100 ms. At 1.95 s left, 1950 % 200 = 150 gives grey; at
                // 1.85 s, 1850 % 200 = 50 gives white. So two seconds give ten white pulses, and
                // once the timer runs out a ready icon stays white.
                flashIconsWithWhite = ((int)(m_FullyChargedTimer * 1000) % 200) < 100;
            }
            
            // Showing as ready needs a full charge and no power-up of this button's side
            // discharging, this one included.
            bool powerupReady = !IsAnyPowerUpActive() && (displayLevel >= 1);
            // Alpha is 255 times the glow factor times the unjammed share. For example, glow 0.5
            // and jam 0.2 give 255 × 0.5 × 0.8 = 102, and the byte cast truncates.
            m_GlowImage.SetAlpha((byte)((float)255 * m_GlowAlphaFactor * (1f - m_JammerOrEMPEffectFactor)));

            m_GlowImage.SetVisible(powerupReady);
            // The third clip value is jam + (1 - jam) × (1 - level). Level 0.25 with no jam gives
            // 0.75, and a jam factor of 1 gives 1 whatever the level.
            m_FillImage.SetClip(0, 1, m_JammerOrEMPEffectFactor + (1f - m_JammerOrEMPEffectFactor) * (1 - displayLevel), 1);

            // Set colors for UI elements
            Color glyphColor = powerupReady ? m_Color : layoutData.GetColorByID("UI_GREY2");
            // The ready or grey glyph colour is blended toward the jammed red by the jam factor,
            // and the frame below is blended from white the same way.
            glyphColor = Color.Interpolate(glyphColor, m_JammedColor, m_JammerOrEMPEffectFactor);

            Color frameColor = Color.Interpolate(Color.WHITE, m_JammedColor, m_JammerOrEMPEffectFactor);

            m_FrameImage.SetColor(frameColor);
            Color iconColor = (powerupReady && flashIconsWithWhite) ? layoutData.GetColorByID("WHITE") : layoutData.GetColorByID("UI_GREY1");

            m_FillImage.SetColor(glyphColor);
            m_IconImage.SetColor(iconColor);
            
            // The icon and the jammed icon cross-fade. Jam 0.3 gives the icon (byte)178.5 = 178
            // and the jammed icon (byte)76.5 = 76.
            m_IconImage.SetAlpha((byte)((1f - m_JammerOrEMPEffectFactor) * (float)255));
            m_JammedIcon.SetAlpha((byte)(m_JammerOrEMPEffectFactor * (float)255));
            
            m_PrevDisplayLevel = displayLevel;
        }
        
        public void SetJammerOrEMPEffectFactor(float f)
        {
            m_JammerOrEMPEffectFactor = f;
        }
        
        public void SetPositionOffset(float xOffs, float yOffs)
        {
            // Vertices 0 and 1 receive the same x and y anchor offsets.
            m_SubLayout.GetVertex(0).SetAnchorOffsetX(xOffs);
            m_SubLayout.GetVertex(1).SetAnchorOffsetX(xOffs);
            m_SubLayout.GetVertex(0).SetAnchorOffsetY(yOffs);
            m_SubLayout.GetVertex(1).SetAnchorOffsetY(yOffs);
        }
        
        public void SetGlowAlphaFactor(float factor)
        {
            m_GlowAlphaFactor = factor;
        }
        
        /// <summary>
        /// This inverts the state's display level, so a state level of 0.25 shows as 0.75 filled.
        /// With no state for this ID the button shows empty.
        /// </summary>
        private float GetPowerUpDisplayLevel()
        {
            PowerUpManager pum = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
            PowerUpState powerUpState = pum.GetPowerUpState(m_PowerUpID);
            
            if (powerUpState != null)
            {
                return (1.0f - powerUpState.GetDisplayLevel());
            }
            
            return 0.0f;
        }

        /// <summary>
        /// Readiness is asked of the manager here rather than taken from the display level, so a
        /// button that looks full can still ignore a tap.
        /// </summary>
        public void OnTap()
        {
            if (IsPowerUpReady())
            {
                RaceLayer rl = Application.GetApplication().GetRaceLayer();
                DrivingPointerInputLayer dpil = rl.GetDrivingPointerInputLayer();
                dpil.StartPowerUp(m_PowerUpID);
            }
        }

        private bool IsPowerUpReady()
        {
            PowerUpManager pum = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
            bool ready = pum.IsPowerUpReady(m_PowerUpID);
            return ready;
        }
        
        private bool IsPowerupDischarging(PowerUpID id)
        {
            PowerUpManager pum = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
            return pum.IsPowerUpDischarging(id);
        }
        
        private bool IsPowerupDischarging()
        {
            return IsPowerupDischarging(m_PowerUpID);
        }
        
        private bool IsPowerupAvailable()
        {
            PowerUpManager pum = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
            return pum.IsPowerUpAvailable(m_PowerUpID);
        }

        private bool IsPowerupReady()
        {
            PowerUpManager pum = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver().GetPowerUpManager();
            return pum.IsPowerUpReady(m_PowerUpID);
        }

        private bool IsAnyPowerUpActive()
        {
            // These pick the three IDs of this button's side: EMP, Roadblock and SpikeStrip for
            // cop, and Overdrive, Jammer and OilSlick for racer.
            PowerUpID overdrivePowerUpID = m_PlayerIsCop ? PowerUpID.EMP : PowerUpID.Overdrive;
            PowerUpID jammerPowerUpID = m_PlayerIsCop ? PowerUpID.Roadblock : PowerUpID.Jammer;
            PowerUpID oilSlickPowerUpID = m_PlayerIsCop ? PowerUpID.SpikeStrip : PowerUpID.OilSlick;

            bool anyDischarging = IsPowerupDischarging(overdrivePowerUpID) || IsPowerupDischarging(jammerPowerUpID) || IsPowerupDischarging(oilSlickPowerUpID);
            return anyDischarging;
        }

        private string GetIconImageName()
        {
            if (m_PowerUpID == PowerUpID.Jammer)
            {
                return "PU_JAMMER_ICON";
            }
            else if (m_PowerUpID == PowerUpID.Overdrive)
            {
                return "PU_OVERDRIVE_ICON";
            }
            else if (m_PowerUpID == PowerUpID.OilSlick)
            {
                return "PU_OILSLICK_ICON";
            }
            else if (m_PowerUpID == PowerUpID.Roadblock)
            {
                return "PU_ROADBLOCK_ICON";
            }
            else if (m_PowerUpID == PowerUpID.EMP)
            {
                return "PU_EMP_ICON";
            }
            else if (m_PowerUpID == PowerUpID.SpikeStrip)
            {
                return "PU_STRIPSPIKE_ICON";
            }
            
            return "";
        }
        
        /// <summary>
        /// Length in seconds of the white flash after the charge fills.
        /// </summary>
        private const float FULLY_CHARGED_FLASH_DURATION = 2f;

        private SubLayout m_SubLayout = null;
        private PowerUpID m_PowerUpID = 0;
        private Color m_Color = new Color();
        private Color m_JammedColor = new Color();
        private Entity m_TapRect = null;
        private float m_FullyChargedTimer = 0;
        private float m_PrevDisplayLevel = 0f;
        
        private ImageRegion m_IconImage = null;
        private ImageRegion m_FillImage = null;
        private ImageRegion m_FrameImage = null;
        private ImageRegion m_JammedIcon = null;
        private ImageRegion m_GlowImage = null;
        
        /// <summary>
        /// Used as a blend weight in Update, where 0 means no jam effect and 1 gives the full
        /// jammed look.
        /// </summary>
        private float m_JammerOrEMPEffectFactor = 0;

        private bool m_PlayerIsCop = false;
        /// <summary>
        /// Starts at 0, so the glow is fully transparent until SetGlowAlphaFactor is called.
        /// </summary>
        private float m_GlowAlphaFactor = 0f;
    }
}
