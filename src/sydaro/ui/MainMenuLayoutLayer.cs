/*
 * Runs the main menu screen: a radial menu of entries, a scrolling news ticker and a sliding
 * banner, both filled from IPSP requests, and in trial mode a buy-now button. OnConstruction
 * builds the menu items, with fewer in trial mode, issues the first banner and ticker requests,
 * and then picks the highlighted item from the screen the player came from.
 * InitializeInputCallbacksOnLayouts attaches tap handlers to the same icon regions. Each update
 * re-requests tickers, advances the radial menu and moves the banner offset, while the IPSP
 * callbacks write banner and ticker data into fields that drawing and input read. Career and quick
 * race presses may first show a tutorial prompt and record where it was raised in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using cynovik.layout;
using microedition.m3g;
using sydaro.event_.description;
using sydaro.gamedata.CareerType;
using sydaro.sound;
using tallavo;
namespace sydaro.ui
{
	public class MainMenuLayoutLayer : LayoutLayer
	{
		/// <summary>
		/// The constructor's empty instance keeps this non-null until OnConstruction replaces it
		/// with a menu built from the item list.
		/// </summary>
		private RadialMenu m_RadialMenu;
		private Ticker m_Ticker;
		private Banner m_Banner;
		private Texture2D m_BannerTexture;
		private FloatRectangle m_BannerRect;
		/// <summary>
		/// Horizontal offset added to both banner edges in DrawBanner; it moves between the banner
		/// rect width and 0 so the banner slides sideways.
		/// </summary>
		private InterpolatorFloat m_BannerX;
		/// <summary>
		/// Position in the latest ticker list. -1 means no ticker has been shown yet, which
		/// triggers the first reveal in OnGetTickers and hides the ticker in InitializeAnimations.
		/// </summary>
		private int m_TickerIndex;
		private AbstractText m_TickerText;
		private Button m_BuyGameButton;
		/// <summary>
		/// Set while a ticker re-request is pending, so UpdateTickers sends no second request
		/// before OnGetTickers clears it.
		/// </summary>
		private bool m_TickerRequested;
		/// <summary>
		/// Static so it survives across the dialog round trip: 1 when the tutorial prompt came from
		/// the career button, 2 from quick race. OnDialogDecline reads it.
		/// </summary>
		public static int m_TutorialCalledFromWhere;
		public enum AutoLogEvents
		{
			CALLEDFROMEVENT,
			CALLEDFROMAUTOLOGLIST,
			CALLEDFROMTOURNAMENTLIST
		}
		public MainMenuLayoutLayer(int initialScreen) : base(initialScreen)
		{
			this.m_RadialMenu = new RadialMenu();
			this.m_TickerIndex = -1;
			this.m_Ticker = null;
			this.m_TickerText = null;
			this.m_Banner = null;
			this.m_BannerTexture = null;
			this.m_BannerRect = default(FloatRectangle);
			this.m_BannerX = new InterpolatorFloat(0f);
			this.m_BuyGameButton = new Button();
			this.m_TickerRequested = false;
		}
		/// <summary>
		/// Clears the ticker and banner callbacks held by IPSP. OnConstruction and UpdateTickers
		/// hand this layer's methods to IPSP as callbacks.
		/// </summary>
		public void Dispose()
		{
			IPSP.GetIPSP().ClearTickersCallback();
			IPSP.GetIPSP().ClearBannersCallback();
		}
		/// <summary>
		/// The base always gets the event. The radial menu and the buy button get it only in the
		/// display state, and the method returns false in every case.
		/// </summary>
		public override bool OnLayoutEvent(global::cynovik.Event event_)
		{
			base.OnLayoutEvent(event_);
			if (this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY)
			{
				this.m_RadialMenu.OnEvent(event_);
				if (SYDARO.TrialMode)
				{
					this.m_BuyGameButton.OnEvent(event_);
				}
			}
			return false;
		}
		public override bool OnLayoutUpdate(global::cynovik.Timestep timestep)
		{
			base.OnLayoutUpdate(timestep);
			return false;
		}
		public override void OnConstruction()
		{
			// Trial mode fixes the selected career to cop before the menu is built.
			if (SYDARO.TrialMode)
			{
				Application.GetApplication().GetProgressionManager().SetSelectedCareer(CareerType.CareerType_Cop);
			}
			Layout radialButtonLayout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
			List<RadialMenuItem> list = new List<RadialMenuItem>();
			// Item order sets the indices that the restore switch below uses. Full mode: 0 play, 1
			// quick race, 2 stats, 3 options, 4 help, 5 leaderboards, 6 achievements. Trial mode:
			// 0 play, 1 options, 2 help, 3 leaderboards, 4 achievements.
			list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_CAREER"), SYDARO.TrialMode ? "UI_PLAY_LITE" : "UI_PLAY", SoundLoader.GetUISoundSelect()));
			if (!SYDARO.TrialMode)
			{
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_QUICKRACE"), "UI_QUICKRACE", SoundLoader.GetUISoundSelect()));
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_STATS"), "UI_STATS", SoundLoader.GetUISoundSelect()));
			}
			list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_OPTIONS"), "UI_OPTIONS", SoundLoader.GetUISoundSelect()));
			list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_HELP"), "UI_HELPABOUT", SoundLoader.GetUISoundSelect()));
			if (!SYDARO.TrialMode)
			{
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_LEADERBOARD"), "UI_LEADERBOARDS", SoundLoader.GetUISoundSelect()));
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_ACHIEVEMENTS"), "UI_ACHIEVEMENTS", SoundLoader.GetUISoundSelect()));
			}
			else
			{
				// In trial mode these two items are still added, with an extra false argument, so
				// the trial indices 3 and 4 stay valid.
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_LEADERBOARD"), "UI_LEADERBOARDS", SoundLoader.GetUISoundSelect(), false));
				list.Add(new RadialMenuItem(radialButtonLayout.GetImageRegion("ICON_ACHIEVEMENTS"), "UI_ACHIEVEMENTS", SoundLoader.GetUISoundSelect(), false));
			}
			TexturePack currentTexturePack = this.GetCurrentTexturePack();
			this.m_RadialMenu = new RadialMenu("UI_RADIAL_MENU", currentTexturePack, list, LayoutLayerFactory.GetInstance().GetCopUIEntityColour(), true);
			// The ticker sublayout is cloned and hidden here. AnimateTicker makes it visible once
			// a ticker response arrives.
			SubLayout subLayout = this.GetCurrentLayout().GetSubLayout("TICKER");
			if (subLayout != null)
			{
				subLayout.CloneReferencedLayout();
				subLayout.SetVisible(false);
				this.m_TickerText = subLayout.GetLayout().GetTextEntity("TXT_TICKER");
				if (this.m_TickerText != null)
				{
					this.m_TickerText.SetScrollMode(AbstractText.ScrollMode.SCROLLMODE_TICKER);
					this.AddButton(new LayoutButton(this.m_TickerText, new LayoutButtonTapCallback(this.OnTickerTapped), SoundLoader.GetUISoundSelect()));
					// Requests go out only when the ticker text entity exists. Their results come
					// back through OnGetBanner and OnGetTickers.
					IPSP.GetIPSP().GetBanners(LayoutLayer.GetCurrentLocaleCode(), 1, new BannersCallback(this.OnGetBanner));
					IPSP.GetIPSP().GetTickers(LayoutLayer.GetCurrentLocaleCode(), 1, 8, new TickersCallback(this.OnGetTickers));
				}
			}
			base.OnConstruction();
			// Highlights the menu entry matching the screen being left, so backing out lands on
			// the entry that led there. Example: returning from options page 2 selects 3, or 1 in
			// trial mode, where options is second in the list. Career lobby and car screens keep
			// the current selection.
			int previousScreen = LayoutLayerFactory.GetInstance().GetPreviousScreen();
			int num;
			int num2;
			int num3;
			int num4;
			switch (previousScreen)
			{
				case (int)Screen.SCREEN_CAREER_SELECT:
					this.m_RadialMenu.SetCurrentItemIndex(0);
					break;
				case (int)Screen.SCREEN_CAREER_COP_SELECT:
				case (int)Screen.SCREEN_CAREER_COP_LOBBY:
				case (int)Screen.SCREEN_CAREER_RACER_LOBBY:
				case (int)Screen.SCREEN_CAR_SELECT_COP:
				case (int)Screen.SCREEN_CAR_SELECT_RACER:
				case (int)Screen.SCREEN_CAR_SHOWROOM:
					break;
				case (int)Screen.SCREEN_CAREER_STATS_COP:
				case (int)Screen.SCREEN_CAREER_ACHIEVEMENTS_COP:
				case (int)Screen.SCREEN_CAREER_STATS_RACER:
				case (int)Screen.SCREEN_CAREER_ACHIEVEMENTS_RACER:
					this.m_RadialMenu.SetCurrentItemIndex(2);
					break;
				case (int)Screen.SCREEN_OPTIONS_PAGE1:
				case (int)Screen.SCREEN_OPTIONS_PAGE2:
					num2 = 3;
					if (SYDARO.TrialMode)
					{
						num2 = 1;
					}
					this.m_RadialMenu.SetCurrentItemIndex(num2);
					break;
				// The help screen is matched through a ScreenID constant, not a Screen value like
				// the other cases.
				case ScreenID.HELPLEGAL:
					num3 = 4;
					if (SYDARO.TrialMode)
					{
						num3 = 2;
					}
					this.m_RadialMenu.SetCurrentItemIndex(num3);
					break;
				default:
					// The remaining screens are tested in nested switches: quick race gives 1,
					// host/join gives 5, leaderboard select gives 5 (3 in trial), and the
					// achievement screens give 6 (4 in trial).
					switch (previousScreen)
					{
						case (int)Screen.SCREEN_QUICK_RACE:
							this.m_RadialMenu.SetCurrentItemIndex(1);
							break;
						default:
							switch (previousScreen)
							{
								case (int)Screen.SCREEN_MULTI_HOSTJOIN:
									this.m_RadialMenu.SetCurrentItemIndex(5);
									break;
								case (int)Screen.SCREEN_MULTI_JOINLIST:
									break;
								default:
									switch (previousScreen)
									{
										case (int)Screen.SCREEN_LB_SELECT_COP_OR_RACER:
											num = 5;
											if (SYDARO.TrialMode)
											{
												num = 3;
											}
											this.m_RadialMenu.SetCurrentItemIndex(num);
											break;
										case (int)Screen.SCREEN_LB_COP_SELECT:
											break;
										default:
											switch (previousScreen)
											{
												case (int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP:
												case (int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_RACER:
													num4 = 6;
													if (SYDARO.TrialMode)
													{
														num4 = 4;
													}
													this.m_RadialMenu.SetCurrentItemIndex(num4);
													break;
												default:
													break;
											}
											break;
									}
									break;
							}
							break;
					}
					break;
			}
		}
		/// <summary>
		/// The banner is drawn after the radial menu, so it sits on top. Nothing is drawn while the
		/// layer is disabled.
		/// </summary>
		public override void OnDraw(global::cynovik.SpriteGraphics sg)
		{
			if (this.GetEnabled())
			{
				base.OnDraw(sg);
				this.m_RadialMenu.Draw(sg);
				this.DrawBanner(sg);
			}
		}
		/// <summary>
		/// The hardware back key exits the application from this screen; returning true marks the
		/// key as handled.
		/// </summary>
		public override bool OnHardBackKeyEvent()
		{
			SYDARO.m_SYDARO.Exit();
			return true;
		}
		/// <summary>
		/// On entry the banner starts offset by its full rect width and slides to 0 over 500.
		/// Example: a rect 200 wide is first drawn 200 units right of its layout position. Ticker
		/// scrolling restarts only if a ticker has already been shown.
		/// </summary>
		protected override void OnTransitionIn()
		{
			base.OnTransitionIn();
			this.m_RadialMenu.InitTransitionIn();
			if (this.m_TickerIndex != -1 && this.m_TickerText != null)
			{
				this.m_TickerText.ResetScrolling();
			}
			if (SYDARO.TrialMode)
			{
				this.m_BuyGameButton.SetFillVisibleOnUp(true);
			}
			if (this.m_Banner != null)
			{
				this.m_BannerX.SetConstantValue(this.m_BannerRect.Width);
				this.m_BannerX.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
			}
		}
		protected override void OnTransitionOut()
		{
			base.OnTransitionOut();
			this.m_RadialMenu.InitTransitionOut();
			if (this.m_Banner != null)
			{
				this.m_BannerX.SetConstantValue(0f);
				// On exit the banner slides from 0 to its image width, the reverse of the entry
				// slide.
				this.m_BannerX.SetTargetValue((float)this.m_Banner.GetImageWidth(), 500, InterpolationType.INTERP_Smooth);
			}
		}
		protected override void InitializeInputCallbacksOnLayouts()
		{
			// BTN_STORE and BTN_AUTOLOG are hidden in both modes. Only the buy-now sublayout
			// depends on trial mode.
			this.GetLayout(16).SetEntityVisible("BTN_EA", false);
			if (SYDARO.TrialMode)
			{
				this.GetLayout(16).SetEntityVisible("BTN_STORE", false);
				this.GetLayout(16).SetEntityVisible("BTN_AUTOLOG", false);
			}
			else
			{
				this.GetLayout(16).SetEntityVisible("BTN_STORE", false);
				this.GetLayout(16).SetEntityVisible("BTN_AUTOLOG", false);
			}
			Layout layout = LayoutData.GetInstance().GetLayout("UI_RADIAL_BUTTON");
			if (layout != null)
			{
				// Each radial icon region gets its handler. In trial mode quick race and stats get
				// none, matching their absence from the menu list.
				this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_CAREER"), new LayoutButtonTapCallback(this.OnCareerPressed), ""));
				if (!SYDARO.TrialMode)
				{
					this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_QUICKRACE"), new LayoutButtonTapCallback(this.OnQuickRacePressed), ""));
					this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_STATS"), new LayoutButtonTapCallback(this.OnStatsPressed), ""));
				}
				this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_OPTIONS"), new LayoutButtonTapCallback(this.OnOptionsPressed), ""));
				this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_HELP"), new LayoutButtonTapCallback(this.OnHelpPressed), ""));
				this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_LEADERBOARD"), new LayoutButtonTapCallback(this.OnLeaderboardPressed), ""));
				this.AddButton(new LayoutButton(layout.GetImageRegion("ICON_ACHIEVEMENTS"), new LayoutButtonTapCallback(this.OnAchievementsPressed), ""));
			}
			if (SYDARO.TrialMode)
			{
				SubLayout subLayout = this.GetLayout(16).GetSubLayout("BUY_NOW");
				if (subLayout != null)
				{
					// The label comes from the UI_BUY_NOW string. The medium italic font is kept
					// when the locale option equals 1; any other locale value gets the small
					// italic font.
					this.m_BuyGameButton = Button.Create(subLayout, "BTN_TEXT", new Button.ButtonCallback(this.OnUpsellPressed), SoundLoader.GetUISoundSelect());
					this.GetLayout(16).GetSubLayout("BUY_NOW").GetLayout().SetMutableText("BTN_TEXT", TextManager.GetInstance().GetString("UI_BUY_NOW"));
					AbstractText textEntity = this.GetLayout(16).GetSubLayout("BUY_NOW").GetLayout().GetTextEntity("BTN_TEXT");
					if (textEntity != null)
					{
						string fontDescriptionId = "FONT_MEDIUM_ITALIC_WHITE";
						if (Application.GetApplication().GetOptions().locale.GetValue() != 1)
						{
							fontDescriptionId = "FONT_SMALL_ITALIC_WHITE";
						}
						textEntity.SetFontDescriptionId(fontDescriptionId);
					}
					this.GetLayout(16).SetEntityVisible("BUY_NOW", true);
					this.m_BuyGameButton.SetFillVisibleOnUp(true);
				}
			}
		}
		/// <summary>
		/// Every animated entity gets the full view size as its bounds rectangle.
		/// </summary>
		protected override void CreateAnimations()
		{
			base.CreateAnimations();
			float width = (float)Application.GetApplication().GetM3GView().GetWidth();
			float height = (float)Application.GetApplication().GetM3GView().GetHeight();
			FloatRectangle floatRectangle = new FloatRectangle(0f, 0f, width, height);
			Layout layout = this.GetLayout(16);
			this.CreateAnimatedEntity(layout.GetEntity("BTN_EA"), floatRectangle, 16);
			this.CreateAnimatedEntity(layout.GetEntity("STRING_EA"), floatRectangle, 16);
			if (SYDARO.TrialMode)
			{
				this.CreateAnimatedEntity(layout.GetEntity("BUY_NOW"), floatRectangle, 16);
			}
			this.CreateAnimatedEntity(layout.GetEntity("TICKER"), floatRectangle, 16);
		}
		/// <summary>
		/// Entities enter and leave in staggered steps 0.3 apart. Example: a minimum delay of 0.2
		/// gives 0.5 for the buy button and 0.8 for the BTN_EA/STRING_EA pair on entry; on exit the
		/// pair leaves at 0.2, before the buy button. Outside the transition states both use no
		/// transition and a delay of 0.
		/// </summary>
		protected override void InitializeAnimations()
		{
			base.InitializeAnimations();
			this.InitializeCommonAnimations(true, (ScreenState)this.GetCurrentScreenState());
			float minInitialDelay = this.GetMinInitialDelay();
			float secondDelay = minInitialDelay + 0.3f;
			float thirdDelay = secondDelay + 0.3f;
			Layout currentLayout = this.GetCurrentLayout();
			TransitionType transitionType = TransitionType.TRANSITIONTYPE_NONE;
			TransitionFlags type = TransitionFlags.TRANSITIONFLAG_NONE;
			float delay = 0f;
			float eaDelay = 0f;
			if (this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_TRANSITIONIN)
			{
				transitionType = TransitionType.FROM_RIGHT;
				type = TransitionFlags.ALPHA_FADEIN;
				delay = secondDelay;
				eaDelay = thirdDelay;
			}
			else
			{
				if (this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_TRANSITIONOUT)
				{
					transitionType = TransitionType.TO_RIGHT;
					type = TransitionFlags.ALPHA_FADEOUT;
					delay = secondDelay;
					eaDelay = minInitialDelay;
				}
			}
			if (SYDARO.TrialMode)
			{
				this.AnimateEntity(currentLayout.GetEntity("BUY_NOW"), transitionType, type, delay);
			}
			this.AnimateEntity(currentLayout.GetEntity("BTN_EA"), transitionType, type, eaDelay);
			this.AnimateEntity(currentLayout.GetEntity("STRING_EA"), transitionType, type, eaDelay);
			// Passing hide while m_TickerIndex is -1 keeps the ticker hidden until a ticker
			// response first arrives.
			this.AnimateTicker(this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_TRANSITIONIN, minInitialDelay, this.m_TickerIndex == -1);
		}
		protected override void UpdateCurrentScreen(global::cynovik.Timestep timestep)
		{
			base.UpdateCurrentScreen(timestep);
			this.UpdateTickers(timestep);
			// While displayed and the UI camera is neither animating nor looping, a
			// TransitionToMainMenuEvent is posted on each update in which these conditions hold.
			if (this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY && !LayoutLayerFactory.GetInstance().IsUICameraAnimating() && !LayoutLayerFactory.GetInstance().IsUICameraLooping())
			{
				LayoutLayerFactory.GetInstance().PostEvent(new TransitionToMainMenuEvent());
			}
			this.m_RadialMenu.Update(timestep);
			// Must advance every update: both DrawBanner and the banner tap test in
			// OnPointerRelease read this interpolator.
			this.m_BannerX.OnUpdate(timestep);
			this.UpdateFade();
		}
		protected override void OnPointerPress(global::cynovik.PointerPressEvent e)
		{
		}
		protected override void OnPointerMove(global::cynovik.PointerMoveEvent e)
		{
		}
		protected override void OnPointerRelease(global::cynovik.PointerReleaseEvent e)
		{
			// A tap counts only once the slide has finished. The hit test uses the unshifted rect,
			// which matches the drawn banner when the offset has reached 0.
			if (this.m_Banner != null && this.GetCurrentScreenState() == (int)ScreenState.SCREENSTATE_DISPLAY && this.m_BannerX.IsFinished() && this.m_BannerRect.ContainsPoint(e.GetX(), e.GetY()))
			{
				this.OnBannerTapped();
			}
		}
		protected override void OnFinishedTransitionIn()
		{
			base.OnFinishedTransitionIn();
		}
		/// <summary>
		/// Fetches the next ticker once the current one has finished scrolling. An index of 0 or
		/// more means one is already showing.
		/// </summary>
		private void UpdateTickers(global::cynovik.Timestep timestep)
		{
			if (this.m_TickerIndex >= 0 && !this.m_TickerRequested && this.m_TickerText != null && this.m_TickerText.IsTickerFinished())
			{
				this.m_TickerRequested = true;
				IPSP.GetIPSP().GetTickers(LayoutLayer.GetCurrentLocaleCode(), 1, 8, new TickersCallback(this.OnGetTickers));
			}
		}
		/// <summary>
		/// Cycles through the returned list. Example: with 3 tickers and index 2, the index becomes
		/// 3 and wraps to 0. The first response moves the index from -1 to 0 and starts the reveal
		/// animation.
		/// </summary>
		private void OnGetTickers(List<Ticker> tickers)
		{
			if (!SYDARO.TrialMode)
			{
				return;
			}
			// Responses that arrive while the screen state is 3 are ignored.
			if (this.GetCurrentScreenState() == 3)
			{
				return;
			}
			if (tickers.Count > 0)
			{
				if (this.m_TickerIndex == -1)
				{
					this.AnimateTicker(true, 0f);
				}
				this.m_TickerIndex++;
				if (this.m_TickerIndex >= tickers.Count)
				{
					this.m_TickerIndex = 0;
				}
				this.m_Ticker = tickers[this.m_TickerIndex];
				// Text is set only when the ticker entity is a MutableText.
				MutableText mutableText = this.m_TickerText as MutableText;
				if (mutableText != null)
				{
					mutableText.SetText(this.m_Ticker.GetMessage());
				}
				this.m_TickerRequested = false;
				return;
			}
			// An empty list shows a local offline message as a ticker and still counts as shown,
			// setting the index to 0.
			string messageId = SYDARO.TrialMode ? "LITE_TICKER_OFFLINE" : "TICKER_OFFLINE";
			this.m_Ticker = new Ticker(0, "", "", TextManager.GetInstance().GetString(messageId), "");
			if (this.m_TickerIndex == -1)
			{
				this.AnimateTicker(true, 0f);
			}
			this.m_TickerIndex = 0;
			MutableText mutableText2 = this.m_TickerText as MutableText;
			if (mutableText2 != null)
			{
				mutableText2.SetText(this.m_Ticker.GetMessage());
			}
			this.m_TickerRequested = false;
		}
		private void OnGetBanner(List<Banner> banners)
		{
			// Only the first banner is used, and responses during transition out are dropped. The
			// rect comes from the BANNER entity laid out in a frame the size of the view.
			if (banners.Count > 0 && this.GetCurrentScreenState() != (int)ScreenState.SCREENSTATE_TRANSITIONOUT)
			{
				float width = (float)Application.GetApplication().GetM3GView().GetWidth();
				float height = (float)Application.GetApplication().GetM3GView().GetHeight();
				this.m_Banner = banners[0];
				this.m_BannerTexture = new Texture2D(this.m_Banner.GetImage());
				this.m_BannerTexture.SetWrapping(240, 240);
				this.m_BannerTexture.SetFiltering(208, 209);
				this.m_BannerRect = this.GetCurrentLayout().GetEntityRect("BANNER", 0f, 0f, width, height);
				// Starts the same slide-in from the rect width to 0 as OnTransitionIn.
				this.m_BannerX.SetConstantValue(this.m_BannerRect.Width);
				this.m_BannerX.SetTargetValue(0f, 500, InterpolationType.INTERP_Smooth);
			}
		}
		private void OnBannerTapped()
		{
		}
		private bool OnTickerTapped()
		{
			return false;
		}
		/// <summary>
		/// Convenience overload that always reveals or moves the ticker and never hides it.
		/// </summary>
		private void AnimateTicker(bool transitionIn, float initialDelay)
		{
			this.AnimateTicker(transitionIn, initialDelay, false);
		}
		private void AnimateTicker(bool transitionIn, float initialDelay, bool hide)
		{
			Entity entity = this.GetCurrentLayout().GetEntity("TICKER");
			if (entity == null)
			{
				return;
			}
			AnimatedEntity animatedEntity = this.m_Layouts[this.GetCurrentScreen()].GetAnimatedEntity(entity);
			if (animatedEntity == null)
			{
				return;
			}
			// Hide takes effect only after the ticker's animation has finished; otherwise the call
			// does nothing.
			if (hide)
			{
				if (animatedEntity.IsFinished())
				{
					entity.SetVisible(false);
					return;
				}
			}
			else
			{
				entity.SetVisible(true);
				// -0.1 is the offset used for the hidden position. Reveal and hide pass it in
				// swapped argument slots, so the move runs in opposite directions.
				float hiddenOffsetY = -0.1f;
				if (transitionIn)
				{
					animatedEntity.SetTargetPosition(0f, hiddenOffsetY, 0f, 0f, InterpolationType.INTERP_Smooth);
				}
				else
				{
					animatedEntity.SetTargetPosition(0f, 0f, 0f, hiddenOffsetY, InterpolationType.INTERP_Smooth);
				}
				TransitionFlags type = (!transitionIn) ? TransitionFlags.TO_BOTTOM : TransitionFlags.TO_TOP;
				this.AnimateEntity(entity, TransitionType.TO_POSITION, type, initialDelay);
			}
		}
		/// <summary>
		/// Declining the tutorial continues to where the player was heading. From career, it opens
		/// career select. From quick race, it selects the cop career and the tier and event of its
		/// first race, so that list must not be empty. In both cases the tutorial is marked
		/// complete and saved, so CheckTutorialQuestion will not ask again.
		/// </summary>
		private void OnDialogDecline()
		{
			Application application = Application.GetApplication();
			switch (MainMenuLayoutLayer.m_TutorialCalledFromWhere)
			{
				case 1:
					this.TransitionToScreen((int)Screen.SCREEN_CAREER_SELECT);
					break;
				case 2:
					{
						CareerType careerType = CareerType.CareerType_Cop;
						List<RaceDescriptionComponent> raceDescriptions = application.GetGameDescription().GetRaceDescriptions(careerType);
						application.GetProgressionManager().SetSelectedCareer(careerType);
						application.GetProgressionManager().SetSelectedTierID(raceDescriptions[0].GetParentTier().GetTierID(), careerType);
						application.GetProgressionManager().SetSelectedEventID(raceDescriptions[0].GetRaceID());
						this.TransitionToScreen((int)Screen.SCREEN_QUICK_RACE);
						break;
					}
			}
			application.GetProgressionManager().SetTutorialComplete(true);
			application.GetSaveGame().Save();
		}
		/// <summary>
		/// Accepting sets the tutorial option, starts the cop tutorial and removes this layer as it
		/// transitions away.
		/// </summary>
		private void OnTutorialConfirm()
		{
			Application.GetApplication().GetOptions().playTutorial = true;
			Application.GetApplication().StartTutorial(CareerType.CareerType_Cop);
			this.TransitionAndRemove();
		}
		/// <summary>
		/// Returns true when the prompt dialog was shown, telling the caller not to navigate. Trial
		/// mode never prompts: it marks the tutorial complete, saves and returns false.
		/// </summary>
		private bool CheckTutorialQuestion(bool calledFromCareer)
		{
			if (!Application.GetApplication().GetProgressionManager().IsTutorialComplete())
			{
				if (SYDARO.TrialMode)
				{
					Application application = Application.GetApplication();
					application.GetProgressionManager().SetTutorialComplete(true);
					application.GetSaveGame().Save();
					return false;
				}
				MainMenuLayoutLayer.m_TutorialCalledFromWhere = ((!calledFromCareer) ? 2 : 1);
				DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString("UI_TUTORIAL_PROMPT"));
				dialogOptions.SetConfirmCallback(new DialogCallback(this.OnTutorialConfirm));
				dialogOptions.SetDeclineCallback(new DialogCallback(this.OnDialogDecline));
				this.TransitionToDialog(dialogOptions);
				return true;
			}
			else
			{
				return false;
			}
		}
		private bool OnCareerPressed()
		{
			if (this.CheckTutorialQuestion(true))
			{
				return true;
			}
			TransitionToScreen((int)Screen.SCREEN_CAREER_SELECT);
			return true;
		}
		private bool OnMultiplayerPressed()
		{
			this.TransitionToScreen((int)Screen.SCREEN_MULTI_HOSTJOIN);
			return true;
		}
		/// <summary>
		/// Shows a no-internet dialog whose confirm handler has an empty body.
		/// </summary>
		private bool OnAutologPressed()
		{
			DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString("UI_NO_INTERNET"));
			dialogOptions.SetConfirmCallback(new DialogCallback(this.OnWifi3gConnectionNotFound));
			this.TransitionToDialog(dialogOptions);
			return true;
		}
		private void OnUpdateMessageDecline()
		{
		}
		private void DisplayUpdateMessage()
		{
			DialogOptions dialogOptions = new DialogOptions(TextManager.GetInstance().GetString("STR_UPDATE_GAME"));
			dialogOptions.SetDeclineCallback(new DialogCallback(this.OnUpdateMessageDecline));
			this.TransitionToDialog(dialogOptions);
		}
		private bool OnLeaderboardPressed()
		{
			// When LiveProcessor reports that an update is needed, an update dialog replaces
			// navigation. Achievements checks the same state.
			if (LiveProcessor.gamestate == LiveProcessor.GameState.UpdateNeeded)
			{
				DisplayUpdateMessage();
			}
			else
			{
				this.TransitionToScreen((int)Screen.SCREEN_LB_SELECT_COP_OR_RACER);
			}
			return true;
		}
		private bool OnAchievementsPressed()
		{
			if (LiveProcessor.gamestate == LiveProcessor.GameState.UpdateNeeded)
			{
				DisplayUpdateMessage();
			}
			else
			{
				// Opens the cop achievements screen. Coming back from it restores index 6, or 4 in
				// trial mode.
				this.TransitionToScreen((int)Screen.SCREEN_LB_CAREER_ACHIEVEMENTS_COP);
			}
			return true;
		}
		private bool OnOptionsPressed()
		{
			this.TransitionToScreen((int)Screen.SCREEN_OPTIONS_PAGE1);
			return true;
		}
		private bool OnHelpPressed()
		{
			this.TransitionToScreen(ScreenID.HELPLEGAL);
			return true;
		}
		private bool OnQuickRacePressed()
		{
			if (this.CheckTutorialQuestion(false))
			{
				return true;
			}
			this.TransitionToScreen((int)Screen.SCREEN_QUICK_RACE);
			return true;
		}
		private bool OnStatsPressed()
		{
			this.TransitionToScreen((int)Screen.SCREEN_CAREER_STATS_COP);
			return true;
		}
		private void OnUpsellPressed()
		{
			// Navigates by the raw screen id 61 instead of a Screen constant.
			this.TransitionToScreen(61);
		}
		private void OnWifi3gConnectionNotFound()
		{
		}
		private void DrawBanner(SpriteGraphics sg)
		{
			if (this.m_Banner != null)
			{
				sg.SetIdentity();
				// The horizontal offset shifts both edges. Example: Left 100, width 200 and offset
				// 50 draw from 150 to 350. The right texture coordinate is the banner image width
				// over the texture image width, for example 300/512 ≈ 0.59. The bottom coordinate
				// divides the banner image height by the banner image's own height.
				sg.DrawTextureRegion(this.m_BannerRect.Left + this.m_BannerX.GetValue(), this.m_BannerRect.Top, this.m_BannerRect.Right() + this.m_BannerX.GetValue(), this.m_BannerRect.Bottom(), this.m_BannerTexture, 0f, 0f, (float)this.m_Banner.GetImageWidth() / (float)this.m_BannerTexture.GetImage().GetWidth(), (float)this.m_Banner.GetImageHeight() / (float)this.m_Banner.GetImage().GetHeight());
			}
		}
	}
}
