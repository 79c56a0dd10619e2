using System;
using System.Collections.Generic;

using cynovik;

namespace sydaro.layers
{
    //! This is a layer with a modifiable transparent colour alpha value used in fading the screen
    public class FadeLayer : SpriteGraphicsLayer
    {
        // the different fade modes
        protected enum FadeDirection: int { FADE_IN = 0, FADE_OUT, FADE_NONE };

        //! Default constructor
        public FadeLayer()
        {
			// Defaults: fully opaque black, fading in over 1.5 seconds.
			m_FadeAlpha = 255f;
			m_FadeDirection = FadeDirection.FADE_IN;
			// m_FadeDuration is the seconds for a full sweep between the alpha bounds. Alpha moves
			// m_MaxAlpha / m_FadeDuration per second: 255 / 1.5 = 170 per second, about 5.7 per
			// frame at 30 frames a second.
			m_FadeDuration = 1.5f;
			m_PropagateUpdates = true;

            m_R = 0;
            m_G = 0;
            m_B = 0;
            m_MaxAlpha = 255f;
        }

        //! Overidden constructor
        public FadeLayer(float fadeDuration, float r, float g, float b)
            : this(fadeDuration, r, g, b, 255f)
        { }

        //! Overidden constructor
        public FadeLayer(float fadeDuration, float r, float g, float b, float maxAlpha)
        {
            // Starts fully covered at maxAlpha and fades in. Colour parts are floats cast to bytes
            // when drawn, so they belong in 0..255.
            m_FadeAlpha = maxAlpha;
            m_FadeDirection = FadeDirection.FADE_IN;
            m_FadeDuration = fadeDuration;
            m_PropagateUpdates = true;

            m_R = r;
            m_G = g;
            m_B = b;
            m_MaxAlpha = maxAlpha;
        }

        //! Draw
        public override void OnDraw(SpriteGraphics sg)
        {
            // Alpha is clamped here, not in OnUpdate, which relies on the value passing a bound to
            // notice that a fade has ended.
            sg.SetBlending(microedition.m3g.CompositingMode.ALPHA);

            // min max
            if (m_FadeAlpha > m_MaxAlpha)
                m_FadeAlpha = m_MaxAlpha;
            else if (m_FadeAlpha < s_MinAlpha)
                m_FadeAlpha = s_MinAlpha;
            // < min
            if (m_FadeAlpha > s_MinAlpha)
            {
                // change the transparency of the fade all layer
                sg.SetColor(new Color((byte)m_FadeAlpha, (byte)m_R, (byte)m_G, (byte)m_B));
                // Nothing is filled at the minimum alpha.
                sg.FillRect(0, 0, GetWidth(), GetHeight());
            }
        }

        //! Update
        public override bool OnUpdate(Timestep timestep)
        {
            // if the direction is fading
			if (m_FadeDirection != FadeDirection.FADE_NONE)
			{
				// affect the fade magnitude depending on the direction
				m_FadeAlpha += (m_FadeDirection == FadeDirection.FADE_OUT? 1.0f: -1.0f) * timestep.GetSeconds() / m_FadeDuration * m_MaxAlpha;
			}

            // if we have a to screen
            if (m_ToLayer != null)
            {
                // if fade out has finished
                if (m_FadeAlpha > m_MaxAlpha && m_FadeDirection == FadeDirection.FADE_OUT)
                {
                    // if we have a from screen
                    if (m_FromLayer != null)
                    {
                        // reset to fade in
                        m_FadeDirection = FadeDirection.FADE_IN;
                        // replace the layers
                        GetLayerStack().Replace(m_FromLayer, m_ToLayer);
                    }
                    else
                    {
                        // clear the layer stack, push a background layer, and push the to layer ontop
                        LayerStack stack = GetLayerStack();
                        // Clearing the stack removes this layer too, so no fade-in follows. The
                        // background goes under m_ToLayer, and returning true stops the update
                        // reaching other layers.
                        stack.Clear();
                        stack.Push(new SYDAROBackgroundLayer(Color.BLACK));
                        stack.Push(m_ToLayer);
                        // dont propagate
                        return true;
                    }
                }
                // if fade in has finished,  remove the current fade layer
                else if (m_FadeAlpha < s_MinAlpha && m_FadeDirection == FadeDirection.FADE_IN)
                {
                    // The layer removes itself only for fades started with a target layer; FadeIn,
                    // FadeOut and NoFade leave it on the stack at its end alpha.
                    GetLayerStack().Remove(this);
                }
            }

            // True stops later layers updating when the caller asked not to propagate.
            return !m_PropagateUpdates;
        }

        //! Start a fadeing from one layer to another
        public void StartFade(SpriteGraphicsLayer fromLayer, Layer toLayer, bool propagateUpdates)
        {
            // Fades out from the minimum. On passing the maximum, the from layer is replaced by
            // the to layer and the fade turns round to fade in over it.
            m_FadeDirection = FadeDirection.FADE_OUT;
			m_FadeAlpha = s_MinAlpha;
            m_FromLayer = fromLayer;
            m_ToLayer = toLayer;
            m_PropagateUpdates = propagateUpdates;

        }

        //! Start a fadeing from one layer to another
        public void StartFade(Layer toLayer, bool propagateUpdates)
        {
            // Without a from layer, the end of the fade-out clears the whole stack instead.
            m_FadeDirection = FadeDirection.FADE_OUT;
			m_FadeAlpha = s_MinAlpha;
            m_FromLayer = null;
            m_ToLayer = toLayer;
            m_PropagateUpdates = propagateUpdates;
        }

        //! Start a simple fade in
        public void FadeIn()
        {
            m_FadeDirection = FadeDirection.FADE_IN;
            m_FadeAlpha = m_MaxAlpha;
            m_FromLayer = null;
            m_ToLayer = null;
            m_PropagateUpdates = true;
        }

        //! Start a simple fade out
        public void FadeOut()
        {
            m_FadeDirection = FadeDirection.FADE_OUT;
			m_FadeAlpha = s_MinAlpha;
            m_FromLayer = null;
            m_ToLayer = null;
            m_PropagateUpdates = true;
        }

        //! Clear the fade immediately
        public void NoFade()
        {
            // Already at the minimum while fading in, so FadeFinished is true at once and events
            // pass through.
            m_FadeDirection = FadeDirection.FADE_IN;
			m_FadeAlpha = s_MinAlpha;
            m_FromLayer = null;
            m_ToLayer = null;
            m_PropagateUpdates = true;
        }

        //! Return true if the fade has been finished
        public bool FadeFinished()
        {
            // Uses >= and <= while OnUpdate waits for a bound to be passed, so this can report
            // finished one step before the layer swap.
            if (m_FadeDirection == FadeDirection.FADE_OUT && m_FadeAlpha >= m_MaxAlpha)
                return true;
            else if (m_FadeDirection == FadeDirection.FADE_IN && m_FadeAlpha <= s_MinAlpha)
                return true;
            return false;
        }

        //! Called on event
        public override bool OnEvent(Event event_)
        {
            // dont propogate event if fading
            if (FadeFinished() == false && m_FadeDirection != FadeDirection.FADE_NONE)
                return true;

            // Events are swallowed only while a fade runs; FADE_NONE never blocks.
            return false;
        }

        protected FadeDirection m_FadeDirection;

        protected float m_FadeAlpha;
        protected float m_FadeDuration;

        protected float m_R;
        protected float m_G;
        protected float m_B;
        protected float m_MaxAlpha;
        /// <summary>
        /// Not set in this class, so the lower bound is 0 unless a subclass assigns it.
        /// </summary>
        protected float s_MinAlpha;

        protected SpriteGraphicsLayer m_FromLayer;
        protected Layer m_ToLayer;
        protected bool m_PropagateUpdates; 
    }
}
