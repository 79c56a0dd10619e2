/*
 * Runs the application lifecycle for an M3G scene drawn through XNA, and adds two greedy line
 * breakers that wrap a glyph list or a string to a width. M3GApplication builds its run loop in
 * the constructor; when that loop is threaded, events and platform-delegate calls are queued in
 * buffers, and each run-loop tick flushes them before updating the layer stack. A render-enable
 * lock and an activation-state monitor tie the *ThreadUnsafe callbacks to the tick: deactivation
 * takes the lock, the tick blocks on it after recording a state, and reactivation releases it. The
 * view and renderer are created lazily, on the first tick that finds the application not yet
 * activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using microedition.m3g;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace cynovik
{
	public class M3GApplication : IPlatformDelegate, IApplication, IRunLoopDelegate
	{
		/// <summary>
		/// Static, so shared by every instance; OnCreate sets it, and OnRunLoopTick reads it both
		/// to create only once and to skip OnDeactivate before anything exists.
		/// </summary>
		protected internal static bool created = false;
		/// <summary>
		/// Static; cleared when a tick finds the render lock taken and set again after OnActivate,
		/// so a reactivation re-runs OnActivate without re-running OnCreate.
		/// </summary>
		internal static bool activated = false;
		protected IViewM3G m_M3gView;
		protected Renderer m_Renderer;
        protected ThreadMonitor m_ActivationStateMonitor;
        /// <summary>
        /// The *ThreadUnsafe callbacks take and release this lock, and OnRunLoopTick probes it with
        /// TryLock to learn whether it may run normally.
        /// </summary>
        protected ThreadLock m_RenderEnableThreadLock = new ThreadLock();
        protected IRunLoop m_RunLoop;
		protected LayerStack m_LayerStack;
		protected BufferedPlatformDelegate m_BufferedPlatformDelegate;
		protected BufferedEventListener m_BufferedEventListener;
        protected IEventListener m_EventListener;
        protected GameTimer m_Timer;

		public M3GApplication()
		{
            // Starts at 0; OnRunLoopTick sets 1 and 2, and the suspend and destroy paths wait on
            // it.
            m_ActivationStateMonitor = new ThreadMonitor(0);
			m_LayerStack = new LayerStack();
            m_BufferedPlatformDelegate = new BufferedPlatformDelegate(this);
            m_Timer = new GameTimer();

            // Taken before the run loop starts; OnActivateThreadUnsafe is the call that releases
            // it.
            m_RenderEnableThreadLock.Lock();
            m_RunLoop = CreateRunLoop();

            // With a threaded run loop, events are queued in BufferedEventListener and reach the
            // layer stack only when OnRunLoopTick flushes it; otherwise the layer stack receives
            // them directly.
            if (m_RunLoop.IsThreaded())
            {
                m_BufferedEventListener = new BufferedEventListener(m_LayerStack);
                m_EventListener = m_BufferedEventListener;
                
            }
            else
            {
                m_BufferedEventListener = null;
                m_EventListener = m_LayerStack;
            }
            // Platform-delegate calls are buffered under the same condition and flushed at the
            // same point in the tick.
            m_BufferedPlatformDelegate.SetBuffered(m_RunLoop.IsThreaded());

            // Started only after the listeners and buffers above are assigned.
            m_RunLoop.Start();
		}

		private M3GApplication(M3GApplication m)
		{
            m_ActivationStateMonitor = new ThreadMonitor(0);
            m_LayerStack = new LayerStack();
            m_RenderEnableThreadLock.Lock();
			m_BufferedPlatformDelegate = new BufferedPlatformDelegate(this);

			m_RunLoop = CreateRunLoop();

			if (m_RunLoop.IsThreaded())
			{
				m_BufferedEventListener = new BufferedEventListener(m_LayerStack);
                m_EventListener = m_BufferedEventListener;
			}
			else
			{
				m_EventListener = m_LayerStack;
			}

			m_BufferedPlatformDelegate.SetBuffered(m_RunLoop.IsThreaded());

            m_RunLoop.Start();
		}

        /// <summary>
        /// Hands out the buffering wrapper rather than this object; OnRunLoopTick flushes it on
        /// every tick.
        /// </summary>
        public virtual IPlatformDelegate GetPlatformDelegate()
		{
			return m_BufferedPlatformDelegate;
		}

        /// <summary>
        /// Mounts the file system before the view exists, then builds the view (which fixes the
        /// initial orientation) and the XNA renderer and pushes the view; the layer stack and
        /// accelerometer then copy the view's orientation so all three agree.
        /// </summary>
        public virtual void OnCreate()
        {
			created = true;

			CreateInitialMounts();

            m_M3gView = CreateM3GView();
            m_Renderer = new RendererXNA(tallavo.SYDARO.graphicsDevice);
            Platform platform = Platform.GetPlatform();
               
            platform.PushView(m_M3gView);

			GetLayerStack().SetOrientation(m_M3gView.GetOrientation());

            IAccelerometer accel = IAccelerometer.GetAccelerometer();

			// The accelerometer can be null, so it is configured only when one exists.
			if (accel != null)
			{
				accel.SetOrientation(m_M3gView.GetOrientation());
			}
        }

        /// <summary>
        /// Drops references only; OnDeactivate and OnSuspend test m_LayerStack for null because of
        /// this, while OnActivate and OnResume do not.
        /// </summary>
        public virtual void OnDestroy()
        {
            m_LayerStack = null;
            m_Renderer = null;
            m_BufferedPlatformDelegate = null;
            m_BufferedEventListener = null;
            m_M3gView = null;
            m_RunLoop = null;
        }

        public virtual void OnDestroyThreadUnsafe()
        {
            // Taken first so no later tick passes TryLock. The monitor wait then depends on device
            // and OS version: on the two listed device types at 4.0 or later it is (3, 4), and in
            // every other case (2, 4).
            m_RenderEnableThreadLock.Lock();
            
            Platform platform = Platform.GetPlatform();
            if (platform.GetDeviceType() == DevicePlatform.iPhoneGen13G || platform.GetDeviceType() == DevicePlatform.iPodGen2)
            {
                if (platform.CompareDeviceVersion("4.0") >= 0)
                {
                    m_ActivationStateMonitor.Wait(3, 4);
                }
                else
                {
                    m_ActivationStateMonitor.Wait(2, 4);
                }
            }
            else
            {
                m_ActivationStateMonitor.Wait(2, 4);
            }

            OnDestroy();
        }

        public virtual void OnActivate()
        {
            GetLayerStack().OnEvent(new AppActivateEvent());
        }
		
		/// <summary>
		/// Releases the lock taken in the constructor or in OnDeactivateThreadUnsafe, letting a
		/// tick that is blocked in OnRunLoopTick continue.
		/// </summary>
		public virtual void OnActivateThreadUnsafe()
        {
            m_RenderEnableThreadLock.Unlock();
        }

        public virtual void OnDeactivate()
        {
			if (m_LayerStack != null)
			{
                GetLayerStack().OnEvent(new AppDeactivateEvent());
            }
        }

        /// <summary>
        /// Notifies the run loop first, then takes the render lock, so the next tick's TryLock
        /// fails and that tick runs the deactivation path.
        /// </summary>
        public virtual void OnDeactivateThreadUnsafe()
        {
            GetRunLoop().OnDeactivateThreadUnsafe();

            m_RenderEnableThreadLock.Lock();
        }

        public virtual void OnSuspend()
        {
            if (m_LayerStack != null)
            {
                GetLayerStack().OnEvent(new AppSuspendEvent());
            }
        }

        public virtual void OnSuspendThreadUnsafe()
        {
            // Waits with (2, 3); state 2 is the value OnRunLoopTick sets just before it blocks on
            // the render lock, and the suspend event is raised only after this wait.
            m_ActivationStateMonitor.Wait(2, 3);
            OnSuspend();
        }

        public virtual void OnResume()
        {
            GetLayerStack().OnEvent(new AppResumeEvent());
        }

        public virtual void OnResumeThreadUnsafe()
        {
        }

        public virtual void OnMemoryWarning()
        {
        }

        /// <summary>
        /// Ignores a notification whose width, height and rotation all match the current view
        /// orientation, and applies only landscape ones: 800x480 is pushed to the platform, layer
        /// stack and accelerometer, while 480x800 is dropped.
        /// </summary>
        public virtual void OnOrientationChange()
        {
            Orientation orientation = Platform.GetPlatform().GetOrientation();
			
            if (orientation.GetWidth() == m_M3gView.GetOrientation().GetWidth()
			    && orientation.GetHeight() == m_M3gView.GetOrientation().GetHeight()
			    && orientation.GetDegreesCCW() == m_M3gView.GetOrientation().GetDegreesCCW())
			{
				return;
			}

			if (orientation.GetWidth() > orientation.GetHeight())
			{
                Platform.GetPlatform().SetViewOrientation(orientation);
                m_LayerStack.SetOrientation(orientation);
				
				IAccelerometer accel = IAccelerometer.GetAccelerometer();
				
				if (accel != null)
				{
                    accel.SetOrientation(orientation);
				}
			}
        }

        public virtual void OnMusicPlayerStateChange()
        {
        }

		/// <summary>
		/// Per-frame logic step. A failed TryLock means the lock is held elsewhere (constructor,
		/// OnDeactivateThreadUnsafe or OnDestroyThreadUnsafe), so the tick deactivates if OnCreate
		/// has run, blocks until the lock is released, then resumes if Poll(3, 1) succeeds and
		/// otherwise sets state 1.
		/// </summary>
		public virtual void OnRunLoopTick()
		{
			if (!m_RenderEnableThreadLock.TryLock())
			{
				if (created)
				{
					OnDeactivate();
				}

				// Set before the blocking Lock so that the Wait(2, …) calls in the suspend and
				// destroy paths can see it while this thread is parked.
				m_ActivationStateMonitor.Set(2);
				activated = false;

				m_RenderEnableThreadLock.Lock();
				
				if (m_ActivationStateMonitor.Poll(3, 1))
				{
					OnResume();
				}
				else
				{
					m_ActivationStateMonitor.Set(1);
				}
			}
			
			// The rest of the tick runs without holding the lock, so the *ThreadUnsafe callbacks
			// can take it between ticks.
			m_RenderEnableThreadLock.Unlock();
			
			// First tick after start or after reactivation: OnCreate runs once, guarded by the
			// static created flag, and then OnActivate runs.
			if (!activated)
			{
				if (!created)
				{
                    OnCreate();
				}

				OnActivate();
				activated = true;
			}

			// Queued platform calls and then queued events are replayed before OnUpdate, so the
			// update sees them.
			m_BufferedPlatformDelegate.Flush();
			if (m_BufferedEventListener != null)
			{
				m_BufferedEventListener.Flush();
			}

			OnUpdate();
		}
		
		/// <summary>
		/// Render step, bracketed by BeginRender and EndRender; the renderer is given the view's
		/// current orientation every frame before the layer stack draws.
		/// </summary>
		public virtual void OnDrawLoopTick()
		{
			m_RunLoop.BeginRender();
			m_LayerStack.Prepare();

			IViewM3G view = GetM3GView();
			Orientation orientation = view.GetOrientation();

			m_Renderer.SetOrientation(orientation);

			m_LayerStack.Draw(m_Renderer);
            // The renderer is released before the OnPostRender hook runs.
            m_Renderer.Release();

            OnPostRender();

			m_RunLoop.EndRender(view, null);
		}

		protected virtual void OnUpdate()
		{
			// Wraps the value from m_Timer.Tick() in a Timestep; this is the only place the timer
			// is ticked.
			Timestep timestep = new Timestep(m_Timer.Tick());
			GetLayerStack().OnUpdate(timestep);
		}

		protected virtual void OnPostRender()
		{
		}

		public IViewM3G GetM3GView()
		{
			return m_M3gView;
		}

		public Renderer GetRenderer()
		{
			return m_Renderer;
		}

		public IRunLoop GetRunLoop()
		{
			return m_RunLoop;
		}

		public LayerStack GetLayerStack()
		{
			return m_LayerStack;
		}

        public GameTimer GetGameTimer()
        {
            return m_Timer;
        }

		protected virtual int GetMaxSamples()
		{
			return 0;
		}

		/// <summary>
		/// The view is built with m_EventListener, so its events follow the buffered or direct
		/// route chosen in the constructor, and its orientation is fixed before OnCreate pushes it.
		/// </summary>
		protected virtual IViewM3G CreateM3GView()
		{
			GLESConfig config = new GLESConfig();
			IViewM3G m3gView = IViewGLES.CreateViewGLES(m_EventListener, config);
			Orientation orientation = CreateInitialOrientation(m3gView);
			m3gView.SetOrientation(orientation);

			return m3gView;
		}

		protected virtual void CreateFrameBuffers(cynovik.m3g.IFrameBuffer frameBuffer, cynovik.m3g.IFrameBuffer presentFrameBuffer)
		{
			return;
		}

		protected IRunLoop CreateRunLoop()
		{
			return IRunLoop.CreateRunLoop(this);
		}

		/// <summary>
		/// Keeps a landscape platform orientation as it is. A portrait or square one (width &lt;=
		/// height) is replaced by landscape-left at the view's untransformed size, or by
		/// landscape-right on iPad, and the result is written back to the platform so both agree.
		/// </summary>
		protected virtual Orientation CreateInitialOrientation(IView view)
		{
            Orientation realOr = Platform.GetPlatform().GetViewOrientation();

			Orientation orientation = realOr;

			if (realOr.GetWidth() <= realOr.GetHeight())
			{
				orientation = Orientation.GetLandscapeLeft(view.GetUntransformedWidth(), view.GetUntransformedHeight());

				if (Platform.GetPlatform().IsDeviceiPad())
				{
					orientation = Orientation.GetLandscapeRight(view.GetUntransformedWidth(), view.GetUntransformedHeight());
				}
			}

			Platform.GetPlatform().SetViewOrientation(orientation);

			return orientation;
		}

		/// <summary>
		/// Mounts the platform file system's resource path at the VFS root "/".
		/// </summary>
		protected virtual void CreateInitialMounts()
		{
			VFS.GetVFS();
			Platform platform = Platform.GetPlatform();
			VFS.GetVFS().Mount(platform.GetFileSystem(), platform.GetResourcePath(), "/");
		}
	}

    /// <summary>
    /// Greedy line breaker over a glyph list. Each Next sums glyph advances from the current line
    /// start and moves the start to the beginning of the following line, preferring a newline, then
    /// the last space, then the last soft hyphen, and otherwise cutting at the glyph that
    /// overflowed.
    /// </summary>
    public class LineBreakIterator
    {
        private List<Glyph> listItself;
        /// <summary>
        /// Begin fields hold the start of the next line to measure; the Break fields hold where the
        /// last measured line ended.
        /// </summary>
        private Glyph m_Begin;
        private int m_iBegin;
        private Glyph m_Break;
        private int m_iBreak;
        private Glyph m_End;
        private int m_iEnd;
        private float m_Width;

        public LineBreakIterator(List<Glyph> listItself_, float width)
        {
            this.listItself = listItself_;
            m_iBegin = 0;
            m_Begin = listItself.Count > 0 ? listItself[m_iBegin] : null;
            m_iBreak = 0;
            m_Break = m_Begin;
            m_iEnd = listItself.Count;
            if (m_iEnd > 0)
            {
                m_End = listItself[m_iEnd - 1];
            }
            else
            {
                m_End = null;
            }
            m_Width = width;
            // Runs once here, so right after construction GetI already points at the start of the
            // second line, or at the end.
            Next();
        }

        public void Next()
        {
            float sw = 0;
            Glyph sBreak = m_Begin;
            int isBreak = m_iBegin;
            Glyph hyBreak = m_Begin;
            int ihyBreak = m_iBegin;
            Glyph lastChar = m_Begin;
            int i = m_iBegin;
            for (; i != m_iEnd; i++)
            {
                // Reachable only when the start index already lies past the list, because m_iEnd
                // equals the list count.
                if (i >= listItself.Count)
                {
                    m_Begin = null;
                    return;
                }

                lastChar = listItself[i];
                char c = lastChar.GetCharacter();
                // A newline ends the line at once whatever the width; the next line begins after
                // it, and Get returns null if the newline was the last glyph.
                if (IsHardBreak(c))
                {
                    m_Break = lastChar;
                    m_iBreak = i;
                    m_iBegin = i + 1;
                    if (m_iBegin >= listItself.Count)
                    {
                        m_Begin = null;
                        return;
                    }
                    m_Begin = listItself[m_iBegin];
                    return;
                }

                if (IsSoftBreak(c))
                {
                    sBreak = lastChar;
                    isBreak = i;
                }

                if (IsHyphenBreak(c))
                {
                    hyBreak = lastChar;
                    ihyBreak = i;
                }

                // The glyph that pushes the sum past the width is still counted, and i is left on
                // it when the loop breaks.
                sw += lastChar.GetAdvance();
                if (sw > m_Width)
                {
                    break;
                }
            }

            // A space at the line start does not count, because isBreak starts at m_iBegin.
            // Example: width 10, advances of 3, "ab cde": a=3, b=6, space=9, c=12 overflows at
            // i=3; the last space is at 2, so the next line starts at 3.
            if ((isBreak != m_iBegin) && (sw > m_Width))
            {
                m_Break = sBreak;
                m_iBreak = isBreak;
                m_iBegin = isBreak + 1;
                if (m_iBegin >= listItself.Count)
                {
                    m_Begin = null;
                    return;
                }
                m_Begin = listItself[m_iBegin];
                return;
            }
            else if ((ihyBreak != m_iBegin) && (sw > m_Width))
            {
                m_Break = hyBreak;
                m_iBreak = ihyBreak;
                m_iBegin = ihyBreak + 1;
                if (m_iBegin >= listItself.Count)
                {
                    m_Begin = null;
                    return;
                }
                m_Begin = listItself[m_iBegin];
                return;
            }
            else if (i != m_iBegin)
            {
                m_Break = lastChar;
                m_iBreak = i;
                m_Begin = lastChar;
                m_iBegin = i;
                return;
            }
            else
            {
                m_iBreak = i + 1;
                if (m_iBreak >= listItself.Count)
                {
                    m_Break = null;
                }
                else
                {
                    m_Break = listItself[m_iBreak];
                }
                m_iBegin = m_iBreak;
                m_Begin = m_Break;
            }
        }

        public Glyph Get()
        {
            return m_Begin;
        }

        public int GetI()
        {
            return m_iBegin;
        }

        public bool IsHardBreak(char c)
        {
            switch (c)
            {
                case '\n':
                    return true;
            }
            return false;
        }

        public bool IsSoftBreak(char c)
        {
            switch (c)
            {
                case ' ':
                    return true;
            }
            return false;
        }

        public bool IsHyphenBreak(char c)
        {
            switch (c)
            {
                // Only the soft hyphen U+00AD is a hyphen break here; the string version also
                // accepts '-'.
                case '\u00AD':
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Same greedy algorithm as LineBreakIterator, run over a string with widths from
    /// IFont.MeasureCharAdvance. The end-of-text character is '\0' in place of null, except after a
    /// trailing newline, where it is a space.
    /// </summary>
    public class SLineBreakIterator
	{
		private string listItself;
		private char m_Begin;
		private int m_iBegin;

		private char m_Break;
		private int m_iBreak;

		private char m_End;
		private int m_iEnd;

		private float m_Width;
        private IFont m_IFont;

		public SLineBreakIterator(string listItself_, float width, IFont font)
		{
			listItself = listItself_;
            m_IFont = font;
			m_iBegin = 0;
			m_Begin = listItself.Length > 0 ? listItself[m_iBegin] : '\0';
			m_iBreak = 0;
			m_Break = m_Begin;
			m_iEnd = listItself.Length;
			if (m_iEnd > 0)
			{
				m_End = listItself[m_iEnd - 1];
			}
			else
			{
                m_End = '\0';
			}
			m_Width = width;
			// As in LineBreakIterator, one Next runs during construction.
			Next();
		}

        public void Next()
		{
			float sw = 0;
            char sBreak = m_Begin;
			int isBreak = m_iBegin;
            char hyBreak = m_Begin;
			int ihyBreak = m_iBegin;
            char lastChar = m_Begin;
			int i = m_iBegin;
			for (; i != m_iEnd; i++)
			{
				if (i >= listItself.Length)
				{
	                m_Begin = '\0';
					return;
				}
				
				lastChar = listItself[i];
				char c = lastChar;
				if (IsHardBreak(c))
				{
					m_Break = lastChar;
					m_iBreak = i;
					m_iBegin = i + 1;
					if (m_iBegin >= listItself.Length)
					{
						m_Begin = ' ';
						return;
					}
					m_Begin = listItself[m_iBegin];
					return;
				}
				
				if (IsSoftBreak(c))
				{
					sBreak = lastChar;
					isBreak = i;
				}
				
				if (IsHyphenBreak(c))
				{
					hyBreak = lastChar;
					ihyBreak = i;
				}
				
                // Needs a non-null font; each character is measured on its own.
                sw += m_IFont.MeasureCharAdvance(c);
				if (sw > m_Width)
				{
					break;
				}
			}
			
			if (isBreak != m_iBegin && sw > m_Width)
			{
				m_Break = sBreak;
				m_iBreak = isBreak;
				m_iBegin = isBreak + 1;
				if (m_iBegin >= listItself.Length)
				{
					m_Begin = default(char);
					return;
				}
				m_Begin = listItself[m_iBegin];
				return;
			}
			else if (ihyBreak != m_iBegin && sw > m_Width)
			{
				m_Break = hyBreak;
				m_iBreak = ihyBreak;
				m_iBegin = ihyBreak + 1;
				if (m_iBegin >= listItself.Length)
				{
					m_Begin = default(char);
					return;
				}
				m_Begin = listItself[m_iBegin];
				return;
			}
			else if (i != m_iBegin)
			{
				m_Break = lastChar;
				m_iBreak = i;
				m_Begin = lastChar;
				m_iBegin = i;
				return;
			}
			else
			{
				m_iBreak = i + 1;
				if (m_iBreak >= listItself.Length)
				{
					m_Break = default(char);
				}
				else
				{
					m_Break = listItself[m_iBreak];
				}
				m_iBegin = m_iBreak;
				m_Begin = m_Break;
			}
		}

        public char Get()
		{
			return m_Begin;
		}
		
		public int GetI()
		{
			return m_iBegin;
		}
		
		public bool IsHardBreak(char c)
		{
			switch (c)
			{
				case '\n':
                    return true;
			}
			return false;
		}
		
		public bool IsSoftBreak(char c)
		{
			switch (c)
			{
				case ' ':
                    return true;
			}
			
			return default(bool);
		}
		
		public bool IsHyphenBreak(char c)
		{
			switch (c)
			{
				// Both the ASCII hyphen and the soft hyphen allow a break, and the next line
				// starts one past the hyphen.
				case '-':
                    return true;
                case '\u00AD':
                    return true;
			}
			return default(bool);
		}
	}

}
