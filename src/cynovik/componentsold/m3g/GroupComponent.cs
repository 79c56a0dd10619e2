/*
 * A node component backed by an m3g Group. Deserialize looks the Group up by file and group name
 * in the scene's asset collection. It then builds a new Group from that asset's composite
 * transform and animation tracks, with the tracks set to loop. When the actor enters a scene, the
 * actor's local position, rotation and scale are written onto the group. Destructor frees the
 * group itself only when the base does not also hold it as its node.
 */
using System;
using System.Text;
using cynovik.componentsold.transforms;
using cynovik.componentsold;

using microedition.m3g;

using cynovik.serialization;


namespace cynovik.componentsold.m3g {
public class GroupComponent : NodeComponent {
    private static ComponentType result = new ComponentType("GroupComponent", NodeComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
    public static ComponentType Type() {
        return result;
    }

    public static Component  Create() {
        return new GroupComponent();
    }

    /// <summary>
    /// The component is left without a group if either name is empty or the asset found is not a
    /// Group.
    /// </summary>
    public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) {
        GroupComponent  groupComponent = component as GroupComponent;
        
        string  groupName = object_.GetString("GroupName");
        string  fileName = object_.GetString("FileName");
        
        if (groupName.Length == 0) {
            return;
        }
        if (fileName.Length == 0) {
            return;
        }
            
        // A leading slash is added, so FileName "car.m3g" is looked up as "/car.m3g".
        Group   group = sceneDeserializer.GetAssetCollection().GetM3GObject("/" + fileName, groupName) as Group;
        if (group == null) {
            return;
        }
            
        // This group is built here and is not passed to the base. m_GroupHeldByBase stays false,
        // so Destructor frees it.
        groupComponent.m_Group = new Group();
        
        Transform   transform = new Transform();
        // The new group starts with the asset group's combined transform.
        group.GetCompositeTransform(ref transform);
        
        groupComponent.m_Group.SetTransformTo(transform);
        
        // Each of the source's tracks is added to the new group, and its keyframe sequence is set
        // to LOOP.
        for (int i = 0; i < group.GetAnimationTrackCount(); ++i) {
            groupComponent.m_Group.AddAnimationTrack(group.GetAnimationTrack(i));
            group.GetAnimationTrack(i).GetKeyframeSequence().SetRepeatMode(KeyframeSequence.LOOP);
        }
            
    }

    private Group             m_Group;
    private bool              m_GroupHeldByBase;

    public Group GetGroup() {
        return m_Group;
    }

    /// <summary>
    /// No node goes to the base, and m_Group stays null until Deserialize fills it.
    /// </summary>
    public GroupComponent() : base((microedition.m3g.Node)null) {
        m_Group = null;
    }
    /// <summary>
    /// The same group becomes the base's m_Node, so NodeComponent.Destructor frees it.
    /// </summary>
    public GroupComponent(Group group) : base(group) {
        m_Group = group;
        m_GroupHeldByBase = true;
    }

    public override void Destructor() {
        // When the base holds the group as m_Node, base.Destructor frees it, so it is skipped here
        // to avoid freeing it twice.
        if (m_Group != null && !m_GroupHeldByBase) {
            m_Group.Destructor();
        }
        m_Group = null;
        
        base.Destructor();
    }

    /**
     * Component virtual
     */
    public override ComponentType GetType() {
        return Type();
    }

    /// <summary>
    /// This does not call the base override, so the transform component's OverrideNode is not
    /// called for this component.
    /// </summary>
    public override void OnActorAddedToScene(Scene scene)
    {
        if (m_Group != null)
        {
            // Does nothing if Deserialize found no group.
            Vectormath.Aos.Vector3 pos = GetActorUnsafe().GetTransformComponent().GetLocalPosition();
            Vectormath.Aos.Quat rot = GetActorUnsafe().GetTransformComponent().GetLocalRotation();
            Vectormath.Aos.Vector3 scale = GetActorUnsafe().GetTransformComponent().GetLocalScale();

            m_Group.SetTranslation(pos.mX, pos.mY, pos.mZ);
            m_Group.SetOrientationQuat(rot.mX, rot.mY, rot.mZ, rot.mW);
            m_Group.SetScale(scale.mX, scale.mY, scale.mZ);
        }
    }
}
}
