/*
 * Runs the quick race setup screen, which has five ArrowBoxes for career, event type, track, time
 * of day and car, all built in OnConstruction from the centre layout and driven by their change
 * callbacks. Career and track decide which race and car lists are loaded, and reloading those
 * lists rebuilds the dependent boxes, so the order of resets matters. Selections are kept per
 * career in two QuickRaceInfo objects taken from the progression manager. They are copied back
 * from the boxes when the career changes and written to the save game on Back or Accept. Accept
 * hands the chosen career, car and race to the application and loads that event.
 */
using System;
using System.Collections.Generic;

using cynovik;
using cynovik.app;
using cynovik.layout;
using sydaro.car;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;
using sydaro.event_.description;
using sydaro.tips;

namespace sydaro.ui
{
	/**
	 * When the user clicks "Quick Race" from the Play menu, the QuickRaceLayoutLayer gets created.
	 * This class allows the user to select the various options before being able to load the race itself.
	 *
	 * @see TimeOfDayLayoutLayer, a similar class.
	 */
	public class QuickRaceLayoutLayer : LayoutLayer
	{
		/// <summary>
		/// These are the screen state ids used with the base layer. SCREEN_LEFT and SCREEN_RIGHT
		/// choose the transition direction in InitializeAnimations, SCREEN_BACK is where Back goes,
		/// and SCREEN_CENTRE is the layout that holds the boxes and buttons.
		/// </summary>
		private const int SCREEN_LEFT = 1;
		private const int SCREEN_RIGHT = 3;
		private const int SCREEN_BACK = 16;
		private const int SCREEN_CENTRE = 35;

		public QuickRaceLayoutLayer(int initialScreen) : base(initialScreen)
		{
			{
				m_CareerBox = null;
				m_EventBox = null;
				m_TrackBox = null;
				m_TimeBox = null;
				m_CarBox = null;
				m_SelectedCareer = CareerType.CareerType.CareerType_Cop;
				m_Car = null;
				m_Race = null;
				
				// Each career gets its own info object, and Career is set to the same text ids the
				// career box shows.
				m_CopQuickRaceInfo = Application.GetApplication().GetProgressionManager().GetQuickRaceInfo(CareerType.CareerType.CareerType_Cop);
				m_RacerQuickRaceInfo = Application.GetApplication().GetProgressionManager().GetQuickRaceInfo(CareerType.CareerType.CareerType_Racer);
				
				m_CopQuickRaceInfo.Career = "TEXT_COP";
				m_RacerQuickRaceInfo.Career = "TEXT_RACER";
			}
		}
		
		/// <summary>
		/// Every event is forwarded to each box so that arrows and swipes work. The career box is
		/// null-checked because it is only created when its sublayout exists. The method always
		/// returns false.
		/// </summary>
		public override bool OnLayoutEvent(Event event_)
		{
			base.OnLayoutEvent(event_);
			if (m_CareerBox != null)
			{
				m_CareerBox.OnEvent(event_);
			}
			m_EventBox.OnEvent(event_);
			m_TrackBox.OnEvent(event_);
			m_TimeBox.OnEvent(event_);
			m_CarBox.OnEvent(event_);
			
			return false;
		}

		/// <summary>
		/// The event box's items are these names, and ResetEventBox and the stored RaceType compare
		/// against them, so a name depends on the selected career as well as on the race type file.
		/// </summary>
		private string GetEventTypeName(RaceDescriptionComponent raceDescription)
		{
			return sydaro.event_.EventStringDescription.GetEventTypeName(raceDescription.GetRaceTypeFilename(), m_SelectedCareer);
		}
		
		public override void OnDraw(SpriteGraphics sg)
		{
			base.OnDraw(sg);
		}
		
		protected override void OnTransitionIn()
		{
			base.OnTransitionIn();
			UpdateTitle("UI_QUICKRACE");
		}
		
		protected override void OnTransitionOut()
		{
			base.OnTransitionOut();
		}
	
		protected override void OnFinishedTransitionIn()
		{
			base.OnFinishedTransitionIn();
			
			//show quick race tip
			if(PopUpTipManager.GetInstance().quickRaceScreen.ShouldCheck())
			{
				PopUpTipManager.GetInstance().quickRaceScreen.Enqueue();
			}
		}

		protected override void InitializeInputCallbacksOnLayouts()
		{
			// Each button sublayout is cloned before its layout is read, and its buttons are only
			// added when the sublayout exists.
			SubLayout sublayout = GetLayout(SCREEN_CENTRE).GetSubLayout("UI_BUTTON_BACK");
			if(sublayout != null)
			{
				sublayout.CloneReferencedLayout();

				Layout backLayout = sublayout.GetLayout();
				AddButton(new LayoutButton(backLayout, "BTN_BACK", new LayoutButtonTapCallback(OnBackPressed), sydaro.sound.SoundLoader.GetUISoundBack()));
			}

			sublayout = GetLayout(SCREEN_CENTRE).GetSubLayout("UI_BUTTON_QUICKRACE");
			if(sublayout != null)
			{
				sublayout.CloneReferencedLayout();
				
				Layout quickRaceLayout = sublayout.GetLayout();
				AddButton(new LayoutButton(quickRaceLayout, "BTN_OK", new LayoutButtonTapCallback(OnAcceptPressed), sydaro.sound.SoundLoader.GetUISoundSelect()));
				AddButton(new LayoutButton(quickRaceLayout, "BTN_RANDOM", new LayoutButtonTapCallback(OnRandomPressed), sydaro.sound.SoundLoader.GetUISoundToggle()));
			}
		}

		protected override void CreateAnimations()
		{
			base.CreateAnimations();

			float layoutWidth = Application.GetApplication().GetM3GView().GetWidth();
			float layoutHeight = Application.GetApplication().GetM3GView().GetHeight();
			
			FloatRectangle parentLayoutRect = new FloatRectangle(0.0f, 0.0f, layoutWidth, layoutHeight);
		
			Layout centreLayout = GetLayout(SCREEN_CENTRE);
			
			// add the bottom right page button
			// the bottom right page button is not part of the layout that gets animated in or out during eg. a transition,
			// it's a separate entry that gets drawn first and always stays put
			if(centreLayout.GetSubLayout("UI_BUTTON_QUICKRACE") != null)
			{
				AddBottomRightPageButton("UI_BUTTON_QUICKRACE", "BTN_RANDOM", parentLayoutRect, SCREEN_CENTRE);
				AddBottomRightPageButton("UI_BUTTON_QUICKRACE", "BTN_OK", parentLayoutRect, SCREEN_CENTRE);
				AddBottomRightPageButton("UI_BUTTON_QUICKRACE", "LINE", parentLayoutRect, SCREEN_CENTRE);
			}
				
			// Create new subentries.
			// Introducing new entries, because an entity can exist only in one sublayout at a time.
			centreLayout.GetSubLayout("BG_BTN_1").CloneReferencedLayout();
			
			CreateAnimatedEntity(centreLayout.GetEntity("BG_BTN_1"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_1"), parentLayoutRect, SCREEN_CENTRE);

			centreLayout.GetSubLayout("BG_BTN_2").CloneReferencedLayout();
			centreLayout.GetSubLayout("BG_BTN_3").CloneReferencedLayout();
			centreLayout.GetSubLayout("BG_BTN_4").CloneReferencedLayout();
			centreLayout.GetSubLayout("BG_BTN_5").CloneReferencedLayout();

			CreateAnimatedEntity(centreLayout.GetEntity("BG_BTN_2"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("BG_BTN_3"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("BG_BTN_4"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("BG_BTN_5"), parentLayoutRect, SCREEN_CENTRE);

			CreateAnimatedEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_2"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_3"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_4"), parentLayoutRect, SCREEN_CENTRE);
			CreateAnimatedEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_5"), parentLayoutRect, SCREEN_CENTRE);
		}

		protected override void InitializeAnimations()
		{
			base.InitializeAnimations( );

			// Rows are staggered. With a minimum delay of 0.1, rows 1 to 5 start at 0.1, 0.15,
			// 0.2, 0.25 and 0.3. Row 5 adds the transition time, which here equals four
			// increments.
			float DEFAULTTRANSITIONTIME = 0.2f;
				
			InitializeCommonAnimations(true, (ScreenState) GetCurrentScreenState(), DEFAULTTRANSITIONTIME);

			// Any screen state other than left or right leaves the transition type and flags at
			// none.
			TransitionType transitionType = TransitionType.TRANSITIONTYPE_NONE;
			TransitionFlags transitionFlags = TransitionFlags.TRANSITIONFLAG_NONE;

			// set up animations to come in from the left when the screen is brought into view
			if(GetCurrentScreenState() == SCREEN_LEFT)
			{
				transitionType = TransitionType.FROM_LEFT;
				transitionFlags = TransitionFlags.ALPHA_FADEIN;
			}
			// backwards version of the above
			else if(GetCurrentScreenState() == SCREEN_RIGHT)
			{
				transitionType = TransitionType.TO_RIGHT;
				transitionFlags = TransitionFlags.ALPHA_FADEOUT;
			}
		
			Layout centreLayout = GetCurrentLayout();
		
			float minInitialDelay = GetMinInitialDelay();
			float INCREMENTALTRANSITIONDELAY = 0.05f;
			float animationDelay1 = minInitialDelay + (INCREMENTALTRANSITIONDELAY * 1);
			float animationDelay2 = minInitialDelay + (INCREMENTALTRANSITIONDELAY * 2);
			float animationDelay3 = minInitialDelay + (INCREMENTALTRANSITIONDELAY * 3);
			float animationDelay4 = minInitialDelay + (DEFAULTTRANSITIONTIME);

			AnimateEntity(centreLayout.GetEntity("BG_BTN_1"), transitionType, transitionFlags, minInitialDelay);
			AnimateEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_1"), transitionType, transitionFlags, minInitialDelay);
			
			AnimateEntity(centreLayout.GetEntity("BG_BTN_2"), transitionType, transitionFlags, animationDelay1);
			AnimateEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_2"), transitionType, transitionFlags, animationDelay1);

			AnimateEntity(centreLayout.GetEntity("BG_BTN_3"), transitionType, transitionFlags, animationDelay2);
			AnimateEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_3"), transitionType, transitionFlags, animationDelay2);

			AnimateEntity(centreLayout.GetEntity("BG_BTN_4"), transitionType, transitionFlags, animationDelay3);
			AnimateEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_4"), transitionType, transitionFlags, animationDelay3);

			AnimateEntity(centreLayout.GetEntity("BG_BTN_5"), transitionType, transitionFlags, animationDelay4);
			AnimateEntity(centreLayout.GetEntity("UI_BUTTON_LEFT_RIGHT_5"), transitionType, transitionFlags, animationDelay4);
		}
		
		protected override void UpdateCurrentScreen(Timestep timestep)
		{
			base.UpdateCurrentScreen(timestep);
		}
		
		/// <summary>
		/// These empty overrides mean the layer does nothing itself with raw pointer events. The
		/// boxes receive input through OnLayoutEvent.
		/// </summary>
		protected override void OnPointerPress(PointerPressEvent e)
		{
		}
		
		protected override void OnPointerMove(PointerMoveEvent e)
		{
		}
		
		protected override void OnPointerRelease(PointerReleaseEvent e)
		{
		}

		public override void OnConstruction()
		{
			float layoutWidth = Application.GetApplication().GetM3GView().GetWidth();
			float layoutHeight = Application.GetApplication().GetM3GView().GetHeight();
		
			Layout centreLayout = GetLayout(SCREEN_CENTRE);
			// Each box is created only if its sublayout exists. The career and track boxes get
			// fixed items here, while the event, time and car boxes are filled later by the Reset
			// methods.
			if (centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_1") != null)
			{
				//careers
				m_CareerBox = ArrowBox.Create
				(
					centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_1"),
					GetCurrentLayoutEntityColour(),
					centreLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_1", 0.0f, 0.0f, layoutWidth, layoutHeight),
					new ArrowBox.ItemChangedCallback(OnCareerItemSelected)
				);
				m_CareerBox.AddItem("TEXT_COP");
				m_CareerBox.AddItem("TEXT_RACER");
			}
			
			if (centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_2") != null)
			{
				//event types
				m_EventBox = ArrowBox.Create
				(
					centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_2"),
					GetCurrentLayoutEntityColour(),
					centreLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_2", 0.0f, 0.0f, layoutWidth, layoutHeight),
					new ArrowBox.ItemChangedCallback(OnEventItemSelected)
				);
			}
			
			if (centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_3") != null)
			{
				//tracks
				m_TrackBox = ArrowBox.Create
				(
					centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_3"),
					GetCurrentLayoutEntityColour(),
					centreLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_3", 0.0f, 0.0f, layoutWidth, layoutHeight),
					new ArrowBox.ItemChangedCallback(OnTrackItemSelected)
				);
				m_TrackBox.AddItem("UI_MOUNTAINS");
				m_TrackBox.AddItem("UI_DESERT");
				m_TrackBox.AddItem("UI_COASTAL");
			}
			
			if (centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_4") != null)
			{
				//time of day
				m_TimeBox = ArrowBox.Create
				(
					centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_4"),
					GetCurrentLayoutEntityColour(),
					centreLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_4", 0.0f, 0.0f, layoutWidth, layoutHeight),
					new ArrowBox.ItemChangedCallback(OnTimeItemSelected)
				);
			}
			
			if (centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_5") != null)
			{
				//cars
				m_CarBox = ArrowBox.Create
				(
					centreLayout.GetSubLayout("UI_BUTTON_LEFT_RIGHT_5"),
					GetCurrentLayoutEntityColour(),
					centreLayout.GetEntityRect("UI_BUTTON_LEFT_RIGHT_5", 0.0f, 0.0f, layoutWidth, layoutHeight),
					new ArrowBox.ItemChangedCallback(OnCarItemSelected)
				);
			}
			
			// The career must be known before the lists load, because both race and car choices
			// are looked up per career.
			ProgressionManager pm = Application.GetApplication().GetProgressionManager();
			m_SelectedCareer = pm.GetSelectedCareer();
			
			// Race choices read the track box's current item, which at this point is the first
			// track added.
			LoadRaceChoices();
			LoadCarChoices();
		
			// The time box is reset before the event box because selecting an event fires
			// OnEventItemSelected, which reads the time box. On first construction these boxes are
			// empty, so GetCurrentItem gives an empty id and each rebuilt box falls back to index
			// 0.
			ResetTimeBox();
			ResetEventBox();
			ResetCarBox();
			
			// Saved selections are restored only after the lists exist, since they are looked up
			// by item id.
			ResetOptionsFromPreviousSession();
			if (m_CareerBox != null)
			{
				// Setting the career box fires OnCareerItemSelected, which stores the current
				// selections into this career's info and rebuilds the event and car boxes once
				// more.
				m_CareerBox.SetCurrentItem((m_SelectedCareer == CareerType.CareerType.CareerType_Cop) ? 0 : 1);
			}

			// The base construction runs last, after every box exists.
			base.OnConstruction();
		}

		private bool OnBackPressed()
		{
			// Selections are saved before leaving, so the next visit can restore them.
			SaveQuickRaceInfo();
			
			TransitionToScreen(SCREEN_BACK);
			return(true);
		}

		private bool OnAcceptPressed()
		{
			SaveQuickRaceInfo();
			
			ProgressionManager pm = Application.GetApplication().GetProgressionManager();
			
			// m_Race and m_Car come from the last event and car selections or from the restore
			// step. The career is stored before the race is started and loaded.
			pm.SetSelectedCareer(m_SelectedCareer);
			Application.GetApplication().GetQuickRaceEventsDescription().SetSelectedCar(m_Car);
			Application.GetApplication().GetQuickRaceEventsDescription().BeginQuickRace(m_Race);
			
			Application.GetApplication().LoadEvent(m_Race);
			return true;
		}
		
		private bool OnRandomPressed()
		{
			if (m_CareerBox != null && m_CareerBox.Enabled())
			{
				// NextDouble is in [0, 1), so the product truncates to 0 through count-1. For
				// example, 3 items and 0.7 give 2.1, which becomes index 2. The career box goes
				// first, and the track box before the event and time boxes, because changing them
				// rebuilds the later boxes' lists. For an empty box, index 0 is ignored by
				// SetCurrentItem.
				int careerIndex = (int) (Application.GetRandomFast().NextDouble() * m_CareerBox.GetItemCount());
				m_CareerBox.SetCurrentItem(careerIndex);
			}

			if (m_TrackBox.Enabled())
			{
				int trackIndex = (int) (Application.GetRandomFast().NextDouble() * m_TrackBox.GetItemCount());
				m_TrackBox.SetCurrentItem(trackIndex);
			}
			if (m_EventBox.Enabled())
			{
				int eventTypeIndex = (int) (Application.GetRandomFast().NextDouble() * m_EventBox.GetItemCount());
				m_EventBox.SetCurrentItem(eventTypeIndex);
			}
			if (m_TimeBox.Enabled())
			{
				int timeIndex = (int) (Application.GetRandomFast().NextDouble() * m_TimeBox.GetItemCount());
				m_TimeBox.SetCurrentItem(timeIndex);
			}
			if (m_CarBox.Enabled())
			{
				int carIndex = (int) (Application.GetRandomFast().NextDouble() * m_CarBox.GetItemCount());
				m_CarBox.SetCurrentItem(carIndex);
			}
			return true;
		}

		private void ResetEventBox()
		{
			// Remembers the current event name, then rebuilds the list from m_RaceChoices. It
			// keeps the index of a matching name and otherwise uses 0; if several names match, the
			// last one wins.
			string currentEventType = m_EventBox.GetCurrentItem();
			int newItemIndex = 0;
			
			m_EventBox.ClearItems();
			int itemIndex = 0;
			foreach (RaceDescriptionComponent raceChoice in m_RaceChoices)
			{
				string eventTypeName = GetEventTypeName(raceChoice);
				if (eventTypeName == currentEventType)
				{
					newItemIndex = itemIndex;
				}
				m_EventBox.AddItem(eventTypeName);
				
				++itemIndex;
			}
			// This fires OnEventItemSelected, so m_Race follows the new list. With no race
			// choices, nothing fires and m_Race is left as it was.
			m_EventBox.SetCurrentItem(newItemIndex);
		}
		
		private void ResetTimeBox()
		{
			// Same rebuild-and-keep pattern as ResetEventBox, using the time-of-day ids from the
			// quick race description.
			string currentTime = m_TimeBox.GetCurrentItem();
			int newTimeIndex = 0;
			
			m_TimeBox.ClearItems();
			int timeIndex = 0;
			
			foreach (string timeOfDay in Application.GetApplication().GetQuickRaceEventsDescription().GetTimesOfDay())
			{
				if (timeOfDay == currentTime)
				{
					newTimeIndex = timeIndex;
				}
				m_TimeBox.AddItem(timeOfDay);
				
				++timeIndex;
			}
			m_TimeBox.SetCurrentItem(newTimeIndex);
		}
		
		private void ResetCarBox()
		{
			// Keeps the index of a choice whose model equals the previously current item, and
			// otherwise uses 0. SetCurrentItem then fires OnCarItemSelected to update m_Car.
			string currentCar = m_CarBox.GetCurrentItem();
			int newCarIndex = 0;
			
			m_CarBox.ClearItems();
			int carIndex = 0;

			foreach (CarDescriptionComponent carChoice in m_CarChoices)
			{
				if (carChoice.GetModel() == currentCar)
				{
					newCarIndex = carIndex;
				}
				string carName = Format_.Format("{0} {1}", TextManager.GetInstance().GetString(carChoice.GetManufacturer()), TextManager.GetInstance().GetString(carChoice.GetModel()));
				// Car items carry pre-localised "Manufacturer Model" text with the car ID as the
				// item id, so FindItem on this box searches by car ID.
				m_CarBox.AddItem(new ArrowBoxItem(carChoice.GetID(), carName));
				++carIndex;
			}
			m_CarBox.SetCurrentItem(newCarIndex);
		}
	
		private void OnCareerItemSelected(string stringID, int index)
		{
			// The outgoing career's selections are stored before m_SelectedCareer changes, so they
			// land in the right info object.
			StoreQuickRaceInfo();
			
			// Index 0 is cop and any other index is racer, matching the order in which the items
			// were added. The track and time boxes are not rebuilt here.
			m_SelectedCareer = (index == 0) ? CareerType.CareerType.CareerType_Cop : CareerType.CareerType.CareerType_Racer;
			
			LoadCarChoices();
			LoadRaceChoices();
			
			UpdateUIColours();
			ResetEventBox();
			ResetCarBox();
			
			ResetOptionsFromPreviousSession();
		}
		
		private void OnEventItemSelected(string stringID, int index)
		{
			// The event box adds one item per race choice in order, so the index picks the
			// matching race. The time box's current time of day is then applied to that race.
			m_Race = m_RaceChoices[index];
			Application.GetApplication().GetQuickRaceEventsDescription().ChangeTimeOfDay(m_Race, m_TimeBox.GetCurrentItem());
		}
		
		private void OnTrackItemSelected(string stringID, int index)
		{
			// A track change reloads the races for the new track. The time box is reset before the
			// event box for the same reason as in OnConstruction.
			LoadRaceChoices();
			ResetTimeBox();
			ResetEventBox();
		}
		
		private void OnTimeItemSelected(string stringID, int index)
		{
			// Before any race is selected, the chosen time is only shown and is applied later
			// through OnEventItemSelected.
			if (m_Race != null)
			{
				Application.GetApplication().GetQuickRaceEventsDescription().ChangeTimeOfDay(m_Race, stringID);
			}
		}
		
		private void OnCarItemSelected(string stringID, int index)
		{
			// The index lines up with m_CarChoices because ResetCarBox adds one item per choice in
			// order.
			m_Car = m_CarChoices[index];
		}
		
		private void LoadCarChoices()
		{
			// Keeps only the unlocked cars for the selected career, in the order the game
			// description returns them.
			m_CarChoices.Clear();
			ProgressionManager pm = Application.GetApplication().GetProgressionManager();
			foreach (CarDescriptionComponent carDescription in Application.GetApplication().GetGameDescription().GetCarDescriptions(m_SelectedCareer))
			{
				if(pm.IsCarUnlocked(carDescription.GetID()))
				{
					m_CarChoices.Add(carDescription);
				}
			}
		}
		
		private void LoadRaceChoices()
		{
			// Replaces the list with races for the selected career and the track box's current
			// item id.
			m_RaceChoices = Application.GetApplication().GetQuickRaceEventsDescription().GetRaceDescriptions(m_SelectedCareer, m_TrackBox.GetCurrentItem());
		}
		
		private void UpdateUIColours()
		{
			// The layer is recoloured for the career first, so GetCurrentLayoutEntityColour
			// returns the new colour.
			UpdateColourForCareer((int)m_SelectedCareer);
			Color upColour = GetCurrentLayoutEntityColour();
			
			if (m_CareerBox != null)
			{
				m_CareerBox.SetUpUIEntityColour(upColour);
			}
			m_EventBox.SetUpUIEntityColour(upColour);
			m_TrackBox.SetUpUIEntityColour(upColour);
			m_TimeBox.SetUpUIEntityColour(upColour);
			m_CarBox.SetUpUIEntityColour(upColour);
		}
		
		private void ResetOptionsFromPreviousSession()
		{
			QuickRaceEventsDescriptionComponent quickRaceManager = Application.GetApplication().GetQuickRaceEventsDescription();
			ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
			GameDescriptionComponent gameDescription = Application.GetApplication().GetGameDescription();
			
			QuickRaceInfo quickRaceInfo = GetCurrentQuickRaceInfo();
			
			// if a race isn't paused we should use the player's currently selected car,
			// and track & time items. Otherwise use the ones loaded from the paused race
			if (quickRaceInfo.RaceType.Length == 0)
			{
				string currentCar = progressionManager.GetSelectedCar(m_SelectedCareer);
				m_Car = gameDescription.GetCarDescription(currentCar, m_SelectedCareer);
				
				int carIndex = m_CarBox.FindItem(currentCar);
				if (carIndex != -1)
				{
					m_CarBox.SetCurrentItem(carIndex);
				}
				
				quickRaceInfo.Car = currentCar;
				quickRaceInfo.Environment = m_TrackBox.GetCurrentItem();
				quickRaceInfo.Conditions = m_TimeBox.GetCurrentItem();
				quickRaceInfo.RaceType = m_EventBox.GetCurrentItem();
				return;
			}
			
			m_Car = quickRaceManager.GetSelectedCar();
			
			int selectedCarIndex = m_CarBox.FindItem(quickRaceInfo.Car);
			if(selectedCarIndex != -1)
			{
				m_CarBox.SetCurrentItem(selectedCarIndex);
			}
			
			// The track is restored before the event and time because selecting a track fires
			// OnTrackItemSelected, which rebuilds both boxes. The event is restored before the
			// time so that OnTimeItemSelected applies the time to the restored race.
			int trackBoxIndex = m_TrackBox.FindItem(quickRaceInfo.Environment);
			if (trackBoxIndex != -1)
			{
				m_TrackBox.SetCurrentItem(trackBoxIndex);
			}
			
			int eventTypeIndex = m_EventBox.FindItem(quickRaceInfo.RaceType);
			if(eventTypeIndex != -1)
			{
				m_EventBox.SetCurrentItem(eventTypeIndex);
			}
			
			int timeBoxIndex = m_TimeBox.FindItem(quickRaceInfo.Conditions);
			if(timeBoxIndex != -1)
			{
				m_TimeBox.SetCurrentItem(timeBoxIndex);
			}
			
			quickRaceManager.EndQuickRace();
		}
		
		private QuickRaceInfo GetCurrentQuickRaceInfo()
		{
			// Any career other than racer uses the cop info.
			if (m_SelectedCareer == CareerType.CareerType.CareerType_Racer)
			{
				return m_RacerQuickRaceInfo;
			}
			else
			{
				return m_CopQuickRaceInfo;
			}
		}
		
		/// <summary>
		/// Copies the item ids only into the in-memory info; SaveQuickRaceInfo is what persists
		/// them.
		/// </summary>
		private void StoreQuickRaceInfo()
		{
			QuickRaceInfo currentInfo = GetCurrentQuickRaceInfo();
			currentInfo.Car = m_CarBox.GetCurrentItem();
			currentInfo.RaceType = m_EventBox.GetCurrentItem();
			currentInfo.Environment = m_TrackBox.GetCurrentItem();
			currentInfo.Conditions = m_TimeBox.GetCurrentItem();
		}
		
		private void SaveQuickRaceInfo()
		{
			StoreQuickRaceInfo();
			ProgressionManager pm = Application.GetApplication().GetProgressionManager();
			// Both careers are passed to the progression manager before the save game is written,
			// so the career that is not shown is saved too.
			pm.SetQuickRaceInfo(m_CopQuickRaceInfo, CareerType.CareerType.CareerType_Cop);
			pm.SetQuickRaceInfo(m_RacerQuickRaceInfo, CareerType.CareerType.CareerType_Racer);
			Application.GetApplication().GetSaveGame().Save();
		}
		
		private ArrowBox m_CareerBox;
		private ArrowBox m_EventBox;
		private ArrowBox m_TrackBox;
		private ArrowBox m_TimeBox;
		private ArrowBox m_CarBox;
		
		private CareerType.CareerType m_SelectedCareer;
		/// <summary>
		/// m_Car and m_Race are what Accept uses. They are set by the car and event callbacks and
		/// by the restore step.
		/// </summary>
		private sydaro.car.CarDescriptionComponent m_Car;
		private RaceDescriptionComponent m_Race;
		
		private List<sydaro.car.CarDescriptionComponent> m_CarChoices = new List<sydaro.car.CarDescriptionComponent>();
		private List<RaceDescriptionComponent> m_RaceChoices = new List<RaceDescriptionComponent>();
		
		private QuickRaceInfo m_CopQuickRaceInfo;
		private QuickRaceInfo m_RacerQuickRaceInfo;
	}
}
