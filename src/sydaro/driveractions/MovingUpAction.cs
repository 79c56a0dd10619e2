/*
 * Awards points when the player's race position improves in a road race. Each update reads the
 * player's ranking, where a smaller number is a better place. The action triggers when the ranking
 * falls below the previous frame's, as long as it differs from the last awarded position and the
 * award timeout has passed.
 */
using cynovik.componentsold.transforms;
using sydaro.layers;
using cynovik;
using sydaro.event_;
using general.components;
using sydaro.debug;

namespace sydaro.driveractions {
    public class MovingUpAction : DriverAction {
	
	    public MovingUpAction (NFSScene scene, DriverActionManager manager, string name) 
		    : this( scene, manager, name, DriverActionType.DriverAction_Universal ) {
	    }

	    public MovingUpAction (NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
		    : base (scene, manager, name, "UNIVERSAL_ACTION_RACEPOSITION_UP", type)
	    {
            this.m_IsFirstUpdate = true;
            this.m_PreviousPosition = 0;
            this.m_PreviousAwardedPosition = 0;
            this.m_TimeSinceLastAward = 0;
	    }

        protected override void OnUpdate(Timestep timestep) {

            // In other race types the cast gives null and the update does nothing.
            RaceComponent raceDelegate = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent() as RoadRaceComponent;
			
			if (raceDelegate is RoadRaceComponent)
			{
			    int racePosition = ((RoadRaceComponent)raceDelegate).GetRanking(GetScene().GetPlayer());

                this.m_TimeSinceLastAward += timestep.GetSeconds();

                // The first update only records a baseline, so the starting position never awards.
                if (this.m_IsFirstUpdate)
                {
                    this.m_PreviousAwardedPosition = racePosition;
                    this.m_IsFirstUpdate = false;
                }
                else
                {
                    // Give points only if player's position increate and:
                    // - was not awarded before for this position 
                    // - was awarded at least 'n' seconds ago for different position
                    bool samePosition = (racePosition == this.m_PreviousAwardedPosition || this.m_TimeSinceLastAward < Tweaks.GetMovingUpTimeOut());

                    if (racePosition < this.m_PreviousPosition && samePosition == false)
                    {
                        OnActionTrigger();
                        this.m_TimeSinceLastAward = 0.0f;
                        this.m_PreviousAwardedPosition = racePosition;
                    }
                }
                // Updated on every road-race update, so the comparison is always against the
                // previous frame's ranking.
                this.m_PreviousPosition = racePosition;
            }
        }
	
	    public override bool OnEvent(Event event_) {
            return false;
	    }

        public override void OnReset()
        {
            base.OnReset();
            
            this.m_IsFirstUpdate = true;
            this.m_PreviousPosition = 0;
            this.m_PreviousAwardedPosition = 0;
            this.m_TimeSinceLastAward = 0.0f;
        }
        public override int GetPointsToAward()
        {
            return Tweaks.GetMovingUpPoints();
        }

        private bool m_IsFirstUpdate;
        private int m_PreviousPosition;
        private int m_PreviousAwardedPosition;
        private float m_TimeSinceLastAward;
    }
}
