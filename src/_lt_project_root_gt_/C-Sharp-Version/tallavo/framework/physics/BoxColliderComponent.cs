using bullet;
using cynovik;
using cynovik.componentsold;
using cynovik.physics;
using cynovik.serialization;
using sydaro.physics;
using Vectormath.Aos;

namespace sydaro.physics
{
  public class BoxColliderComponent: ColliderComponent
  {
    public BoxColliderComponent()
    {
      m_BoxShape = null;
    }

    public BoxColliderComponent(Vector3 halfExtents)
    {
      m_BoxShape = null;
      m_BoxShape = new btBoxShape(BulletConversion.AosToBullet(halfExtents));
    }

    public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
      BoxColliderComponent boxColliderComponent = component as BoxColliderComponent;
      boxColliderComponent.LoadData(sceneDeserializer, object_);
    }

    public static ComponentType Type() { return result; }

    public override ComponentType GetType() { return result; }

    public static Component Create() { return new BoxColliderComponent(); }

    public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
    {
      var halfExtentsData = object_.GetObject("HalfExtents");
      Vector3 halfExtents = new Vector3(halfExtentsData.GetFloat("X"), halfExtentsData.GetFloat("Y"), halfExtentsData.GetFloat("Z"));
      m_BoxShape = new btBoxShape(BulletConversion.AosToBullet(halfExtents));
    }

    public Vector3 GetHalfExtents()
    {
      return BulletConversion.BulletToAos(m_BoxShape.getHalfExtentsWithMargin());
    }

    public void CalculateMinAndMaxPoints(Matrix4 transform, ref Vector3 min, ref Vector3 max)
    {
      Vector3 halfExtents = GetHalfExtents();
      Point3 xyz1 = new Point3(-halfExtents);
      Point3 xyz2 = new Point3(halfExtents);

      min = (transform * xyz1).getXYZ();
      max = (transform * xyz2).getXYZ();
    }

    public override btCollisionShape GetCollisionShape()
    {
      return m_BoxShape;
    }

    private static ComponentType result = new ComponentType("BoxColliderComponent", ColliderComponent.Type(),
                                                            new ComponentType.CreateCallback(Create),
                                                            new ComponentType.DeserializeCallback(BoxColliderComponent.Deserialize));
    private btBoxShape m_BoxShape;
  }
}
