namespace cynovik
{
    /// <summary>
    /// Screen description shared by views; GetWidth and GetHeight call into GetOrientation, so it
    /// must not return null.
    /// </summary>
    public abstract class IView
    {
        // This is the size of the physical screen.
        public abstract int GetUntransformedWidth();
        public abstract int GetUntransformedHeight();

        // This is the size of the current device orientation, given in the orientation's own transform.
        public int GetWidth() { return GetOrientation().GetWidth(); }
        public int GetHeight() { return GetOrientation().GetHeight(); }

        public virtual int GetContentScale() { return 1; }

        public abstract void ClearInput();

        // The orientation of the screen, which includes it's transform relative to the native orientation of the device.
        public abstract Orientation GetOrientation();
        public abstract bool SetOrientation( Orientation orientation );

        public abstract IEventListener GetListener();
    }

    /// <summary>
    /// This base type shows no ad: it reports itself visible, never dismissed and its request as
    /// succeeded.
    /// </summary>
    public class IAdView : IView
    {
        public enum AdRequestStatus
        {
            Waiting = 0,
            Succeeded,
            Failed
        }

        /// <summary>
        /// Always builds this base type, whatever the platform.
        /// </summary>
        public static IAdView CreateAdView()
        {
            return new IAdView();
        }

        /// <summary>
        /// Untransformed size is read from the platform orientation rather than queried separately.
        /// </summary>
        public override int GetUntransformedWidth() { return GetOrientation().GetUntransformedWidth(); }
        public override int GetUntransformedHeight() { return GetOrientation().GetUntransformedHeight(); }

        public override void ClearInput()
        {
        }

    #region Orientation
        public override Orientation GetOrientation()
        {
            return Platform.GetPlatform().GetOrientation();
        }

        public override bool SetOrientation( Orientation orientation )
        {
            // Returns true whatever the platform does with the orientation.
            Platform.GetPlatform().SetViewOrientation( orientation );
            return true;
        }

        /// <summary>
        /// Always null, so callers must handle a missing listener.
        /// </summary>
        public override IEventListener GetListener() { return null; }
    #endregion

        public virtual bool IsVisible() { return true; }


        public virtual void ShowFullScreen( string apid ) {}
        public virtual bool HasBeenDismissed() { return false; }
        /// <summary>
        /// Succeeded straight away, so a caller polling for the request never sees Waiting.
        /// </summary>
        public virtual AdRequestStatus GetRequestStatus() { return AdRequestStatus.Succeeded; }
        public virtual void CleanUp() {}
        // This must be called on the main thread. Call HasBeenDismissed on the main thread when this 
        // returns true to make sure everything is safely deallocated.
        public virtual void RemoveWindow() {}
        public virtual bool WillModalAppear() { return false; }
        public virtual void DisplayLandscape() {}
        public virtual void DisplayPortrait() {}

    }

}
