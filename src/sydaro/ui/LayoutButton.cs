/*
 * Wraps a layout entity as a tappable UI button. Pointer events and tap callbacks feed a small
 * press state machine, and recognised button sub-layouts also get keyframed tap and idle
 * animations. Every constructor sets the same defaults and then calls InitAnimations, which picks
 * the entity to inspect, decides whether the button is animated and binds its background, fill,
 * ring, glow and icon sub-entities. Taps reach Tapped through the entity or layout tap callback,
 * or, when that is turned off, through OnEvent on a release inside the button. Animated buttons
 * run the user callback only once OnUpdate sees the scale, alpha and colour tracks finish, while
 * plain buttons call it at once. OnUpdate must run every frame to advance the tracks and loop the
 * idle effect.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using bullet;
using cynovik.layout;
using cynovik;
using cynovik.app;
using sydaro;
using sydaro.gamedata;
using sydaro.sound;
using Vectormath.Aos;

namespace sydaro.ui
{    
    #region Class LayoutButton
    /// <summary>
    /// Two separate switches gate behaviour: m_IsEnabled only blocks tap handling and callback
    /// firing, while m_Disabled also stops OnEvent from reacting and switches the drawn colour to
    /// the disabled colour.
    /// </summary>
    public class LayoutButton
    {
        #region Fields

        /// <summary>
        /// Main entity, used as the hit-test target in OnEvent and as the source of the id read by
        /// InitAnimations and GetBackKeyCenterIfAny; InitAnimations inspects it whenever
        /// m_ButtonEntity is unset.
        /// </summary>
        private Entity m_Entity;
        /// <summary>
        /// Optional second entity given by SetButtonEntity; when set, InitAnimations inspects it
        /// instead of m_Entity, and a point inside either entity counts as a hit.
        /// </summary>
        private Entity m_ButtonEntity;
        /// <summary>
        /// Inner layout of a recognised button sub-layout; it stays null for plain buttons, which
        /// turns off the glow handling in OnUpdate.
        /// </summary>
        private Layout m_ButtonLayout;
        private bool m_IsEnabled;
        
        /// <summary>
        /// True only when InitAnimations found a recognised sub-layout; it switches Tapped between
        /// a deferred callback after the animation and an immediate one.
        /// </summary>
        private bool m_IsAnimatedButton;
        /// <summary>
        /// Set by Tapped when the tap animation starts and cleared when OnUpdate fires the callback
        /// or Reset rewinds; while set, further taps cannot restart the animation.
        /// </summary>
        private bool m_PlayingSelectedAnimation;
        
        /// <summary>
        /// Scale, alpha and colour tracks drive the background, fill, ring and icon, while the two
        /// ring tracks below drive only the glow entity.
        /// </summary>
        private KeyframeTrack m_ScaleTrack;
        private KeyframeTrack m_AlphaTrack;
        private KeyframeTrack m_ColorTrack;
        private KeyframeTrack m_RingScaleTrack;
        private KeyframeTrack m_RingAlphaTrack;
        /// <summary>
        /// Idle effect track, loaded by SetButtonIdleState and restarted by OnUpdate each time it
        /// finishes, so the effect loops.
        /// </summary>
        private KeyframeTrack m_ButtonIdleTrack;

        /// <summary>
        /// Sub-entities found in m_ButtonLayout by InitAnimations; any of them may be null, and
        /// UpdateEntities skips null ones.
        /// </summary>
        private Entity m_Background;
        private Entity m_Fill;
        private Entity m_Ring;
        private Entity m_Glow;
        private Entity m_Icon;
        /// <summary>
        /// Base colour for icon and fill, set from the selected career in InitAnimations or read
        /// from the icon entity itself.
        /// </summary>
        private Color m_IconColor;
        /// <summary>
        /// Either m_UseDisabledColor or m_Disabled makes GetUsedColor return m_DisabledColor; only
        /// m_Disabled also blocks input.
        /// </summary>
        private bool m_UseDisabledColor;
        private Color m_DisabledColor;
                
        /// <summary>
        /// Press states set by OnEvent and SetDisabled through TransitionButtonState.
        /// </summary>
        enum ButtonState
        {
            BUTTONSTATE_NONE = 0,
            BUTTONSTATE_DOWN,
            BUTTONSTATE_DRAGGED,
            BUTTONSTATE_RELEASED,
            BUTTONSTATE_CANCELLED,

            BUTTONSTATE_COUNT,
            
        }

        /// <summary>
        /// Idle effect chosen through SetButtonIdleState and applied in OnUpdate: GLOW fades the
        /// BTN_WHITE_GLOW entity, PULSE tints the icon.
        /// </summary>
        public enum ButtonIdleState
        {
            BUTTONIDLE_NONE = 0,
            BUTTONIDLE_GLOW,
            BUTTONIDLE_PULSE,

            BUTTONIDLE_COUNT
        }

        /// <summary>
        /// Current press state; DOWN also stops UpdateEntities and the pulse effect from
        /// overwriting the pressed colours.
        /// </summary>
        private ButtonState m_ButtonState;

        /// <summary>
        /// Each constructor sets only one of the two callback forms; if both are non-null, the
        /// plain callback wins in Tapped and OnUpdate. Both return a bool, which Tapped uses to
        /// decide whether to play the sound for plain buttons.
        /// </summary>
        private LayoutButtonTapCallback m_Callback;
        private LayoutButtonTapCallbackWithIndex m_CallbackWithIndex;
        /// <summary>
        /// Index handed back to m_CallbackWithIndex; it stays -1 for constructors that take the
        /// plain callback.
        /// </summary>
        private int m_CallbackIndex = -1;
        /// <summary>
        /// Sound played on tap when non-empty; Tapped reads its Length, so it must not be null.
        /// </summary>
        private string m_SoundID;

        private bool m_Disabled;

        /// <summary>
        /// Offset added to the entity position in every hit test and in GetBackKeyCenterIfAny;
        /// starts at zero.
        /// </summary>
        private Vector2 m_Translation;

        /// <summary>
        /// When true, taps arrive through the entity or layout tap callback and the release branch
        /// of OnEvent never calls Tapped; when false, OnEvent calls Tapped itself on a release
        /// inside the button.
        /// </summary>
        private bool m_UseLayoutCallback;

        private ButtonIdleState m_ButtonIdleState;

        /// <summary>
        /// Optional text entity whose visibility ButtonFillVisible sets to its argument, so it is
        /// shown in the DOWN state and hidden on other transitions, and only when a fill entity
        /// exists.
        /// </summary>
        private Entity m_Text;

        #endregion Fields


        #region Methods

        /// <summary>
        /// Registers Tapped on the new entity whatever m_UseLayoutCallback says, resets the icon
        /// colour to white and reruns InitAnimations, which now inspects this entity instead of
        /// m_Entity.
        /// </summary>
        public void SetButtonEntity(Entity buttonEntity)
        {
            m_ButtonEntity = buttonEntity;
            m_IconColor = Color.WHITE;
            m_ButtonEntity.SetOnTapCallback(new EntityOnTapCallback(Tapped));

            InitAnimations();
        }

        /// <summary>
        /// The disabled colour wins whenever m_Disabled or m_UseDisabledColor is set; otherwise the
        /// base icon colour is used.
        /// </summary>
        private Color GetUsedColor()
        {
            if (m_Disabled || m_UseDisabledColor)
                return m_DisabledColor;
            else
                return m_IconColor;
        }

        /// <summary>
        /// In a LayoutButton the first parameter may be a SubLayout, in which case the found entity is the
        /// bit to use with an Animated UI Button (BTN_*) and it has to find the Entity inside its Layout.
        /// Alternatively you can pass the Entity with both the subLayout and entity, then add the Entity retrieved from the subLayout via SetButtonEntity
        /// </summary>
        /// <param name="entity"> A SubLayout or a LayoutButton entity such as a Rectangle2D, Sprite2D or even TextureRectangle </param>
        /// <param name="callback"> The method to call when this button is tapped </param>
        public LayoutButton( Entity entity, LayoutButtonTapCallback callback ):this(entity,callback,"",true)
        {
        }

        public LayoutButton(Entity entity, LayoutButtonTapCallback callback, string soundID):this(entity,callback,soundID,true)
        {
        }
        
        /// <summary>
        /// Wraps an entity directly. With useLayoutCallback true, the entity's own tap callback
        /// drives Tapped; otherwise pointer events must be fed to OnEvent for taps to be detected.
        /// The overloads above pass an empty sound id and true.
        /// </summary>
        public LayoutButton(Entity entity, LayoutButtonTapCallback callback, string soundID, bool useLayoutCallback)
        {
            m_Callback = callback;
            m_SoundID = soundID;

            m_Entity = entity;

            m_IsEnabled = true;
            m_IsAnimatedButton = false;
            m_PlayingSelectedAnimation = false;

            m_ScaleTrack = new KeyframeTrack(1.0f);
            m_AlphaTrack = new KeyframeTrack(1.0f);
            m_ColorTrack = new KeyframeTrack(0.0f);
            m_RingAlphaTrack = new KeyframeTrack(0.0f);
            m_RingScaleTrack = new KeyframeTrack(1.0f);

            m_IconColor = Color.WHITE;
            m_UseDisabledColor = false;
            m_DisabledColor = Color.GRAY;

            m_ButtonState = ButtonState.BUTTONSTATE_NONE;
            m_ButtonEntity = null;
            m_Disabled = false;

            m_Translation = new Vector2(0.0f, 0.0f);

            m_UseLayoutCallback = useLayoutCallback;

            m_ButtonIdleState = ButtonIdleState.BUTTONIDLE_NONE;
            m_ButtonIdleTrack = new KeyframeTrack(0.0f);

            m_Text = null;

            if (m_UseLayoutCallback)
            {
                entity.SetOnTapCallback(new EntityOnTapCallback(Tapped));
            }
                        
            // Must run last, because it reads m_Entity and m_ButtonEntity (still null here) and
            // adds keyframes to the tracks created above.
            InitAnimations();
        }

        /// <summary>
        /// Index-callback form: m_Callback stays null, so Tapped and OnUpdate fall through to
        /// m_CallbackWithIndex with the given index, and the layout tap callback is always used.
        /// </summary>
        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallbackWithIndex callback, int index, string soundID )
        {
            m_CallbackWithIndex = callback;
            m_CallbackIndex = index;
            m_SoundID = soundID;

            m_Entity = null;

            m_IsEnabled = true;
            m_IsAnimatedButton = false;
            m_PlayingSelectedAnimation = false;

            m_ScaleTrack = new KeyframeTrack(1.0f);
            m_AlphaTrack = new KeyframeTrack(1.0f);
            m_ColorTrack = new KeyframeTrack(0.0f);
            m_RingAlphaTrack = new KeyframeTrack(0.0f);
            m_RingScaleTrack = new KeyframeTrack(1.0f);

            m_IconColor = Color.WHITE;
            m_UseDisabledColor = false;
            m_DisabledColor = Color.GRAY;

            m_ButtonState = ButtonState.BUTTONSTATE_NONE;
            m_ButtonEntity = null;
            m_Disabled = false;

            m_Translation = new Vector2(0.0f, 0.0f);

            m_UseLayoutCallback = true;

            m_ButtonIdleState = ButtonIdleState.BUTTONIDLE_NONE;
            m_ButtonIdleTrack = new KeyframeTrack(0.0f);

            m_Text = null;

            if (m_UseLayoutCallback)
            {
                // The tap callback is registered by entity name on the layout before the entity
                // itself is fetched for hit tests and InitAnimations.
                layout.RegisterOnTapCallback(entity, new EntityOnTapCallback(Tapped));
            }

            m_Entity = layout.GetEntity( entity );

            InitAnimations();
        }

        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback) 
            :this(layout,entity, callback, "", true)
        {
        }

        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback,string soundID) 
            :this(layout,entity, callback, soundID, true)
        {
        }

        /// <summary>
        /// Same defaults as the entity constructor, but the entity is looked up by name in the
        /// layout, which also receives the tap registration when useLayoutCallback is true.
        /// </summary>
        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback,string soundID, bool useLayoutCallback)
        {
            m_Callback = callback;   
            m_SoundID = soundID;

            m_Entity = null;

            m_IsEnabled = true;
            m_IsAnimatedButton = false;
            m_PlayingSelectedAnimation = false;

            m_ScaleTrack = new KeyframeTrack(1.0f);
            m_AlphaTrack = new KeyframeTrack(1.0f);
            m_ColorTrack = new KeyframeTrack(0.0f);
            m_RingAlphaTrack = new KeyframeTrack(0.0f);
            m_RingScaleTrack = new KeyframeTrack(1.0f);

            m_IconColor = Color.WHITE;
            m_UseDisabledColor = false;
            m_DisabledColor = Color.GRAY;

            m_ButtonState = ButtonState.BUTTONSTATE_NONE;
            m_ButtonEntity = null;
            m_Disabled = false;

            m_Translation = new Vector2(0.0f, 0.0f);

            m_UseLayoutCallback = useLayoutCallback;

            m_ButtonIdleState = ButtonIdleState.BUTTONIDLE_NONE;
            m_ButtonIdleTrack = new KeyframeTrack(0.0f);
            
            m_Text = null;

            if (m_UseLayoutCallback)
            {
                layout.RegisterOnTapCallback(entity, new EntityOnTapCallback(Tapped));
            }

            m_Entity = layout.GetEntity( entity );
            
            InitAnimations();
        }

        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback, Entity textEntity)
            : this(layout, entity, callback, textEntity, "", true)
        {
        }

        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback, Entity textEntity, string soundID)
            : this(layout, entity, callback, textEntity, soundID, true)
        {
        }

        /// <summary>
        /// Same as the constructor above, plus a text entity whose visibility ButtonFillVisible
        /// switches with the press state.
        /// </summary>
        public LayoutButton(Layout layout, string entity, LayoutButtonTapCallback callback, Entity textEntity, string soundID, bool useLayoutCallback)
        {
            m_Callback = callback;
            m_SoundID = soundID;

            m_Entity = null;

            m_IsEnabled = true;
            m_IsAnimatedButton = false;
            m_PlayingSelectedAnimation = false;

            m_ScaleTrack = new KeyframeTrack(1.0f);
            m_AlphaTrack = new KeyframeTrack(1.0f);
            m_ColorTrack = new KeyframeTrack(0.0f);
            m_RingAlphaTrack = new KeyframeTrack(0.0f);
            m_RingScaleTrack = new KeyframeTrack(1.0f);

            m_IconColor = Color.WHITE;
            m_UseDisabledColor = false;
            m_DisabledColor = Color.GRAY;

            m_ButtonState = ButtonState.BUTTONSTATE_NONE;
            m_ButtonEntity = null;
            m_Disabled = false;

            m_Translation = new Vector2(0.0f, 0.0f);

            m_UseLayoutCallback = useLayoutCallback;

            m_ButtonIdleState = ButtonIdleState.BUTTONIDLE_NONE;
            m_ButtonIdleTrack = new KeyframeTrack(0.0f);

            m_Text = textEntity;

            if (m_UseLayoutCallback)
            {
                layout.RegisterOnTapCallback(entity, new EntityOnTapCallback(Tapped));
            }

            m_Entity = layout.GetEntity(entity);

            InitAnimations();
        }

        /// <summary>
        /// Runs the tap animation while one is playing and fires the deferred callback when the
        /// alpha, scale and colour tracks have all finished; the ring tracks are not waited for.
        /// The idle glow or pulse is applied only on frames where the tap-animation branch is not
        /// taken.
        /// </summary>
        public void OnUpdate( Timestep timestep)
        {
            
            // Advanced before any branch, so the idle phase keeps moving even during a tap
            // animation.
            m_ButtonIdleTrack.OnUpdate(timestep);

            if (m_ButtonIdleTrack.IsFinished())
            {
                m_ButtonIdleTrack.Play();
            }

            if (m_PlayingSelectedAnimation && m_IsAnimatedButton && m_Entity != null)
            {
                // Update button animations
                m_AlphaTrack.OnUpdate(timestep);
                m_ScaleTrack.OnUpdate(timestep);
                m_ColorTrack.OnUpdate(timestep);
                m_RingScaleTrack.OnUpdate(timestep);
                m_RingAlphaTrack.OnUpdate(timestep);

                // If SetEnabled(false) arrives mid-animation, the flag stays set, the tracks keep
                // updating and the callback waits until the button is enabled again.
                UpdateEntities();

                // If all tracks on the main button are finished, trigger callback
                if ((m_IsEnabled) && (m_PlayingSelectedAnimation) && 
                    (m_AlphaTrack.IsFinished()) && 
                    (m_ScaleTrack.IsFinished()) && 
                    (m_ColorTrack.IsFinished()))
                {
                    // Cleared before the callback, so IsAnimating reports false inside it and a
                    // tap made from the callback can start a new animation.
                    m_PlayingSelectedAnimation = false;

                    // The callback's return value is ignored here; the tap sound already played in
                    // Tapped.
                    if (m_Callback != null)
                        m_Callback();
                    else if (m_CallbackWithIndex != null)
                        m_CallbackWithIndex(m_CallbackIndex);
                }
            }
            else if (m_ButtonIdleState == ButtonIdleState.BUTTONIDLE_GLOW)
            {
                // Glow idle: the idle track value becomes the glow alpha byte, so a value of 0.5
                // gives 127 after truncation.
                if (m_ButtonLayout != null)
                    m_ButtonLayout.GetColoredEntity("BTN_WHITE_GLOW").SetAlpha((byte)(255.0f * m_ButtonIdleTrack.GetValue()));
            }
            else if (m_ButtonIdleState == ButtonIdleState.BUTTONIDLE_PULSE)
            {
                // Pulse idle: the icon blends from the used colour toward HUD_YELLOW by the idle
                // track value; this is skipped while DOWN so the white pressed icon stays.
                if (m_Icon != null)
                {
                    if (m_ButtonState != ButtonState.BUTTONSTATE_DOWN)
                        SetEntityColor(m_Icon, Color.Interpolate(GetUsedColor(), LayoutData.GetInstance().GetColorByID("HUD_YELLOW"), m_ButtonIdleTrack.GetValue()));
                }
            }

            // Runs every frame for layout buttons and shows BTN_WHITE_GLOW only in the glow idle
            // state, so it hides again once the idle state changes.
            if (m_ButtonLayout != null)
            {
                AbstractColoredEntity entity = m_ButtonLayout.GetColoredEntity("BTN_WHITE_GLOW");
                if (entity != null)
                    entity.SetVisible(m_ButtonIdleState == ButtonIdleState.BUTTONIDLE_GLOW);
            }
        }

        /// <summary>
        /// Get the center coordinates for the BACK and CANCEL buttons
        /// </summary>
        /// <param name="x">returned X coordinate</param>
        /// <param name="y">returned Y coordinate</param>
        /// <returns> True if the position obtained is the back button / cancel button. False otherwise </returns>
        public bool GetBackKeyCenterIfAny(out int x, out int y)
        {
            // No entity, or any id other than the three back-style ids, gives (-1, -1) and false,
            // so callers must check the return value before using the coordinates.
            if (m_Entity == null)
            {
                x = -1;
                y = -1;
                return false;
            }
            
            if ((m_Entity.GetId() != "BTN_BACK") && (m_Entity.GetId() != "BTN_CANCEL") && (m_Entity.GetId() != "HLP_PAUSE"))
            {
                x = -1;
                y = -1;
                return false;
            }

            // The centre is computed for the current view size with the same translation used for
            // hit tests.
            float viewWidth = Application.GetApplication().GetM3GView().GetWidth();
            float viewHeight = Application.GetApplication().GetM3GView().GetHeight();
            m_Entity.GetCenterCoordinates(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, out x, out y);

            return true;
        }

        /// <summary>
        /// Drives the press state machine and returns true only when it consumes the event: a press
        /// inside, moving back inside or off while pressed, or a release inside when the layout
        /// callback is off. Disabled buttons and buttons without an entity ignore all events.
        /// m_IsEnabled is not checked here, so a button turned off by SetEnabled still changes
        /// state and visuals; only Tapped refuses.
        /// </summary>
        public bool OnEvent(Event event_)
        {
            if (m_Entity != null && !m_Disabled)
            {
                // View size is read for each event, so hit tests follow the current view
                // dimensions.
                float viewWidth = Application.GetApplication().GetM3GView().GetWidth();
                float viewHeight = Application.GetApplication().GetM3GView().GetHeight();
                // A point inside either m_Entity or m_ButtonEntity, shifted by m_Translation,
                // counts as a hit.
                if (event_.GetType() == (int)Event.CoreEventType.POINTER_PRESS)
                {
                    PointerPressEvent pressEvent = event_ as PointerPressEvent;
                    if (pressEvent != null)
                    {
                        // Initial touch on screen - Transition button state from none to down.
                        if ((m_Entity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, pressEvent.GetX(), pressEvent.GetY())) ||
                            (m_ButtonEntity != null && m_ButtonEntity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, pressEvent.GetX(), pressEvent.GetY())))
                        {
                            TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
                            return (true);
                        }
                    }
                }
                else if (event_.GetType() == (int)Event.CoreEventType.POINTER_MOVE)
                {
                    PointerMoveEvent moveEvent = event_ as PointerMoveEvent;
                    if (moveEvent != null)
                    {
                        // Moving back inside returns at once, so the DOWN check below is not
                        // reached for the same event.
                        if (m_ButtonState == ButtonState.BUTTONSTATE_DRAGGED)
                        {
                            // Further moves after we have dragged off the button, can transition back
                            // to down if we are over the button again
                            if ((m_Entity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, moveEvent.GetX(), moveEvent.GetY())) ||
                            (m_ButtonEntity != null && m_ButtonEntity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, moveEvent.GetX(), moveEvent.GetY())))
                            {
                                TransitionButtonState(ButtonState.BUTTONSTATE_DOWN);
                                return true;
                            }
                        }
                        if (m_ButtonState == ButtonState.BUTTONSTATE_DOWN)
                        {
                            // Move occured - Transition button state to dragged if we moved off the button just pressed
                            if (!(m_Entity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, moveEvent.GetX(), moveEvent.GetY())) &&
                                !(m_ButtonEntity != null && m_ButtonEntity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, moveEvent.GetX(), moveEvent.GetY())))
                            {
                                TransitionButtonState(ButtonState.BUTTONSTATE_DRAGGED);
                                return true;
                            }
                        }                        
                    }
                }
                else if (event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
                {
                    PointerReleaseEvent releaseEvent = event_ as PointerReleaseEvent;
                    if (releaseEvent != null)
                    {
                        // Only with the layout callback off does this release decide the tap;
                        // otherwise it just records RELEASED and returns false.
                        if (!m_UseLayoutCallback && m_ButtonState == ButtonState.BUTTONSTATE_DOWN)
                        {
                            if ((m_Entity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, releaseEvent.GetX(), releaseEvent.GetY())) ||
                            (m_ButtonEntity != null && m_ButtonEntity.ContainsPoint(m_Translation.mX, m_Translation.mY, viewWidth, viewHeight, releaseEvent.GetX(), releaseEvent.GetY())))
                            {
                                TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
                                // The state is RELEASED before Tapped runs, so the resting colours
                                // are restored before the callback or animation starts.
                                Tapped();
                                return true;
                            }
							else
							{
								// Released outside after pressing: no tap, but the visual state
								// still resets.
								TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
							}
                        }
                        else
                        {
                            TransitionButtonState(ButtonState.BUTTONSTATE_RELEASED);
                        }
                    }
                }
                else if (event_.GetType() == (int)Event.CoreEventType.POINTER_CANCEL)
                {
                    // Cancel is not consumed; execution falls through to return false.
                    TransitionButtonState(ButtonState.BUTTONSTATE_CANCELLED);
                }
            }
            return (false);
        }

        /// <summary>
        /// Pushes the current tap track values onto the bound sub-entities: background, fill, icon
        /// and ring follow scale and alpha, and the glow follows the two ring tracks. It is also
        /// called outside animation to reapply colours after setup, icon or colour changes.
        /// </summary>
        public void UpdateEntities()
        {
            if ( m_Background != null )
            {
                m_Background.SetScaleX(m_ScaleTrack.GetValue());
                m_Background.SetScaleY(m_ScaleTrack.GetValue());
                SetEntityAlpha(m_Background, m_AlphaTrack.GetValue());
            }
            // The fill is left alone while DOWN so the pressed colour set by ButtonFillVisible is
            // not overwritten.
            if ( m_Fill != null && m_ButtonState != ButtonState.BUTTONSTATE_DOWN )
            {
                m_Fill.SetVisible(true);
                m_Fill.SetScaleX(m_ScaleTrack.GetValue());
                m_Fill.SetScaleY(m_ScaleTrack.GetValue());

                // Colour ramps up from black back to normal on Tap
                SetEntityColor(m_Fill, Color.Interpolate( Color.BLACK, GetUsedColor(), m_ColorTrack.GetValue() ));
                SetEntityAlpha(m_Fill, m_AlphaTrack.GetValue());
            }
            if ( m_Icon != null )
            {
                m_Icon.SetScaleX(m_ScaleTrack.GetValue());
                m_Icon.SetScaleY(m_ScaleTrack.GetValue());
                SetEntityAlpha(m_Icon, m_AlphaTrack.GetValue());

                // Colour ramps up to white on Tap, then back down to IconColour when released
                SetEntityColor(m_Icon, Color.Interpolate(GetUsedColor(), Color.WHITE, m_ColorTrack.GetValue()));
            }
            if ( m_Ring != null )
            {
                m_Ring.SetScaleX(m_ScaleTrack.GetValue());
                m_Ring.SetScaleY(m_ScaleTrack.GetValue());
            
                SetEntityAlpha(m_Ring, m_AlphaTrack.GetValue());
            }
            // The glow scales with m_RingScaleTrack, keyed from 1.0 to 2.0 across the tap
            // animation, and fades with m_RingAlphaTrack.
            if ( m_Glow != null )
            {
                m_Glow.SetScaleX(m_RingScaleTrack.GetValue());
                m_Glow.SetScaleY(m_RingScaleTrack.GetValue());
                SetEntityAlpha(m_Glow, m_RingAlphaTrack.GetValue());
            }
        }

        /// <summary>
        /// Swaps the icon: the old one is hidden and the new one shown and refreshed; a null
        /// argument leaves the current icon in place.
        /// </summary>
        public void SetIcon( Entity iconEntity )
        {
            if ( iconEntity != null )
            {
                if ( m_Icon != null )
                    m_Icon.SetVisible(false);
                
                m_Icon = iconEntity; 
                m_Icon.SetVisible(true);
            
                // Update entities to local transforms
                UpdateEntities();
            }
        }

        /// <summary>
        /// Ignored when the current icon has user flags of 0, matching InitAnimations, which reads
        /// the colour of such icons from the entity itself; with no icon, the colour is stored and
        /// applied later.
        /// </summary>
        public void SetIconColour(Color colour)
        {
            if ( m_Icon != null && m_Icon.GetUserFlags() == 0 )
                return;

            m_IconColor = colour;

            UpdateEntities();
        }

        /// <summary>
        /// Only gates Tapped and the deferred callback; input handling and visuals are unaffected.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            m_IsEnabled = enabled;
        }

        /// <summary>
        /// Rewinds the tap tracks and clears the playing flag, which also drops a pending deferred
        /// callback; it does nothing for plain buttons and leaves the idle track running.
        /// </summary>
        public void Reset()
        {
            if (m_IsAnimatedButton)
            {
                // Rewind animation tracks
                m_ScaleTrack.Reset();
                m_AlphaTrack.Reset();
                m_ColorTrack.Reset();
                m_RingScaleTrack.Reset();
                m_RingAlphaTrack.Reset();

                UpdateEntities();

                m_PlayingSelectedAnimation = false;
            }
        }

        public Entity GetEntity()
        {
            return m_Entity;    
        }

        /// <summary>
        /// True from the start of a tap animation until OnUpdate fires the callback or Reset clears
        /// it; always false for plain buttons.
        /// </summary>
        public bool IsAnimating()
        {
            return m_PlayingSelectedAnimation;
        }

        /// <summary>
        /// Entry point for every tap, from a tap callback or from OnEvent. Animated buttons start
        /// the tap tracks once and play the sound if any callback exists, leaving the callback to
        /// OnUpdate; a tap during a running animation is ignored. Plain buttons call the callback
        /// at once and play the sound only when it returns true.
        /// </summary>
        private void Tapped()
        {
            if ( m_IsEnabled && !m_Disabled )
            {
                if (m_IsAnimatedButton)
                {
                    if (!m_PlayingSelectedAnimation)
                    {
                        m_PlayingSelectedAnimation = true;
                    
                        m_ScaleTrack.Play();
                        m_AlphaTrack.Play();
                        m_ColorTrack.Play();
                        m_RingAlphaTrack.Play();
                        m_RingScaleTrack.Play();

                        if (
                            (m_Callback != null || m_CallbackWithIndex != null)
                            && m_SoundID.Length > 0
                            )
                        {
                            // The sound plays at tap time, while the callback itself runs only
                            // when the animation ends.
                            new Sound(m_SoundID, default(btVector3), true);
                        }

                        // Callback is handled on the complete animation.
                        // Release >> Animation Complete >> Callback functionality
                    }
                }
                else
                {
                    // With no callback, buttonHelperRet stays false, so no sound plays.
                    bool buttonHelperRet = false;
                    if (m_Callback != null)
                    {
                        buttonHelperRet = m_Callback();
                    }
                    else if (m_CallbackWithIndex != null)
                    {
                        buttonHelperRet = m_CallbackWithIndex(m_CallbackIndex);
                    }

                    if (
                            buttonHelperRet
                            && m_SoundID.Length > 0
                       )
                    {
                        new Sound(m_SoundID, default(btVector3), true);
                    }
                }
            }                
        }

        /// <summary>
        /// Copies only the RGB channels and drops alpha, so the alpha track keeps control of
        /// transparency; null entities and entities that are not AbstractColoredEntity are skipped.
        /// </summary>
        private void SetEntityColor(Entity entity , Color color)
        {
            AbstractColoredEntity e = entity as AbstractColoredEntity;
            if(e != null)
            {
                byte red = 0;
                byte green = 0;
                byte blue = 0;
                byte alpha = 0;
                
                // The zero initialisers exist only because C# requires ref arguments to be
                // definitely assigned.
                color.GetARGB(ref alpha, ref red, ref green, ref blue);
            
                e.SetRGB(red, green, blue);
            }            
        }

        private void SetEntityAlpha(Entity entity, float alpha)
        {
            AbstractColoredEntity e = entity as AbstractColoredEntity;
            if(e != null)
            {
                // Maps 0..1 to a byte; for example, 0.5 gives 127.5, truncated to 127.
                byte ui_alpha = (byte)(255.0f * alpha);
                e.SetAlpha(ui_alpha);
            }
        }

        // Transition the various states that the button can trigger entities in
        private void TransitionButtonState( ButtonState newButtonState )
        {
            // The switch selects on the incoming state: only DOWN shows the pressed colours, and
            // every other state restores the resting ones.
            ButtonState oldButtonState = newButtonState;

            switch ( oldButtonState )
            {
            case ButtonState.BUTTONSTATE_NONE:
                ButtonFillVisible(false);
                break;
            case ButtonState.BUTTONSTATE_DOWN:
                ButtonFillVisible(true);
                break;
            case ButtonState.BUTTONSTATE_DRAGGED:
                ButtonFillVisible(false);
                break;
            case ButtonState.BUTTONSTATE_RELEASED:
            case ButtonState.BUTTONSTATE_CANCELLED:
                ButtonFillVisible(false);
                break;
            }

            m_ButtonState = newButtonState;
        }

        public Layout GetButtonLayout()
        {
            return m_ButtonLayout;
        }

        /// <summary>
        /// The fill is always kept visible at full alpha and 100% scale; the flag only chooses
        /// colours and text visibility. Pressed means a white icon and a fill in the used colour;
        /// resting means an icon in the used colour and a black fill. Without a fill entity,
        /// nothing happens.
        /// </summary>
        public void ButtonFillVisible( bool visible )
        {
            if ( m_Fill != null )
            {
                SetEntityAlpha(m_Fill, 1.0f);

                // Keep the fill entity visible
                m_Fill.SetVisible(true);
                // and the scaling back to 100%
                m_Fill.SetScaleX(1.0f);
                m_Fill.SetScaleY(1.0f);

                // Hide/show the accompanying text when visibility of Fill is toggled, returns text on release
                if (m_Text != null)
                    m_Text.SetVisible(visible);
                    
                if (visible)
                {
                    // A null icon is skipped inside SetEntityColor.
                    SetEntityColor(m_Icon, Color.WHITE);
                    SetEntityColor(m_Fill, GetUsedColor());
                }
                else
                {
                    SetEntityColor(m_Icon, GetUsedColor());
                    SetEntityColor(m_Fill, Color.BLACK);
                }
            }
        }

        /// <summary>
        /// Any press in progress is dropped by moving to CANCELLED. UpdateEntities then repaints
        /// with the disabled colour when disabling, or the base colour when re-enabling.
        /// </summary>
        public void SetDisabled(bool disabled)
        {
            // Disable the button from interaction with the player (greys it out visually too)
            m_Disabled = disabled;
            
            TransitionButtonState(ButtonState.BUTTONSTATE_CANCELLED);            

            UpdateEntities();
        }

        public Color GetIconColor()
        {
            return m_IconColor;
        }
        
        public Color GetDisabledColor()
        {
            return m_DisabledColor;
        }

        /// <summary>
        /// Offset added in every hit test and in the back-key centre.
        /// </summary>
        public void SetTranslation( Vector2 translation )
        {
            m_Translation = translation;
        }

        /// <summary>
        /// Sets the idle mode and loads a 1 to 0 to 1 ramp into the idle track, which OnUpdate then
        /// loops: pulse uses keys 0, 1000 and 2000, while any other mode, including NONE and GLOW,
        /// uses keys 0, 500 and 1000.
        /// </summary>
        public void SetButtonIdleState(ButtonIdleState buttonIdleState)
        {
            m_ButtonIdleState = buttonIdleState;

            if (m_ButtonIdleState == ButtonIdleState.BUTTONIDLE_PULSE)
            {
                m_ButtonIdleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.AddKeyframe(1000, 0.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.AddKeyframe(2000, 1.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.Play();
            }
            else
            {
                m_ButtonIdleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.AddKeyframe(500, 0.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.AddKeyframe(1000, 1.0f, InterpolationType.INTERP_Linear);
                m_ButtonIdleTrack.Play();
            }
        }

        /// <summary>
        /// Greys the button without blocking input, unlike SetDisabled.
        /// </summary>
        public void SetUseDisabledColor(bool use)
        {
            m_UseDisabledColor = use;

            UpdateEntities();
        }
        #endregion Methods

        /// <summary>
        /// Picks the base colour from the selected career, then inspects m_ButtonEntity if set,
        /// else m_Entity. Only sub-layouts with the recognised layout ids become animated buttons
        /// with keyframed tracks and bound sub-entities; any other entity stays a plain button.
        /// Ends with UpdateEntities to paint the starting state.
        /// </summary>
        private void InitAnimations()
        {
            sydaro.gamedata.CareerType.CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            m_IconColor = LayoutLayerFactory.GetInstance().GetCopUIEntityColour();
            // The cop colour is the default; only the racer career switches it.
            if ( career == sydaro.gamedata.CareerType.CareerType.CareerType_Racer )
            {
                m_IconColor = LayoutLayerFactory.GetInstance().GetRacerUIEntityColour();
            }

            Entity btnEntity;
            string id;

            if ( m_ButtonEntity == null )
            {
                btnEntity = m_Entity;
            }
            else
            {
                btnEntity = m_ButtonEntity;
            }

            // A null result means the entity is not a sub-layout, and the whole animated setup is
            // skipped.
            SubLayout subLayout = btnEntity as SubLayout;
            id = btnEntity.GetId();

            if (subLayout != null)
            {
                // These three layout ids share one track setup; UI_RADIAL_BUTTON differs only in
                // its entity names.
                if (subLayout.GetLayout().GetId() == "UI_BUTTON" ||
                    subLayout.GetLayout().GetId() == "UI_RADIAL_BUTTON" ||
                    subLayout.GetLayout().GetId() == "UI_BUTTON_AUTOLOG_FRIENDS")
                {
                    m_ButtonLayout = subLayout.GetLayout();
                    m_IsAnimatedButton = true;

                    // Setup tracks to animate all the entities given a trigger of ButtonOnTap callback
                    m_ScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    // Scale rises from 1.0 to 1.1 by key 80, holds until 400 and returns to 1.0 at
                    // 480, the last key of the tap animation.
                    m_ScaleTrack.AddKeyframe(80, 1.1f, InterpolationType.INTERP_Linear);    // 80
                    m_ScaleTrack.AddKeyframe(400, 1.1f, InterpolationType.INTERP_Linear); // 400
                    m_ScaleTrack.AddKeyframe(480, 1.0f, InterpolationType.INTERP_Linear);      // 480

                    // Alpha blinks twice, 1 to 0 to 1 by key 100 and again by key 200, so it
                    // finishes before scale and colour; OnUpdate waits for all three.
                    m_AlphaTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(50, 0.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(100, 1.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(150, 0.0f, InterpolationType.INTERP_Linear);    // between 80 and 400
                    m_AlphaTrack.AddKeyframe(200, 1.0f, InterpolationType.INTERP_Linear); // between 80 and 400

                    // icon colour
                    m_ColorTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
                    // Colour runs 0 to 1 and back, which UpdateEntities uses to blend the icon
                    // toward white and the fill up from black.
                    m_ColorTrack.AddKeyframe(80, 1.0f, InterpolationType.INTERP_Linear);     // 80
                    m_ColorTrack.AddKeyframe(400, 1.0f, InterpolationType.INTERP_Linear);    // 400
                    m_ColorTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_Linear);  // 480

                    // Ring alpha flashes to 0.5 by key 10, holds until 80, then fades to 0 at 480.
                    m_RingAlphaTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(10, 0.5f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(80, 0.5f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_SmoothIn );

                    m_RingScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    m_RingScaleTrack.AddKeyframe(480, 2.0f, InterpolationType.INTERP_SmoothOut );      

                    // Load the associated Entities
                    string ringEntityName = "BTN_WHITE_RING";
                    string fillEntityName = "BTN_WHITE_FILL";
                    string glowEntityName = "BTN_WHITE_RING2";
                    string bodyEntityName = "BTN_WHITE";

                    // Set alternative names for the radial menu
                    if (subLayout.GetLayout().GetId() == "UI_RADIAL_BUTTON")
                    {
                        ringEntityName = "BTN_RADIAL_RING2";
                        fillEntityName = "BTN_RADIAL_FILL";
                        glowEntityName = "BTN_RADIAL_RING";
                        bodyEntityName = "BTN_RADIAL";
                    }

                    // GetEntity may return null for any of these names, which UpdateEntities and
                    // the visibility checks below tolerate.
                    m_Background = m_ButtonLayout.GetEntity(bodyEntityName);
                    m_Fill = m_ButtonLayout.GetEntity(fillEntityName);
                    m_Ring = m_ButtonLayout.GetEntity(ringEntityName);
                    m_Glow = m_ButtonLayout.GetEntity(glowEntityName);

                    if (m_Fill != null)
                        m_Fill.SetVisible(true);
                    if (m_Ring != null)
                        m_Ring.SetVisible(true);
                    if (m_Glow != null)
                        m_Glow.SetVisible(true);

                    // The icon name comes from the button id: BTN_PLAY, for example, gives the
                    // substring PLAY and looks up ICON_PLAY. Ids without the BTN_ prefix get no
                    // icon.
                    if (id.IndexOf("BTN_") == 0)
                    {
                        string buttonName = id.Substring(4);
                        string iconName = "ICON_" + buttonName;
                        m_Icon = m_ButtonLayout.GetEntity(iconName);
                        // An icon with user flags 0 supplies its own layout colour as the base
                        // colour, replacing the career colour, and SetIconColour then refuses to
                        // change it.
                        if ( m_Icon != null && m_Icon.GetUserFlags() == 0 )
                        {
                            AbstractColoredEntity colText = m_Icon as AbstractColoredEntity;
                            if ( colText != null )
                                m_IconColor = colText.GetColor();
                        }
                    }
                }
                else if (subLayout.GetLayout().GetId() == "HP_BUTTON")
                {
                    // HP_BUTTON uses the same track timings but different entity names, binds no
                    // ring entity, and finds an icon only for ids starting with BTN_CANCEL.
                    m_ButtonLayout = subLayout.GetLayout();
                    m_IsAnimatedButton = true;

                    // Setup tracks to animate all the entities given a trigger of ButtonOnTap callback
                    m_ScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    m_ScaleTrack.AddKeyframe(80, 1.1f, InterpolationType.INTERP_Linear);    // 80
                    m_ScaleTrack.AddKeyframe(400, 1.1f, InterpolationType.INTERP_Linear); // 400
                    m_ScaleTrack.AddKeyframe(480, 1.0f, InterpolationType.INTERP_Linear);      // 480

                    m_AlphaTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(50, 0.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(100, 1.0f, InterpolationType.INTERP_Linear);
                    m_AlphaTrack.AddKeyframe(150, 0.0f, InterpolationType.INTERP_Linear);    // between 80 and 400
                    m_AlphaTrack.AddKeyframe(200, 1.0f, InterpolationType.INTERP_Linear); // between 80 and 400

                    // icon colour
                    m_ColorTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
                    m_ColorTrack.AddKeyframe(80, 1.0f, InterpolationType.INTERP_Linear);     // 80
                    m_ColorTrack.AddKeyframe(400, 1.0f, InterpolationType.INTERP_Linear);    // 400
                    m_ColorTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_Linear);  // 480

                    m_RingAlphaTrack.AddKeyframe(0, 0.0f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(10, 0.5f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(80, 0.5f, InterpolationType.INTERP_Linear);
                    m_RingAlphaTrack.AddKeyframe(480, 0.0f, InterpolationType.INTERP_SmoothIn);

                    m_RingScaleTrack.AddKeyframe(0, 1.0f, InterpolationType.INTERP_Linear);
                    m_RingScaleTrack.AddKeyframe(480, 2.0f, InterpolationType.INTERP_SmoothOut);

                    // BTN_RING is made visible here and is also bound as the glow below, so the
                    // ring tracks animate it.
                    m_ButtonLayout.GetEntity("BTN_RING").SetVisible(true);

                    m_Background = m_ButtonLayout.GetEntity("BTN_OFF");
                    m_Fill = m_ButtonLayout.GetEntity("BTN_ON");
                    m_Glow = m_ButtonLayout.GetEntity("BTN_RING");

                    m_Fill.SetVisible(true);
                    m_Glow.SetVisible(true);

                    if (id.IndexOf("BTN_CANCEL") == 0)
                    {
                        m_Icon = m_ButtonLayout.GetEntity("ICON_CANCEL");
                        if (m_Icon != null && m_Icon.GetUserFlags() == 0 )
                        {
                            AbstractColoredEntity colText = m_Icon as AbstractColoredEntity;
                            if (colText != null)
                                m_IconColor = colText.GetColor();
                        }
                    }
                }
            }

            // Paints the starting state; on a first call for a plain button, every bound entity is
            // null, so nothing changes.
            UpdateEntities();
        }
    }
    #endregion Class LayoutButton
}
