/*
 * Shows a car showroom screen for a newly unlocked car, with confirm and decline buttons.
 * SetCarDescription stores the car and fills in its brand, model and notification text. On
 * transition in, the layer starts the menu music, picks an unlock sound and UI colour from the
 * selected career, and plays the sound. Button taps act only in the normal screen state.
 * Confirming records the car as the selected car, and as the quick race car when quick race is
 * active. Both buttons then stop the sound and fade to a loading screen that rebuilds the main
 * menu.
 */
using sydaro;
using bullet;
using cynovik;
using cynovik.app;
using cynovik.layout;

using sydaro.car;
using sydaro.mainmenu;
using sydaro.gamedata;
using sydaro.layers;
using sydaro.sound;

namespace sydaro.ui
{	
public class ShowroomLayoutLayer : LayoutLayer
{
	
	public ShowroomLayoutLayer(int initialScreen)
		: base(initialScreen)
	{
		m_UnlockSound = null;
	}	
	
	/// <summary>
	/// The flag is cleared, the base handler runs, and the flag is returned. True therefore means
	/// OnButtonPressed was called while the base handled this event.
	/// </summary>
	public override bool OnEvent(Event event_)
	{        
        m_ButtonPressed = false; 
        base.OnEvent(event_);
		return m_ButtonPressed;
	}
	
	public void SetCarDescription(CarDescriptionComponent car)
	{
		m_CarDescription = car;
		UpdateText();
	}
	
	/// <summary>
	/// Every layout event is reported as handled.
	/// </summary>
	public override bool OnLayoutEvent(Event event_)
    {
        return true;
    }

    public override void OnDraw(SpriteGraphics sg)
    {
		base.OnDraw(sg);
	}

    protected override void OnTransitionIn()
    {  
        base.OnTransitionIn();

		sydaro.sound.SoundManager.GetSoundManager().StartMusic("music/music/main_menu");

		// Only the cop career gets the cop sound and colour; every other career falls to the racer
		// branch.
		if(Application.GetApplication().GetProgressionManager().GetSelectedCareer() == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
		{
			m_UnlockSound = new Sound("ui/unique/car_unlock/cop", new btVector3(0, 0, 0));
			SetCurrentLayoutEntityColour(sydaro.ui.LayoutLayerFactory.GetInstance().GetCopUIEntityColour());
		}
		else
		{	
			m_UnlockSound = new Sound("ui/unique/car_unlock/racer", new btVector3(0, 0, 0));
			SetCurrentLayoutEntityColour(sydaro.ui.LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());
		}
		
		// The colour must be set before this call so the update applies the career colour just
		// chosen.
		UpdateCurrentLayoutEntityColour();
		if(m_UnlockSound != null)
		{
			m_UnlockSound.Start();
		}
    } 
    
    protected override void OnTransitionOut()
    {    
      	base.OnTransitionOut();
    }  
    
	protected override void InitializeInputCallbacksOnLayouts()
	{
		Layout layout = GetLayout((int)Screen.SCREEN_CAR_SHOWROOM);
		if(layout != null)
		{
			// Each button is registered only if its sublayout exists, so a layout without one of
			// them still loads.
			if(GetLayout((int)Screen.SCREEN_CAR_SHOWROOM).GetSubLayout("BTN_CANCEL") != null)
			{
				AddButton(new LayoutButton(layout, "BTN_CANCEL", new LayoutButtonTapCallback(OnDeclinePressed), SoundLoader.GetUISoundPopupNo()));
			}	
			if(GetLayout((int)Screen.SCREEN_CAR_SHOWROOM).GetSubLayout("BTN_OK_GREEN") != null)
			{
				AddButton(new LayoutButton(layout, "BTN_OK_GREEN", new LayoutButtonTapCallback(OnConfirmPressed), SoundLoader.GetUISoundPopupYes()));
			}
		}
	}
    
    protected override void CreateAnimations()
    {   
    	base.CreateAnimations();
    	
        float screenWidth = Application.GetApplication().GetM3GView().GetWidth();
        float screenHeight = Application.GetApplication().GetM3GView().GetHeight();
        FloatRectangle viewRect = new FloatRectangle(0.0f, 0.0f, screenWidth, screenHeight);

        Layout layout = GetLayout((int)Screen.SCREEN_CAR_SHOWROOM);
        CreateAnimatedEntity(layout.GetEntity("BTN_OK_GREEN"), viewRect, (int)Screen.SCREEN_CAR_SHOWROOM);
        CreateAnimatedEntity(layout.GetEntity("BTN_CANCEL"), viewRect, (int)Screen.SCREEN_CAR_SHOWROOM);
        CreateAnimatedEntity(layout.GetEntity("NOTIFICATION"), viewRect, (int)Screen.SCREEN_CAR_SHOWROOM);
        CreateAnimatedEntity(layout.GetEntity("UI_CAR_TXT_BRANDS_MODEL"), viewRect, (int)Screen.SCREEN_CAR_SHOWROOM);
    }
	
	protected override void InitializeAnimations()
    {
		base.InitializeAnimations();
		InitializeCommonAnimations(true, (ScreenState)GetCurrentScreenState(), 0);
		
		float minInitialDelay = GetMinInitialDelay();
		Layout currentLayout = GetCurrentLayout();
		
		// The flag follows the screen state. For example, State_TransitionIn gives ALPHA_FADEIN,
		// State_TransitionOut gives ALPHA_FADEOUT, and any other state leaves entities unfaded.
		TransitionFlags alphaFlag = TransitionFlags.TRANSITIONFLAG_NONE; 
		if(GetCurrentScreenState() == (int)ScreenState.State_TransitionIn)
		{
			alphaFlag = TransitionFlags.ALPHA_FADEIN;
		}
		else if(GetCurrentScreenState() == (int)ScreenState.State_TransitionOut)
		{
			alphaFlag = TransitionFlags.ALPHA_FADEOUT;
		}

		AnimateEntity(currentLayout.GetEntity("BTN_OK_GREEN"), TransitionType.TRANSITIONTYPE_NONE, alphaFlag, minInitialDelay);
        AnimateEntity(currentLayout.GetEntity("BTN_CANCEL"), TransitionType.TRANSITIONTYPE_NONE, alphaFlag, minInitialDelay);
        AnimateEntity(currentLayout.GetEntity("NOTIFICATION"), TransitionType.TRANSITIONTYPE_NONE, alphaFlag, minInitialDelay);
        AnimateEntity(currentLayout.GetEntity("UI_CAR_TXT_BRANDS_MODEL"), TransitionType.TRANSITIONTYPE_NONE, alphaFlag, minInitialDelay);
	}
	
	protected override void UpdateCurrentScreen(Timestep timestep)
    {
    	base.UpdateCurrentScreen(timestep);

		// The reference is dropped once playback ends, so a later StopUnlockSound does nothing for
		// a finished sound.
		if(m_UnlockSound != null && !m_UnlockSound.IsPlaying())
		{
			m_UnlockSound = null;
		}
	}
	
	//Overriden functions
    protected override void OnPointerPress(PointerPressEvent e){}

    protected override void OnPointerMove(PointerMoveEvent e){}

    protected override void OnPointerRelease(PointerReleaseEvent e){}

    public override void OnButtonPressed()
    {
        m_ButtonPressed = true; 
    }
    
    /// <summary>
    /// Left empty so this screen runs no unlock checks of its own.
    /// </summary>
    protected override void UpdateCheckUnlocks()
    {
    }

    /// <summary>
    /// Returns true only when the tap was acted on; taps during a transition are ignored.
    /// </summary>
    private bool OnDeclinePressed()
	{
		if(GetCurrentScreenState() == (int)ScreenState.State_Normal)
		{
			StopUnlockSound();
			ReturnToMenu();
			return true;
		}
		return false;
	}

	private bool OnConfirmPressed()
	{
		if(GetCurrentScreenState() == (int)ScreenState.State_Normal)
		{
			StopUnlockSound();
			QuickRaceEventsDescriptionComponent quickRace = Application.GetApplication().GetQuickRaceEventsDescription();
			// The quick race info is read, changed and written back for the selected career, so
			// only that career's quick race car changes.
			if(quickRace != null && quickRace.IsActive())
			{
				ProgressionManager manager = Application.GetApplication().GetProgressionManager();
				QuickRaceInfo info = manager.GetQuickRaceInfo(manager.GetSelectedCareer());
				// Relies on SetCarDescription having been called with a car before confirm is
				// tapped.
				info.Car = m_CarDescription.GetID();
				manager.SetQuickRaceInfo(info, manager.GetSelectedCareer());
			}	
			
			Application.GetApplication().GetProgressionManager().SetSelectedCar(m_CarDescription.GetID());
			
			ReturnToMenu();
			return true;
		}
		return false;
	}

	private void ReturnToMenu()
	{
		TransitionToScreenState((int)ScreenState.State_TransitionOut);
		// SCREEN_EVENT is the default. With no new event unlocks and an autolog event in progress,
		// the choice becomes SCREEN_AUTOLOG. Trial mode overrides both with SCREEN_UPSELL.
		MainMenuLayer.TransitionToScreen nextScreen = MainMenuLayer.TransitionToScreen.SCREEN_EVENT;
		
		bool hasNewEventUnlocks = Application.GetApplication().GetProgressionManager().HasNewUnlocks(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Event);

		if(hasNewEventUnlocks == false && Application.GetApplication().InAutologEvent())
		{
			nextScreen = MainMenuLayer.TransitionToScreen.SCREEN_AUTOLOG;
		}

		if(tallavo.SYDARO.TrialMode)
		{
			nextScreen = MainMenuLayer.TransitionToScreen.SCREEN_UPSELL;
		}
		
		MainMenuLoaderTask task = new MainMenuLoaderTask((int)nextScreen);
		LoadingScreenLayer loadLayer = new LoadingScreenLayer(task, true);
		FadeLayer fadeLayer = new FadeLayer();
		// The fade layer is pushed first, then fades into the loading layer, which runs the menu
		// loader task for the chosen screen.
		Application.GetApplication().GetLayerStack().Push(fadeLayer);
		fadeLayer.StartFade(loadLayer, true);
	}
	
	private void UpdateText()
	{
		// With no car set, the existing text and title are left unchanged.
		if(m_CarDescription != null)
		{
			// Shows the localized manufacturer and model joined by one space.
			GetCurrentLayout().SetMutableText("UI_CAR_TXT_BRANDS_MODEL", TextManager.GetInstance().GetString(m_CarDescription.GetManufacturer()) + " " + TextManager.GetInstance().GetString(m_CarDescription.GetModel()));
			GetCurrentLayout().SetMutableText("NOTIFICATION", TextManager.GetInstance().GetString("UI_USE_UNLOCKED_CAR"));
			UpdateTitle("UI_TITLE_NEW_CAR");
		}
	}
	
	private void StopUnlockSound()
	{
		if(m_UnlockSound != null)
		{
			m_UnlockSound.Stop();
			// Clearing the reference makes repeated calls harmless.
			m_UnlockSound = null;
		}
	}

	/// <summary>
	/// Set only through SetCarDescription and read when the text is built and when confirm is
	/// tapped.
	/// </summary>
	CarDescriptionComponent m_CarDescription;
	Sound m_UnlockSound;
	/// <summary>
	/// Set by OnButtonPressed and cleared at the start of each OnEvent.
	/// </summary>
	bool m_ButtonPressed;
} 

}
