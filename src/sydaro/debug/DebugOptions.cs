/*
 * Holds the game's debug switches in one static instance that the static getters read.
 * OnInitializeDebugMenu registers a menu entry per setting with getter and setter lambdas that
 * call GetInstance on every use rather than holding this object, so after Reset swaps in a fresh
 * instance with default values the same entries read and write the new one. The slow-motion scales
 * also act as timestep filters, and the colour values are packed into Color objects with alpha
 * first.
 */
using System;
using cynovik.app;
using cynovik.debug;
using cynovik;
using sydaro.cameras;
using general;

namespace sydaro.debug
{
    public class DebugOptions
    {
        /// <summary>
        /// Never null: the field is created with the type and Reset only replaces it with a new
        /// instance.
        /// </summary>
        public static DebugOptions GetInstance()
        {
            return GetInstance_ptr;
        }

        /// <summary>
        /// Both slow-motion scales start at 1, every floaty message and override is off, both
        /// ambient colours are white, and of the remaining flags only car markers and tutorial tips
        /// are on. The screen lighting starts at alpha 100 with R, G and B of 50, 80 and 150.
        /// </summary>
        public DebugOptions()
        {
            m_GlobalSlowMotionScale = 1.0f;
            m_InEventSlowMotionScale = 1.0f;
            m_ShowNearMissFloatyMessage = false;
            m_ShowEvadeFloatyMessage = false;
            m_ShowPursuitFloatyMessage = false;
            m_ShowAirTimeFloatyMessage = false;
            m_ShowNudgeFloatyMessage = false;
            m_ShowNitroFloatyMessage = false;
            m_ShowGrindFloatyMessage = false;
            m_HideRaceHUD = false;
            m_UseSimpleAiOnly = false;
            m_DisplayInterceptorOpponentInfo = false;
            m_GroundRacer = false;
            m_DrawSteeringTarget = false;
            m_ShowCarMarkers = true;
            m_OverrideEnvironmentAmbientLight = false;
            m_EnvironmentAmbientLightR = 255;
            m_EnvironmentAmbientLightG = 255;
            m_EnvironmentAmbientLightB = 255;
            m_OverridePositionalAmbientLight = false;
            m_PositionalAmbientLightR = 255;
            m_PositionalAmbientLightG = 255;
            m_PositionalAmbientLightB = 255;
            m_TutorialEnabled = false;
            m_ScreenLightAlpha = 100;
            m_ScreenLightR = 50;
            m_ScreenLightG = 80;
            m_ScreenLightB = 150;
            m_TutorialShowTipsEnabled = true;
            m_UiSwiping = false;
            m_LogCarColour = false;
            m_DisableAntialiasing = false;
            m_InfiniteMode = false;           
        }

        public void OnInitializeDebugMenu(string name)
        {
            // The reset entry calls the static Reset, which replaces the whole instance; the
            // entries below keep working because their lambdas look up the instance each time.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "reset"), new VoidCallerFunction(Reset));

            // Integer entries are limited to 0 to 255, the range the colour getters can cast to a
            // byte without wrapping.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Screen Lighting/Alpha"), new IntGetterFunction(() => GetInstance().m_ScreenLightAlpha), new IntSetterFunction(v => GetInstance().m_ScreenLightAlpha = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Screen Lighting/R"), new IntGetterFunction(() => GetInstance().m_ScreenLightR), new IntSetterFunction(v => GetInstance().m_ScreenLightR = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Screen Lighting/G"), new IntGetterFunction(() => GetInstance().m_ScreenLightG), new IntSetterFunction(v => GetInstance().m_ScreenLightG = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Screen Lighting/B"), new IntGetterFunction(() => GetInstance().m_ScreenLightB), new IntSetterFunction(v => GetInstance().m_ScreenLightB = v), 0, 255);

            // Each override flag is registered next to its colour, but the colour getters return
            // the stored values whatever the flag says.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Environment/Override"), new BoolGetterFunction(() => GetInstance().m_OverrideEnvironmentAmbientLight), new BoolSetterFunction(v => GetInstance().m_OverrideEnvironmentAmbientLight = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Environment/R"), new IntGetterFunction(() => GetInstance().m_EnvironmentAmbientLightR), new IntSetterFunction(v => GetInstance().m_EnvironmentAmbientLightR = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Environment/G"), new IntGetterFunction(() => GetInstance().m_EnvironmentAmbientLightG), new IntSetterFunction(v => GetInstance().m_EnvironmentAmbientLightG = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Environment/B"), new IntGetterFunction(() => GetInstance().m_EnvironmentAmbientLightB), new IntSetterFunction(v => GetInstance().m_EnvironmentAmbientLightB = v), 0, 255);

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Positional/Override"), new BoolGetterFunction(() => GetInstance().m_OverridePositionalAmbientLight), new BoolSetterFunction(v => GetInstance().m_OverridePositionalAmbientLight = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Positional/R"), new IntGetterFunction(() => GetInstance().m_PositionalAmbientLightR), new IntSetterFunction(v => GetInstance().m_PositionalAmbientLightR = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Positional/G"), new IntGetterFunction(() => GetInstance().m_PositionalAmbientLightG), new IntSetterFunction(v => GetInstance().m_PositionalAmbientLightG = v), 0, 255);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Ambient Light/Positional/B"), new IntGetterFunction(() => GetInstance().m_PositionalAmbientLightB), new IntSetterFunction(v => GetInstance().m_PositionalAmbientLightB = v), 0, 255);

            // Scales run from 0 to 1; 1 leaves timesteps untouched and 0 turns every scaled
            // timestep into 0 ms.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Slow Motion/Global"), new FloatGetterFunction(() => GetInstance().m_GlobalSlowMotionScale), new FloatSetterFunction(v => GetInstance().m_GlobalSlowMotionScale = v), 0.0f, 1.0f);
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Slow Motion/In Event"), new FloatGetterFunction(() => GetInstance().m_InEventSlowMotionScale), new FloatSetterFunction(v => GetInstance().m_InEventSlowMotionScale = v), 0.0f, 1.0f);

            // One toggle per driver action, all off by default.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Near Miss/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowNearMissFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowNearMissFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Pursuit/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowPursuitFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowPursuitFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Evade/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowEvadeFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowEvadeFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Air Time/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowAirTimeFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowAirTimeFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nudge/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowNudgeFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowNudgeFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Nitro/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowNitroFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowNitroFloatyMessage = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Driver Actions/Grind/Floaty Messages"), new BoolGetterFunction(() => GetInstance().m_ShowGrindFloatyMessage), new BoolSetterFunction(v => GetInstance().m_ShowGrindFloatyMessage = v));

            // Hiding the race HUD is off and car markers are on by default.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Hide race hud"), new BoolGetterFunction(() => GetInstance().m_HideRaceHUD), new BoolSetterFunction(v => GetInstance().m_HideRaceHUD = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "HUD/Car Markers"), new BoolGetterFunction(() => GetInstance().m_ShowCarMarkers), new BoolSetterFunction(v => GetInstance().m_ShowCarMarkers = v));
			
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Use simple AI only"), new BoolGetterFunction(() => GetInstance().m_UseSimpleAiOnly), new BoolSetterFunction(v => GetInstance().m_UseSimpleAiOnly = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "AI/Draw steering target"), new BoolGetterFunction(() => GetInstance().m_DrawSteeringTarget), new BoolSetterFunction(v => GetInstance().m_DrawSteeringTarget = v));           
            
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Interceptor/Display Opponent Info"), new BoolGetterFunction(() => GetInstance().m_DisplayInterceptorOpponentInfo), new BoolSetterFunction(v => GetInstance().m_DisplayInterceptorOpponentInfo = v));
            // The menu label is Ground Racer; IsRacerGrounded reads this flag.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Interceptor/Ground Racer"), new BoolGetterFunction(() => GetInstance().m_GroundRacer), new BoolSetterFunction(v => GetInstance().m_GroundRacer = v));

            // The tutorial is off by default while its tips are on.
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Tutorial/Enabled"), new BoolGetterFunction(() => GetInstance().m_TutorialEnabled), new BoolSetterFunction(v => GetInstance().m_TutorialEnabled = v));
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Tutorial/Show Tips"), new BoolGetterFunction(() => GetInstance().m_TutorialShowTipsEnabled), new BoolSetterFunction(v => GetInstance().m_TutorialShowTipsEnabled = v));

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "UI/Show Debug Swiping"), new BoolGetterFunction(() => GetInstance().m_UiSwiping), new BoolSetterFunction(v => GetInstance().m_UiSwiping = v));
            
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Log Car Colour"), new BoolGetterFunction(() => GetInstance().m_LogCarColour), new BoolSetterFunction(v => GetInstance().m_LogCarColour = v));

            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Disable Antialiasing"), new BoolGetterFunction(() => GetInstance().m_DisableAntialiasing), new BoolSetterFunction(v => GetInstance().m_DisableAntialiasing = v));
            
            DebugMenu.Add(GlobalMembersDebugMenuUtils.CombineDebugMenuItemNames(name, "Infinite Mode"), new BoolGetterFunction(() => GetInstance().m_InfiniteMode), new BoolSetterFunction(v => GetInstance().m_InfiniteMode = v));
        }
        
        /// <summary>
        /// Replaces the instance with a new one at default values; anything still holding an old
        /// instance from GetInstance keeps its old settings.
        /// </summary>
        public static void Reset()
        {
            GetInstance_ptr = new DebugOptions();
        }

        /// <summary>
        /// Registers the entries on whichever instance is current; the entries themselves follow
        /// later Resets.
        /// </summary>
        public static void InitializeDebugMenu(string name)
        {
            GetInstance().OnInitializeDebugMenu(name);
        }

        public static float GetGlobalSlowMotionScale()
        {
            return GetInstance().m_GlobalSlowMotionScale;
        }

        public static float GetInEventSlowMotionScale()
        {
            return GetInstance().m_InEventSlowMotionScale;
        }

        /// <summary>
        /// Scales a timestep by the global slow-motion value, e.g. 20 ms at 0.5 becomes 10 ms.
        /// </summary>
        public static Timestep ApplyGlobalSlowMotionScale(Timestep timestep)
        {
            return ApplySlowMotionScale(timestep, GetGlobalSlowMotionScale());
        }

        /// <summary>
        /// Same as the global version but with the in-event scale, which the menu sets separately.
        /// </summary>
        public static Timestep ApplyInEventSlowMotionScale(Timestep timestep)
        {
            return ApplySlowMotionScale(timestep, GetInEventSlowMotionScale());
        }

        public static bool ShowNearMissFloatyMessage()
        {
            return GetInstance().m_ShowNearMissFloatyMessage;
        }

        public static bool ShowEvadeFloatyMessage()
        {
            return GetInstance().m_ShowEvadeFloatyMessage;
        }

        public static bool ShowPursuitFloatyMessage()
        {
            return GetInstance().m_ShowPursuitFloatyMessage;
        }

        public static bool ShowAirTimeFloatyMessage()
        {
            return GetInstance().m_ShowAirTimeFloatyMessage;
        }

        public static bool ShowNudgeFloatyMessage()
        {
            return GetInstance().m_ShowNudgeFloatyMessage;
        }

        public static bool ShowNitroFloatyMessage()
        {
            return GetInstance().m_ShowNitroFloatyMessage;
        }

        public static bool ShowGrindFloatyMessage()
        {
            return GetInstance().m_ShowGrindFloatyMessage;
        }

        public static bool HideRaceHUD()
        {
            return GetInstance().m_HideRaceHUD;
        }

        /// <summary>
        /// On by default, unlike the other HUD flag.
        /// </summary>
        public static bool ShowCarMarkers()
        {
            return GetInstance().m_ShowCarMarkers;
        }

        public static bool UseSimpleAiOnly()
        {
            return GetInstance().m_UseSimpleAiOnly;
        }

        public static bool DisplayInterceptorOpponentInfo()
        {
            return GetInstance().m_DisplayInterceptorOpponentInfo;
        }

        /// <summary>
        /// Reads the Interceptor/Ground Racer flag.
        /// </summary>
        public static bool IsRacerGrounded()
        {
            return GetInstance().m_GroundRacer;
        }

        public static bool GetDrawSteeringTarget()
        {
            return GetInstance().m_DrawSteeringTarget;
        }

        public static bool OverrideEnvironmentAmbientLight()
        {
            return GetInstance().m_OverrideEnvironmentAmbientLight;
        }

        /// <summary>
        /// Alpha is fixed at 255; the channels come from the menu-set integers cast to byte, with
        /// the Color arguments in the order alpha, R, G, B.
        /// </summary>
        public static Color GetEnvironmentAmbientLight()
        {
            return new Color((byte)255, (byte)GetInstance().m_EnvironmentAmbientLightR, (byte)GetInstance().m_EnvironmentAmbientLightG, (byte)GetInstance().m_EnvironmentAmbientLightB);
        }

        public static Color GetScreenLightingColour()
        {
            // Unlike the ambient colours, alpha comes from the menu too, defaulting to 100.
            return new Color((byte)GetInstance().m_ScreenLightAlpha, (byte)GetInstance().m_ScreenLightR, (byte)GetInstance().m_ScreenLightG, (byte)GetInstance().m_ScreenLightB);
        }

        public static bool OverridePositionalAmbientLight()
        {
            return GetInstance().m_OverridePositionalAmbientLight;
        }

        public static Color GetPositionalAmbientLight()
        {
            // Same packing as the environment colour: fixed alpha 255 and the positional R, G and
            // B.
            return new Color((byte)255, (byte)GetInstance().m_PositionalAmbientLightR, (byte)GetInstance().m_PositionalAmbientLightG, (byte)GetInstance().m_PositionalAmbientLightB);
        }

        public static bool TutorialEnabled()
        {
            return GetInstance().m_TutorialEnabled;
        }

         /// <summary>
         /// Reads the Tutorial/Show Tips flag, which defaults to on.
         /// </summary>
         public static bool ShowTipsEnabled()
        {
            return GetInstance().m_TutorialShowTipsEnabled;
        }

        /// <summary>
        /// Reads the UI/Show Debug Swiping flag.
        /// </summary>
        public static bool ShowUISwiping()
        {
            return GetInstance().m_UiSwiping;
        }

        public static bool LogCarColour()
        {
            return GetInstance().m_LogCarColour;
        }

        public static bool DisableAntialiasing()
        {
            return GetInstance().m_DisableAntialiasing;
        }

        /// <summary>
        /// Reads the flag behind the Infinite Mode menu entry.
        /// </summary>
        public static bool InfiniteEventMode()
        {
            return GetInstance().m_InfiniteMode;
        }

        /// <summary>
        /// Returns the same timestep when the scale is exactly 1; otherwise multiplies its
        /// milliseconds and truncates toward zero, e.g. 16 ms at 0.3 gives 4.8 and so 4 ms, and -16
        /// ms gives -4 ms. A scale of 0 gives 0 ms.
        /// </summary>
        private static Timestep ApplySlowMotionScale(Timestep timestep, float scale)
        {
            if (scale == 1.0f)
            {
                return timestep;
            }

            return new Timestep((int)((float)timestep.GetMilliseconds() * scale));
        }

        /// <summary>
        /// The single shared instance, built before the type is first used and swapped out only by
        /// Reset.
        /// </summary>
        private static DebugOptions GetInstance_ptr = new DebugOptions();

        /// <summary>
        /// Slow-motion multipliers, 1 for real time and 0 for stopped; the menu keeps them between
        /// 0 and 1.
        /// </summary>
        private float m_GlobalSlowMotionScale;
        private float m_InEventSlowMotionScale;

        private bool m_ShowNearMissFloatyMessage;
        private bool m_ShowEvadeFloatyMessage;
        private bool m_ShowPursuitFloatyMessage;
        private bool m_ShowAirTimeFloatyMessage;
        private bool m_ShowNudgeFloatyMessage;
        private bool m_ShowNitroFloatyMessage;
        private bool m_ShowGrindFloatyMessage;

        private bool m_HideRaceHUD;
        private bool m_ShowCarMarkers;

        private bool m_UseSimpleAiOnly;

        private bool m_DisplayInterceptorOpponentInfo;

        private bool m_GroundRacer;

        private bool m_DrawSteeringTarget;

        private bool m_OverrideEnvironmentAmbientLight;

        /// <summary>
        /// Colour channels are kept as ints so the menu's integer entries can edit them; the
        /// getters cast them to byte.
        /// </summary>
        private int m_EnvironmentAmbientLightR;
        private int m_EnvironmentAmbientLightG;
        private int m_EnvironmentAmbientLightB;

        private bool m_OverridePositionalAmbientLight;

        private int m_PositionalAmbientLightR;
        private int m_PositionalAmbientLightG;
        private int m_PositionalAmbientLightB;

        /// <summary>
        /// Screen lighting colour, alpha included, all four editable in the menu.
        /// </summary>
        private int m_ScreenLightAlpha;
        private int m_ScreenLightR;
        private int m_ScreenLightG;
        private int m_ScreenLightB;

        private bool m_TutorialEnabled;
        private bool m_TutorialShowTipsEnabled;

        private bool m_UiSwiping;
        private bool m_LogCarColour;

        private bool m_DisableAntialiasing;

        private bool m_InfiniteMode;
    };
}
