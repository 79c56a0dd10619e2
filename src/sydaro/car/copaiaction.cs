using cynovik;
using general.math;

namespace sydaro.car {

/**
 *  CopAIAction is the base class for all the behaviours / movesets for an interceptor.
 *  Whilst a behaviour is active, the controller will calculate what lateral line it should follow.
 *  The action is responsible for deciding what lateral line should be followed.
 *  The controller will call OnStart() once when the behaviour becomes the active one.
 *  After that OnUpdate() wil be called each tick.
 *  The behaviour is responsible for deciding when to end.
 */
public abstract class CopAIAction
{
     
    /**
    *  @brief Called every tick to determine whether the action can start
    * @return bool Returns true if the action can be activated, false otherwise 
    */
    public bool CanStart()
    {
        EnsureInState(State.Idle);
        return OnCanStart();
    }

    /** @brief Starts execution of the action */
    public void Start()
    {
        EnsureInState(State.Idle);
        OnStart();
        // Reset after OnStart, so running time reads zero until the first Update and each run
        // starts counting afresh.
        ResetRunningTime();
        TransitionToState(State.Running);
    }

    /** 
    * @brief Updates the action and determines if it has finished
    * @param timestep The amount of time to update by 
    */
    public void Update(Timestep timestep)
    {
        EnsureInState(State.Running);
        // Time is added before OnUpdate, so the first tick already sees its own step. A 0.02 s
        // step makes GetRunningTime return 0.02 inside the first OnUpdate.
        m_RunningTime += timestep.GetSeconds();

        // The action may be finished, in which case we'll need to transition to the finished state
	    bool isFinished = OnUpdate(timestep);
	    if (isFinished)
	    {
		    TransitionToState(State.Finished);
	    }
    }

    /**  
    * @brief Cancels the action. This will force OnCancelled() and will bypass OnUpdate()
    */
    public void Cancel()
    {
	    EnsureInState(State.Running);
        // Running time is left as is here. Start resets it before the next run.
        OnCancelled();
	    TransitionToState(State.Idle);
    }

    /** @return Whether the action is finished */
    public bool IsFinished()
    {
        return m_State == State.Finished;
    }

    /** @brief Allows the action to affect the calculation of the lateral offset. Called between traffic iterations */
    public bool CalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        EnsureInState(State.Running);
	    return OnCalculateLateralOffsetPreTraffic(ref lateralOffset);
        
    }

    /** @brief Allows the action to affect the calculation of the lateral offset. Called after traffic iterations */
    public bool CalculateLateralOffsetPostTraffic(ref float lateralOffset)
    {
	    EnsureInState(State.Running);
	    return OnCalculateLateralOffsetPostTraffic(ref lateralOffset);
    }

    /** @return offset for rubber banding to the player */
    public float CalculateRubberBandingOffset()
    {
	    EnsureInState(State.Running);
	    return OnCalculateRubberBandingOffset();
    }

    protected CopAIAction()
    {
        m_Owner = null;
        m_State = State.Idle;
        m_RunningTime = 0.0f;
    }

    /** @brief Sets the difficulty (0.0 -> 1.0) of the action */
    public virtual void OnSetDifficulty(float difficulty)
    {
    }

	/// <summary>
	/// Lifecycle: Start moves Idle to Running, OnUpdate returning true moves Running to Finished,
	/// and AcknowledgeFinished moves Finished back to Idle. Cancel goes from Running to Idle
	/// directly and never calls OnFinished, so cleanup needed on both paths must be in both hooks.
	/// </summary>
	private enum State
	{
		Idle,
		Running,
		Finished
	}

	/** @brief Called whenever the action should determine whether it can be started. */
	protected virtual bool OnCanStart() {return true;}

    /** @brief Called as soon as the action has been activated (handed control over from the previous action) */
    protected virtual void OnStart()
    {
    }

    /** @brief Called every tick while the action is running. Returns true once the action has finished */
    protected abstract bool OnUpdate(Timestep timestep);

    /** @brief Called when an action has been cancelled before finishing (e.g. Due to the player choosing a new powerup). Note subtle 
     *  difference from OnStart. This has NO counter part in the diagrams.
     */
    protected virtual void OnCancelled()
    {
    }

    /** @brief Called right before an action ends due to finishing successfully */
     protected virtual void OnFinished()
    {
    }

    protected virtual bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        return false;
    }

	/** Virtual function intercepting offset calculation after traffic has run - not really used by stock behaviours.
	*  @param lateralOffset - The new offset to be set (might be unchanged).
	*  @returns whether we set the offset to a new value or not.
	*/
    protected virtual bool OnCalculateLateralOffsetPostTraffic(ref float lateralOffset)
    {
        return false;
    }

    /**
    *  @brief Specialisation which should be able to provide some sort of offset for the interceptor
    *  based on the difficulty of the game, as returned by GetController()->GetDifficulty();.
    */
    protected virtual float OnCalculateRubberBandingOffset()
    {
        return 0.0f;
    }
    /** @returns Cached pointer to the actionmanager's (AI interceptor) controller */
    protected InterceptorCopAIController GetController()
    {
        // Null until OnAddedToManager assigns an owner. Subclasses use the result without a check,
        // so they rely on being added to a manager first.
        if(m_Owner==null)
            return null;
        return m_Owner.GetController();
    }

    /** @returns cached difficulty setting */
    protected float GetDifficulty()
    {
        // Without an owner the difficulty reads as 0.
        if (null == m_Owner)
        {
            return 0.0f;
        }

        return m_Owner.GetDifficulty();
    }

    protected float GetRunningTime()
    {
    	return m_RunningTime;
    }
    private void EnsureInState( State state )
    {
    }
    private void TransitionToState( State state )
    {
        m_State = state;
    }

	// Stay away from these two
    /** @brief Assigns ownership of the action to an action manager */
    public void OnAddedToManager(CopAIActionManager owner)
    {
    	m_Owner = owner;
    }
    /** @brief Called by the action manager after an action has finished */
    public void AcknowledgeFinished()
    {
    	EnsureInState(State.Finished);
	    // OnFinished runs before the reset, so it can still read the final running time.
	    OnFinished();
	    ResetRunningTime();
        TransitionToState(State.Idle);
    }

    void ResetRunningTime()
    {
	    m_RunningTime = 0.0f;
    }



    CopAIActionManager m_Owner;
	CopAIAction.State m_State;
    float m_RunningTime;
};

/** @class PursueCopAIAction
  *
  *  @brief This is the default behaviour for interceptors - they pursue the player on a line
  *  that's rubber banded and passing
  */
public class PursueCopAIAction : CopAIAction
{ 
    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public PursueCopAIAction( float baseRubberBandingDistance, float rubberBandingRange)
    {
        m_BaseRubberBandingDistance = (baseRubberBandingDistance);
        m_RubberBandingRange = (rubberBandingRange);
        m_RubberBandingOffset = (baseRubberBandingDistance);
        m_NoiseTimer = (0.0f);
    }
    
   
    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////
	protected override void OnStart()
    {
	    // Restores the base distance on each start. The noise timer is not reset, so the noise
	    // curve continues from where the previous run stopped.
	    m_RubberBandingOffset = m_BaseRubberBandingDistance;
    }
    protected override bool OnUpdate( Timestep timestep)
    {
        // Ends once more than 10 s have run. The check comes first, so the finishing tick does not
        // advance the noise.
        if (GetRunningTime() > MAX_RUNNINGTIME_S)
        {
		    return true;
        }

	    m_NoiseTimer += (timestep.GetSeconds());
	    // The offset wanders around the base by the noise times the range: base 20, range 5 and
	    // noise 0.4 give 22.
	    m_RubberBandingOffset = (m_BaseRubberBandingDistance + general.math.PerlinNoise.Noise1(m_NoiseTimer) * m_RubberBandingRange);

        return false;
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        InterceptorCopAIController controller = GetController();
        // OnCalculateRubberBandingOffset returns the negated offset, so negating it again passes
        // the positive one: 22 becomes -22 and then 22 again.
        return controller.CalculatePassingLateralOffset(ref lateralOffset, -OnCalculateRubberBandingOffset());
    }
    
    protected override float OnCalculateRubberBandingOffset()
    {
	    return (-m_RubberBandingOffset);
    }


    //////////////////////////////////////////////////////////////////////
    //// private variables
    ////////////////////////////////////////////////////////////////////// 

    const float MAX_RUNNINGTIME_S = 10.0f;

	float m_BaseRubberBandingDistance;
	float m_RubberBandingRange;
	float m_RubberBandingOffset;
	float m_NoiseTimer;
};



public class SpikeStripCopAIAction : CopAIAction
{
    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public SpikeStripCopAIAction()
    {

        m_State = (State.Positioning);
        m_LateralAligningStateTime = (0.0f);
        m_RubberBandingOffset = (debug.Tweaks.GetAiCopSpikeStripEasyRubberBandingOffset());

    }

    //////////////////////////////////////////////////////////////////////
    //// public virtual overidden functions
    //////////////////////////////////////////////////////////////////////
    
    public override void OnSetDifficulty(float difficulty)
    {
	    // Difficulty is the blend factor between the easy and hard tweak offsets.
	    m_RubberBandingOffset = (MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiCopSpikeStripEasyRubberBandingOffset(), debug.Tweaks.GetAiCopSpikeStripHardRubberBandingOffset()));
    }
    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////
    protected override bool OnCanStart()
    {
        InterceptorCopAIController controller = GetController();

        // Signed distances below -50 rule the action out: -60 fails, while -40 passes on to the
        // power-up checks.
        if (controller.GetSignedDistanceToTarget() < MINIMUM_DISTANCE_TO_TARGET_M)
        {
            return false;
        }

	    bool powerUpCanBeActivated = (controller.GetPowerUpManager().CanPowerUpBeActivated(powerups.PowerUpID.SpikeStrip));
	    bool currentlyActive = (controller.GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.SpikeStrip));

	    bool isInCorrectPosition = (controller.IsGoingSameDirectionAsTarget());

	    return (powerUpCanBeActivated && !currentlyActive && isInCorrectPosition);
    }

    protected override void OnStart()
    {
        TransitionToState(State.Positioning);
    }

    protected override bool OnUpdate(Timestep timestep)
    {
        InterceptorCopAIController controller = GetController();
        float distanceToTarget = controller.GetSignedDistanceToTarget();
     
	    switch(m_State)
	    {
		    case State.Positioning :
		    
			    // Compares with the stored positive offset, not the negated value from
			    // OnCalculateRubberBandingOffset. An offset of 40 moves on once the distance
			    // exceeds 30.
			    if(distanceToTarget > (0.75f * m_RubberBandingOffset))
			    {
				    // Records when alignment began, so the wait is measured from here and not from
				    // Start.
				    m_LateralAligningStateTime = GetRunningTime();
				    TransitionToState(State.LateralAligning);

				    // NEED TO ALIGN LATERALLY IN X SECONDS
			    }
			   

			    break;
		    case State.LateralAligning :
		   
			    // Deploys after 5 s of aligning: entering at 2.0 s of running time deploys at 7.0
			    // s or later.
			    if(GetRunningTime() - m_LateralAligningStateTime >= ALIGNMENT_PERIOD_S)
			    {
				    bool deployed = controller.GetPowerUpManager().ActivatePowerUp(powerups.PowerUpID.SpikeStrip);

				    // IF WE CANT DEPLOY, END THE BEHAVIOUR
				    if( !deployed )
				    {
					    // A refused activation ends the action instead of retrying each tick.
					    return true;
				    }

				    TransitionToState(State.Deployed);
			    }
			  

			    break;
		    default :
		    
			    // In the Deployed state the action ends only when the strip reports it has been
			    // deployed.
			    powerups.SpikeStripPowerUp spikeStrip = controller.GetPowerUpManager().GetPowerUpUnsafe(powerups.PowerUpID.SpikeStrip) 
                                                   as  sydaro.powerups.SpikeStripPowerUp;
			    if(spikeStrip.HasBeenDeployed())
			    {
				    return true;
			    }
			   
			    break;
	    }
     
	    return false;
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        InterceptorCopAIController controller = GetController();

        switch (m_State)
        {
            case State.Positioning:
            {
                return controller.CalculatePassingLateralOffset(ref lateralOffset, -OnCalculateRubberBandingOffset());
            }


            case State.LateralAligning:
            {
                RaycastDriver playerDriver = controller.GetTarget();
                track.TrackSplineCoordinate playerSplineCoordinate = playerDriver.GetTrackPositionComponent().GetSplineCoordinate();
                
                float desiredLateralOffset = controller.GetSteeringAssistController().GetLateralOffset();
                // Aims halfway between the steering assist offset and the player's: 2 and -4 give
                // -1.
                lateralOffset = MathUtilities.Lerp(0.5f, desiredLateralOffset, playerSplineCoordinate.GetLateralOffset());

                return true;
            }
        }



        // The Deployed state returns false and leaves the offset untouched.
        return false;
    }

    protected override float OnCalculateRubberBandingOffset()
    {
        return (-m_RubberBandingOffset);
    }


    //////////////////////////////////////////////////////////////////////
    //// private functions
    //////////////////////////////////////////////////////////////////////
    private void TransitionToState( State state)
    {
        m_State = state;
    }


    //////////////////////////////////////////////////////////////////////
    //// private variables
    //////////////////////////////////////////////////////////////////////

    const float MINIMUM_DISTANCE_TO_TARGET_M = -50.0f;
    const float ALIGNMENT_PERIOD_S = 5.0f;
    
    State m_State;
    float m_LateralAligningStateTime;
    float m_RubberBandingOffset;

    //////////////////////////////////////////////////////////////////////
    //// private enums
    //////////////////////////////////////////////////////////////////////
    enum State
    {
	    Positioning,
	    LateralAligning,
        Deployed
    };
}




public class BashCopAIAction : CopAIAction
{

    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public BashCopAIAction() 	
    {
        m_State = (State.CatchingUp);
    }

    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    protected override void OnStart()
    {
        // The state and swerve time are reset on every start, since the same instance runs again
        // after finishing or cancelling.
        TransitionToState(State.CatchingUp);
	    m_SwerveStartTime = 0.0f;
    }

    protected override bool OnUpdate(Timestep timestep)
    {
	    // Hard limit of 30 s, checked before any state logic.
	    if (GetRunningTime() > MAX_RUNNINGTIME_S)
	    {
		    return true;
	    }

	    InterceptorCopAIController controller = GetController();

	    float distanceToTarget = (controller.GetSignedDistanceToTarget());
	    switch(m_State)
	    {
		    case State.CatchingUp :
		    
			    // Enters the lateral phase within 10 m either way of the target.
			    if(System.Math.Abs(distanceToTarget) < ROUGH_LONGITUDINAL_ALIGNMENT_THRESHOLD_M)
			    {
				    TransitionToState(State.ClosingLateralGap);
			    }
			   
    			
			    break;
		    case State.ClosingLateralGap :
		    
                // revert state if the target gets too far away
			    if(System.Math.Abs(distanceToTarget) > ROUGH_LONGITUDINAL_ALIGNMENT_THRESHOLD_M * 1.5f)
			    {
				    TransitionToState(State.CatchingUp);
				    break;
			    }

                RaycastDriver playerDriver = controller.GetTarget();
                track.TrackSplineCoordinate playerCoordinate = playerDriver.GetTrackPositionComponent().GetSplineCoordinate();
                float playerLateralOffset = playerCoordinate.GetLateralOffset();                
                float copLateralOffset = controller.GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();

    			
                // check for whether to swerve
                float minDist = debug.Tweaks.GetAiCopBashMinSwerveDistance();
                float maxDist = debug.Tweaks.GetAiCopBashMaxSwerveDistance();
                // Measured from the start of the action, not from entering this state, so a swerve
                // can begin on the first tick here if 3 s have already run.
                bool minSwerveTimeElapsed = GetRunningTime() >= MIN_SWERVING_TIME_S;

			    // The distance must lie strictly between -maxDist and -minDist and the lateral gap
			    // be under 5.5 m. With tweaks of 2 and 8, a distance of -5 and a gap of 3 start a
			    // swerve.
			    if (minSwerveTimeElapsed
                    && distanceToTarget < -minDist
                    && distanceToTarget > -maxDist
                    && System.Math.Abs(playerLateralOffset - copLateralOffset) < LATERAL_ALIGNMENT_THRESHOLD_M)
                {
                    m_SwerveStartTime = GetRunningTime();
                    TransitionToState(State.Swerving);
                }

			    break;
		    case State.Swerving :
			    {
				    // Ends once more than 1.5 s have passed since the swerve began.
				    if(GetRunningTime() - m_SwerveStartTime > SWERVING_PERIOD_S)
				    {
					    return true;
				    }

	    		}
			    break;
	    }

	    return false;
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        InterceptorCopAIController controller = GetController();

        RaycastDriver playerDriver = controller.GetTarget();
        track.TrackSplineCoordinate playerSplineCoordinate = playerDriver.GetTrackPositionComponent().GetSplineCoordinate();
        float playerLateralOffset = playerSplineCoordinate.GetLateralOffset();
        float copLateralOffset = controller.GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();
    	
        // lateral side that the player is on
        float lateralSide = cynovik.math.math.sign(playerLateralOffset - copLateralOffset);
    	
	    switch(m_State)
	    {
        case State.ClosingLateralGap:
            {
                // Holds 4 m short of the player on the cop's side: player at 3 and cop at 0 give a
                // side of 1 and a target of -1.
                lateralOffset = playerLateralOffset - lateralSide * BEHIND_PURSUIT_LATERAL_OFFSET;
                return true;
            }

        case State.Swerving:
            {
                // Aims 6 m past the player, across the player's line: player at 3 and cop at 0
                // give 9.
                lateralOffset = playerLateralOffset + lateralSide * BASH_LATERAL_OFFSET;
                return true;
            }
        default:
            // CatchingUp leaves the offset to the controller.
            return false;
	    } 
    }

    protected override float OnCalculateRubberBandingOffset()
    {
	    // Returned without negation.
	    return debug.Tweaks.GetAiCopBashRubberBandingOffset();
    }


    //////////////////////////////////////////////////////////////////////
    //// private functions
    //////////////////////////////////////////////////////////////////////	
    private void TransitionToState( State state)
    {
        m_State = state;
    }



    //////////////////////////////////////////////////////////////////////
    //// private members
    //////////////////////////////////////////////////////////////////////

    const float MAX_RUNNINGTIME_S = 30.0f;
    const float ROUGH_LONGITUDINAL_ALIGNMENT_THRESHOLD_M = 10.0f;
    const float MIN_SWERVING_TIME_S = 3.0f;
    const float LATERAL_ALIGNMENT_THRESHOLD_M = 5.5f;
    const float SWERVING_PERIOD_S = 1.5f;
    const float BEHIND_PURSUIT_LATERAL_OFFSET = 4.0f;
    const float BASH_LATERAL_OFFSET = 6.0f;

    State m_State;
    float m_SwerveStartTime;


    //////////////////////////////////////////////////////////////////////
    //// private enums
    //////////////////////////////////////////////////////////////////////
    enum State
    {
        CatchingUp,
        ClosingLateralGap,
        Swerving
    }

}




/** @class RoadblockCopAIAction 
  * 
  * @brief This moveset causes the interceptor to pursue the player and then deploy a roadblock in front of
  * them. It is deployed on a fixed timer.
  */
public class RoadblockCopAIAction : CopAIAction
{
    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public RoadblockCopAIAction() 	
    {
        m_Deployed = (false);
        m_RubberBandingOffset = (debug.Tweaks.GetAiCopRoadblockEasyRubberBandingOffset());
    }



    //////////////////////////////////////////////////////////////////////
    //// public virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    public override void OnSetDifficulty(float difficulty)
    {
	    m_RubberBandingOffset = (MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiCopRoadblockEasyRubberBandingOffset(), debug.Tweaks.GetAiCopRoadblockHardRubberBandingOffset()));
    }


    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    protected override bool OnCanStart()
    {
        InterceptorCopAIController controller = GetController();

	    bool powerUpCanBeActivated = (controller.GetPowerUpManager().CanPowerUpBeActivated(powerups.PowerUpID.Roadblock));
	    bool currentlyActive = (controller.GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.Roadblock));
	    return (powerUpCanBeActivated && !currentlyActive);
    }

    protected override void OnStart()
    {
	    // Cleared on each start because the instance is reused, so a second run deploys again.
	    m_Deployed = (false);
    }

    protected override bool OnUpdate(Timestep timestep)
    {
        InterceptorCopAIController controller = GetController();
        if(!m_Deployed)
        {
            float distanceToTarget = controller.GetSignedDistanceToTarget();
            // Deploys once the negated signed distance exceeds 0.75 of the offset. An offset of 40
            // deploys when the distance drops below -30.
            if((-distanceToTarget) > (0.75f * OnCalculateRubberBandingOffset()))
            {
                bool deployed = controller.GetPowerUpManager().ActivatePowerUp(powerups.PowerUpID.Roadblock);

                // IF WE CANT DEPLOY, END THE BEHAVIOUR
                if( !deployed )
                {
                    return true;
                }

                m_Deployed = true;
            }
        }
        else 
        {
            // After deployment the action waits until the manager no longer reports the roadblock
            // active.
            if(!controller.GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.Roadblock))
            {
                return true;
            }
        }

	    return false;
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
	    // Steering is overridden only before deployment. Afterwards the caller's offset is left as
	    // it is.
	    if (!m_Deployed)
	    {
            InterceptorCopAIController controller = GetController();
		    return controller.CalculatePassingLateralOffset(ref lateralOffset, -OnCalculateRubberBandingOffset());
	    }
        return false;
    }

    protected override float OnCalculateRubberBandingOffset()
    {
	    // Returned positive, so the passing call receives the negated value.
	    return m_RubberBandingOffset;
    }

    //////////////////////////////////////////////////////////////////////
    //// private members
    //////////////////////////////////////////////////////////////////////

    bool m_Deployed;
    float m_RubberBandingOffset;
};


/** 
  * @brief This moveset causes the interceptor to pursue the player and then deploy an EMP blast behind them. 
  * Conditions very similar to the Spike strip moveset.
  */
public class EMPCopAIAction: CopAIAction, IEventListener
{
    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public EMPCopAIAction()
    {

        OnEMPFailedDelegate = OnEMPFailed;
        OnEMPSucceededDelegate = OnEMPSucceeded;
        m_State = (State.Positioning);
        m_RubberBandingOffset = (debug.Tweaks.GetAiCopEMPEasyRubberBandingOffset());

    }

    ////////////////////////////////////////////////////////////////////////
    ////// public management of events
    ////////////////////////////////////////////////////////////////////////

    public virtual bool OnEvent(Event event_)
    {
        EventDispatch eventDispatch = new EventDispatch(event_);
        // Both dispatches run for every event, and each handler ignores event types other than its
        // own.
        eventDispatch.Dispatch<EMPCopAIAction>(this, OnEMPFailedDelegate, sydaro.GameEvent.GameEvent.POWERUP_FAILURE);
        eventDispatch.Dispatch<EMPCopAIAction>(this, OnEMPSucceededDelegate, sydaro.GameEvent.GameEvent.POWERUP_SUCCESS);

        return eventDispatch.GetResult();
    }


    public bool OnEMPFailed(Event event_)
    {
        powerups.PowerupFailureEvent powerupFailedEvent = event_ as powerups.PowerupFailureEvent;
        if (null == powerupFailedEvent) return false;
        // Events for other power-ups are ignored. Failure and success both move to Deployed, so
        // the action ends either way.
        if (powerupFailedEvent.m_PowerUpID  == powerups.PowerUpID.EMP)
        {
            EnsureInState(State.Deploying);
            TransitionToState(State.Deployed);
        }
        return false;
    }
        

    public bool OnEMPSucceeded(Event event_)
    {
        powerups.PowerupSuccessEvent powerupFailedEvent =  event_ as powerups.PowerupSuccessEvent;
        if (null == powerupFailedEvent) return false;
        if (powerupFailedEvent.m_PowerUpID == powerups.PowerUpID.EMP)
        {
            EnsureInState(State.Deploying);
            TransitionToState(State.Deployed);
        }
        return false;
    }


    //////////////////////////////////////////////////////////////////////
    //// public virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    public override void OnSetDifficulty(float difficulty)
    {
	    m_RubberBandingOffset = (MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiCopEMPEasyRubberBandingOffset(), debug.Tweaks.GetAiCopEMPHardRubberBandingOffset()));
    }
	
    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////
    protected override bool OnCanStart()
    {
        InterceptorCopAIController controller = GetController();

	    bool powerUpCanBeActivated = (controller.GetPowerUpManager().CanPowerUpBeActivated(powerups.PowerUpID.EMP));
    	bool currentlyActive = (controller.GetPowerUpManager().IsPowerUpActive(powerups.PowerUpID.EMP));
	    return (powerUpCanBeActivated && !currentlyActive);
    }

    protected override void OnStart()
    {
        InterceptorCopAIController controller = GetController();
	    m_State = (State.Positioning);
        // Registration here is paired with removal in CleanUp, which both OnFinished and
        // OnCancelled call, so the listener is removed on either exit path.
        controller.GetRaycastDriver().AddEventListener(this);
    }

    protected override bool OnUpdate(Timestep timestep)
    {
        InterceptorCopAIController controller = GetController();
        float distanceToTarget = controller.GetSignedDistanceToTarget();
     
	    switch(m_State)
	    {
        case State.Positioning:
            {
                // Trigger EMP when player gets a certain distance away
                if((-distanceToTarget) > (0.75f * OnCalculateRubberBandingOffset()))
                {
                    bool deployed = controller.GetPowerUpManager().ActivatePowerUp(powerups.PowerUpID.EMP);
                    
                    // IF WE CANT DEPLOY, END THE BEHAVIOUR
                    if( !deployed )
                    {
                        return true;
                    }
                    
                    // Stays in Deploying until a success or failure event for the EMP arrives.
                    // OnUpdate does nothing in that state.
                    TransitionToState(State.Deploying);
                }
                
                break;
            }
        // Deployed ends the action on the tick after the event.
        case State.Deployed:
            {
                // behaviour is now complete
                return true;
            }
	    }
     
	    return false;
    }    
	
    protected override void OnFinished()		
    {
	    CleanUp();
    }

    protected override void OnCancelled()
    {
	    CleanUp();
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
	    // Only Positioning steers. Deploying and Deployed leave the offset as given.
	    if (State.Positioning == m_State)
	    {
            InterceptorCopAIController controller = GetController();
		    return controller.CalculatePassingLateralOffset(ref lateralOffset, -OnCalculateRubberBandingOffset());
	    }

	    return false;
    }

    /* override the interceptor's desired lateral movement behaviour */
    protected override float OnCalculateRubberBandingOffset()
    {
	    return m_RubberBandingOffset;
    }
	
	    

    //////////////////////////////////////////////////////////////////////
    //// private functions
    //////////////////////////////////////////////////////////////////////

    private void EnsureInState( State state)
    {
    }

    private  void TransitionToState( State state)
    {
        m_State = state;

    }

    private void CleanUp()
    {
        InterceptorCopAIController controller = GetController();
	    controller.GetRaycastDriver().RemoveEventListener(this);
    }


    //////////////////////////////////////////////////////////////////////
    //// private variables
    //////////////////////////////////////////////////////////////////////
    
    EventDispatch.DispathEventToTypeCallback OnEMPFailedDelegate;
    EventDispatch.DispathEventToTypeCallback OnEMPSucceededDelegate;
    State m_State;
    float m_RubberBandingOffset;

    //////////////////////////////////////////////////////////////////////
    //// private enums
    //////////////////////////////////////////////////////////////////////
    enum  State
    {
	    Positioning,
	    Deploying,
        Deployed
    };
    
}




public class BlockCopAIAction: CopAIAction
{
    //////////////////////////////////////////////////////////////////////
    //// constructor
    //////////////////////////////////////////////////////////////////////
    public BlockCopAIAction()
    {
        m_RubberBandingOffset = (debug.Tweaks.GetAiCopEMPEasyRubberBandingOffset());
        m_Length = (debug.Tweaks.GetAiCopBlockEasyLength());
    }


    //////////////////////////////////////////////////////////////////////
    //// public virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    public override void OnSetDifficulty(float difficulty)
    {
	    m_RubberBandingOffset = (MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiCopBlockEasyRubberBandingOffset(), debug.Tweaks.GetAiCopBlockHardRubberBandingOffset()));
	    // Difficulty blends both the rubber banding offset and the action length.
	    m_Length = (MathUtilities.Lerp(difficulty, debug.Tweaks.GetAiCopBlockEasyLength(), debug.Tweaks.GetAiCopBlockHardLength()));
    }

    //////////////////////////////////////////////////////////////////////
    //// protected virtual overidden functions
    //////////////////////////////////////////////////////////////////////

    protected override bool OnUpdate(Timestep timestep)
    {
        // Ends once running time exceeds the length.
        if (GetRunningTime() > m_Length)
        {
		    return true;
        }

	    return false;
    }

    protected override bool OnCalculateLateralOffsetPreTraffic(ref float lateralOffset)
    {
        InterceptorCopAIController controller = GetController();

	    float distanceToTarget = controller.GetSignedDistanceToTarget();
	    // OnCalculateRubberBandingOffset is negative here, so the test is distance > -0.95 ×
	    // offset. An offset of 40 aligns once the distance exceeds -38.
	    if (distanceToTarget > 0.95f * OnCalculateRubberBandingOffset())
	    {
            // align with the target
            RaycastDriver playerDriver = controller.GetTarget();
            track.TrackSplineCoordinate playerSplineCoordinate = playerDriver.GetTrackPositionComponent().GetSplineCoordinate();

            float desiredLateralOffset = controller.GetSteeringAssistController().GetLateralOffset();
            // Aims halfway between the steering assist offset and the player's.
            lateralOffset = MathUtilities.Lerp(0.5f, desiredLateralOffset, playerSplineCoordinate.GetLateralOffset());
            return true;
	    }

	    // Otherwise hands the positive offset to the passing calculation.
	    return controller.CalculatePassingLateralOffset(ref lateralOffset, -OnCalculateRubberBandingOffset());
    }

    protected override float OnCalculateRubberBandingOffset()
    {
	    return -m_RubberBandingOffset ;
    }

    //////////////////////////////////////////////////////////////////////
    //// private variables
    //////////////////////////////////////////////////////////////////////
    float m_RubberBandingOffset ;
    float m_Length;
};


}
