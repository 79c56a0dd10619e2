/*
 * Wraps UILayer with a visibility flag that gates both draw overloads, plus a view-projection
 * matrix that the code here only stores and returns. When visible, the sprite-graphics draw pushes
 * an appearance, sets alpha blending, pops it and flushes, without forwarding to the base draw.
 * Updates and events still reach the base while hidden.
 */
using Vectormath.Aos;
using cynovik;
using cynovik.ui;
using microedition.m3g;

namespace sydaro.layers
{
    public class GameUILayer : UILayer
    {
        public GameUILayer() :
            base()
        {
            m_Visible = true;
        }

        public override void OnDraw(Renderer renderer)
        {
            if (m_Visible)
            {
                base.OnDraw(renderer);
            }
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            if (m_Visible)
            {
                sg.PushAppearance();
                sg.SetBlending(microedition.m3g.CompositingMode.ALPHA);

                sg.PopAppearance();
                sg.Flush();

            }
        }

        public override bool OnUpdate(Timestep timestep)
        {
            // The base result is discarded, and the layer always reports false.
            base.OnUpdate(timestep);

            return false;
        }

        public override bool OnEvent(Event event_)
        {

            return base.OnEvent(event_);
        }

        public override void SetVisible(bool visible)
        {
            m_Visible = visible;
        }     
      
        public void SetViewProjectionTransform(Matrix4 viewProjectionTransform)
        {
            m_ViewProjectionTransform = viewProjectionTransform;
        }

        public Matrix4 GetViewProjectionTransform()
        {
            return m_ViewProjectionTransform;
        }

        bool m_Visible;
        Matrix4 m_ViewProjectionTransform;
    }
}
