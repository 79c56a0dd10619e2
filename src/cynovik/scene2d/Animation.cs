/*
 * Runs a queue of keyframes one at a time from the front of a list. Update adds elapsed time to
 * the front keyframe. When that keyframe completes, Update finishes it, optionally requeues it at
 * the back, begins the next one and carries the leftover time over. SetKeyframeValue records a
 * value on the most recently added keyframe, or writes it straight to the holder when the queue is
 * empty, so values set after AddKeyframe belong to that keyframe.
 */
using System;
using System.Collections.Generic;
using microedition.m3g;
using Vectormath.Aos;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.scene2d
{
	public class Animation
	{		
		#region Fields 

		List<Keyframe> m_Keyframes;
		bool m_Loop;
		bool m_Paused;
		#endregion

		#region Cstor 

		public Animation()
		{
			m_Keyframes = new List<Keyframe> ();
		}

		#endregion

		#region Timing

		public void Update(float seconds)
		{
            if (m_Paused) {
				return;
			}

            // Several keyframes can complete in one call. With 0.8 s elapsed on a 1.0 s keyframe,
            // an update of 0.5 finishes it and passes 0.3 s to the next. Time that ends exactly on
            // a boundary leaves seconds at 0 and stops the loop.
            while ((m_Keyframes.Count > 0) && (seconds > 0)) {
				Keyframe k = m_Keyframes[0];
				float new_time = k.GetCurrentTime() + seconds;
                float duration = k.GetDuration();
				if (new_time >= duration) {						
					k.Finish();
					m_Keyframes.Remove(k);	
					// Looping puts the finished keyframe back at the end. With a single keyframe,
					// it is removed, re-added and begun again.
					if (m_Loop) {
						m_Keyframes.Add(k);
					}
					if (m_Keyframes.Count > 0){
						m_Keyframes[0].Begin();					
						seconds = new_time - duration;
					}
				} else {
					k.SetCurrentTime(new_time);
					break;
				}
			}
		}
		#endregion

		#region Getters & Setters 

		public void SetLoop(bool loop)
		{
			m_Loop = loop;
		}

		public void SetPaused(bool paused)
		{
			m_Paused = paused;
		}

		#endregion

		#region Operations 

		public void Skip()
		{
			if (m_Keyframes.Count > 0) {
				// Only the last keyframe is moved to its end time, and the queue is emptied
				// without calling Finish on any keyframe.
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.SetCurrentTime(k.GetDuration());
				m_Keyframes.Clear();
			}
		}

		public void Clear()
		{
			m_Keyframes.Clear();
		}

		public void AddKeyframe(float seconds, InterpolationFunction interpolation)
		{
			Keyframe k = new Keyframe(seconds, interpolation);
			m_Keyframes.Add(k);
		}

		public void AddKeyframe(float seconds)
		{
			LinearInterpolation linear = new LinearInterpolation ();
			AddKeyframe(seconds, linear.func);
		}
		#endregion

		#region Keyframing

		public void SetKeyframeValue(MyHolder<int> holder, int value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				// The value goes to the newest keyframe. When that keyframe is also the running
				// front one, Begin is called again after setting the value.
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		} 

		public void SetKeyframeValue(MyHolder<bool> holder, bool value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		} 

		public void SetKeyframeValue(MyHolder<double> holder, float value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<Rectangle> holder, Rectangle value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<Color> holder, Color value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<Vector3> holder, Vector3 value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<Quat> holder, Quat value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<TextureImage> holder, TextureImage value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<IFont> holder, IFont value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<String> holder, String value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes[0]) k.Begin();
			} else {
				holder.target = value;
			}
		}

		public void SetKeyframeValue(MyHolder<TextAlignment> holder, TextAlignment value)
		{
			if (m_Keyframes.Count > 0) {
				Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
				k.Set(holder, value);
				if (k == m_Keyframes [0]) {
					k.Begin ();
				}
			} else {
				holder.target = value;
			}
		}		

		public void SetCallback(Keyframe.KeyframeFunctionCallback callback)
		{
			// Requires at least one keyframe: on an empty queue the index is -1 and the list
			// throws.
			Keyframe k = m_Keyframes[m_Keyframes.Count - 1];
			k.SetCallback(callback);
		}        
		#endregion
	}
}	
