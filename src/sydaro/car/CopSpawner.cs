/*
 * Runs a single cop car through its life alongside one racer: disabled, waiting to spawn, spawned
 * and chasing, crashed out, then despawned again. UpdateCop is called each frame with the racer
 * and moves between these states. SpawnCop places the cop on the racer's track path at a spline
 * distance ahead of or behind the racer. Two callbacks let the owner start a crash cinematic and
 * react to fresh spawns. The owner must call OnEndCopCrashCinematic when that cinematic ends,
 * because that is the only way into CrashedOut.
 */
using System;
using Vectormath.Aos;
using cynovik;
using sydaro.track;
using cynovik.componentsold;
using sydaro.powerups;
using sydaro.debug;
using general.math;

namespace sydaro.car
{

public class CopSpawner
{
    public delegate void CinematicStateCallback();
    public enum CopState
    {
        Disabled,
        TeleportToPlayer,
        Spawned,
        CrashedOut,
        Despawned
    }

    public CopSpawner(RaycastDriver cop, CinematicStateCallback startCopCrashCinematicCallback,  CinematicStateCallback spawnCopCallback, bool trackReversed)
    {
        m_Cop                           = cop;
        m_CopState                      = CopState.Disabled;
        // Health is fetched once from the cop given here and reused for every later health check
        // and reset.
        m_CopHealth                     = cop.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
        m_CopSpawnTimer                 = 0.0f;
        m_StartCopCrashCinematicCallback         = startCopCrashCinematicCallback;
        m_Reversed                      = trackReversed;        
        m_SpawnCopCallback              = spawnCopCallback;
    }

    public RaycastDriver    GetCop()
    {
        return m_Cop;
    }

    public void             SetCop(RaycastDriver cop)
    {
        m_Cop = cop;
    }

    public void             OnStartCopCrashCinematic()
    {
    }

    public void             OnEndCopCrashCinematic()
    {
        PowerUpManager cop_powerups = m_Cop.GetPowerUpManager();
        if (cop_powerups != null)
        {
            cop_powerups.CancelAllPowerUps();
        }

        m_CopState = CopState.CrashedOut;

        m_Cop.SetEnableSFX(false);
        m_Cop.GetSounds().StopSirenSound();
    }

    public void             UpdateCop(cynovik.Timestep timestep, RaycastDriver racer)
    {
        if(m_CopState == CopState.Spawned)
        {
            // Calls the crash callback on every update for as long as health stays at or below 0
            // and the state is still Spawned.
            if(m_CopHealth != null && m_CopHealth.GetHealth() <= 0.0f && m_StartCopCrashCinematicCallback != null)
            {
                m_StartCopCrashCinematicCallback();
            }

            float dist = CalculatedSplineDistanceBetweenCopRacer(racer);

            // A teleport needs three things: the gap has reached the tweak distance, the cop is
            // not flipped, and the signed distance is negative on a forward track or positive on a
            // reversed one.
            if( Math.Abs(dist) >= Tweaks.GetRespawnCopDistance()
            && !m_Cop.IsFlipped(new Timestep(0))
            && ((dist < 0 && !m_Reversed) || (dist > 0 && m_Reversed)))   
            {
                // The state must be set before SpawnCop, because both SpawnCop and
                // CalculateCopSpawnSplineDistance read TeleportToPlayer to pick the spawn side and
                // to skip the spawn callback.
                m_CopState = CopState.TeleportToPlayer;    
                SpawnCop(racer);
            }            
        }
        else if (m_CopState == CopState.CrashedOut)
        {
            float distance_to_cop = Vector3.lengthSqr(racer.GetCarPosition() - m_Cop.GetCarPosition());

            // 90000 is a squared distance, so the cop despawns once the cars are more than 300
            // units apart.
            if (distance_to_cop > 90000.0f)
            {
                m_Cop.SetEnabled(false);
                m_CopState = CopState.Despawned;
                // After a crash the cop waits 5 s in Despawned before it returns, compared with 3
                // s for the first spawn after EnableCop.
                m_CopSpawnTimer = 5.0f;
            }
        }
        else if (m_CopState == CopState.Despawned)
        {
            m_CopSpawnTimer -= timestep.GetSeconds();

            if(m_CopSpawnTimer <= 0.0f)
            {
                SpawnCop(racer);
            }
        }
    }
    
    public void             SetupCopState()
    {
        m_CopState = CopState.Spawned;

        m_Cop.GetInRaceController();

        AICarController controller = m_Cop.GetIntroOutroController() as AICarController;      
        if(controller != null)
        {
            controller.Reset();
        }
        
        // Hands the body back to physics, undoing the kinematic mode set by DisableCop.
        m_Cop.GetRaycastCarComponent().GetRigidBodyComponent().DisableKinematic();
        m_Cop.SetEnabled(true);
    }

    public void             DisableCop()
    {
        m_CopState = CopState.Disabled;
        m_Cop.GetController().SetActive(false);
        m_Cop.GetRaycastCarComponent().GetRigidBodyComponent().EnableKinematic();
        m_Cop.SetEnabled(false);
        m_Cop.GetSounds().StopSirenSound();
    }

    public void             EnableCop()
    {
        m_CopState = CopState.Despawned;
        m_CopSpawnTimer = 3.0f;
    }

    public CopState         GetCopState()
    {
        return m_CopState;
    }

    private void            SpawnCop(RaycastDriver racer)
    {
        float distNew = CalculateCopSpawnSplineDistance(racer);

        TrackSplineCoordinate spawnPoint = new TrackSplineCoordinate(distNew, 0.0f);
        m_Cop.GetTrackPositionComponent().SetPath(racer.GetTrackPositionComponent().GetPath());

        m_Cop.GetTrackPositionComponent().UpdateFromSplineCoordinate(spawnPoint);
        
        TrackSplinePointInfo info = m_Cop.GetTrackPositionComponent().GetSplinePointInfo();
        Vector3 carDrivingDirection = new Vector3(info.GetPosition());
        // Lifts the spawn point by the chassis rest height above the spline position.
        carDrivingDirection.mY += m_Cop.GetRaycastCarComponent().GetChassisRestHeight();
        m_Cop.SetCarPosition(carDrivingDirection);
        Vector3 spawnRotation = info.GetTangent();     
        
        if (m_Reversed == true)
        {
            spawnRotation = -info.GetTangent();
        }

        m_CopHealth.Reset();  

        if(m_CopState != CopState.TeleportToPlayer)
        {
            if (m_SpawnCopCallback != null)
            {
                m_SpawnCopCallback();
            }
        }
        // Must come after the TeleportToPlayer checks above, because it overwrites the state with
        // Spawned.
        SetupCopState();
            m_Cop.SetCarToFaceDown(spawnRotation);
            // The cop's velocity follows the spawn direction at the racer's speed, with a negative
            // racer speed treated as 0.
            m_Cop.SetCarVelocity(spawnRotation * System.Math.Max(0.0f, racer.GetSpeed()));
        m_Cop.SetCarAngularVelocity(new Vector3(0.0f));

        m_Cop.SetEnableSFX(true);
        m_Cop.GetSounds().StartSirenSound();
    }

    private float           CalculateCopSpawnSplineDistance(RaycastDriver racer)
    {
        TrackPositionComponent racerPosComp = racer.GetTrackPositionComponent();
        float racerDist        = racerPosComp.GetPath().MapCurrentPathToMainPath(racerPosComp.GetSplineCoordinate().GetDistance());
        PathComponent mainPath = racerPosComp.GetPath().GetMainPath();

        // By default the cop spawns 60 units along the track from the racer, and the sign is
        // flipped on reversed tracks.
        float spawnDist = 60.0f;
        if (m_Reversed == true)
        {
            spawnDist = -spawnDist;
        }

        if(m_CopState == CopState.TeleportToPlayer)
        {
            float signedDist = CalculatedSplineDistanceBetweenCopRacer(racer);

            // A teleport from UpdateCop always meets this condition, so it flips the side. With
            // the racer at 500 on a forward track, a teleported cop lands at 440 before
            // normalising. A respawn from Despawned lands at 560.
            if (signedDist < 0 && !m_Reversed || signedDist >= 0 && m_Reversed)
            {
                spawnDist = -spawnDist;
            }
        }

        spawnDist = mainPath.GetNormalisedDistance(spawnDist + racerDist);

        // The distance is worked out on the main path and then mapped back onto the racer's
        // current path.
        return racerPosComp.GetPath().MapMainPathToCurrentPath(spawnDist);
    }

    private float CalculatedSplineDistanceBetweenCopRacer(RaycastDriver racer)
    {
        TrackPositionComponent racerPosComp = racer.GetTrackPositionComponent();
        float racerDist        = racerPosComp.GetPath().MapCurrentPathToMainPath(racerPosComp.GetSplineCoordinate().GetDistance());

        TrackPositionComponent copPosComp = m_Cop.GetTrackPositionComponent();
        float copDist        = copPosComp.GetPath().MapCurrentPathToMainPath(copPosComp.GetSplineCoordinate().GetDistance());

        // Both positions are mapped onto the main path first, so a cop and a racer on different
        // paths can still be compared.
        return copPosComp.GetPath().GetMainPath().GetSignedDistance(racerDist, copDist);
    }

    private RaycastDriver           m_Cop;
    private CopState                m_CopState;
    private CinematicStateCallback  m_StartCopCrashCinematicCallback;
    private CinematicStateCallback  m_SpawnCopCallback;
    
    private float                   m_CopSpawnTimer;
    private HealthComponent         m_CopHealth;
    private bool                    m_Reversed;
}

}
