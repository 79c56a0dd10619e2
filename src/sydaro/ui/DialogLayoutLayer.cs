using System.Collections.Generic;
using cynovik;
using cynovik.layout;
using cynovik.app;
using sydaro.sound;

namespace sydaro.ui
{
	public class DialogLayoutLayer : LayoutLayer
	{
		private const int DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE=51;
		private const int DIALOG_NOTIFICATION=52;
		private const int DIALOG_CONFIRMATION=53;
		private const int DIALOG_NOTIFICATION_OK_BUTTON=54;
		private const int DIALOG_COUNTDOWN=55;

		DialogOptions m_Options;
		TapToContinue m_TapToContinue;

		public DialogLayoutLayer(DialogOptions options) 
			: base(options.GetLayoutScreen())
		{
			m_Options=options;
		}

		public override void OnConstruction()
		{
			// Set custom entities for this Dialog.			
			if (GetLayout(DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE) != null)
			{
				// Custom Dialog Entities.
				this.GetLayout(DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE).SetMutableText("NOTIFICATION",m_Options.GetLocalisedString());
				this.GetLayout(DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE).SetEntityVisible("BG_TAP_TO_CONTINUE",true);
				
				// Setup Tap-to-Continue.
				m_TapToContinue=new TapToContinue(this.GetLayout(DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE).GetColoredEntity("TAP_TO_CONTINUE"));
			}
			
			if (GetLayout(DIALOG_NOTIFICATION_OK_BUTTON) != null)
			{
				// Custom Dialog Entities.
				this.GetLayout(DIALOG_NOTIFICATION_OK_BUTTON).SetMutableText("NOTIFICATION",m_Options.GetLocalisedString());
			}
			
			if (GetLayout(DIALOG_COUNTDOWN) != null)
			{
				// Custom Dialog Entities.
				this.GetLayout(DIALOG_COUNTDOWN).SetMutableText("NOTIFICATION",m_Options.GetLocalisedString());
			}
			
			if (GetLayout(DIALOG_CONFIRMATION) != null)
			{
				// Custom Dialog Entities.
				this.GetLayout(DIALOG_CONFIRMATION).SetMutableText("CONFIRMATION",m_Options.GetLocalisedString());
			}
			
			if (GetLayout(DIALOG_NOTIFICATION) != null)
			{
				// Custom Dialog Entities.
				this.GetLayout(DIALOG_NOTIFICATION).SetMutableText("NOTIFICATION",m_Options.GetLocalisedString());
				
				this.GetLayout(DIALOG_NOTIFICATION).SetEntityVisible("BG_TAP_TO_CONTINUE",false);
				this.GetLayout(DIALOG_NOTIFICATION).SetEntityVisible("TAP_TO_CONTINUE",false);
			}
				
			base.OnConstruction();
			
			LayoutLayerFactory.GetInstance().PostEvent(new DialogOpenedEvent());
		}

		public override bool OnHardBackKeyEvent()
		{	
			if(GetCurrentScreen()==DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE&&GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_SETTLED)
			{
				if(m_TapToContinue!=null)
				{
					m_Options.Confirm();
					LeaveDialog();
					return true;
				}
			}
			return base.OnHardBackKeyEvent();
		}

		public override bool OnLayoutEvent(Event event_)  
		{
			base.OnLayoutEvent(event_);
						
			if(GetCurrentScreen()==DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE&&GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_SETTLED)
			{
				if(m_TapToContinue!=null)
				{
					if(m_TapToContinue.OnEvent(event_))
					{
						m_Options.Confirm();
						LeaveDialog();
					}
				}
			}
			 
			return true;
		}
		
		public override bool OnLayoutUpdate(Timestep timestep)
		{
			base.OnLayoutUpdate(timestep);
			
			if(m_TapToContinue!=null)
			{
				m_TapToContinue.Update(timestep);
			}
			
			return m_Options.LowerLayersSuppressed();
		}
		
		public override void ReturnFromDialog()
		{
		}

		protected override void InitializeInputCallbacksOnLayouts()
		{
			if (GetLayout(DIALOG_CONFIRMATION) != null)
			{
				if (GetLayout(DIALOG_CONFIRMATION).GetSubLayout("BTN_CANCEL") != null)
				{
					AddButton(new LayoutButton(GetLayout(DIALOG_CONFIRMATION), "BTN_CANCEL", new LayoutButtonTapCallback(OnDeclinePressed),SoundLoader.GetUISoundPopupNo()));
				}
				
				if (GetLayout(DIALOG_CONFIRMATION).GetSubLayout("BTN_OK_GREEN") != null)
				{
					AddButton(new LayoutButton(GetLayout(DIALOG_CONFIRMATION), "BTN_OK_GREEN", new LayoutButtonTapCallback(OnConfirmPressed),SoundLoader.GetUISoundPopupYes()));              
				}
			}
			
			if (GetLayout(DIALOG_NOTIFICATION_OK_BUTTON) != null)
			{
				if (GetLayout(DIALOG_NOTIFICATION_OK_BUTTON).GetSubLayout("BTN_OK") != null)
				{
					AddButton(new LayoutButton(GetLayout(DIALOG_NOTIFICATION_OK_BUTTON), "BTN_OK", new LayoutButtonTapCallback(OnDeclinePressed),SoundLoader.GetUISoundPopupYes()));
				}
			}
			
			if (GetLayout(DIALOG_COUNTDOWN) != null) 
			{ 
				if (GetLayout(DIALOG_COUNTDOWN).GetSubLayout("BTN_CANCEL") != null)
				{
					AddButton(new LayoutButton(GetLayout(DIALOG_COUNTDOWN), "BTN_CANCEL", new LayoutButtonTapCallback(OnDeclinePressed),SoundLoader.GetUISoundPopupNo()));
				}
			}
			
		}	

		protected override void CreateAnimations()
		{
			base.CreateAnimations();
			
			FloatRectangle animationStencil=new FloatRectangle(0.0f,0.0f,GetWidth(),GetWidth());

			foreach (KeyValuePair<int,LayoutContainer> kvPair in m_Layouts) 
			{
				int dialogLayoutID=kvPair.Key;
				Layout dialogLayout=kvPair.Value.GetLayout();
				//First clone the text as it is a shared sublayout
				dialogLayout.GetSubLayout("BG_TEXT").CloneReferencedLayout();

				CreateAnimatedEntity(dialogLayout.GetEntity("BG_TEXT"),animationStencil,dialogLayoutID);
				
				if (dialogLayoutID == DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE|| dialogLayoutID == DIALOG_NOTIFICATION || dialogLayoutID == DIALOG_NOTIFICATION_OK_BUTTON || dialogLayoutID == DIALOG_COUNTDOWN)
				{
					CreateAnimatedEntity(dialogLayout.GetEntity("NOTIFICATION"),animationStencil,dialogLayoutID);
				}
				else
				{
					CreateAnimatedEntity(dialogLayout.GetEntity("CONFIRMATION"),animationStencil,dialogLayoutID);
				}
				
				if (dialogLayoutID == DIALOG_NOTIFICATION_OK_BUTTON)
				{
					CreateAnimatedEntity(dialogLayout.GetEntity("BTN_OK"),animationStencil,dialogLayoutID);
				}
				
				if (dialogLayoutID == DIALOG_CONFIRMATION || dialogLayoutID == DIALOG_COUNTDOWN)
				{
					CreateAnimatedEntity(dialogLayout.GetEntity("BTN_CANCEL"),animationStencil,dialogLayoutID);
					if (dialogLayoutID == DIALOG_CONFIRMATION)
					{
						CreateAnimatedEntity(dialogLayout.GetEntity("BTN_OK_GREEN"),animationStencil,dialogLayoutID);
					}
				}
			}
		}
		
		protected override void InitializeAnimations()
		{
			base.InitializeAnimations();

			InitializeCommonAnimations(true,(ScreenState)GetCurrentScreenState(),0.0f);
			
			float delay=GetMinInitialDelay();
			int currentDialogLayoutId=GetCurrentScreen();

			TransitionFlags backgroundTransitionFlags=TransitionFlags.TRANSITIONFLAG_NONE;
			if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_ENTERING)
			{
				backgroundTransitionFlags=TransitionFlags.ALPHA_FADEIN;
			}
			else if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_BEGIN_LEAVING)
			{
				backgroundTransitionFlags=TransitionFlags.ALPHA_FADEOUT;
			}

			Layout dialogLayout=GetCurrentLayout();

			AnimateEntity(dialogLayout.GetEntity("BG_TEXT"),TransitionType.TRANSITIONTYPE_NONE, backgroundTransitionFlags,delay);
				
			if (currentDialogLayoutId == DIALOG_NOTIFICATION_W_TAP_TO_CONTINUE|| currentDialogLayoutId == DIALOG_NOTIFICATION || currentDialogLayoutId == DIALOG_NOTIFICATION_OK_BUTTON || currentDialogLayoutId == DIALOG_COUNTDOWN)
			{
				AnimateEntity(dialogLayout.GetEntity("NOTIFICATION"),TransitionType.TRANSITIONTYPE_NONE,backgroundTransitionFlags,delay);
			}
			else
			{
				AnimateEntity(dialogLayout.GetEntity("CONFIRMATION"),TransitionType.TRANSITIONTYPE_NONE,backgroundTransitionFlags,delay);
			}
				
			if (currentDialogLayoutId == DIALOG_NOTIFICATION_OK_BUTTON)
			{
				AnimateEntity(dialogLayout.GetEntity("BTN_OK"),TransitionType.TRANSITIONTYPE_NONE,backgroundTransitionFlags,delay);
			}
				
			if (currentDialogLayoutId == DIALOG_CONFIRMATION || currentDialogLayoutId == DIALOG_COUNTDOWN)
			{
				AnimateEntity(dialogLayout.GetEntity("BTN_CANCEL"),TransitionType.TRANSITIONTYPE_NONE,backgroundTransitionFlags,delay);
				if (currentDialogLayoutId == DIALOG_CONFIRMATION)
				{
					AnimateEntity(dialogLayout.GetEntity("BTN_OK_GREEN"),TransitionType.TRANSITIONTYPE_NONE,backgroundTransitionFlags,delay);
				}
			}
		}
		protected override void UpdateCurrentScreen(Timestep timestep)
		{
			base.UpdateCurrentScreen(timestep);
			
			if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_SETTLED)
			{
				if(m_Options.Update(timestep))
				{
					LeaveDialog();
				}		
			}
		}
		
		protected override void OnRemovedTransition()
		{
			base.OnRemovedTransition();
			
			LayoutLayerFactory.GetInstance().PostEvent(new DialogClosedEvent());		
		}
		
		protected override void UpdateCheckUnlocks()
		{
		}
		
		private bool OnConfirmPressed()
		{
			if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_SETTLED)
			{
				
				m_Options.Confirm();
				LeaveDialog();
				
				return true;			
			}
			return false;			
		}

		private bool OnDeclinePressed()
		{
			if(GetCurrentScreenState()==(int)ScreenState.SCREENSTATE_SETTLED)
			{

				m_Options.Decline();
				LeaveDialog();
				
				return true;						    
			}
			return false;					
		}
		private void LeaveDialog()
		{
			TransitionAndRemove();
		}
	}
}
