/*
 * Holds device and application properties for Windows Phone 7 in static fields behind one shared
 * Platform instance. The constructor's ImplInit writes fixed defaults, and the SetPlatform setters
 * can overwrite them later. The class also keeps a stack of views. The orientation given to views
 * is the explicit view orientation when one is set. Otherwise it is an Orientation object built
 * once from the device screen size and the stored device rotation. Pushing or popping a view
 * passes that orientation on to the views again.
 */
using System;
using System.Collections.Generic;
using FMOD;

namespace cynovik
{
    class Platform
    {
		private Orientation m_ViewOrientation;
		private byte[] m_DeviceToken;

		// Platform common implementations		
		public Orientation GetViewOrientation() { if (m_ViewOrientation != null) return m_ViewOrientation; return GetOrientation(); }
		/// <summary>
		/// Offers the orientation to the views in the order they were pushed, oldest first, and
		/// stops at the first view that reports it handled it.
		/// </summary>
		public void SetViewOrientation(Orientation orientation)
		{
			m_ViewOrientation = orientation;
            foreach (IView view in m_Views)
            {
                if (view.SetOrientation(orientation))
                {
                    break;
                }
            }
		}
		
		/// <summary>
		/// The flag is static, so every Platform instance shares it.
		/// </summary>
		public void SetScreenDimEnabled(bool enabled) 
		{
			s_ScreenDimEnabled = enabled;
		}
		public bool GetScreenDimEnabled() 
		{
			return s_ScreenDimEnabled;
		}
	
		/// <summary>
		/// Matches GetCPUTicks, which returns DateTime ticks of 100 nanoseconds, so this is
		/// 10,000,000 ticks per second.
		/// </summary>
		public long GetCPUTicksPerSecond() 
		{
			return TimeSpan.TicksPerSecond;
		}
		
		public byte[] GetDeviceToken() { return m_DeviceToken; }
		public void SetDeviceToken(byte[] deviceToken){ m_DeviceToken = deviceToken;}

		// device functions
		// implementations
		public string GetName()
		{
			switch(s_DeviceType)
			{
			case DevicePlatform.iPad:
			case DevicePlatform.iPadUnknown:
			case DevicePlatform.iPadSimulator:
				 return "iPad";
            case DevicePlatform.WP7:
                return "WP7";
			default:
				// Default 
				return "iPhone";
			}
		}
		public Orientation GetOrientation()
		{
			// Built once and cached in a static field; later changes to the device type or
			// rotation do not rebuild it.
			if (orientation == null) // only create once singleton
			{
				int width, height;
				GetDeviceScreenSize(out width, out height);
				orientation = new Orientation(width, height, s_DeviceOrientation);
			}
			return orientation;

		}
		public int GetContentScale()
		{
			DevicePlatform type = s_DeviceType;
			// Only the two iPhone4 device types give a scale of 2; every other type, WP7 included,
			// gives 1.
			return (type == DevicePlatform.iPhone4 || type == DevicePlatform.iPhone4Simulator) ? 2 : 1;
		}
        public int GetDefaultContentScale() { return m_DefaultContentScale; }
        public void SetDefaultContentScale(int contentScale) { m_DefaultContentScale = contentScale; }
        /// <summary>
        /// Set from GetContentScale in the constructor and again whenever SetPlatformDeviceType
        /// changes the device type.
        /// </summary>
        private int m_DefaultContentScale = 1;

		// read-only properties
		public DevicePlatform GetDeviceType() { return s_DeviceType; }
		public  bool IsDeviceiPad() { return false; }
		public string GetDeviceName() { return s_DeviceName; }
		public string GetDeviceID() { return s_DeviceID; }
		public string GetDeviceVersion() { return s_DeviceVersion; }

		/// <summary>
		/// Reads the run of digits starting at index, steps past the first non-digit character, and
		/// then skips any further non-digits, leaving index on the next digit or at the end.
		/// Example: for "1.10.2" with index 0 it returns 1 with index 2, then 10 with index 5, then
		/// 2 with index 6.
		/// </summary>
		static int ParseVersionNumber(string s, ref int index) 
		{
			int version = 0;
			while (index < s.Length)
			{
				char c = s[index];
				if ((c >= '0') && (c <= '9')) 
				{
					version *= 10;
					version += ((c - '0'));
					++index;
				}
				else 
				{
					++index;
					break;
				}
			}
			while ((index < s.Length) && ((s[index] < '0') || (s[index] > '9')))
			{
				++index;
			}
			return version;
		}

		/// <summary>
		/// Compares one number at a time and returns -1, 0 or 1. When one string runs out first,
		/// the longer one counts as greater. Example: a device version of "1.0" against "1.0.1"
		/// matches 1 and 0, then the reference still has characters left, so the result is -1.
		/// </summary>
		public int CompareDeviceVersion(string referenceVersion)
		{
			string deviceVersion = GetDeviceVersion();
			int deviceIndex = 0;
			int referenceIndex = 0;
			while (deviceIndex < deviceVersion.Length && referenceIndex < referenceVersion.Length)
			{
				int deviceVersionNumber = ParseVersionNumber(deviceVersion, ref deviceIndex);
				int referenceVersionNumber = ParseVersionNumber(referenceVersion, ref referenceIndex);
				if (deviceVersionNumber < referenceVersionNumber)
				{
					return -1;
				}
				if (referenceVersionNumber < deviceVersionNumber) 
				{
					return 1;
				}
			}
			if (deviceIndex < deviceVersion.Length)
			{
				return 1;
			}
			if (referenceIndex < referenceVersion.Length)
			{
				return -1;
			}
			return 0; // both end together
		}

		public MusicPlayerState GetMusicPlayerState()
		{
			// Asks FMOD on every call and stores the answer, which overwrites any state passed to
			// SetPlatformMusicPlayerState.
			if (FMOD_System.IsMusicPlaying()) {
				s_MusicPlayerState = MusicPlayerState.MusicPlayerStatePlaying;
			}
			else {
				s_MusicPlayerState = MusicPlayerState.MusicPlayerStateStopped;
			}
			return s_MusicPlayerState;
		}

         public IFileSystem GetFileSystem() {
            // Shares the static fs with ImplInit, so only one file system object exists once it
            // has been created.
            if (fs == null)
            {
                fs = new WP7_FileSystem();
            }
            return fs;
		}
		public string GetResourcePath() {
			return s_ResourcePath;
		}
		
		public string GetDocumentPath() {
			return s_DocumentPath;
		}
		
		public int GetDeviceFreeSpace() {
			return s_DeviceFreeSpace;
		}
		
		/// <summary>
		/// The list always holds exactly one entry, the single stored language.
		/// </summary>
		private List<String> GetPreferredLanguages() 
		{
			List<String> preferredLanguages = new List<String>();
			preferredLanguages.Add(s_DevicePreferredLanguage);
			return preferredLanguages;
		}
		
		public string GetApplicationID() {
			return s_ApplicationID;
		}
		
		public string GetApplicationVersion() {
			return s_ApplicationVersion;
		}
		public string GetApplicationPropertyString(string property)
		{
			return "";
		}
		
		private IPlatformDelegate GetPlatformDelegate(){
			// Reaches the delegate through the global application object, so that object must
			// exist before an orientation event is sent.
			IApplication app = globalApplicationMembers.thisApp;
			return app.GetPlatformDelegate();
		}
		
		/// <summary>
		/// Static initializers run in the order they are declared, so this instance is built, and
		/// ImplInit runs, before the initializers of the static fields declared further down.
		/// </summary>
		private static Platform platform = new Platform();
        /// <summary>
        /// Must be assigned before Exit is called, because Exit calls through it.
        /// </summary>
        public static Microsoft.Xna.Framework.Game m_Game = null;
		public static Platform GetPlatform()
		{
			return platform;
		}
		
        private List<IView> m_Views = new List<IView>(8);
        public Platform()
        {
            ImplInit();
            // Runs after ImplInit has set the device type, so the default scale matches that type.
            SetDefaultContentScale(GetContentScale());
        }

        public void Exit()
        {
            m_Game.Exit();
        }
        public virtual void Shutdown()
        {
            // Pops from the top down; each pop passes the orientation on to the views that remain.
            while (m_Views.Count > 0)
            {
                PopView();
            }
			SetDeviceToken(null);
        }

        public void PushView(IView view)
        {
            // The new view goes on top, then receives the current orientation directly, not
            // through the chain used by SetViewOrientation.
            m_Views.Add(view);
            ImplPushView(view);
            view.SetOrientation(GetViewOrientation());
        }

        public void PopView()
        {
            IView view = GetView();
            ImplPopView(view);
            m_Views.Remove(view);
            // Passes the orientation on again so the views left after the pop receive it.
            SetViewOrientation(GetViewOrientation());
        }

        public IView GetView()
        {
            // An empty stack gives null, and the same holds for GetPreviousView with fewer than
            // two views.
            if (m_Views.Count < 1)
            {
                return null;
            }
            return m_Views[m_Views.Count - 1];
        }

        public IView GetPreviousView() 
        {
            if (m_Views.Count > 1)
            {
                return m_Views[m_Views.Count - 2];
            }
            return null;
        }

        //
        // Platform common implementations
        //

        public void ImplInit() 
        {
			// The WP7_FileSystem is the one used by both WM and WP7
            if (fs == null)
            {
                fs = new WP7_FileSystem();
            }
			// Cannot really set screen dim here, the platform is created early
            SetScreenDimEnabled(false);		
			// Defaults for WP7; the free space value is in megabytes, as
			// SetPlatformDeviceFreeSpace names it.
			s_DeviceFreeSpace = 1000;
			s_DeviceID = "WP7";
			s_DeviceName = "WP7";
			s_DeviceOrientation = 90;
			s_DevicePreferredLanguage = "en";
			s_DeviceType = DevicePlatform.WP7;
			s_DeviceVersion = "1.0";
            s_ResourcePath = "";
            s_DocumentPath = "./documents";
        }

        public void ImplPushView(IView view) 
        {
        }

        public void ImplPopView(IView view) 
        {
        }

        //
        // Managed Code-specific members
        //
        private static Orientation orientation = null;
        
        public long GetTime() 
        {
            // Dividing the 100 ns ticks by 10,000 gives milliseconds, counted from the DateTime
            // epoch and not from app start.
            return DateTime.Now.Ticks/10000;
        }

        public long GetCPUTicks()
        {
            return DateTime.Now.Ticks;
        }

        public void RequestDeviceToken()
        {
        }

		// WP7 specifics
        private static bool s_ScreenDimEnabled = true;
        private static WP7_FileSystem fs = null;

		private static DevicePlatform s_DeviceType;
		private static string s_DeviceVersion;
		private static int s_DeviceOrientation;
		private static string s_DeviceID;
		private static string s_DeviceName;
		private static int s_DeviceFreeSpace;
		private static string s_DevicePreferredLanguage;
		private static string s_ApplicationID;
		private static string s_ApplicationVersion;
		private static string s_ResourcePath;
		private static string s_DocumentPath;
		private static MusicPlayerState s_MusicPlayerState;

		//
		// Device-specific members
		//
		public void GetDeviceScreenSize(out int width, out int height)
		{
			// WP7 reports 320x533; unknown types fall back to the iPhone size of 320x480.
			switch(s_DeviceType)
			{
			case DevicePlatform.iPad:
			case DevicePlatform.iPadUnknown:
			case DevicePlatform.iPadSimulator:
				width = 768;
				height = 1024;
				break;
			case DevicePlatform.WP7:
				width = 320;
				height = 533;
				break;
			default:
				// Default 
				// Must match the iPhone format
				width = 320;
				height = 480;
				break;
			}
		}
		public int GetDeviceOrientation() { return s_DeviceOrientation; }

		public void SetPlatformDeviceType(DevicePlatform type) 
		{
			// Updates the shared instance's default content scale to match the new type; the
			// cached Orientation is not rebuilt.
			s_DeviceType = type;
            GetPlatform().SetDefaultContentScale(GetPlatform().GetContentScale());
		}
		public void SetPlatformDeviceVersion(string version)
		{
			s_DeviceVersion = version;
		}
		
		public void SetPlatformDeviceOrientation(int degreesCCW, bool sendEvent)
		{
			// The rotation is stored in every case; the application's platform delegate is told
			// only when sendEvent is true.
			s_DeviceOrientation = degreesCCW;
			if (sendEvent) 
			{
				GetPlatformDelegate().OnOrientationChange();
			}
		}

		public void SetPlatformDeviceID(string id)
		{
			s_DeviceID =  id;
		}
		public void SetPlatformDeviceName(string name)
		{
			s_DeviceName = name;
		}
			
		public void SetPlatformDeviceFreeSpace(int megabytes) 
		{
			s_DeviceFreeSpace = megabytes;
		}
		public void SetPlatfromDevicePreferredLanguage(string language)
		{
			s_DevicePreferredLanguage = language;
		}

		public void SetPlatformResourcePath(string resourcePath)
		{
			s_ResourcePath = resourcePath;
		}
		public void SetPlatformDocumentPath(string documentPath)
		{
			s_DocumentPath = documentPath;
		}
			
		public void SetPlatformMusicPlayerState(MusicPlayerState state)
		{
			s_MusicPlayerState = state;
		}
		public void SetApplicationID(string id) 
		{
			s_ApplicationID = id;
		}
		public void SetApplicationVersion(string version)
		{
			s_ApplicationVersion = version;
		}
	}

} /* namespace cynovik */
