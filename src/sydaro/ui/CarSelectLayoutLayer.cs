/*
 * Runs the car select screens (racer and cop), the car colour screen and the free-look screen as
 * one layout layer. It keeps an index into the selected career's car list, posts change events so
 * another layer loads the car model, and shows stat bars, a lock overlay and a spinning disc for
 * the chosen car. Car switching is a small state machine: a request posts an event and enters a
 * loading state, a loaded event ends it, and a request made during loading is replayed on the next
 * update. The colour screen keeps hue, saturation and value as integers, kept in step with three
 * sliders, and broadcasts the resulting colour on every change. Back, accept, colour and free-look
 * presses wait until no car load is pending; accept writes the choice to the progression manager
 * and saves.
 */
using bullet;
using general.math;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using cynovik.layout;
using sydaro;
using sydaro.car;
using sydaro.debug;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.tips;
using sydaro.ui;
using tallavo;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace sydaro.ui
{
	/// <summary>
	/// Serves several screens from one instance: each Screen value has its own layout in m_Layouts,
	/// and most methods branch on GetCurrentScreen() to act on the right one.
	/// </summary>
	public class CarSelectLayoutLayer : LayoutLayer
	{
		/// <summary>
		/// NONE means idle. NORMAL means one load request is in flight. AUTO_NEXT means the player
		/// picked another car while that load was running. RELOAD tells OnLayoutUpdate to request
		/// the current car again.
		/// </summary>
		private enum CarSwitchState
		{
			CAR_SWITCH_NONE,
			CAR_SWITCH_NORMAL,
			CAR_SWITCH_AUTO_NEXT,
			CAR_SWITCH_RELOAD
		}

		/// <summary>
		/// Reference index for "unsaved change" checks on back, and the car that OnTransitionIn
		/// switches to when m_SwapToUnlockedCar is set. OnHomePressed and OnCarBackConfirm restore
		/// it.
		/// </summary>
		private int m_InitialCarDescriptionIndex;

		/// <summary>
		/// Index of the car whose load was last requested. When a loaded event arrives it is
		/// compared with m_CurrentCarDescriptionIndex to decide whether another load is needed.
		/// </summary>
		private int m_LoadingCarDescriptionIndex;

		/// <summary>
		/// Index of the car shown in the UI, kept within 0..m_MaximumCarDescriptionIndex-1 by the
		/// next/previous wrap logic.
		/// </summary>
		private int m_CurrentCarDescriptionIndex;

		/// <summary>
		/// Set to the car list count and used as the wrap bound in next/previous. A non-empty list
		/// is assumed, because the modulo in OnNextCarPressed divides by it.
		/// </summary>
		private int m_MaximumCarDescriptionIndex;

		private CarSelectLayoutLayer.CarSwitchState m_CarSwitchState;

		private bool m_ShowUI;

		/// <summary>
		/// Whether the shown car is still locked for this profile. It gates accept and colour
		/// editing, and it drives the lock overlay and the accept button state.
		/// </summary>
		private bool m_CurrentCarLocked;

		/// <summary>
		/// Lock state before the latest PlayerCarChanged. UpdateLockedState fades the overlay only
		/// when this differs from m_CurrentCarLocked.
		/// </summary>
		private bool m_PreviousCarLocked;

		/// <summary>
		/// True for the cop career. It selects cop or racer change events, the career used for
		/// points, and which screen's accept button is tracked.
		/// </summary>
		private bool m_IsCop;

		/// <summary>
		/// Hue runs 0..360; saturation and value run 0..100. These match the scale factors used
		/// when converting slider positions to and from integers.
		/// </summary>
		private int m_Hue;

		private int m_Sat;

		private int m_Value;

		private int m_Red;

		private int m_Green;

		private int m_Blue;

		/// <summary>
		/// False after a next press and true after a previous press. It is forwarded unchanged in
		/// the car-changed events.
		/// </summary>
		private bool m_NextCarPressed;

		/// <summary>
		/// Marks a pending exit. UpdateCurrentScreen acts on it once no car load is pending and
		/// then clears it, and while it is set ReturnFromDialog and OnTransitionIn hide the UI.
		/// </summary>
		private bool m_BackButtonPressed;

		private Slider m_HueSlider;

		private Slider m_SatSlider;

		private Slider m_ValueSlider;

		/// <summary>
		/// The colour stored for the car when the colour screen was entered. Back compares against
		/// it by ARGB to decide whether to ask about unsaved changes, and OnCarColorBackConfirm
		/// restores it.
		/// </summary>
		private cynovik.Color m_InitialCarColour;

		private cynovik.Color m_CurrentCarColour;

		private List<CarDescriptionComponent> m_CarDescriptions;

		/// <summary>
		/// Interpolated stat bar fill values. Their targets are stat/10, they are advanced in
		/// UpdateCurrentScreen, and they are pushed to the bar sub layouts each frame.
		/// </summary>
		private InterpolatorFloat m_AccBarValue;

		private InterpolatorFloat m_HdlBarValue;

		private InterpolatorFloat m_SpdBarValue;

		/// <summary>
		/// Shared rotation for both discs. OnLayoutUpdate restarts it from 0 to -360 degrees (in
		/// radians) whenever it finishes, so the disc spins continuously.
		/// </summary>
		private InterpolatorFloat m_DiscAngle;

		/// <summary>
		/// The stars layer of the cop disc turns 5 times as fast as the disc background, and the
		/// numbers layer of the racer disc turns 3 times as fast.
		/// </summary>
		private float m_DiscStarsMultiplier;

		private float m_DiscNumbersMultiplier;

		/// <summary>
		/// Set in the constructor when newly unlocked cars point to a different car than the saved
		/// one. OnTransitionIn consumes it once to switch to that car and save it.
		/// </summary>
		private bool m_SwapToUnlockedCar;

		/// <summary>
		/// Accept button of the active career's select screen, set in
		/// InitializeInputCallbacksOnLayouts. UpdateLockedState dereferences it, so input callbacks
		/// must be set up before any car change.
		/// </summary>
		private LayoutButton m_AcceptButton;

		private LayoutButton m_CarColourButton;

		/// <summary>
		/// Icon entities inside the tracked accept button. Only the tick icon is applied back onto
		/// the button, in UpdateLockedState.
		/// </summary>
		private cynovik.layout.Entity m_StoreIcon;

		private cynovik.layout.Entity m_TickIcon;

		/// <summary>
		/// Source for random colours. Next(361) and Next(101) give hue 0..360 and saturation or
		/// value 0..100, both inclusive.
		/// </summary>
		private Random m_Random;

		/// <summary>
		/// Reads the selected career, its car list and the saved car, then decides which car to
		/// show first and whether to switch to a newly unlocked car when the screen appears.
		/// </summary>
		public CarSelectLayoutLayer(int initialScreen) : base(initialScreen)
		{
			this.m_InitialCarDescriptionIndex = 0;
			this.m_LoadingCarDescriptionIndex = 0;
			this.m_CurrentCarDescriptionIndex = 0;
			this.m_MaximumCarDescriptionIndex = 0;
			this.m_IsCop = false;
			this.m_Random = new Random();
			this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE;
			this.m_HueSlider = new Slider();
			this.m_SatSlider = new Slider();
			this.m_ValueSlider = new Slider();
			this.m_Hue = 0;
			this.m_Value = 0;
			this.m_Sat = 0;
			this.m_Red = 0;
			this.m_Green = 0;
			this.m_Blue = 0;
			this.m_InitialCarColour = cynovik.Color.WHITE;
			this.m_CurrentCarColour = cynovik.Color.WHITE;
			this.m_CarDescriptions = new System.Collections.Generic.List<sydaro.car.CarDescriptionComponent>();
			this.m_CurrentCarLocked = false;
			this.m_NextCarPressed = false;
			this.m_BackButtonPressed = false;
			this.m_PreviousCarLocked = false;
			this.m_ShowUI = false;
			this.m_AccBarValue = new InterpolatorFloat(0f);
			this.m_HdlBarValue = new InterpolatorFloat(0f);
			this.m_SpdBarValue = new InterpolatorFloat(0f);
			this.m_DiscAngle = new InterpolatorFloat(0f);
			this.m_DiscStarsMultiplier = 5f;
			this.m_DiscNumbersMultiplier = 3f;
			this.m_SwapToUnlockedCar = false;
			this.m_AcceptButton = null;
			this.m_CarColourButton = null;
			if (cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer() == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
			{
				this.m_IsCop = true;
			}
			sydaro.gamedata.CareerType.CareerType selectedCareer = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			this.m_CarDescriptions = cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescriptions(selectedCareer);
			string selectedCar = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCar(selectedCareer);
			// The saved car's position in this career's list becomes the starting index for the
			// current, loading and initial indices alike.
			this.m_CurrentCarDescriptionIndex = cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescriptionIndex(selectedCar, selectedCareer);
			this.m_MaximumCarDescriptionIndex = this.m_CarDescriptions.Count;
			this.m_LoadingCarDescriptionIndex = this.m_CurrentCarDescriptionIndex;
			this.m_InitialCarDescriptionIndex = this.m_CurrentCarDescriptionIndex;
			// When cars were newly unlocked, the loop keeps the last unlocked car in list order.
			// For example, with cars 0, 2 and 5 unlocked, the initial index becomes 5.
			if (cynovik.app.Application.GetApplication().GetProgressionManager().HasNewUnlocks(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Car))
			{
				for (int i = 0; i < this.m_CarDescriptions.Count; i++)
				{
					if (cynovik.app.Application.GetApplication().GetProgressionManager().IsCarUnlocked(this.m_CarDescriptions[i].GetID()))
					{
						this.m_InitialCarDescriptionIndex = i;
					}
				}
			}
			// Because the swap flag is decided before the visible-index override below, it can
			// stay set even when the shown car is then taken from the application's visible index.
			if (this.m_InitialCarDescriptionIndex != this.m_CurrentCarDescriptionIndex)
			{
				this.m_SwapToUnlockedCar = true;
			}
			// A visible index left by the locked-car accept path (or by other callers) is restored
			// only if it is within the list. OnBackPressed and OnAcceptPressed reset it to -1.
			if (cynovik.app.Application.GetApplication().GetVisibleCarIndex() >= 0 && cynovik.app.Application.GetApplication().GetVisibleCarIndex() < this.m_CarDescriptions.Count)
			{
				this.m_CurrentCarDescriptionIndex = cynovik.app.Application.GetApplication().GetVisibleCarIndex();
			}
			// Clearing the flag makes a later construction of this layer skip the unlocked-car
			// search unless new unlocks arrive in between.
			cynovik.app.Application.GetApplication().GetProgressionManager().ResetNewUnlocks();
			LayoutLayerFactory instance = LayoutLayerFactory.GetInstance();
			// When the factory's current stacked screen is this fixed id, the initial index is
			// aligned with the shown car, so back treats the shown car as unchanged and skips the
			// unsaved-car prompt.
			if (instance.GetCurrentScreenOnStack() == 59)
			{
				this.m_InitialCarDescriptionIndex = this.m_CurrentCarDescriptionIndex;
			}
		}

		/// <summary>
		/// Always lets the base layer see the event first. It returns true only to swallow a
		/// pointer press on the colour screen that falls at or below the hue slider helper's top
		/// edge; otherwise it returns false.
		/// </summary>
		public override bool OnLayoutEvent(Event event_)
		{
			base.OnLayoutEvent(event_);
			if (this.GetEnabled())
			{
				// The colour-changed event that this layer posts itself is kept out of the slider
				// handling, so posting it does not run the sliders again.
				if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_COLOUR && event_.GetType() != (int)sydaro.GameEvent.GameEvent.UI_RACER_CAR_COLOR_CHANGED)
				{
					this.m_HueSlider.OnEvent(event_);
					this.m_ValueSlider.OnEvent(event_);
					this.m_SatSlider.OnEvent(event_);
					// Positions are truncated to integers. For example, a hue slider at 0.5 gives
					// hue 180, and a saturation slider at 0.333 gives 33.
					int sliderHue = (int)(this.m_HueSlider.GetNormalisedPosition() * 360f);
					int sliderSat = (int)(this.m_SatSlider.GetNormalisedPosition() * 100f);
					int sliderValue = (int)(this.m_ValueSlider.GetNormalisedPosition() * 100f);
					// The colour is rebuilt and broadcast only when a truncated component changes,
					// so slider movement within one integer step posts nothing.
					if (sliderHue != this.m_Hue || sliderSat != this.m_Sat || sliderValue != this.m_Value)
					{
						this.m_Hue = sliderHue;
						this.m_Sat = sliderSat;
						this.m_Value = sliderValue;
						this.UpdateSliderToCarColour();
						LayoutLayerFactory.GetInstance().PostEvent(new RacerCarColourChanged(this.m_CurrentCarColour));
					}
					if (event_.GetType() == (int)Event.CoreEventType.POINTER_PRESS)
					{
						PointerPressEvent pointerPressEvent = event_ as PointerPressEvent;
						if (pointerPressEvent != null)
						{
							if (this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER") != null)
							{
								// The hue helper rectangle's top is resolved against the full
								// layer size. A press from that y downward counts as slider input
								// and is consumed.
								if ((float)pointerPressEvent.GetY() >= this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntityRect("HLP_H", 0f, 0f, (float)this.GetWidth(), (float)this.GetHeight()).Top)
								{
									return true;
								}
							}
						}
					}
				}
				// A model-loaded event ends the pending switch. If the player moved on while
				// loading (AUTO_NEXT) and the car that finished differs from the shown one, RELOAD
				// is set so OnLayoutUpdate requests the shown car. Example: at car 3 the player
				// requests 4 (loading = 4), then 5 during the load; when 4 finishes, 4 != 5 gives
				// RELOAD.
				if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.UI_PLAYER_COP_CAR_LOADED || event_.GetType() == (int)sydaro.GameEvent.GameEvent.UI_PLAYER_RACER_CAR_LOADED)
				{
					if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_AUTO_NEXT)
					{
						if (this.m_LoadingCarDescriptionIndex != this.m_CurrentCarDescriptionIndex)
						{
							this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_RELOAD;
						}
						else
						{
							this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE;
						}
					}
					else
					{
						this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE;
					}
				}
				// Swipes change cars only once the select screen has fully transitioned in. A left
				// swipe goes to the next car and a right swipe to the previous one.
				if (this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY)
				{
					if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP)
					{
						if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_LEFT_FINISHED)
						{
							this.OnNextCarPressed();
							new sydaro.sound.Sound("ui/unique/car_selection", default(btVector3), true);
						}
						else
						{
							if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.SWIPE_RIGHT_FINISHED)
							{
								this.OnPreviousCarPressed();
								new sydaro.sound.Sound("ui/unique/car_selection", default(btVector3), true);
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Advances the disc rotation, applies it to whichever disc sub layouts exist on the
		/// current screen, and replays a deferred car load. It always returns false.
		/// </summary>
		public override bool OnLayoutUpdate(Timestep timestep)
		{
			base.OnLayoutUpdate(timestep);
			if (this.m_DiscAngle.IsFinished())
			{
				// The rotation is restarted rather than wrapped, so the angle runs from 0 down to
				// -2π over 30000 time units, then starts again at 0.
				this.m_DiscAngle.Reset(0f, cynovik.math.math.radians(-360f), 30000, InterpolationType.INTERP_Linear);
			}
			this.m_DiscAngle.OnUpdate(timestep);
			Screen screen = (Screen)this.GetCurrentScreen();
			Layout layout = base.GetLayout((int)screen);
			SubLayout copDisc = layout.GetSubLayout("DISC_COP");
			if (copDisc != null)
			{
				Layout copDiscLayout = copDisc.GetLayout();
				// Animated entities are looked up in the current screen's container through the
				// sub layout's entity, because the angle is set on the animated wrapper made in
				// CreateAnimations.
				AnimatedEntity copDiscEntity = this.m_Layouts[this.GetCurrentScreen()].GetAnimatedEntity(copDiscLayout.GetEntity("DISC_STARS"));
				if (copDiscEntity != null)
				{
					copDiscEntity.SetAngle(this.m_DiscAngle.GetValue() * this.m_DiscStarsMultiplier);
				}
				copDiscEntity = this.m_Layouts[this.GetCurrentScreen()].GetAnimatedEntity(copDiscLayout.GetEntity("DISC_BG"));
				if (copDiscEntity != null)
				{
					copDiscEntity.SetAngle(this.m_DiscAngle.GetValue());
				}
			}
			SubLayout racerDisc = layout.GetSubLayout("DISC_RACER");
			if (racerDisc != null)
			{
				Layout racerDiscLayout = racerDisc.GetLayout();
				AnimatedEntity racerDiscEntity = this.m_Layouts[this.GetCurrentScreen()].GetAnimatedEntity(racerDiscLayout.GetEntity("DISC_NUMBERS"));
				if (racerDiscEntity != null)
				{
					racerDiscEntity.SetAngle(this.m_DiscAngle.GetValue() * this.m_DiscNumbersMultiplier);
				}
				racerDiscEntity = this.m_Layouts[this.GetCurrentScreen()].GetAnimatedEntity(racerDiscLayout.GetEntity("DISC_BG"));
				if (racerDiscEntity != null)
				{
					racerDiscEntity.SetAngle(this.m_DiscAngle.GetValue());
				}
			}
			// The state is reset to NONE before the call so that PlayerCarChanged takes its NONE
			// path. Forcing the change posts a new load event even though the index equals
			// m_CurrentCarDescriptionIndex.
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_RELOAD)
			{
				this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE;
				this.PlayerCarChanged(this.m_CurrentCarDescriptionIndex, true);
			}
			return false;
		}

		/// <summary>
		/// The colour gradients are drawn beneath the layout so the slider buttons and frames from
		/// base.OnDraw appear on top. The layout itself is drawn only while m_ShowUI is true.
		/// </summary>
		public override void OnDraw(SpriteGraphics sg)
		{
			if (this.GetEnabled() && this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_COLOUR)
			{
				int width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
				int height = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
				FloatRectangle entityRect = this.GetCurrentLayout().GetEntityRect("UI_COLOUR_SLIDER", 0f, 0f, (float)width, (float)height);
				// Each gradient strip uses vertex 0 of its fill entity as the top-left corner and
				// the entity's size, all resolved inside the UI_COLOUR_SLIDER rectangle on the
				// full view.
				this.DrawHueSlider(sg, this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_H").GetVertex(0).GetScreenX(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_H").GetVertex(0).GetScreenY(entityRect.Top, entityRect.Height), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_H").GetWidth(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_H").GetHeight(entityRect.Top, entityRect.Height), (int)this.m_HueSlider.GetType());
				this.DrawSatSlider(sg, this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_S").GetVertex(0).GetScreenX(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_S").GetVertex(0).GetScreenY(entityRect.Top, entityRect.Height), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_S").GetWidth(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_S").GetHeight(entityRect.Top, entityRect.Height), (int)this.m_SatSlider.GetType());
				this.DrawValueSlider(sg, this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_B").GetVertex(0).GetScreenX(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_B").GetVertex(0).GetScreenY(entityRect.Top, entityRect.Height), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_B").GetWidth(entityRect.Left, entityRect.Width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_FILL_B").GetHeight(entityRect.Top, entityRect.Height), (int)this.m_ValueSlider.GetType());
				// Flushes the batched gradient fills before the base layout draws.
				sg.Flush();
			}
			if (this.m_ShowUI)
			{
				base.OnDraw(sg);
			}
		}

		/// <summary>
		/// Prepares the arriving screen: on the select screens it shows the current or newly
		/// unlocked car; on the colour screen it loads the stored colour into the sliders; on
		/// free-look it applies career colours. It then posts the matching transition event.
		/// </summary>
		protected override void OnTransitionIn()
		{
			// The UI stays hidden only when returning from a dialog after back was confirmed, so
			// the screen does not reappear while it is leaving.
			this.m_ShowUI = (!this.IsDialogTransition() || !this.m_BackButtonPressed);
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP)
			{
				if (this.m_SwapToUnlockedCar)
				{
					// PlayerCarChanged runs before the index is updated, so it compares the
					// unlocked car against the old index and posts a load. The new car is then
					// stored as the selected car.
					this.PlayerCarChanged(this.m_InitialCarDescriptionIndex);
					this.m_CurrentCarDescriptionIndex = this.m_InitialCarDescriptionIndex;
					cynovik.app.Application.GetApplication().GetProgressionManager().SetSelectedCar(this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex].GetID());
					this.m_SwapToUnlockedCar = false;
				}
				else
				{
					this.PlayerCarChanged(this.m_CurrentCarDescriptionIndex);
				}
				float alphaFactor = 0f;
				if (this.m_CurrentCarLocked)
				{
					alphaFactor = 0f;
				}
				// The three lock overlay entities start at this alpha factor. Later fades come
				// from InitializeAnimations and UpdateLockedState.
				this.GetCurrentLayout().GetColoredEntity("LOCKED").SetAlphaFactor(alphaFactor);
				this.GetCurrentLayout().GetSubLayout("LOCKED_BG").GetLayout().SetAlphaFactor(alphaFactor);
				this.GetCurrentLayout().GetColoredEntity("TEXT_LOCKED").SetAlphaFactor(alphaFactor);
			}
			// The base transition runs after the car change and before the stats, title and font
			// set-up below.
			base.OnTransitionIn();
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP)
			{
				this.UpdateCarStats(this.m_CurrentCarDescriptionIndex);
				this.UpdateTitle("UI_TITLE_SELECT_CAR");
				AbstractText textEntity = this.GetCurrentLayout().GetTextEntity("TXT_SPD");
				if (textEntity != null)
				{
					// The default font is applied first so the bounding box measures the current
					// text. If the text is wider than 40 it is switched to the extra-small font;
					// for example, a width of 52 gives FONT_XSMALL_WHITE.
					string fontDescriptionId = "FONT_SMALL_ITALIC_WHITE";
					textEntity.SetFontDescriptionId(fontDescriptionId);
					float maxTextWidth = 40f;
					if (textEntity.GetTextBoundingBox().Width > maxTextWidth)
					{
						fontDescriptionId = "FONT_XSMALL_WHITE";
					}
					textEntity.SetFontDescriptionId(fontDescriptionId);
				}
				LayoutLayerFactory.GetInstance().PostEvent(new TransitionToCarSelectEvent());
				return;
			}
			// Setup runs only when arriving from another screen. If the previous screen was
			// already the colour screen, the edited HSV values and slider positions are kept.
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_COLOUR && LayoutLayerFactory.GetInstance().GetPreviousScreen() != (int)Screen.SCREEN_CAR_COLOUR)
			{
				int[] hsv = new int[3];
				this.m_InitialCarColour = cynovik.app.Application.GetApplication().GetProgressionManager().GetCarColor(this.GetCurrentCarDescription().GetID());
				// Hue, saturation and value are read as stored rather than derived from the RGB
				// colour, so the sliders come back exactly where they were saved.
				cynovik.app.Application.GetApplication().GetProgressionManager().GetCarColorHSV(this.GetCurrentCarDescription().GetID(), hsv);
				this.m_Hue = hsv[0];
				this.m_Sat = hsv[1];
				this.m_Value = hsv[2];
				this.m_CurrentCarColour = this.m_InitialCarColour;
				int width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
				this.m_HueSlider.SetHelperRectEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("HLP_H"));
				this.m_HueSlider.SetSliderButtonEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_H"));
				this.m_HueSlider.SetSliderType(Slider.SliderType.SLIDERTYPE_HORIZONTAL);
				// Each slider's travel spans from the original screen x of its button's vertex 0
				// to the x of its MAX marker's vertex 0, both measured against the view width.
				this.m_HueSlider.SetExtents(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_H").GetVertex(0).GetOriginalScreenX(0f, width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_H_MAX").GetVertex(0).GetOriginalScreenX(0f, width));
				// Positions are normalised by the same scales used in OnLayoutEvent; for example,
				// hue 90 gives 0.25 and saturation 40 gives 0.4.
				this.m_HueSlider.SetNormalisedPosition((float)this.m_Hue / 360f);
				this.m_SatSlider.SetHelperRectEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("HLP_S"));
				this.m_SatSlider.SetSliderButtonEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_S"));
				this.m_SatSlider.SetSliderType(Slider.SliderType.SLIDERTYPE_HORIZONTAL);
				this.m_SatSlider.SetExtents(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_S").GetVertex(0).GetOriginalScreenX(0f, width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_S_MAX").GetVertex(0).GetOriginalScreenX(0f, width));
				this.m_SatSlider.SetNormalisedPosition((float)this.m_Sat / 100f);
				this.m_ValueSlider.SetHelperRectEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("HLP_B"));
				this.m_ValueSlider.SetSliderButtonEntity(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_B"));
				this.m_ValueSlider.SetSliderType(Slider.SliderType.SLIDERTYPE_HORIZONTAL);
				this.m_ValueSlider.SetExtents(this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_SLIDER_B").GetVertex(0).GetOriginalScreenX(0f, width), this.GetCurrentLayout().GetSubLayout("UI_COLOUR_SLIDER").GetLayout().GetEntity("COLOUR_B_MAX").GetVertex(0).GetOriginalScreenX(0f, width));
				this.m_ValueSlider.SetNormalisedPosition((float)this.m_Value / 100f);
				this.UpdateTitle("UI_TITLE_CAR_COLOUR");
				LayoutLayerFactory.GetInstance().PostEvent(new TransitionToFreelookEvent());
				return;
			}
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_FREELOOK)
			{
				this.UpdateColourForCareer(this.m_IsCop);
				LayoutLayerFactory.GetInstance().PostEvent(new TransitionToFreelookEvent());
			}
		}

		/// <summary>
		/// Leaving free-look posts the matching event after the base transition, so the listener
		/// that handled the enter event receives the exit.
		/// </summary>
		protected override void OnTransitionOut()
		{
			base.OnTransitionOut();
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_FREELOOK)
			{
				LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromFreelookEvent());
			}
		}

		/// <summary>
		/// Shared animation set-up for both car select screens: bottom-right buttons, stat bars and
		/// backgrounds, texts, the model name and the lock overlay. The racer disc is added only
		/// for the racer screen key.
		/// </summary>
		private void CreateAnimationsForScreenCarSelectRacer(Layout layout, int itKey, ref FloatRectangle rect)
		{
			// Each group of buttons is added only if its sub layout exists in this screen's
			// layout. The cop layout has no colour button, and the racer layout does.
			if (layout.GetSubLayout("UI_BUTTON_CAR_SELECT_COP") != null)
			{
				string layoutName = "UI_BUTTON_CAR_SELECT_COP";
				this.AddBottomRightPageButton(layoutName, "BTN_FREELOOK", rect, itKey);
				this.AddBottomRightPageButton(layoutName, "BTN_OK", rect, itKey);
			}
			if (layout.GetSubLayout("UI_BUTTON_CAR_SELECT_RACER") != null)
			{
				string layoutName = "UI_BUTTON_CAR_SELECT_RACER";
				this.AddBottomRightPageButton(layoutName, "BTN_CAR_COLOUR", rect, itKey);
				this.AddBottomRightPageButton(layoutName, "BTN_FREELOOK", rect, itKey);
				this.AddBottomRightPageButton(layoutName, "BTN_OK", rect, itKey);
			}
			this.CreateAnimatedEntity(layout.GetEntity("BAR_ACC"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("BAR_HDL"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("BAR_SPD"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("UI_CAR_STATS_BAR_BG_1"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("UI_CAR_STATS_BAR_BG_2"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("UI_CAR_STATS_BAR_BG_3"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("UI_CAR_SELECT_STATS_BG"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("TXT_SPD"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("TXT_HDL"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("TXT_ACC"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("UI_CAR_TXT_BRANDS_MODEL"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("LOCKED"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("LOCKED_BG"), rect, itKey);
			this.CreateAnimatedEntity(layout.GetEntity("TEXT_LOCKED"), rect, itKey);
			if (itKey == (int)Screen.SCREEN_CAR_SELECT_RACER)
			{
				this.CreateAnimatedEntity(layout.GetEntity("DISC_RACER"), rect, itKey);
				SubLayout subLayout = layout.GetSubLayout("DISC_RACER");
				this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_NUMBERS"), rect, itKey);
				this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_LOGO"), rect, itKey);
				this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_BG"), rect, itKey);
				this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("UI_DISC_BG"), rect, itKey);
			}
		}

		/// <summary>
		/// Creates animated wrappers for every entity that InitializeAnimations or OnLayoutUpdate
		/// later moves, per screen, against a full-view rectangle. Free-look gets none.
		/// </summary>
		protected override void CreateAnimations()
		{
			base.CreateAnimations();
			float width = (float)cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
			float height = (float)cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
			FloatRectangle rect = new FloatRectangle(0f, 0f, width, height);
			foreach (KeyValuePair<int, LayoutContainer> current in this.m_Layouts)
			{
				Layout layout = current.Value.GetLayout();
				switch (current.Key)
				{
				// The cop screen adds its own disc layers first and then reuses the common
				// select-screen set.
				case (int)Screen.SCREEN_CAR_SELECT_COP:
				{
					this.CreateAnimatedEntity(layout.GetEntity("DISC_COP"), rect, current.Key);
					SubLayout subLayout = layout.GetSubLayout("DISC_COP");
					this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_STARS"), rect, current.Key);
					this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_LOGO"), rect, current.Key);
					this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("DISC_BG"), rect, current.Key);
					this.CreateAnimatedEntity(subLayout.GetLayout().GetEntity("UI_DISC_BG"), rect, current.Key);
					this.CreateAnimationsForScreenCarSelectRacer(layout, current.Key, ref rect);
					break;
				}
				case (int)Screen.SCREEN_CAR_SELECT_RACER:
					this.CreateAnimationsForScreenCarSelectRacer(layout, current.Key, ref rect);
					break;
				case (int)Screen.SCREEN_FREELOOK:
					break;
				case (int)Screen.SCREEN_CAR_COLOUR:
				{
					if (layout.GetSubLayout("UI_BUTTON_CAR_COLOUR") != null)
					{
						string layoutName = "UI_BUTTON_CAR_COLOUR";
						this.AddBottomRightPageButton(layoutName, "BTN_RANDOM", rect, current.Key);
						this.AddBottomRightPageButton(layoutName, "BTN_OK", rect, current.Key);
					}
					this.CreateAnimatedEntity(layout.GetEntity("UI_COLOUR_SLIDER"), rect, current.Key);
					this.CreateAnimatedEntity(layout.GetEntity("DISC_RACER"), rect, current.Key);
					SubLayout racerDisc = layout.GetSubLayout("DISC_RACER");
					this.CreateAnimatedEntity(racerDisc.GetLayout().GetEntity("DISC_NUMBERS"), rect, current.Key);
					this.CreateAnimatedEntity(racerDisc.GetLayout().GetEntity("DISC_LOGO"), rect, current.Key);
					this.CreateAnimatedEntity(racerDisc.GetLayout().GetEntity("DISC_BG"), rect, current.Key);
					this.CreateAnimatedEntity(racerDisc.GetLayout().GetEntity("UI_DISC_BG"), rect, current.Key);
					break;
				}
				}
			}
		}

		/// <summary>
		/// Chooses the enter or exit motion for each entity. Defaults are slide from the bottom
		/// with fade-in and no duration; on transition out this flips to slide to the bottom with
		/// fade-out over 0.4. Nothing is animated while the UI is hidden.
		/// </summary>
		protected override void InitializeAnimations()
		{
			base.InitializeAnimations();
			if (this.m_ShowUI)
			{
				ScreenState screenState = (ScreenState)this.GetCurrentScreenState();
				TransitionType transitionType = TransitionType.FROM_BOTTOM;
				TransitionFlags transitionFlags = TransitionFlags.ALPHA_FADEIN;
				float duration = 0f;
				Layout currentLayout = this.GetCurrentLayout();
				this.InitializeCommonAnimations(true, screenState, 0.4f);
				if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
				{
					transitionFlags = TransitionFlags.ALPHA_FADEOUT;
					transitionType = TransitionType.TO_BOTTOM;
					duration = 0.4f;
				}
				switch (this.GetCurrentScreen())
				{
				// Disc entities slide horizontally, while the stat panel uses the default vertical
				// motion.
				case (int)Screen.SCREEN_CAR_SELECT_COP:
					if (screenState == ScreenState.SCREENSTATE_TRANSITIONIN)
					{
						this.AnimateEntity(currentLayout.GetEntity("DISC_COP"), TransitionType.FROM_LEFT, TransitionFlags.ALPHA_FADEIN, 0f);
					}
					else
					{
						if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
						{
							this.AnimateEntity(currentLayout.GetEntity("DISC_COP"), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0f);
						}
					}
					this.AnimateEntity(currentLayout.GetEntity("BAR_ACC"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("BAR_HDL"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("BAR_SPD"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_1"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_2"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_3"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_SELECT_STATS_BG"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_SPD"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_HDL"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_ACC"), transitionType, transitionFlags, 0f);
					// The lock overlay fades in place with the screen only when the shown car is
					// locked; otherwise it keeps whatever alpha it has.
					if (this.m_CurrentCarLocked)
					{
						this.AnimateEntity(currentLayout.GetEntity("LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
						this.AnimateEntity(currentLayout.GetEntity("LOCKED_BG"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
						this.AnimateEntity(currentLayout.GetEntity("TEXT_LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
					}
					transitionType = TransitionType.FROM_LEFT;
					if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
					{
						transitionType = TransitionType.TO_LEFT;
						// On exit the bar targets drop to 0 over 500, so the bars empty while the
						// screen leaves.
						this.m_AccBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
						this.m_HdlBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
						this.m_SpdBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
					}
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_TXT_BRANDS_MODEL"), transitionType, transitionFlags, 0f);
					break;
				case (int)Screen.SCREEN_CAR_SELECT_RACER:
					this.AnimateEntity(currentLayout.GetEntity("BAR_ACC"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("BAR_HDL"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("BAR_SPD"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_1"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_2"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_STATS_BAR_BG_3"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_SELECT_STATS_BG"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_SPD"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_HDL"), transitionType, transitionFlags, 0f);
					this.AnimateEntity(currentLayout.GetEntity("TXT_ACC"), transitionType, transitionFlags, 0f);
					if (this.m_CurrentCarLocked)
					{
						this.AnimateEntity(currentLayout.GetEntity("LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
						this.AnimateEntity(currentLayout.GetEntity("LOCKED_BG"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
						this.AnimateEntity(currentLayout.GetEntity("TEXT_LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
					}
					transitionType = TransitionType.FROM_LEFT;
					if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
					{
						transitionType = TransitionType.TO_LEFT;
						this.m_AccBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
						this.m_HdlBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
						this.m_SpdBarValue.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
					}
					this.AnimateEntity(currentLayout.GetEntity("UI_CAR_TXT_BRANDS_MODEL"), transitionType, transitionFlags, 0f);
					if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER)
					{
						if (screenState == ScreenState.SCREENSTATE_TRANSITIONIN)
						{
							this.AnimateEntity(currentLayout.GetEntity("DISC_RACER"), TransitionType.FROM_LEFT, TransitionFlags.ALPHA_FADEIN, 0f);
						}
						else
						{
							if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
							{
								this.AnimateEntity(currentLayout.GetEntity("DISC_RACER"), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0f);
							}
						}
					}
					break;
				case (int)Screen.SCREEN_CAR_COLOUR:
					transitionType = TransitionType.FROM_BOTTOM;
					if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
					{
						transitionType = TransitionType.TO_BOTTOM;
					}
					// Only the slider panel uses the 0.4 duration. It is 0 on entry and 0.4 on
					// exit.
					this.AnimateEntity(currentLayout.GetEntity("UI_COLOUR_SLIDER"), transitionType, transitionFlags, duration);
					if (screenState == ScreenState.SCREENSTATE_TRANSITIONIN)
					{
						this.AnimateEntity(currentLayout.GetEntity("DISC_RACER"), TransitionType.FROM_LEFT, TransitionFlags.ALPHA_FADEIN, 0f);
					}
					else
					{
						if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
						{
							this.AnimateEntity(currentLayout.GetEntity("DISC_RACER"), TransitionType.TO_LEFT, TransitionFlags.ALPHA_FADEOUT, 0f);
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Binds buttons for all four screens up front, each to a sub layout that is cloned before
		/// its button is created. Only the accept button of the active career is kept in
		/// m_AcceptButton, together with its icons.
		/// </summary>
		protected override void InitializeInputCallbacksOnLayouts()
		{
			SubLayout subLayout = this.GetLayout((int)Screen.SCREEN_CAR_SELECT_RACER).GetSubLayout("UI_BUTTON_BACK");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(this.OnBackPressed), sydaro.sound.SoundLoader.GetUISoundBack()));
			}
			subLayout = this.GetLayout((int)Screen.SCREEN_CAR_SELECT_RACER).GetSubLayout("UI_BUTTON_CAR_SELECT_RACER");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				LayoutButton layoutButton = new LayoutButton(subLayout.GetLayout(), "BTN_OK", new LayoutButtonTapCallback(this.OnAcceptPressed), sydaro.sound.SoundLoader.GetUISoundSelect());
				// Both select screens get an accept button, but lock state updates go to the one
				// matching the career, because UpdateLockedState works through this reference.
				if (!this.m_IsCop)
				{
					this.m_AcceptButton = layoutButton;
					this.m_StoreIcon = subLayout.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetEntity("ICON_STORE");
					this.m_TickIcon = subLayout.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetEntity("ICON_OK");
				}
				this.AddButton(layoutButton);
				// Only the racer layout has a colour button, so m_CarColourButton refers to the
				// racer screen's button whatever the career is.
				this.m_CarColourButton = new LayoutButton(subLayout.GetLayout(), "BTN_CAR_COLOUR", new LayoutButtonTapCallback(this.OnCarColourPressed), sydaro.sound.SoundLoader.GetUISoundSelect());
				this.AddButton(this.m_CarColourButton);
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_FREELOOK", new LayoutButtonTapCallback(this.OnFreelookPressed), sydaro.sound.SoundLoader.GetUISoundCamera()));
			}
			// Invisible helper areas on each side of the screen act as previous and next buttons,
			// in addition to the swipe handling in OnLayoutEvent.
			this.AddButton(new LayoutButton(this.GetLayout((int)Screen.SCREEN_CAR_SELECT_RACER), "HLP_LEFT", new LayoutButtonTapCallback(this.OnPreviousCarPressed), "ui/unique/car_selection"));
			this.AddButton(new LayoutButton(this.GetLayout((int)Screen.SCREEN_CAR_SELECT_RACER), "HLP_RIGHT", new LayoutButtonTapCallback(this.OnNextCarPressed), "ui/unique/car_selection"));
			subLayout = this.GetLayout((int)Screen.SCREEN_CAR_SELECT_COP).GetSubLayout("UI_BUTTON_BACK");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(this.OnBackPressed), sydaro.sound.SoundLoader.GetUISoundBack()));
			}
			subLayout = this.GetLayout((int)Screen.SCREEN_CAR_SELECT_COP).GetSubLayout("UI_BUTTON_CAR_SELECT_COP");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				LayoutButton layoutButton = new LayoutButton(subLayout.GetLayout(), "BTN_OK", new LayoutButtonTapCallback(this.OnAcceptPressed), sydaro.sound.SoundLoader.GetUISoundSelect());
				if (this.m_IsCop)
				{
					this.m_AcceptButton = layoutButton;
					this.m_StoreIcon = subLayout.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetEntity("ICON_STORE");
					this.m_TickIcon = subLayout.GetLayout().GetSubLayout("BTN_OK").GetLayout().GetEntity("ICON_OK");
				}
				this.AddButton(layoutButton);
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_FREELOOK", new LayoutButtonTapCallback(this.OnFreelookPressed), sydaro.sound.SoundLoader.GetUISoundCamera()));
			}
			this.AddButton(new LayoutButton(this.GetLayout((int)Screen.SCREEN_CAR_SELECT_COP), "HLP_LEFT", new LayoutButtonTapCallback(this.OnPreviousCarPressed), "ui/unique/car_selection"));
			this.AddButton(new LayoutButton(this.GetLayout((int)Screen.SCREEN_CAR_SELECT_COP), "HLP_RIGHT", new LayoutButtonTapCallback(this.OnNextCarPressed), "ui/unique/car_selection"));
			subLayout = this.GetLayout((int)Screen.SCREEN_CAR_COLOUR).GetSubLayout("UI_BUTTON_BACK");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				// The colour screen's back button plays the popup sound, because leaving with
				// unsaved edits may open a dialog.
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(this.OnBackPressed), sydaro.sound.SoundLoader.GetUISoundPopup()));
			}
			subLayout = this.GetLayout((int)Screen.SCREEN_CAR_COLOUR).GetSubLayout("UI_BUTTON_CAR_COLOUR");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_RANDOM", new LayoutButtonTapCallback(this.OnRandomColourPressed), sydaro.sound.SoundLoader.GetUISoundToggle()));
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_OK", new LayoutButtonTapCallback(this.OnAcceptPressed), sydaro.sound.SoundLoader.GetUISoundSelect()));
			}
			subLayout = this.GetLayout((int)Screen.SCREEN_FREELOOK).GetSubLayout("UI_BUTTON_BACK");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				this.AddButton(new LayoutButton(subLayout.GetLayout(), "BTN_BACK", new LayoutButtonTapCallback(this.OnBackPressed), sydaro.sound.SoundLoader.GetUISoundBack()));
			}
		}

		/// <summary>
		/// Advances the stat bars each frame and drives the screen state. TRANSITIONIN moves to
		/// DISPLAY once animations end. In DISPLAY a pending back leaves only when no car load is
		/// in flight. TRANSITIONOUT completes only after loads have settled and animations end.
		/// </summary>
		protected override void UpdateCurrentScreen(Timestep timestep)
		{
			int currentScreenState = this.GetCurrentScreenState();
			this.m_AccBarValue.OnUpdate(timestep);
			this.m_HdlBarValue.OnUpdate(timestep);
			this.m_SpdBarValue.OnUpdate(timestep);
			if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER)
			{
				// Bar sub layouts exist only on the select screens, so bar values are pushed only
				// there; the interpolators still run on every screen.
				this.UpdateCarStatBars();
			}
			if (currentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONIN)
			{
				if (!this.IsTransitioning())
				{
					this.TransitionToScreenState((int)ScreenState.SCREENSTATE_DISPLAY);
				}
			}
			else
			{
				if (currentScreenState == (int)ScreenState.SCREENSTATE_DISPLAY)
				{
					if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE && this.m_BackButtonPressed)
					{
						this.TransitionToScreen(this.GetBackButtonScreen());
						// The flag is cleared after the transition starts, so one press leaves
						// only once.
						this.m_BackButtonPressed = false;
					}
				}
				else
				{
					if (currentScreenState == (int)ScreenState.SCREENSTATE_TRANSITIONOUT && this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE && !this.IsTransitioning())
					{
						this.ScreenTransition();
					}
				}
			}
			this.UpdateFade();
		}

		protected override void OnPointerPress(PointerPressEvent e)
		{
		}

		protected override void OnPointerMove(PointerMoveEvent e)
		{
		}

		protected override void OnPointerRelease(PointerReleaseEvent e)
		{
		}

		/// <summary>
		/// If a dialog closed because back was confirmed, the UI stays hidden while the layer
		/// leaves.
		/// </summary>
		public override void ReturnFromDialog()
		{
			base.ReturnFromDialog();
			if (this.m_BackButtonPressed)
			{
				this.m_ShowUI = false;
			}
		}

		/// <summary>
		/// Queues first-visit tips once the screen has arrived. The racer screen may queue both the
		/// general car select tip and the racer tip; the cop screen queues only the general one.
		/// </summary>
		protected override void OnFinishedTransitionIn()
		{
			int currentScreen = this.GetCurrentScreen();
			switch (currentScreen)
			{
			case (int)Screen.SCREEN_CAR_SELECT_COP:
				if (sydaro.tips.PopUpTipManager.GetInstance().carSelectScreen.ShouldCheck())
				{
					sydaro.tips.PopUpTipManager.GetInstance().carSelectScreen.Enqueue();
					return;
				}
				break;
			case (int)Screen.SCREEN_CAR_SELECT_RACER:
				if (sydaro.tips.PopUpTipManager.GetInstance().carSelectScreen.ShouldCheck())
				{
					sydaro.tips.PopUpTipManager.GetInstance().carSelectScreen.Enqueue();
				}
				if (sydaro.tips.PopUpTipManager.GetInstance().carSelectScreenRacer.ShouldCheck())
				{
					sydaro.tips.PopUpTipManager.GetInstance().carSelectScreenRacer.Enqueue();
					return;
				}
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Returns true when the press is handled and false while a car load is pending or an exit
		/// is already under way. On the select and colour screens, unsaved changes open a confirm
		/// dialog; otherwise the exit flag is set for UpdateCurrentScreen.
		/// </summary>
		private bool OnBackPressed()
		{
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE && !this.m_BackButtonPressed)
			{
				if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP)
				{
					// Clears the remembered visible car so the next construction starts from the
					// saved car.
					cynovik.app.Application.GetApplication().SetVisibleCarIndex(-1);
					// A different car counts as unsaved even if it is locked. Confirming restores
					// the initial car through OnCarBackConfirm.
					if (this.m_InitialCarDescriptionIndex != this.m_CurrentCarDescriptionIndex)
					{
						DialogOptions optionsIn = new DialogOptions(TextManager.GetInstance().GetString("UI_UNSAVED_CAR_PROMPT"));
						optionsIn.SetConfirmCallback(new DialogCallback(this.OnCarBackConfirm));
						optionsIn.SetDeclineCallback(new DialogCallback(this.OnBackDecline));
						this.TransitionToDialog(optionsIn);
					}
					else
					{
						this.m_BackButtonPressed = true;
						LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromCarSelectEvent());
					}
				}
				else
				{
					if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_COLOUR)
					{
						// Colours are compared as packed ARGB values, so any changed component
						// triggers the prompt.
						if (this.m_CurrentCarColour.GetARGB() != this.m_InitialCarColour.GetARGB())
						{
							DialogOptions optionsIn = new DialogOptions(TextManager.GetInstance().GetString("UI_UNSAVED_COLOR_PROMPT"));
							optionsIn.SetConfirmCallback(new DialogCallback(this.OnCarColorBackConfirm));
							optionsIn.SetDeclineCallback(new DialogCallback(this.OnBackDecline));
							this.TransitionToDialog(optionsIn);
						}
						else
						{
							LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromFreelookEvent());
							this.m_BackButtonPressed = true;
						}
					}
					else
					{
						if (this.GetCurrentScreen() == (int)Screen.SCREEN_FREELOOK)
						{
							this.m_BackButtonPressed = true;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Ignored while a load is pending. Otherwise it restores the initial car, clears the
		/// unfinished-event flag and goes to the main menu.
		/// </summary>
		private bool OnHomePressed()
		{
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE)
			{
				cynovik.app.Application.GetApplication().SetVisibleCarIndex(-1);
				this.PlayerCarChanged(this.m_InitialCarDescriptionIndex);
				cynovik.app.Application.GetApplication().GetProgressionManager().SetHasUnfinishedEvent(false);
				this.TransitionToScreen((int)Screen.SCREEN_MAINMENU);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true whenever no load is pending. An unlocked car (or one unlocked by the cheat)
		/// is stored and saved; a locked car outside trial mode opens a prompt showing how many
		/// points are still needed.
		/// </summary>
		private bool OnAcceptPressed()
		{
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE)
			{
				if (!this.m_CurrentCarLocked || Cheats.EverythingUnlocked())
				{
					if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_RACER || this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_SELECT_COP)
					{
						// The bounds check keeps a bad index from reaching the list; in that case
						// nothing is stored, but the save below still runs.
						if (this.m_CurrentCarDescriptionIndex >= 0 && this.m_CurrentCarDescriptionIndex < this.m_CarDescriptions.Count)
						{
							cynovik.app.Application.GetApplication().GetProgressionManager().SetSelectedCar(this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex].GetID());
						}
						// In trial mode accepting a car starts the first race directly instead of
						// returning to the previous screen.
						if (SYDARO.TrialMode)
						{
							this.LoadRace();
						}
						else
						{
							LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromCarSelectEvent());
							cynovik.app.Application.GetApplication().SetVisibleCarIndex(-1);
							this.TransitionToScreen(this.GetBackButtonScreen());
						}
					}
					else
					{
						if (this.GetCurrentScreen() == (int)Screen.SCREEN_CAR_COLOUR)
						{
							string iD = this.GetCurrentCarDescription().GetID();
							ProgressionManager progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
							// The stored and edited colours are compared as packed ABGR values.
							// The event code is logged only when the colour actually changed and
							// only outside trial mode.
							if (progressionManager.GetCarColor(iD).GetABGR() != this.m_CurrentCarColour.GetABGR() && !SYDARO.TrialMode)
							{
								cynovik.ipsp.IPSP.GetIPSP().LogEAServer(1090);
							}
							progressionManager.SetCarColor(iD, this.m_CurrentCarColour);
							// The HSV triple is saved together with the RGB colour so
							// OnTransitionIn can restore the exact slider positions.
							progressionManager.SetCarColorHSV(iD, this.m_Hue, this.m_Sat, this.m_Value);
							LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromFreelookEvent());
							this.TransitionToScreen(this.GetBackButtonScreen());
						}
					}
					cynovik.app.Application.GetApplication().GetSaveGame().Save();
				}
				else
				{
					if (this.m_CurrentCarLocked)
					{
						if (SYDARO.TrialMode)
						{
							return false;
						}
						// The shown locked car is remembered so that a newly built layer opens on
						// it again, through the range check in the constructor.
						cynovik.app.Application.GetApplication().SetVisibleCarIndex(this.m_CurrentCarDescriptionIndex);
						sydaro.gamedata.CareerType.CareerType type = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
						if (!this.m_IsCop)
						{
							type = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
						}
						int num = (int)cynovik.app.Application.GetApplication().GetProgressionManager().GetCareerPoints(type);
						RankDescriptionComponent rankDescription = cynovik.app.Application.GetApplication().GetGameDescription().GetRankDescription(this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex].GetRequiredRankID());
						string rankTitle = rankDescription.GetRankTitle();
						string arg = TextManager.GetInstance().GetString(this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex].GetManufacturer()) + " " + TextManager.GetInstance().GetString(this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex].GetModel());
						// The shortfall is the absolute difference between the rank's required
						// points and the career's points. For example, 5000 required and 3200
						// earned shows 1800.
						string text = Format_.Format(TextManager.GetInstance().GetString("UI_PURCHASE_BOUNTY_PROMPT"), LocaleUtilities.GetBountyString((int)System.Math.Abs((float)(rankDescription.GetCareerPointsRequired() - num))), arg);
						DialogOptions optionsIn = new DialogOptions(text);
						optionsIn.SetConfirmCallback(new DialogCallback(this.OnTempStorePressed));
						optionsIn.SetDeclineCallback(new DialogCallback(this.OnDialogDecline));
						this.TransitionToDialog(optionsIn);
					}
				}
				return true;
			}
			return false;
		}

		private void OnTempStorePressed()
		{
			this.OnStorePressed();
		}

		/// <summary>
		/// Steps forward with wrap-around; for example, with 6 cars, index 5 goes to 0.
		/// PlayerCarChanged sees the old index for its comparison, and the shown index is updated
		/// even when the load is deferred.
		/// </summary>
		private bool OnNextCarPressed()
		{
			this.m_NextCarPressed = false;
			int newCarDescriptionIndex = this.m_CurrentCarDescriptionIndex;
			newCarDescriptionIndex++;
			newCarDescriptionIndex %= this.m_MaximumCarDescriptionIndex;
			this.PlayerCarChanged(newCarDescriptionIndex);
			this.m_CurrentCarDescriptionIndex = newCarDescriptionIndex;
			return true;
		}

		private bool OnPreviousCarPressed()
		{
			// Sets the direction flag to true, the opposite of OnNextCarPressed, before the change
			// event is posted.
			this.m_NextCarPressed = true;
			int newCarDescriptionIndex = this.m_CurrentCarDescriptionIndex;
			newCarDescriptionIndex--;
			// Wraps below zero to the last car; for example, with 6 cars, index 0 goes to 5.
			if (newCarDescriptionIndex < 0)
			{
				newCarDescriptionIndex = this.m_MaximumCarDescriptionIndex - 1;
			}
			this.PlayerCarChanged(newCarDescriptionIndex);
			this.m_CurrentCarDescriptionIndex = newCarDescriptionIndex;
			return true;
		}

		private bool OnCarColourPressed()
		{
			// The colour screen can be opened only when no load is pending and the car is
			// unlocked, or when the cheat unlocks everything.
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE && (!this.m_CurrentCarLocked || Cheats.EverythingUnlocked()))
			{
				this.TransitionToScreen((int)Screen.SCREEN_CAR_COLOUR);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks a random HSV, moves the sliders to match, and broadcasts the colour so the model
		/// updates at once; the change is not stored until accept.
		/// </summary>
		private bool OnRandomColourPressed()
		{
			this.m_Hue = this.m_Random.Next(361);
			this.m_Sat = this.m_Random.Next(101);
			this.m_Value = this.m_Random.Next(101);
			this.m_HueSlider.SetNormalisedPosition((float)this.m_Hue / 360f);
			this.m_SatSlider.SetNormalisedPosition((float)this.m_Sat / 100f);
			this.m_ValueSlider.SetNormalisedPosition((float)this.m_Value / 100f);
			this.UpdateSliderToCarColour();
			LayoutLayerFactory.GetInstance().PostEvent(new RacerCarColourChanged(this.m_CurrentCarColour));
			return true;
		}

		private bool OnFreelookPressed()
		{
			// Free-look is refused while a car is loading. The log call is skipped in trial mode.
			if (this.m_CarSwitchState == CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE)
			{
				if (!SYDARO.TrialMode)
				{
					cynovik.ipsp.IPSP.GetIPSP().LogEAServer(50014, 15, "Car Select Menu", 15, "Freelook");
				}
				this.TransitionToScreen((int)Screen.SCREEN_FREELOOK);
				return true;
			}
			return false;
		}

		private void OnDialogDecline()
		{
		}

		/// <summary>
		/// Convenience overload that never forces a reload of the same index.
		/// </summary>
		private void PlayerCarChanged(int newCarDescriptionIndex)
		{
			this.PlayerCarChanged(newCarDescriptionIndex, false);
		}

		/// <summary>
		/// Requests a model change for a valid index and refreshes lock state and stats.
		/// Out-of-range indices are ignored. In RELOAD nothing is posted; while a load is in flight
		/// the request becomes AUTO_NEXT; when idle an event is posted only if the index differs
		/// from the shown one or the change is forced.
		/// </summary>
		private void PlayerCarChanged(int newCarDescriptionIndex, bool forceChange)
		{
			if (newCarDescriptionIndex >= 0 && newCarDescriptionIndex < this.m_CarDescriptions.Count)
			{
				if (this.m_CarSwitchState != CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_RELOAD)
				{
					if (this.m_CarSwitchState != CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NONE)
					{
						// No new event is posted here. The loaded handler in OnLayoutEvent later
						// compares m_LoadingCarDescriptionIndex with the shown index and schedules
						// a RELOAD if they differ.
						this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_AUTO_NEXT;
					}
					else
					{
						if (this.m_IsCop && (newCarDescriptionIndex != this.m_CurrentCarDescriptionIndex || forceChange))
						{
							LayoutLayerFactory.GetInstance().PostEvent(new PlayerCopCarChanged(this.m_CarDescriptions[newCarDescriptionIndex].GetID(), this.m_NextCarPressed));
							this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NORMAL;
							this.m_LoadingCarDescriptionIndex = newCarDescriptionIndex;
						}
						else
						{
							if (!this.m_IsCop && (newCarDescriptionIndex != this.m_CurrentCarDescriptionIndex || forceChange))
							{
								LayoutLayerFactory.GetInstance().PostEvent(new PlayerRacerCarChanged(this.m_CarDescriptions[newCarDescriptionIndex].GetID(), this.m_NextCarPressed));
								this.m_CarSwitchState = CarSelectLayoutLayer.CarSwitchState.CAR_SWITCH_NORMAL;
								this.m_LoadingCarDescriptionIndex = newCarDescriptionIndex;
							}
						}
					}
				}
				// Lock state and stats follow the requested car at once, even if its model load is
				// deferred.
				this.m_PreviousCarLocked = this.m_CurrentCarLocked;
				this.m_CurrentCarLocked = !cynovik.app.Application.GetApplication().GetProgressionManager().IsCarUnlocked(this.m_CarDescriptions[newCarDescriptionIndex].GetID());
				this.UpdateLockedState(newCarDescriptionIndex);
				this.UpdateCarStats(newCarDescriptionIndex);
			}
		}

		/// <summary>
		/// Sets the model name and retargets the bars to each stat divided by 10 over 500. For
		/// example, handling 7 moves the handling bar toward 0.7. Invalid indices are ignored.
		/// </summary>
		private void UpdateCarStats(int newCarDescriptionIndex)
		{
			if (newCarDescriptionIndex >= 0 && newCarDescriptionIndex < this.m_CarDescriptions.Count)
			{
				CarDescriptionComponent carDescriptionComponent = this.m_CarDescriptions[newCarDescriptionIndex];
				this.GetCurrentLayout().SetMutableText("UI_CAR_TXT_BRANDS_MODEL", TextManager.GetInstance().GetString(carDescriptionComponent.GetManufacturer()) + " " + TextManager.GetInstance().GetString(carDescriptionComponent.GetModel()));
				this.m_HdlBarValue.SetTargetValue(carDescriptionComponent.GetHandling() / 10f, 500, InterpolationType.INTERP_Smooth);
				this.m_AccBarValue.SetTargetValue(carDescriptionComponent.GetAcceleration() / 10f, 500, InterpolationType.INTERP_Smooth);
				this.m_SpdBarValue.SetTargetValue(carDescriptionComponent.GetSpeed() / 10f, 500, InterpolationType.INTERP_Smooth);
			}
		}

		/// <summary>
		/// Copies the current interpolated values into the bar sub layouts; UpdateCurrentScreen
		/// calls it every frame on the select screens.
		/// </summary>
		private void UpdateCarStatBars()
		{
			LayoutLayer.UpdateSubLayoutBar(this.GetCurrentLayout().GetSubLayout("BAR_HDL"), this.m_HdlBarValue.GetValue());
			LayoutLayer.UpdateSubLayoutBar(this.GetCurrentLayout().GetSubLayout("BAR_ACC"), this.m_AccBarValue.GetValue());
			LayoutLayer.UpdateSubLayoutBar(this.GetCurrentLayout().GetSubLayout("BAR_SPD"), this.m_SpdBarValue.GetValue());
		}

		/// <summary>
		/// Converts the current HSV through MathUtilities into an RGB triple and builds an opaque
		/// colour, with alpha 255 as the first argument. The integer fields are kept in step with
		/// the result.
		/// </summary>
		private void UpdateSliderToCarColour()
		{
			int[] result = new int[3];
			MathUtilities.ConvertHSVtoRGB(result, this.m_Hue, this.m_Sat, this.m_Value);
			this.m_Red = result[0];
			this.m_Green = result[1];
			this.m_Blue = result[2];
			this.m_CurrentCarColour = new cynovik.Color((byte)255, (byte)result[0], (byte)result[1], (byte)result[2]);
		}

		/// <summary>
		/// Draws the hue strip as six equal segments, from red through yellow, green, cyan, blue
		/// and magenta back to red, each filled with a four-colour gradient. The pairing of entries
		/// differs between vertical and horizontal sliders so the blend runs along the slider's
		/// axis.
		/// </summary>
		private void DrawHueSlider(SpriteGraphics sg, float x, float y, float width, float height, int sliderType)
		{
			List<cynovik.Color> list = new System.Collections.Generic.List<cynovik.Color>();
			sg.PushAppearance();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				// Segment size is rounded up. For example, a 200-wide strip gives 34 per segment,
				// so the six segments cover 204.
				height = (float)System.Math.Ceiling((double)(height / 6f));
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.RED);
			}
			else
			{
				width = (float)System.Math.Ceiling((double)(width / 6f));
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.YELLOW);
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			list.Clear();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.YELLOW);
				y += height;
			}
			else
			{
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.YELLOW);
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.GREEN);
				x += width;
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			list.Clear();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.GREEN);
				y += height;
			}
			else
			{
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.GREEN);
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.CYAN);
				x += width;
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			list.Clear();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.CYAN);
				y += height;
			}
			else
			{
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.CYAN);
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.BLUE);
				x += width;
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			list.Clear();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.BLUE);
				y += height;
			}
			else
			{
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.BLUE);
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.MAGENTA);
				x += width;
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			list.Clear();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.MAGENTA);
				y += height;
			}
			else
			{
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.MAGENTA);
				list.Add(cynovik.Color.RED);
				list.Add(cynovik.Color.RED);
				x += width;
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			// Restores the appearance pushed at the start so the gradient colour array does not
			// affect later drawing.
			sg.PopAppearance();
		}

		/// <summary>
		/// Draws saturation as a blend from white to the fully saturated, full-value colour of the
		/// current hue, so the strip follows the hue slider.
		/// </summary>
		private void DrawSatSlider(SpriteGraphics sg, float x, float y, float width, float height, int sliderType)
		{
			List<cynovik.Color> list = new System.Collections.Generic.List<cynovik.Color>();
			sg.PushAppearance();
			int[] result = new int[3];
			MathUtilities.ConvertHSVtoRGB(result, this.m_Hue, 100, 100);
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.WHITE);
				list.Add(new cynovik.Color((byte)255, (byte)result[0], (byte)result[1], (byte)result[2]));
				list.Add(new cynovik.Color((byte)255, (byte)result[0], (byte)result[1], (byte)result[2]));
				list.Add(cynovik.Color.WHITE);
			}
			else
			{
				list.Add(cynovik.Color.WHITE);
				list.Add(cynovik.Color.WHITE);
				list.Add(new cynovik.Color((byte)255, (byte)result[0], (byte)result[1], (byte)result[2]));
				list.Add(new cynovik.Color((byte)255, (byte)result[0], (byte)result[1], (byte)result[2]));
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			sg.PopAppearance();
		}

		/// <summary>
		/// Draws value as a plain black-to-white blend that does not depend on the current hue or
		/// saturation.
		/// </summary>
		private void DrawValueSlider(SpriteGraphics sg, float x, float y, float width, float height, int sliderType)
		{
			List<cynovik.Color> list = new System.Collections.Generic.List<cynovik.Color>();
			sg.PushAppearance();
			if (sliderType == (int)Slider.SliderType.SLIDERTYPE_VERTICAL)
			{
				list.Add(cynovik.Color.BLACK);
				list.Add(cynovik.Color.WHITE);
				list.Add(cynovik.Color.WHITE);
				list.Add(cynovik.Color.BLACK);
			}
			else
			{
				list.Add(cynovik.Color.BLACK);
				list.Add(cynovik.Color.BLACK);
				list.Add(cynovik.Color.WHITE);
				list.Add(cynovik.Color.WHITE);
			}
			sg.SetColorArray(list);
			sg.FillRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
			sg.PopAppearance();
		}

		/// <summary>
		/// Indexes the list without a bounds check, so callers rely on m_CurrentCarDescriptionIndex
		/// being within the list.
		/// </summary>
		private CarDescriptionComponent GetCurrentCarDescription()
		{
			return this.m_CarDescriptions[this.m_CurrentCarDescriptionIndex];
		}

		/// <summary>
		/// Builds the lock requirement text, enables or disables the accept and colour buttons, and
		/// fades the overlay only when the lock state changed. Trial mode leaves the last format
		/// argument empty instead of the no-store note.
		/// </summary>
		private void UpdateLockedState(int newCarDescriptionIndex)
		{
			if (newCarDescriptionIndex >= 0 && newCarDescriptionIndex < this.m_CarDescriptions.Count)
			{
				string text = "";
				if (this.m_CurrentCarLocked)
				{
					sydaro.gamedata.CareerType.CareerType type = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
					if (!this.m_IsCop)
					{
						type = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
					}
					int num = (int)cynovik.app.Application.GetApplication().GetProgressionManager().GetCareerPoints(type);
					RankDescriptionComponent rankDescription = cynovik.app.Application.GetApplication().GetGameDescription().GetRankDescription(this.m_CarDescriptions[newCarDescriptionIndex].GetRequiredRankID());
					string rankTitle = rankDescription.GetRankTitle();
					if (SYDARO.TrialMode)
					{
						text = Format_.Format(TextManager.GetInstance().GetString("UI_LOCKED_CAR_REQUIREMENT_FORMAT"), TextManager.GetInstance().GetString("UI_LOCKED_CAR_REQUIREMENT"), TextManager.GetInstance().GetString(rankTitle), LocaleUtilities.GetBountyString((int)System.Math.Abs((float)(rankDescription.GetCareerPointsRequired() - num))), "");
					}
					else
					{
						// The format takes four arguments in this order: the requirement label,
						// the localised rank title, the points shortfall (for example 5000 - 3200
						// gives 1800) and an optional suffix.
						text = Format_.Format(TextManager.GetInstance().GetString("UI_LOCKED_CAR_REQUIREMENT_FORMAT"), TextManager.GetInstance().GetString("UI_LOCKED_CAR_REQUIREMENT"), TextManager.GetInstance().GetString(rankTitle), LocaleUtilities.GetBountyString((int)System.Math.Abs((float)(rankDescription.GetCareerPointsRequired() - num))), TextManager.GetInstance().GetString("UI_LOCKED_CAR_PURCHASE_BOUNTY_NO_STORE"));
					}
					if (SYDARO.TrialMode)
					{
						this.m_AcceptButton.SetDisabled(true);
					}
					else
					{
						this.m_AcceptButton.SetDisabled(true);
					}
				}
				else
				{
					// An unlocked car shows the tick icon on accept. A locked car only disables
					// the button, leaving its icon as it was.
					this.m_AcceptButton.SetIcon(this.m_TickIcon);
					if (SYDARO.TrialMode)
					{
						this.m_AcceptButton.SetDisabled(false);
					}
					else
					{
						this.m_AcceptButton.SetDisabled(false);
					}
				}
				if (this.m_CarColourButton != null)
				{
					this.m_CarColourButton.SetDisabled(this.m_CurrentCarLocked);
				}
				// For an unlocked car the text is set to empty, so the overlay text clears even
				// while it fades out.
				this.GetCurrentLayout().SetMutableText("TEXT_LOCKED", text);
				if (this.m_PreviousCarLocked != this.m_CurrentCarLocked)
				{
					// Fades in when the car has just become locked and fades out when it has just
					// become unlocked; with no change the overlay is left alone.
					TransitionFlags transitionFlags = TransitionFlags.ALPHA_FADEIN;
					if (!this.m_CurrentCarLocked)
					{
						transitionFlags = TransitionFlags.ALPHA_FADEOUT;
					}
					this.AnimateEntity(this.GetCurrentLayout().GetEntity("LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
					this.AnimateEntity(this.GetCurrentLayout().GetEntity("LOCKED_BG"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
					this.AnimateEntity(this.GetCurrentLayout().GetEntity("TEXT_LOCKED"), TransitionType.TRANSITIONTYPE_NONE, transitionFlags, 0f);
				}
			}
		}

		/// <summary>
		/// Discards the edit by writing the initial colour back to progression, then broadcasting
		/// it so the shown model reverts, before leaving free-look and flagging the exit.
		/// </summary>
		private void OnCarColorBackConfirm()
		{
			cynovik.app.Application.GetApplication().GetProgressionManager().SetCarColor(this.GetCurrentCarDescription().GetID(), this.m_InitialCarColour);
			LayoutLayerFactory.GetInstance().PostEvent(new RacerCarColourChanged(this.m_InitialCarColour));
			LayoutLayerFactory.GetInstance().PostEvent(new TransitionFromFreelookEvent());
			this.m_BackButtonPressed = true;
		}

		private void OnCarBackConfirm()
		{
			// Same order as the unlock swap: the change is requested while the old index is still
			// current, so a load is posted, and then the index is updated before the exit is
			// flagged.
			this.PlayerCarChanged(this.m_InitialCarDescriptionIndex);
			this.m_CurrentCarDescriptionIndex = this.m_InitialCarDescriptionIndex;
			this.m_BackButtonPressed = true;
		}

		private void OnBackDecline()
		{
		}

		/// <summary>
		/// Starts the first race listed for the selected career, whose list must not be empty. It
		/// stores that race's tier and event IDs, loads the event, drops pending pointer input and
		/// transitions to screen 0.
		/// </summary>
		private void LoadRace()
		{
			GameDescriptionComponent gameDescription = cynovik.app.Application.GetApplication().GetGameDescription();
			sydaro.gamedata.CareerType.CareerType selectedCareer = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent> raceDescriptions = gameDescription.GetRaceDescriptions(selectedCareer);
			cynovik.app.Application.GetApplication().GetProgressionManager().SetSelectedTierID(raceDescriptions[0].GetParentTier().GetTierID(), selectedCareer);
			cynovik.app.Application.GetApplication().GetProgressionManager().SetSelectedEventID(raceDescriptions[0].GetRaceID());
			cynovik.app.Application.GetApplication().LoadEvent(raceDescriptions[0]);
			this.CancelPointerInput();
			this.TransitionToScreen(0);
		}
	}
}
