/*
 * A component wrapping an optional m3g Node. It makes the actor carry a TransformComponent and
 * hands the node to that transform once the actor is in a scene. Visibility has two parts: the
 * component's own flag, and an inherited flag that parents push down. SetVisible and
 * SetParentVisibility pass the combined value down the actor tree, one child at a time.
 */
using System;
using System.Collections.Generic;
using cynovik.componentsold.transforms;
using cynovik.componentsold;

using microedition.m3g;

using cynovik.serialization;


namespace cynovik.componentsold.m3g {
public class NodeComponent : Component {
    private static ComponentType result = new ComponentType("NodeComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
    public static ComponentType Type() {
        return result;
    }

    public override ComponentType GetType() {
        return Type();
    }

    public static Component  Create() {
        return new NodeComponent();    
    }

    public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) {
         
    }


    /// <summary>
    /// This is the component's own flag, set by SetVisible.
    /// </summary>
    private bool                m_Visible;
    /// <summary>
    /// This is the combined visibility pushed down by the parent. It starts true, so a root stays
    /// visible.
    /// </summary>
    private bool                m_GlobalVisible;

    protected Node              m_Node;

    public Node GetNode() {
        return m_Node;
    }
    

    /**
     * Constructor
     */
    public NodeComponent() {
        m_Node = null;
        m_Visible = true;
        m_GlobalVisible = true;
    }
    public NodeComponent(Node node) {
        m_Node = node;
        m_Visible = true;
        m_GlobalVisible = true;
    }


    /**
     * Destructor
     */
    public override void Destructor() {
        // The node is freed here. A subclass that shares this node must not free it again.
        if (m_Node != null) {
            m_Node.Destructor();
        }
        m_Node = null;

        base.Destructor();
    }

    /**
     * Component virtual
     */
    public override void AddRequiredComponents(Actor actor) {
        base.AddRequiredComponents(actor);
        // Makes sure a TransformComponent exists before OnActorAddedToScene looks it up.
        actor.AddRequiredComponent<TransformComponent>(TransformComponent.Type());
    }
    
    /**
     * Component virtual
     */
    public override void OnActorAddedToScene(Scene scene) {
        // If no transform is present, the node is simply not registered.
        TransformComponent  transform = GetActor().GetComponent<TransformComponent>(TransformComponent.Type());
        if (transform != null) {
            transform.OverrideNode(m_Node);
        }
    }

    /// <summary>
    /// Pushes own-and-inherited visibility to each child. For example, if inherited is true and
    /// visible is false, every child receives false.
    /// </summary>
    public virtual void SetVisible(bool visible) {
        m_Visible = visible;
        Actor   actor = GetActorUnsafe();
        if (actor != null) {
            List<Actor> children = actor.GetChildren();
            foreach (Actor child in children) {
                NodeComponent childNode = child.GetNodeComponent();
                if (childNode != null) {
                    childNode.SetParentVisibility(m_GlobalVisible && m_Visible);
                }
            }
        }
    }
    /// <summary>
    /// Recursion stops at a child with no NodeComponent, so that child's descendants are not
    /// updated.
    /// </summary>
    public void SetParentVisibility(bool visible) {
        m_GlobalVisible = visible;
        Actor   actor = GetActorUnsafe();
        if (actor != null) {
            List<Actor> children = actor.GetChildren();
            foreach (Actor child in children) {
                NodeComponent childNode = child.GetNodeComponent();
                if (childNode != null) {
                    childNode.SetParentVisibility(m_GlobalVisible && m_Visible);
                }
            }
        }
    }
    /// <summary>
    /// Needs an attached actor. A disabled actor reports invisible whatever its flags say.
    /// </summary>
    public bool IsVisible() {
        return (GetActorUnsafe().IsEnabled() && m_GlobalVisible && m_Visible);
    }

}


}
