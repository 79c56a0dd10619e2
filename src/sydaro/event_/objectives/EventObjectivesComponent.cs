/*
 * Scene component that holds an event's objectives and maps a rating to a reward. Its static
 * ComponentType registers the name, the parent type, a factory and a deserializer that forwards to
 * LoadData.
 */
namespace sydaro.event_.objectives
{
  using cynovik.componentsold;
  using cynovik.serialization;
  using sydaro.event_.Rating;

  public class EventObjectivesComponent : Component
  {
    // Constructor

    public EventObjectivesComponent()
    {
    }

    //
    // Component runtime type.
    //

    public static new ComponentType Type()
    {
      return result;
    }

    public override ComponentType GetType()
    {
      return Type();
    }

    /// <summary>
    /// Shared by every instance; Type and GetType both return it.
    /// </summary>
    private static ComponentType result = new ComponentType("EventObjectivesComponent", Component.Type(), Create, Deserialize);

    //
    // Scene object template descriptor.
    //

    public static Component Create()
    {
      return new EventObjectivesComponent();
    }

    public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
    {
      EventObjectivesComponent eventObjectivesComponent = (component as EventObjectivesComponent);
      eventObjectivesComponent.LoadData(sceneDeserializer, object_);
    }

    public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
    {
      base.LoadData(lookup, object_);

    }

    public virtual int GetReward(Rating rating)
    {
      // The base gives no reward for any rating; subclasses override it.
      return 0;
    }
  }
}
