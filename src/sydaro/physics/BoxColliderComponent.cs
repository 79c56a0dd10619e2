/*
 * Provides a collider component whose collision shape is a Bullet box built from half extents. The
 * half extents come either from the constructor or from the serialized "HalfExtents" object's X, Y
 * and Z fields in LoadData. The component registers a static ComponentType with two callbacks:
 * Create makes an empty instance, and Deserialize casts the component and calls LoadData.
 * CalculateMinAndMaxPoints turns the box into an axis-aligned bound for a given transform.
 */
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
    /// <summary>
    /// This constructor leaves the shape null. GetHalfExtents, CalculateMinAndMaxPoints and
    /// GetCollisionShape therefore need LoadData to have run first.
    /// </summary>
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
      // This relies on the component being a BoxColliderComponent, as produced by the Create
      // callback registered below.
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
      // This replaces any shape built earlier, such as the one made by the half-extents
      // constructor.
      m_BoxShape = new btBoxShape(BulletConversion.AosToBullet(halfExtents));
    }

    public Vector3 GetHalfExtents()
    {
      return BulletConversion.BulletToAos(m_BoxShape.getHalfExtentsWithMargin());
    }

    public void CalculateMinAndMaxPoints(Matrix4 transform, ref Vector3 min, ref Vector3 max)
    {
      Vector3 halfExtents = GetHalfExtents();
      float hx = halfExtents.mX;
      float hy = halfExtents.mY;
      float hz = halfExtents.mZ;

      // Each of the 8 corners is chosen by the bits of i: bit 0 sets the X sign, bit 1 the Y sign
      // and bit 2 the Z sign. For example, i = 5 (binary 101) gives (+hx, -hy, +hz).
      for (int i = 0; i < 8; ++i)
      {
        Point3 corner = new Point3((i & 1) != 0 ? hx : -hx, (i & 2) != 0 ? hy : -hy, (i & 4) != 0 ? hz : -hz);
        Vector3 p = (transform * corner).getXYZ();
        // The first transformed corner seeds both min and max, so whatever values the caller
        // passed in are ignored.
        if (i == 0)
        {
          min = p;
          max = p;
        }
        else
        {
          min = Vector3.minPerElem(min, p);
          max = Vector3.maxPerElem(max, p);
        }
      }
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
