/*
 * Adapts a scene-graph node tree to the sprite layer interface by forwarding each prepare, draw,
 * update and event call to one root node. The root is either supplied or a fresh Group. SetRoot
 * swaps it and immediately sends it a resize event with the layer's current width and height.
 */
using microedition.m3g;

namespace cynovik.scene2d
{
    public class Scene2DLayer : SpriteGraphicsLayer
    {
        public Scene2DLayer() : this("Scene2DLayer") { }
        public Scene2DLayer(string debugName) : base(debugName) 
        {
            m_Root = new Group();
        }
        
        public Scene2DLayer(Node root) : this(root, "Scene2DLayer") { }
        public Scene2DLayer(Node root, string debugName) : base(debugName) 
        { 
            // The root is stored as given. UILayer passes null here and installs its root
            // afterwards through SetRoot.
            m_Root = root;
        }
        
        public void SetRoot(Node root)
        {
            m_Root = root;
            m_Root.SendEvent(new LayerResizeEvent(GetWidth(), GetHeight()));
        }
        
        public Node GetRoot()
        {
            return m_Root;
        }
        
        public override void OnPrepare(SpriteGraphics sg)
        {
            m_Root.OnPrepare(sg);
        }
        
        public override void OnDraw(SpriteGraphics sg)
        {
            m_Root.OnDraw(sg);
        }
        
        public override bool OnUpdate(Timestep timestep)
        {
            m_Root.OnUpdate(timestep);
            // The root's update result is not passed on; the layer always reports false.
            return false;
        }
        
        public override bool OnEvent(Event event_)
        {
            bool retval;
            retval = m_Root.SendEvent(event_);
            return retval;
        }
        
        private Node m_Root;
    }
}
