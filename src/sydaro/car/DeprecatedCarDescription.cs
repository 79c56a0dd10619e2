/*
 * Describes a car and runs its crash. DeprecatedCarDescription and CarHierarchyComponent are
 * component types that only store what their constructors receive: tuning values and asset names
 * for a car, and three of its mesh components. CarCrashManager takes a RaycastDriver in
 * Initialize. Initialize forces an AI driver's brakes, gives the car a minimum speed along the
 * track, lowers damping and applies a random upward impulse at a point chosen by
 * CalculateRollImpulse. Update then clamps the body's linear and angular velocity each step, and
 * does nothing until Initialize has finished.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using bullet;
using Vectormath.Aos;
using cynovik.componentsold.cameras;
using sydaro.track;

namespace sydaro.car
{
/// <summary>
/// Stores car tuning values and asset filenames; nothing in the class changes them after the
/// constructor.
/// </summary>
public class DeprecatedCarDescription : cynovik.componentsold.Component {

  /// <summary>
  /// Returns the shared component type, built from the name "CarDescription" and the base
  /// Component's type.
  /// </summary>
  public static ComponentType Type() { return result; }

  /// <summary>
  /// Every instance reports the same static type that Type() returns.
  /// </summary>
  public override ComponentType GetType() {
    return Type();
  }

  public DeprecatedCarDescription(string name, string modelFilename, string textureFilename, string wheelModelFilename, float mass, float suspensionStiffness, float suspensionDampening, float suspensionDampeningRestLength, float wheelRadius, uint colorARGB, bool isCop) {
    m_Name = name;
    m_ModelFilename = modelFilename;
    m_TextureFilename = textureFilename;
    m_WheelModelFilename = wheelModelFilename;
    m_Mass = mass;
    m_SuspensionStiffness = suspensionStiffness;
    m_SuspensionDampening = suspensionDampening;
    m_SuspensionDampeningRestLength = suspensionDampeningRestLength;
    m_WheelRadius = wheelRadius;
    m_ColorARGB = colorARGB;
    m_IsCop = isCop;
  }

  public string GetName() { return m_Name; }

  public string GetModelFilename() { return m_ModelFilename; }

  public string GetTextureFilename() { return m_TextureFilename; }

  public string GetWheelModelFilename() { return m_WheelModelFilename; }

  public float GetMass() { return m_Mass; }
  public float GetSuspensionStiffness() { return m_SuspensionStiffness; }
  public float GetSuspensionDampening() { return m_SuspensionDampening; }
  /// <summary>
  /// Returns the constructor's suspensionDampeningRestLength argument.
  /// </summary>
  public float GetSuspensionRestLength() { return m_SuspensionDampeningRestLength; }
  public float GetWheelRadius() { return m_WheelRadius; }

  public uint GetColorARGB() { return m_ColorARGB; }

  public bool IsCop() { return m_IsCop; }

  /// <summary>
  /// The static initializer runs before the first call to Type(), so Type() never sees this field
  /// unset.
  /// </summary>
  private static ComponentType result = new ComponentType("CarDescription", Component.Type());
  
  private string m_Name;
  private string m_ModelFilename;
  private string m_TextureFilename;
  private string m_WheelModelFilename;
  private float m_Mass;
  private float m_SuspensionStiffness;
  private float m_SuspensionDampening;
  private float m_SuspensionDampeningRestLength;
  private float m_WheelRadius;
  private uint m_ColorARGB;
  private bool m_IsCop;

} // class


/**
  Keeps references to some meshes of the car.
*/
public class CarHierarchyComponent : cynovik.componentsold.Component {

  public static ComponentType Type() { return result; }

  public override ComponentType GetType() {
    return Type();
  }

  /// <summary>
  /// Stores the three mesh components as given; none is checked for null, so the getters can return
  /// null.
  /// </summary>
  public CarHierarchyComponent(cynovik.componentsold.m3g.MeshComponent metal, cynovik.componentsold.m3g.MeshComponent brakelightLeft, cynovik.componentsold.m3g.MeshComponent brakelightRight) {
    m_Metal = metal;
    m_BrakelightLeft = brakelightLeft;
    m_BrakelightRight = brakelightRight;
  }

  public MeshComponent GetMetalMeshComponent() {
    return m_Metal;
  }

  public MeshComponent GetBrakelightLeftMeshComponent() {
    return m_BrakelightLeft;
  }

  public MeshComponent GetBrakelightRightMeshComponent() {
    return m_BrakelightRight;
  }
  
  /// <summary>
  /// Shared component type for this class, built from "CarHierarchy" and the base Component's type.
  /// </summary>
  private static ComponentType result = new ComponentType("CarHierarchy", Component.Type());

  private cynovik.componentsold.m3g.MeshComponent m_Metal;
  private cynovik.componentsold.m3g.MeshComponent m_BrakelightLeft; 
  private cynovik.componentsold.m3g.MeshComponent m_BrakelightRight; 

} // class

/// <summary>
/// Runs the crash of one driver. Initialize sets up the body and applies the impulse once, and
/// Update bounds the motion on every later step. Calling Initialize again replaces the driver and
/// restarts the timer.
/// </summary>
public class CarCrashManager {

  /// <summary>
  /// Roll is the only value, so each switch on the type here takes that branch.
  /// </summary>
  public enum CarCrashType {
    Roll
  }

  /// <summary>
  /// Starts uninitialized so Update is a no-op; the collision info object is allocated once and
  /// later filled in place by CopyOf.
  /// </summary>
  public CarCrashManager() {
    m_Driver = null;
    m_TimeRunning = 0f;
    m_Initialized = false;
    m_LastDamagingCollisionInfo = new sydaro.physics.CollisionInfo();
  }

  /// <summary>
  /// Shortcut that crashes the driver with a Roll.
  /// </summary>
  public void Initialize(RaycastDriver driver) {
    Initialize(driver, CarCrashType.Roll);
  }

  public void Initialize(RaycastDriver driver, CarCrashType type) {
    m_Driver = driver;
    m_Type = type;
    m_TimeRunning = 0f;

    driver.SpawnDeathSparks();

    // Only drivers with an AI controller are braked; other controllers are left as they are.
    AICarController aiController = driver.GetController() as AICarController;
    if (aiController != null) {
      aiController.ForceBrakes();
    }

    // The track tangent is flipped to point along the car's current velocity, so a car driving
    // against the spline direction keeps going its own way.
    Vector3 tan = driver.GetTrackPositionComponent().GetSplinePointInfo().GetTangent();

    if (Vector3.dot(tan, m_Driver.GetRigidBodyComponent().GetLinearVelocity()) < 0f) {
      tan *= -1f;
    }

    // 400 is the square of 20, so a car slower than 20 units per second gets a velocity of the
    // tangent times 20, and faster cars keep their own velocity.
    if (Vector3.lengthSqr(m_Driver.GetRigidBodyComponent().GetLinearVelocity()) < 400f) {
      m_Driver.GetRigidBodyComponent().SetLinearVelocity(tan * 20f);
    }

    // Sets linear damping to 0.2 and removes angular damping on both the rigid body and the
    // raycast car, so damping does not slow the spin from the impulse.
    m_Driver.GetRigidBodyComponent().SetDamping(0.2f, 0f);
    m_Driver.GetRaycastCarComponent().SetAngularDamping(0f);

    // The collision copy is only refreshed when the actor has a HealthComponent; otherwise
    // CalculateRollImpulse uses a point near the car instead.
    if (m_Driver.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type()) != null) {
      m_LastDamagingCollisionInfo.CopyOf(m_Driver.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type()).GetLastDamagingCollisionInfo());
    }

    m_InputStateComponent = m_Driver.GetVehicleActor().GetComponent<VehicleInputStateComponent>(VehicleInputStateComponent.Type());

    CarCrashType crashType = m_Type;
    switch (crashType) {
      case CarCrashType.Roll: {
        // impulseY lies in [3.5, 7) and each of the three range values in [0, 0.5).
        float impulseY = (float) Application.GetRandomFast().NextDouble() * 3.5f + 3.5f;
        float impulsePosXRange = (float) Application.GetRandomFast().NextDouble() * 0.5f;
        float impulsePosYRange = (float) Application.GetRandomFast().NextDouble() * 0.5f;
        float impulsePosZRange = (float) Application.GetRandomFast().NextDouble() * 0.5f;
        float mass = m_Driver.GetRigidBodyComponent().GetMass();

        // Every part is scaled by mass; e.g. impulseY 5 and a Y range of 0.2 give an upward value
        // of 5.2 times the mass. The position starts at the origin and CalculateRollImpulse always
        // replaces it.
        Vector4 impulseWorldForce = new Vector4(
                impulsePosXRange * mass,
                impulseY * mass + impulsePosYRange * mass,
                impulsePosZRange * mass,
                1f
        );

        Vector4 impulseWorldPosition = new Vector4(0f, 0f, 0f, 1f);

        // Make the impulse more realistic
        CalculateRollImpulse(ref impulseWorldForce, ref impulseWorldPosition);

        // Only the xyz parts reach the physics call; the w values are dropped.
        m_Driver.GetRigidBodyComponent().ApplyImpulse(new Vector3(impulseWorldForce.mX, impulseWorldForce.mY, impulseWorldForce.mZ),
                new Vector3(impulseWorldPosition.mX, impulseWorldPosition.mY, impulseWorldPosition.mZ));


        break;
      }
    }
    // Two busted sounds are created at the origin each time a crash starts.
    new sydaro.sound.Sound("effects/eventeffects/busted_camera", new bullet.btVector3(0f, 0f, 0f), true);
    new sydaro.sound.Sound("effects/eventeffects/busted_sfx", new bullet.btVector3(0f, 0f, 0f), true);
    
    // Set last, so Update ignores every step until the whole setup has run.
    m_Initialized = true;
  }

  public void Update(Timestep timestep) {
    if (!m_Initialized) {
      return;
    }

    // The elapsed time is only reset by Initialize.
    m_TimeRunning += timestep.GetSeconds();
    
    Vector3 clampAngularVelocityAir;
    Vector3 clampAngularVelocityGround;
    switch (m_Type) {

      // Keep a roll running
      case CarCrashType.Roll:
        // Both limit vectors are equal, ±40 on X and Z and ±4 on Y; the Air vector bounds the
        // linear velocity and the Ground vector the angular velocity.
        clampAngularVelocityAir = new Vector3(40f, 4f, 40f);
        clampAngularVelocityGround = new Vector3(40f, 4f, 40f);
        // Both velocities are read, clamped on each axis and written back; e.g. a linear velocity
        // of (55, -10, 3) becomes (40, -4, 3), which mostly limits how fast the car rises or
        // falls.
        Vector3 velocity = m_Driver.GetRigidBodyComponent().GetLinearVelocity();
        Vector3 angularAccel = m_Driver.GetRigidBodyComponent().GetAngularVelocity();

        // Make sure the car doesn't go too fast
        velocity.mX = cynovik.math.math.clamp(velocity.mX, -clampAngularVelocityAir.mX, clampAngularVelocityAir.mX);
        velocity.mY = cynovik.math.math.clamp(velocity.mY, -clampAngularVelocityAir.mY, clampAngularVelocityAir.mY);
        velocity.mZ = cynovik.math.math.clamp(velocity.mZ, -clampAngularVelocityAir.mZ, clampAngularVelocityAir.mZ);

        angularAccel.mX = cynovik.math.math.clamp(angularAccel.mX, -clampAngularVelocityGround.mX, clampAngularVelocityGround.mX);
        angularAccel.mY = cynovik.math.math.clamp(angularAccel.mY, -clampAngularVelocityGround.mY, clampAngularVelocityGround.mY);
        angularAccel.mZ = cynovik.math.math.clamp(angularAccel.mZ, -clampAngularVelocityGround.mZ, clampAngularVelocityGround.mZ);

        m_Driver.GetRigidBodyComponent().SetLinearVelocity(velocity);
        m_Driver.GetRigidBodyComponent().SetAngularVelocity(angularAccel);
        break;
    }
  }

  public sydaro.physics.CollisionInfo GetLastDamagingCollisionInfo() {
    return m_LastDamagingCollisionInfo;
  }

  public RaycastDriver GetDriver() {
    return m_Driver;
  }

  /// <summary>
  /// Chooses where and how hard the roll impulse acts, changing both arguments in place. It always
  /// moves the position to the car point nearest the impact. When the car is on the track and at
  /// least halfway across its side of the track width, it may push that point outward and adds a
  /// sideways force along the spline normal.
  /// </summary>
  private void CalculateRollImpulse(ref Vector4 impulseForceWorld, ref Vector4 impulsePositionWorld) {

        Matrix4 carTransform = m_Driver.GetRigidBodyComponent().GetTransform();
        Vector4 impactPosition;
        // Without a HealthComponent there is no collision data, so a point one unit off the car in
        // world X and Z is used instead.
        if (m_Driver.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type()) != null) {
            impactPosition = new Vector4(m_LastDamagingCollisionInfo.GetWorldPosition(), 1f);
        } else {
            impactPosition = new Vector4(m_Driver.GetCarPosition(), 1f) + new Vector4(1f, 0f, 1f, 0f);
        }

        // get closest corner of the car, and make that the impulse position if the impact position is more towards that corner
        float[,] corners = {   { 1f, 0f, 1f}, { -1f, 0f, 1f}, { -1f, 0f, -1f}, { 1f, 0f, -1f},
                    { 1f, 0f, 0f}, { -1f, 0f, 0f}
                    };

        // The six local points are the four corners at ±1 on X and Z and the two side midpoints at
        // ±1 on X. Each is transformed by the body transform and the one nearest the impact wins,
        // with the earlier point keeping a tie. Both points have w of 1, so the difference has w
        // of 0 and the squared length is a 3D distance.
        impulsePositionWorld = carTransform * new Vector4(corners[0, 0], corners[0, 1], corners[0, 2], 1f);
        // Index 0 seeds the search, so the loop covers indices 1 to 5.
        for (uint index = 1; index != 6; index++) {
            Vector4 corner = new Vector4(carTransform * new Vector4(corners[index, 0], corners[index, 1], corners[index, 2], 1f));
            if (Vector4.lengthSqr(impulsePositionWorld - impactPosition) > Vector4.lengthSqr(corner - impactPosition)) {
                // the new corner is closer to the impact then the current one
                impulsePositionWorld = corner;
            }
        }

        // Off the track only the nearest point is kept, since the lateral correction needs spline
        // data.
        if (!m_Driver.GetTrackPositionComponent().IsOnTrack()) {
            return;
        }

        TrackComponent trackComponent = m_Driver.GetTrackPositionComponent().GetTrackComponent();
        TrackSplinePointInfo splinePointInfo = m_Driver.GetTrackPositionComponent().GetSplinePointInfo();
        PathComponent pathComponent = m_Driver.GetTrackPositionComponent().GetPath();

        float lateralOffset = splinePointInfo.GetSplineCoordinate().GetLateralOffset();
        // dir is -1 for a negative lateral offset and 1 otherwise, so absOffset is never negative
        // and maxWidth is the track width on the car's side.
        int dir = lateralOffset < 0f ? -1 : 1;
        float absOffset = dir * lateralOffset;
        float maxWidth = dir == -1 ? -splinePointInfo.GetTrackWidthMin() : splinePointInfo.GetTrackWidthMax(); // splinePointInfo.GetTrackWidthMax() is larger then min

        // Guards the division below against a zero or negative width.
        if (maxWidth < 0.0001f) {
            return;
        }
        // E.g. an offset of -6 with a minimum width of -8 gives dir -1, absOffset 6, maxWidth 8
        // and relativeOffset 0.75; anything under 0.5 returns here.
        float relativeOffset = cynovik.math.math.clamp(absOffset / maxWidth, 0f, 1f);
        if (relativeOffset < 0.5f) {
            // car has not crossed shoulder into non-offroad
            return;
        }

        TrackPieceComponent trackPieceComponent;
        // If no track piece is found at the impulse point, the point stays where it is but the
        // sideways force below is still added.
        if (trackComponent.GetTrackPieceComponent(new Vector3(impulsePositionWorld.mX, impulsePositionWorld.mY, impulsePositionWorld.mZ), out trackPieceComponent)) {
            List<PathNodeComponent> pathNodes = trackPieceComponent.GetPathNodes();
            // The first path node is used unless it belongs to another path and the second one
            // lies on the car's path or on that path's main path.
            PathNodeComponent pathNodeComponent = pathNodes[0];
            if (1 < pathNodes.Count && pathNodes[0].GetPath() != pathComponent) {
                if (pathNodes[1].GetPath() == pathComponent) {
                    pathNodeComponent = pathNodes[1];
                } else if (pathNodes[1].GetPath() == pathComponent.GetMainPath()) {
                    pathNodeComponent = pathNodes[1];
                }
            }

            TrackSplineCoordinate impulsePositionWorldCoord = pathNodeComponent.GetSpline().calculateSplineCoordinate(new Vector3(impulsePositionWorld.mX, impulsePositionWorld.mY, impulsePositionWorld.mZ));
            float impulsePositionWorldOffset = dir * impulsePositionWorldCoord.GetLateralOffset();
            
            // A smaller offset means the chosen point is closer to the track centre than the car.
            // It is then moved along the normal by twice the gap; e.g. absOffset 6 and a point
            // offset of 5 on the negative side give a shift of -2 times the normal.
            if (impulsePositionWorldOffset < absOffset) {
                // move wheel over the halfway point of wheelbase, so it does not spin back onto street

                float newAbsOffset = dir * 2f * (absOffset - impulsePositionWorldOffset);
                Vector3 dirOffset = new Vector3(splinePointInfo.GetNormal() * newAbsOffset);
                impulsePositionWorld += new Vector4(dirOffset.mX, dirOffset.mY, dirOffset.mZ, 1f);
            }
        }

        // Maps relativeOffset from 0.5–1 onto 0–1; e.g. 0.75 gives 0.5, and with an upward force
        // of 10 yImpulse becomes 1.25.
        float goodSlideFactor = (relativeOffset - 0.5f) / 0.5f;
        float yImpulse = impulseForceWorld.mY * 0.25f * goodSlideFactor;
        // The sideways force points opposite to the shift above; with dir -1 the example adds 1.25
        // times the normal.
        Vector3 newImpulseForceHorizontal = new Vector3(-dir * yImpulse * splinePointInfo.GetNormal());

        impulseForceWorld += new Vector4(newImpulseForceHorizontal);

    }

  private bool m_Initialized;
  private float m_TimeRunning;
  /// <summary>
  /// Null until Initialize, so GetDriver returns null before then.
  /// </summary>
  private RaycastDriver m_Driver;
  private CarCrashType m_Type;
  private sydaro.physics.CollisionInfo m_LastDamagingCollisionInfo;
  private VehicleInputStateComponent m_InputStateComponent;

}

}
