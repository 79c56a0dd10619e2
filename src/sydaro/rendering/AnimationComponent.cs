/*
 * Drives a 3D node's animation from the frame update. The node comes from the mesh passed to the
 * constructor, or during deserialization from the NodeComponent found at the serialized
 * "AnimatedNode" path. Each Update adds the step's milliseconds to a timer and passes it to
 * Animate, and the timer wraps to zero once it passes 1000. The component type registers Create
 * and Deserialize as callbacks, so deserialization fills in an instance made by the parameterless
 * constructor.
 */
using System;
using System.Text;

using microedition.m3g;

using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.serialization;
using cynovik.math;

using general;
using general.components;

namespace sydaro.rendering
{
    public class AnimationComponent : UpdateComponent
    {
        private static ComponentType Type_result = new ComponentType("AnimationComponent", UpdateComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

        /// <summary>
        /// Elapsed animation time in milliseconds. Update keeps it between 0 and 1000 inclusive.
        /// </summary>
        private int m_LifeTimer;
        private microedition.m3g.Node m_Node;

        public AnimationComponent() : base("")
        {
            m_Node = null;
            m_LifeTimer = 0;
        }

        public AnimationComponent(Mesh mesh, string layername) : base(layername)
        {
            m_Node = mesh;
            m_LifeTimer = 0;
        }

        /// <summary>
        /// Destroys the node and clears the field before the base cleanup, so any later Update
        /// finds no node and does nothing.
        /// </summary>
        public override void Destructor()
        {
            if (m_Node != null)
            {
                m_Node.Destructor();
            }
            m_Node = null;

            base.Destructor();
        }

        public new static ComponentType Type()
        {
            return Type_result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public new static Component Create()
        {
            return new AnimationComponent();
        }

        /// <summary>
        /// Expects component to be an AnimationComponent and object_ to hold an "AnimatedNode"
        /// child with a "path". If no NodeComponent exists at that path, the node stays null and
        /// Update skips animation, but the layer name is still read.
        /// </summary>
        public new static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            AnimationComponent animationComponent = component as AnimationComponent;

            cynovik.serialization.Object animatedNodeObject = object_.GetObject("AnimatedNode");
            string pathToNode = animatedNodeObject.GetString("path");

            NodeComponent animatedNodeComponent = sceneDeserializer.FindComponent(pathToNode, NodeComponent.Type()) as NodeComponent;
            if (animatedNodeComponent != null)
            {
                animationComponent.m_Node = animatedNodeComponent.GetNode();
            }


            animationComponent.m_LayerName = object_.GetString("LayerName");
        }

        public override void Update(cynovik.Timestep timestep)
        {
            if (m_Node != null)
            {
                m_LifeTimer += timestep.GetMilliseconds();
                // Example: at 990 ms with a 16 ms step the timer becomes 1006, which exceeds 1000
                // and is reset to 0 before Animate. A timer of exactly 1000 is still passed
                // through unchanged.
                if (m_LifeTimer > 1000)
                {
                    m_LifeTimer = 0;
                }
                m_Node.Animate(m_LifeTimer);
            }
        }

    }
}
