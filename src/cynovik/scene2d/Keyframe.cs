/*
 * Drives one timed animation step. Set calls collect typed keyframe values that share a duration
 * and an interpolation function. Begin resets the clock and captures every target's start value.
 * SetCurrentTime turns elapsed time into a progress factor and applies it to all values, and
 * Finish jumps to the end and fires the optional callback. Set calls must come before Begin, since
 * Begin only snapshots values already in the list.
 */
using System.Collections.Generic;
using Rectangle = cynovik.layout.Rectangle;

namespace cynovik.scene2d {
    public class Keyframe {
        public delegate void KeyframeFunctionCallback();

        public InterpolationFunction m_Interpolation;
        public float m_Duration;
        public float m_CurrentTime;
        public KeyframeFunctionCallback m_Callback;
        /// <summary>
        /// Applied in insertion order; several values may target the same holder, and the last one
        /// applied wins.
        /// </summary>
        private List<AbstractKeyframeValue> m_Values = new List<AbstractKeyframeValue>();
        
        public Keyframe(float duration, InterpolationFunction interpolation) {
            m_Interpolation = interpolation;
            m_Duration = duration;
            m_CurrentTime = 0;
        }
        
        public void Set(MyHolder<int> holder, int value_) {
            m_Values.Add (new KeyframeValueInt(holder, value_));
        } 
        
        public void Set(MyHolder<bool> holder_, bool value_) {
            m_Values.Add (new KeyframeValueBool(holder_, value_));
        }
        
        public void Set(MyHolder<double> holder_, float value_) {
            m_Values.Add(new KeyframeValueFloat(holder_, value_));
        }
        
        public void Set(MyHolder<Rectangle> holder_, Rectangle value_) {
            m_Values.Add (new KeyframeValueRectangle(holder_, value_));
        }
        
        public void Set(MyHolder<Color> holder_, Color value_) {
            m_Values.Add(new KeyframeValueColor(holder_, value_));
        }
        
        public void Set(MyHolder<Vectormath.Aos.Vector3> holder_, Vectormath.Aos.Vector3 value_) {
            m_Values.Add(new KeyframeValueVector3(holder_, value_));
        }
        
        public void Set(MyHolder<Vectormath.Aos.Quat> holder_, Vectormath.Aos.Quat value_) {
            m_Values.Add(new KeyframeValueQuat(holder_, value_));
        }
        
        public void Set(MyHolder<TextureImage> holder, TextureImage value_) {
            m_Values.Add(new KeyframeValueTextureImage(holder, value_));
        }
        
        public void Set(MyHolder<IFont> holder, IFont value_) {
            m_Values.Add(new KeyframeValueIFont(holder, value_));
        }
        
        public void Set(MyHolder<string> holder, string value_) {
            m_Values.Add(new KeyframeValueString(holder, value_));
        }
        
        public void Set(MyHolder<TextAlignment> holder, TextAlignment value_) {
            m_Values.Add(new KeyframeValueTextAlignment(holder, value_));
        }
        
        public void SetCallback(KeyframeFunctionCallback callback) {
            m_Callback = callback;
        }
        
        public float GetDuration() {
            return m_Duration;
        }
        
        public float GetCurrentTime() {
            return m_CurrentTime;
        }
        
        public void Begin() {
            m_CurrentTime = 0;
            foreach (AbstractKeyframeValue kv in m_Values) {
                kv.Begin();
            }
        }
        
        public void Finish() {
            // Setting the time to the full duration hands progress 1 to the interpolation
            // function, so step-type values switch to their end value only if it returns at least
            // 1.
            SetCurrentTime(m_Duration);
            if (m_Callback != null) {
                m_Callback.Invoke ();
            }
        }
        
        public void SetCurrentTime(float currentTime) {
            m_CurrentTime = currentTime;
            
            // Elapsed time is normalised by the duration before shaping, e.g. 0.5 of a 2.0
            // duration passes 0.25 to m_Interpolation. Times outside 0..duration are not clamped.
            // A zero duration yields a float division result of NaN or infinity rather than an
            // exception.
            float f = m_Interpolation.Invoke(m_CurrentTime / m_Duration);
            
            foreach (AbstractKeyframeValue kv in m_Values) {
                kv.Apply(f);
            }
        }
    }
}
