/*
 * Drives the road-race HUD: a line minimap, the intro countdown, and an info panel with the local
 * driver's position, which eliminator races alternate with the lap count. RoadRaceHUDLayer gets
 * the race component from the application's race layer in OnInsert. It keeps that component as a
 * RoadRaceComponent and, in eliminator races, also as an EliminatorComponent. CarIconsHUD fills
 * the six car icons of the HUD_ELIMINATOR layout with car colours, position numbers and
 * elimination marks for eliminator or crackdown races. The layer redraws those icons on every
 * DrawInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cynovik;
using cynovik.app;
using cynovik.layout;
using cynovik.serialization;

using sydaro;
using sydaro.powerups;
using sydaro.event_;
using sydaro.event_.state;
using sydaro.gamedata;


namespace sydaro.layers
{
	public class RoadRaceHUDLayer : HUDLayer
	{
		RoadRaceComponent	m_RoadRaceComponent;
		EliminatorComponent m_EliminatorComponent;
		LineMap				m_LineMap;
		/// <summary>
		/// The last number pair formatted into posString or lapsString; a string is rebuilt only
		/// when a number in the pair changes. Both panels share this pair.
		/// </summary>
		int p1,p2;
		string posString,lapsString;
		
		/// <summary>
		/// The parameterless CarIconsHUD holds no race component, so DrawCarIcons draws nothing
		/// until an eliminator race replaces it.
		/// </summary>
		CarIconsHUD			m_CarIconsHUD = new CarIconsHUD();

		public RoadRaceHUDLayer( NFSScene nfsScene, RaceComponent raceComponent ) : base( nfsScene, raceComponent)
		{
			// Both components stay null until OnInsert resolves them.
			m_RoadRaceComponent		= null;
			m_EliminatorComponent	= null;
			m_LineMap				= new LineMap();
		}		

		public override void OnPrepare( SpriteGraphics sg )
		{
			base.OnPrepare( sg );
		}

		public override void OnDraw( SpriteGraphics sg )
		{
			m_LineMap.OnDraw( sg );
			base.OnDraw(sg);
		}

		public override bool OnUpdate( Timestep timestep )
		{
			return base.OnUpdate(timestep);
		}

		public override void OnInsert()
		{
			NFSScene nfsScene = Application.GetApplication().GetRaceLayer().GetNFSScene();
			cynovik.componentsold.Actor playerVehicle = nfsScene.GetPlayer().GetVehicleActor();
			m_RoadRaceComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as RoadRaceComponent;
			// Both casts are of the same race component, so m_EliminatorComponent is non-null only
			// in eliminator races.
			m_EliminatorComponent = Application.GetApplication().GetRaceLayer().GetRaceComponent() as EliminatorComponent;
			
			if (m_EliminatorComponent!=null)
				m_CarIconsHUD = new CarIconsHUD( m_EliminatorComponent );
			
			// Only a racer gets a health bar.
			if ( m_RoadRaceComponent.GetLocalDriver().IsRacer() )
			{
				SetPlayerHealthBar( m_RoadRaceComponent.GetLocalDriver().GetHealthComponent() );
			}
			// Replaces the constructor's parameterless LineMap now that the race component and
			// texture pack are known.
			m_LineMap = new LineMap( m_RoadRaceComponent, m_HudTexturePack );			
		}

		public override void Reset()
		{
			base.Reset();
			
			//Re-instantiate the minimap entirely.
			m_LineMap = new LineMap( m_RoadRaceComponent, m_HudTexturePack );			
		}

		protected override void OnUpdateCountdown( Timestep timestep )
		{
			base.OnUpdateCountdown( timestep );
			
			if ( m_RoadRaceComponent.IsInIntro() )
			{
				if ( !HasCountdownLayout() )
				{
					// The countdown layout is chosen once per intro, by whether the local driver
					// is a cop or a racer.
					if ( m_RoadRaceComponent.GetLocalDriver().IsCop() )
					{
						Layout c = LayoutData.GetInstance().GetLayout( "HUD_COUNTER_COP" );
						SetCountdownLayout( c );
					}
					else
					{
						Layout d = LayoutData.GetInstance().GetLayout( "HUD_COUNTER_RACER" );
						SetCountdownLayout( d );
					}
				}
				
				CinematicStateComponent cinematicState = m_RoadRaceComponent.GetCurrentState() as CinematicStateComponent;
				if (cinematicState != null)
				{
					// Seconds become milliseconds: 2.5 s left shows as 2500.
					SetCountdownTimeLeftMillis( (int)(1000.0f*cinematicState.GetTimeLeftSecs()),CountdownLayoutType.COUNTDOWN_FULL);
					return;
				}
				
			}
			else
			{
				// Once the intro is over, the countdown is ended.
				EndCountdown();
			}
		}
		
		protected override void DrawInfo( Layout layout )
		{
			// Position shows while m_InfoTextSwitchTimer is below half of
			// POS_LAP_COUNT_SWITCH_TIME, and the lap count shows for the rest of that time; races
			// without an eliminator always show the position.
			if (m_InfoTextSwitchTimer<POS_LAP_COUNT_SWITCH_TIME/2f || m_EliminatorComponent==null)
			{
				// Ranking is 0-based: ranking 0 with 8 drivers, 2 of them eliminated, reads "1/6".
				int numRacers = m_RoadRaceComponent.GetRanking(m_RoadRaceComponent.GetLocalDriver())+1;
				int numRacersMax = m_RoadRaceComponent.GetDrivers().Count;
				
				if (m_EliminatorComponent!=null)
				{
					numRacersMax-=m_EliminatorComponent.GetNumEliminatedDrivers();
				}
				
				if (numRacers!=p1 || numRacersMax!=p2)
				{
					posString = Format_.Format("{0}/{1}",numRacers,numRacersMax);
					p1 = numRacers;
					p2 = numRacersMax;
				}
				
				layout.SetMutableText( "TEXT_INFO", posString );
				layout.SetMutableText( "TEXT_INFO_TITLE", TextManager.GetInstance().GetString( "RACE_POSITION" ) );
			}
			else if (m_EliminatorComponent!=null)
			{
				// The lap count is also 0-based, so the first lap shows as 1.
				int lapCount = m_EliminatorComponent.GetInfoForDriver(m_EliminatorComponent.GetLocalDriver()).m_LapCount+1;
				int numLaps = m_EliminatorComponent.GetNumLapsRequired();
				if (lapCount!=p1 || numLaps!=p2)
				{
					lapsString = Format_.Format("{0}/{1}",lapCount,numLaps);
					p1 = lapCount;
					p2 = numLaps;
				}
				
				layout.SetMutableText( "TEXT_INFO",lapsString );
				layout.SetMutableText( "TEXT_INFO_TITLE", TextManager.GetInstance().GetString( "RACE_LAP" ) );
			}
			m_CarIconsHUD.DrawCarIcons();
		}		

		protected override void ResetEntities(Layout hudLayout)
		{
			base.ResetEntities (hudLayout);

			if (m_EliminatorComponent!=null)
			{
				// Shows the eliminator panel and rebuilds its icons after base.ResetEntities.
				hudLayout.SetEntityVisible("HUD_ELIMINATOR",true);				
				Layout eliminator = hudLayout.GetSubLayout( "HUD_ELIMINATOR" ).GetLayout();
				eliminator.Reset();
				m_CarIconsHUD = new CarIconsHUD( m_EliminatorComponent );
			}
		}		
		
		public override bool OnEvent( Event event_ )
		{
			return base.OnEvent( event_ );
		}
		
	}
	
	
	public class CarIconsHUD
	{
		CrackdownComponent m_CrackdownComponent;
		EliminatorComponent m_EliminatorComponent;
		
		List<SubLayout>		m_CarIcons;
		private List<string>	m_PositionStrings;
		string					m_XString;

		public CarIconsHUD(RaceComponent raceComponent)
		{
			m_CarIcons					= new List<SubLayout>();
			m_CrackdownComponent		= raceComponent as CrackdownComponent;
			m_EliminatorComponent		= raceComponent as EliminatorComponent;
			m_PositionStrings			= new List<string>();
			m_XString				= "X";
			Reset();
		}
		
		public CarIconsHUD()
		{
			m_CarIcons					= new List<SubLayout>();
			m_PositionStrings			= new List<string>();
			m_XString					= "";
		}
		
		public void Reset()
		{ 
			// Collects the six icon sublayouts again, so repeated Resets don't add duplicate
			// icons.
			LayoutData.GetInstance().GetLayout("HUD_MINIMAP").SetEntityVisible("HUD_ELIMINATOR",true);
			Layout eliminator = LayoutData.GetInstance().GetLayout( "HUD_ELIMINATOR" );
			m_CarIcons.Clear();
			
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_1"));
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_2"));
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_3"));
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_4"));
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_5"));
			m_CarIcons.Add(eliminator.GetSubLayout("HUD_CAR_6"));
			
			int opponentsCount = 0;
			if (m_CrackdownComponent!=null)
			{
				opponentsCount=m_CrackdownComponent.GetOpponentCount();
			}
			else if (m_EliminatorComponent!=null)
			{
				opponentsCount=m_EliminatorComponent.GetActiveRacerCount();
			}			
			
			for (int i=0;i<m_CarIcons.Count;i++)
			{
				m_CarIcons[i].SetVisible(true);
				m_CarIcons[i].CloneReferencedLayout();
				// Each icon is made visible before CloneReferencedLayout and then stays visible
				// only if its index is below the opponent count: with 4 opponents, icons 0–3 show
				// and 4–5 hide.
				m_CarIcons[i].SetVisible( i<opponentsCount );
			}
			
			m_PositionStrings.Clear();
			// Position labels 1 to 6, read through the position index in SetCarIconState.
			m_PositionStrings.Add(Format_.Format("{0}","1"));
			m_PositionStrings.Add(Format_.Format("{0}","2"));
			m_PositionStrings.Add(Format_.Format("{0}","3"));
			m_PositionStrings.Add(Format_.Format("{0}","4"));
			m_PositionStrings.Add(Format_.Format("{0}","5"));
			m_PositionStrings.Add(Format_.Format("{0}","6"));
			
			DrawCarIcons();
		}
		
		public void DrawCarIcons()
		{
			if (m_EliminatorComponent!=null)
			{					
				if (m_CarIcons.Count==0)
					return;

				RoadRaceComponent.RacerInformation[] opps = m_EliminatorComponent.GetRacerDescriptions();
				int count = opps.Length;
				int indexCount = m_EliminatorComponent.GetActiveRacerCount();

				// Icon i is drawn for the racer whose ranking is i, so the icons follow race
				// order; racers whose ranking is outside the description array are skipped.
				for (int i=0;i<indexCount;i++)
				{
					int ranking = m_EliminatorComponent.GetRanking(opps[i].m_RaycastDriver);
					if (ranking>=0 && ranking<count)
					{ 
						SetCarIconState(m_CarIcons[i],
							opps[GetIndexOfRacerWithRanking(i)].m_RaycastDriver.IsPlayer(),
							false,
							i
						);
					}
				}

				// Slots from the active racer count to the end of the descriptions are drawn as
				// eliminated.
				for (int i=indexCount;i<opps.Length;i++)
				{
					SetCarIconState( m_CarIcons[i], false, true, 0 );
				}
			}
			else if (m_CrackdownComponent!=null)
			{
				int count = m_CrackdownComponent.GetOpponentCount();
				int numTakedowns = m_CrackdownComponent.GetNumTakedowns();
				int max = m_CarIcons.Count;
				
				// Draws at most as many opponents as there are icons; the first numTakedowns icons
				// are drawn as eliminated: 5 opponents with 2 takedowns grey out icons 0 and 1.
				count = Math.Min(max,count);
				
				for (int i=0;i<count;i++)
				{
					SetCarIconState(m_CarIcons[i], false, (i<numTakedowns), i );
				}
			}
		}
		
		/// <summary>
		/// Returns the index in the racer descriptions of the racer holding the given ranking, or 0
		/// when there is no eliminator or no racer matches.
		/// </summary>
		private int GetIndexOfRacerWithRanking(int ranking)
		{
			if (m_EliminatorComponent==null)
				return (0);
				
			RoadRaceComponent.RacerInformation[] opps = m_EliminatorComponent.GetRacerDescriptions();
			
			for (int i=0;i<opps.Length;i++)
			{
				var driver = opps[i].m_RaycastDriver;
				int r = m_EliminatorComponent.GetRanking(driver);
				if (r==ranking)
					return (i);
			}
			return (0);
		}
				
		private void SetCarIconState( SubLayout iconSubLayout, bool IsPlayer, bool isEliminated, int position )
	    {
	        LayoutData layoutData = LayoutData.GetInstance();
	        
	        // HUD_GREY1 is the colour only when there is neither component; otherwise the car
	        // colour comes from the local driver or from the opponent at position, and an
	        // elimination overrides it with HUD_GREY2.
	        Color color = layoutData.GetColorByID("HUD_GREY1");
	        if (m_EliminatorComponent!=null)
	        {
				if (IsPlayer)
				{
		        	color		= m_EliminatorComponent.GetLocalDriver().GetRaycastCarComponent().GetColor();
				}
				else
				{
		        	color		= m_EliminatorComponent.GetOpponent( position ).GetRaycastCarComponent().GetColor();
				}
	        }
	        else if (m_CrackdownComponent!=null)
	        {
	        	color = m_CrackdownComponent.GetOpponent(position).GetRaycastCarComponent().GetColor();
	        }
	        
	        if ( isEliminated )
	        {
	            color = layoutData.GetColorByID("HUD_GREY2");
	        }

	        iconSubLayout.GetLayout().SetEntityVisible( "CAR_ARROW_1", IsPlayer );
	        // An eliminated car shows m_XString in UI_RED; any other car shows its position label
	        // in NITRO_BAR_ORANGE.
	        iconSubLayout.GetLayout().SetMutableText( "CAR_NUMBER_1", isEliminated ? m_XString : m_PositionStrings[position] );
	        iconSubLayout.GetLayout().SetColoredEntityColor( "CAR_NUMBER_1",isEliminated ? layoutData.GetColorByID("UI_RED") : layoutData.GetColorByID("NITRO_BAR_ORANGE"));
	        iconSubLayout.GetLayout().SetColoredEntityColor( "CAR_1", color );
	    }		
	}
}
