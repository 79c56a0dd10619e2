/*
 * Provides a minimap icon for a car. When a TransformComponent is given, the icon reads its
 * position, heading, enabled state and death from it. Without one, the icon uses a stored
 * position, a yaw of 0, and is never dead. SetWorldPosition writes only that stored position, so
 * it changes nothing on screen while a transform is attached.
 */
using cynovik;
using cynovik.componentsold.transforms;
using general.math;
using sydaro.car;
using Vectormath.Aos;

namespace sydaro.minimap
{
  public class CarIcon : MinimapIcon
  {
    TransformComponent m_TransformComponent;
    Vector3 m_Position;

    public CarIcon(MinimapIconType type, string iconFilename, Color color, int layer, bool createIndicator, TransformComponent transform) : 
      base(type, iconFilename, color, layer, createIndicator)
    {
      m_TransformComponent = transform;
      m_Position = new Vector3(0.0f);
    }

    public CarIcon(MinimapIconType type, string iconFilename, Color color, int layer, bool createIndicator) : 
      base(type, iconFilename, color, layer, createIndicator)
    {
      m_TransformComponent = null;
      m_Position = new Vector3(0.0f);
    }

    public override Vector3 GetWorldPosition()
    {
      if (m_TransformComponent == null)
        return m_Position;
      return m_TransformComponent.GetWorldPosition();
    }

    public override void SetWorldPosition(Vector3 worldPos)
    {
      m_Position = worldPos;
    } 

    public override float GetYaw()
    {
      if (m_TransformComponent == null)
        return 0;

      Vector3 carDirection;

      //get the direction the car is facing
      Vector4 col = m_TransformComponent.GetWorldTransform().mCol2;
      // The facing direction is the negated third column of the world transform, which is the
      // transform's -Z axis. Its yaw angle is what GetYaw returns.
      carDirection = -col.getXYZ();

      float yaw = MathUtilities.GetYawAngleFromVector(carDirection);
      return yaw;
    }

    public override void OnUpdate(Timestep timestep)
    {
       // Each update copies the owning actor's enabled flag onto the icon before the base update
       // runs.
       if (m_TransformComponent != null && m_TransformComponent.GetActorUnsafe() != null)
      {
        SetEnabled(m_TransformComponent.GetActorUnsafe().IsEnabled());
      }
      base.OnUpdate(timestep);
    }
    
    /// <summary>
    /// The icon counts as dead only when the actor has a HealthComponent whose health is 0 or
    /// below. A missing transform, actor or health component leaves it alive.
    /// </summary>
    protected override bool IsDead()
    {
      bool isDead = false;
      if (m_TransformComponent != null && m_TransformComponent.GetActorUnsafe() != null)
      {
        HealthComponent healthComp = m_TransformComponent.GetActorUnsafe().GetComponent<HealthComponent>(HealthComponent.Type());
        if (healthComp != null && healthComp.GetHealth() <= 0)
        {
          isDead = true;
        }
      }
      return isDead;
    }
  }
}
