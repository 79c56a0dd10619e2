/*
 * Runs the startup sequence as a per-frame state machine. It picks and plays the intro video while
 * the startup loader runs, shows a PSA screen for three seconds, then shows a spinning loading
 * screen until loading finishes. OnUpdate first starts the main menu loader once the startup
 * loader is done, then steps the current state. CheckLoadProgress ends the sequence by either
 * starting the tutorial or pushing the loaded menu layer, and in both cases removes this layer.
 * The PSA, loading and resume paths share m_InitSound, so sound is initialized once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using cynovik;
using cynovik.app;
using cynovik.layout;
using microedition.m3g;
using cynovik.ipsp;
using sydaro.layers;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;
using sydaro.ui;
using sydaro.mainmenu;
using tallavo;
using sydaro.debug;

namespace sydaro.layers
{
public class IntroSplashLayer : SpriteGraphicsLayer
{
	/// <summary>
	/// States advance in declared order, except that a return from tombstone skips StatePSA.
	/// StateNone is set after this layer removes itself, and no state handler runs for it.
	/// </summary>
	private enum State
	{
		StateInit = 0,
		StateLoadVideo = 1,
		StateVideo = 2,
		StatePSA = 3,
		StateLoading = 4,
		StateNone = 5
	};

	private float m_CurrentVideoTime;
	private float m_CurrentPSATime;
	private IViewVideo m_VideoView;
	/// <summary>
	/// Started in UpdateLoadVideo, so loading overlaps the video. Its progress gates leaving the
	/// video and creating the menu loader.
	/// </summary>
	private Task m_StartupLoaderTask;
	/// <summary>
	/// Stays null until the startup loader completes, and stays null on the tutorial path outside
	/// trial mode.
	/// </summary>
	private MainMenuLoaderTask m_MainMenuLoaderTask;

	private IntroSplashLayer.State m_State;
	private bool m_InitSound;
	private bool m_DeviceTokenRequested;

	private float m_LoadingIconRotation;

	public IntroSplashLayer()
	{
		this.m_CurrentVideoTime = 0.0F;
		this.m_StartupLoaderTask = new StartupLoaderTask();
		this.m_MainMenuLoaderTask = null;
		this.m_VideoView = IViewVideo.CreateViewVideo();
		this.m_State = State.StateInit;
		this.m_InitSound = false;
		this.m_LoadingIconRotation = 0.0F;
		this.m_CurrentPSATime = 0.0F;
		this.m_DeviceTokenRequested = false;
	}

	private string GetCurrentLocaleCode()
	{
		Options options = Application.GetApplication().GetOptions();
		return LocaleUtilities.GetLocaleCode((LocaleUtilities.Locale)options.locale.GetValue());
	}

	/// <summary>
	/// The state is set before InitURL so that UpdateLoadVideo polls for preload on the next
	/// update. WP7 uses a content-relative path, the listed first-generation iOS devices get the
	/// .mov file, and all other devices get the .mp4 under the resource path.
	/// </summary>
	public void StartVideo()
	{
		this.m_State = State.StateLoadVideo;

		string path;
		switch ( Platform.GetPlatform().GetDeviceType() )
		{
			case DevicePlatform.WP7:
				path = "Content/sydaro_intro_iphone4.mp4";
				break;
			case DevicePlatform.iPhoneGen1:
			case DevicePlatform.iPodGen1:
			case DevicePlatform.iPhoneGen13G:
			case DevicePlatform.iPodGen2:
			case DevicePlatform.iPhone3GS:
			case DevicePlatform.iPodGen3:
			case DevicePlatform.Simulator:
				path = Platform.GetPlatform().GetResourcePath() + "/published/video/sydaro_intro_iphone.mov";
				break;
			case DevicePlatform.iPad:
			case DevicePlatform.iPodGen4:
			case DevicePlatform.iPhoneUnknown:
			case DevicePlatform.iPodUnknown:
			case DevicePlatform.iPadUnknown:
			case DevicePlatform.iPhoneSimulator:
			case DevicePlatform.iPhone4Simulator:
			case DevicePlatform.iPadSimulator:
			default:
				path = Platform.GetPlatform().GetResourcePath() + "/published/video/sydaro_intro_iphone4.mp4";
				break;
		}

		m_VideoView.InitURL( path );
	}

	private void UpdateLoadVideo(Timestep timestep)
	{
		// Waits for preload, then starts the loader, plays the video and pushes the view with the
		// app's current orientation. With no video view, the loader starts and the state moves on
		// at once.
		if ( m_VideoView != null && m_VideoView.IsPreloaded() )
		{
			m_StartupLoaderTask.Start();
			m_VideoView.Play();
			m_VideoView.SetOrientation( cynovik.app.Application.GetApplication().GetM3GView().GetOrientation() );
			Platform.GetPlatform().PushView( m_VideoView );
			this.m_State = IntroSplashLayer.State.StateVideo;
		}
		else if ( m_VideoView == null )
		{
			m_StartupLoaderTask.Start();
			this.m_State = IntroSplashLayer.State.StateVideo;
		}
	}

	private void UpdateVideo(Timestep timestep)
	{
		if ( null != m_VideoView && !m_VideoView.IsFinished() )
		{
			m_VideoView.IsPlaying();
		}

		if ( null != m_VideoView && m_VideoView.IsPlaying() )
		{
			// Time accumulates only while the video is playing, so pauses do not count toward the
			// 8-second threshold.
			m_CurrentVideoTime += timestep.GetSeconds();
		}

		// Until the startup loader reports 10%, a finished video does not advance the state and
		// controls stay off. After that, controls turn on once 8 seconds of playback have
		// accumulated.
		if ( m_StartupLoaderTask.GetProgress() >= 0.1f )
		{
			if ( m_VideoView != null && !m_VideoView.ControlsEnabled() && m_CurrentVideoTime >= 8.0 )
			{
				m_VideoView.EnableControls();
			}

			if( m_VideoView != null && m_VideoView.IsFinished() )
			{
				StopVideo();
			}
		}
	}

	private void UpdatePSA(Timestep timestep)
	{
		m_CurrentPSATime += timestep.GetSeconds();

		if (!m_InitSound)
		{
			Application.GetApplication().InitSound();
			m_InitSound = true;
		}

		// For example, with 1/30 s steps this takes 90 updates.
		if(m_CurrentPSATime >= 3.0f)
		{
			m_State = IntroSplashLayer.State.StateLoading;
		}
	}

	private void StopVideo()
	{
		Platform.GetPlatform().SetScreenDimEnabled( false );

		// After a return from tombstone the PSA is skipped and the loading screen shows straight
		// away. Otherwise the PSA text is filled in from the text manager before the PSA state
		// draws it.
		if ( !SYDARO.m_ReturnFromTombstone )
		{
			Layout layout = LayoutData.GetInstance().GetLayout("UI_PSA");
			layout.SetMutableText("PSA", TextManager.GetInstance().GetString("PSA"));
			m_State = State.StatePSA;
		}
		else
		{
			this.m_State = State.StateLoading;
		}
	}

	private void UpdateLoading(Timestep timestep)
	{
		// The rotation decreases by the elapsed seconds each update, so the icon turns at a
		// constant rate regardless of frame rate.
		m_LoadingIconRotation += -1.0f * timestep.GetSeconds();

		if ( !m_InitSound )
		{
			Application.GetApplication().InitSound();
			m_InitSound = true;
		}

		CheckLoadProgress();
	}

	private void DrawLoading(SpriteGraphics sg)
	{
		TexturePack texturePack = LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/loading.m3g");
		Layout layout = LayoutData.GetInstance().GetLayout("UI_LOADING_INTRO");
		layout.SetImageRotation("LOADING_CARS", m_LoadingIconRotation);
		layout.Draw(sg, texturePack, 0.0f, 0.0f, (float)GetWidth(), (float)GetHeight());
	}

	private void DrawPSA(SpriteGraphics sg)
	{
		TexturePack texturePack = LayoutLayerFactory.GetInstance().GetTexturePack("/published/texturepacks_ui/loading.m3g");
		Layout layout = LayoutData.GetInstance().GetLayout("UI_PSA");
		layout.Draw(sg, texturePack, 0.0f, 0.0f, (float)GetWidth(), (float)GetHeight());
	}

	/// <summary>
	/// Nothing happens until the startup loader is complete, and the device token is requested only
	/// once. The tutorial path needs no menu loader. On the other path m_MainMenuLoaderTask is
	/// already set, because OnUpdate creates it earlier in the same update, before dispatching to
	/// UpdateLoading.
	/// </summary>
	private void CheckLoadProgress()
	{
		if(m_StartupLoaderTask.GetProgress() >= 1.0f)
		{
			if(!m_DeviceTokenRequested)
			{
				m_DeviceTokenRequested = true;
				Platform.GetPlatform().RequestDeviceToken();
			}

			if ( Application.GetApplication().GetOptions().playTutorial )
			{
				Application.GetApplication().StartTutorial( CareerType.CareerType.CareerType_Cop, false );
				GetLayerStack().Remove(this);
				this.m_State = State.StateNone;
			}
			else if ( m_MainMenuLoaderTask.GetProgress() >= 1.0f )
			{
				// The menu layer is pushed before this layer is removed, so the next layer is on
				// the stack before this one leaves.
				GetLayerStack().Push( m_MainMenuLoaderTask.GetGameLayer() );
				GetLayerStack().Remove(this);
				this.m_State = State.StateNone;

				if (!SYDARO.TrialMode)
				{
					// Outside trial mode only, requests the IPSP message using the locale from the
					// current options.
					IPSP.GetIPSP().GetMessage( GetCurrentLocaleCode() );
				}
			}
			else
			{
				this.m_State = State.StateLoading;
			}
		}
	}

	// override draw
	public override void OnDraw(Renderer renderer)
	{
		// Each loader task gets a render callback every frame; the menu loader gets one only once
		// it exists.
		if ( m_StartupLoaderTask != null )
		{
			m_StartupLoaderTask.UpdateRender( renderer );
		}

		if ( m_MainMenuLoaderTask != null )
		{
			m_MainMenuLoaderTask.UpdateRender( renderer );
		}

		base.OnDraw( renderer );
	}

	public override void OnDraw(cynovik.SpriteGraphics sg)
	{
		switch ( this.m_State )
		{
			case State.StateLoading:
				DrawLoading( sg );
				break;
			case State.StatePSA:
				DrawPSA( sg );
				break;
			// Init, LoadVideo, Video and None all draw a full-screen black fill.
			default:
				// clear it
				sg.SetColor( Color.BLACK );
				sg.FillRect( 0.0f, 0.0f, (float)GetWidth(), (float)GetHeight() );
				break;
		}
	}

	// update
	public override bool OnUpdate(Timestep timestep)
	{
		// The null check makes this run once. In trial mode, the first-play flow goes to Purchase
		// and otherwise to Promo. Outside trial mode, the tutorial path creates no menu loader.
		if ( m_StartupLoaderTask.GetProgress() >= 1.0f && m_MainMenuLoaderTask == null )
		{
			// if trial mode, skip right to the promo or purchase screen
			if ( SYDARO.TrialMode )
			{
				MainMenuLayer.TransitionToScreen transitionToScreen = (MainMenuLayer.TransitionToScreen)(Application.GetApplication().GetOptions().firstPlayFlow ? MainMenuLayer.TransitionToScreen.Purchase : MainMenuLayer.TransitionToScreen.Promo);
				m_MainMenuLoaderTask = new MainMenuLoaderTask( (int)transitionToScreen );
				m_MainMenuLoaderTask.Start();
			}
			else if ( !Application.GetApplication().GetOptions().playTutorial )
			{
				m_MainMenuLoaderTask = new MainMenuLoaderTask();
				m_MainMenuLoaderTask.Start();
			}
		}

		switch ( this.m_State )
		{
			case IntroSplashLayer.State.StateInit:       StartVideo(); break;
			case IntroSplashLayer.State.StateLoadVideo:  UpdateLoadVideo(timestep); break;
			case IntroSplashLayer.State.StateVideo:      UpdateVideo(timestep); break;
			case IntroSplashLayer.State.StatePSA:        UpdatePSA(timestep); break;
			case IntroSplashLayer.State.StateLoading:    UpdateLoading(timestep); break;
		}

		// IPSP is updated on every update in every state, including StateNone.
		cynovik.ipsp.IPSP.GetIPSP().Update();

		return true;
	}

	// event
	public override bool OnEvent(Event event_)
	{
		int eventTypeId = event_.GetType();

		// On resume while still waiting for preload, the video is initialized again from scratch.
		// During playback, only sound is initialized, and only once. Every event returns false.
		if (eventTypeId == (int)sydaro.GameEvent.GameEvent.APP_RESUMED_GAME)
		{
			if ( this.m_State == IntroSplashLayer.State.StateLoadVideo )
			{
				StartVideo();
			}
			else if ( this.m_State == IntroSplashLayer.State.StateVideo )
			{
				if ( !m_InitSound )
				{
					Application.GetApplication().InitSound();
					m_InitSound = true;
				}
			}
		}

		return false;
	}
}
}
