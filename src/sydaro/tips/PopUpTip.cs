/*
 * Describes one pop-up tip that can be chained to a follow-up tip and that registers with its
 * manager when it is built. Whether the tip has been shown is stored in the application's
 * progression manager under its database ID, so that record outlives the object. Enqueue puts the
 * tip and its whole chain into the manager's queue. MarkAsDisplayed records the tip as shown and
 * clears its queued state.
 */
using cynovik;
using cynovik.app;

namespace sydaro.tips
{
    public class PopUpTip
    {
        public PopUpTip(PopUpTipManager manager, string dbID, string textID, PopUpTip nextTip)
            : this(manager, dbID, textID, nextTip, 0.0f) { }
        public PopUpTip(PopUpTipManager manager, string dbID, string textID, PopUpTip nextTip, float displayTipTime)
        {
            m_Manager = manager;
            m_DbID = dbID;
            m_TextID = textID;
            m_AdditionalTextID = "";
            m_NextTip = nextTip;
            m_IsQueued = false;
            m_DisplayTipTime = displayTipTime;
            // Registration happens during construction, so the manager knows about every tip that
            // has been built.
            manager.RegisterTip(this);
        }

        public PopUpTip(PopUpTipManager manager, string dbID, string textID, string additionalTextID, PopUpTip nextTip)
            : this(manager, dbID, textID, additionalTextID, nextTip, 0.0f) { }
        public PopUpTip(PopUpTipManager manager, string dbID, string textID, string additionalTextID, PopUpTip nextTip, float displayTipTime)
        {
            m_Manager = manager;
            m_DbID = dbID;
            m_TextID = textID;
            m_AdditionalTextID = additionalTextID;
            m_NextTip = nextTip;
            m_IsQueued = false;
            m_DisplayTipTime = displayTipTime;
            manager.RegisterTip(this);
        }

        /// <summary>
        /// True only when the tip is neither waiting in the queue nor recorded as displayed.
        /// </summary>
        public bool ShouldCheck() { return IsQueued() == false && HasBeenDisplayed() == false; }
        public bool IsQueued() { return m_IsQueued; }
        public bool HasBeenDisplayed() { return Application.GetApplication().GetProgressionManager().HasTipBeenDisplayed(m_DbID); }

        /// <summary>
        /// Queues this tip first and then each following tip in the chain in order. The queued flag
        /// is set only after the rest of the chain has been queued.
        /// </summary>
        public void Enqueue() 
        {
            m_Manager.Enqueue(this);
            if (GetNextTip() != null)
                GetNextTip().Enqueue();
            m_IsQueued = true;
        }

        /// <summary>
        /// Once the tip is recorded as displayed, HasBeenDisplayed and ShouldCheck stop offering it
        /// again. Clearing the queued flag ends its time in the queue.
        /// </summary>
        public void MarkAsDisplayed() 
        { 
            Application.GetApplication().GetProgressionManager().MarkTipAsDisplayed(m_DbID);
            m_IsQueued = false;
        }

        public string GetDBID() { return m_DbID; }
        public string GetTextID() { return m_TextID; }
        public string GetAdditionalTextID() { return m_AdditionalTextID; }
        public PopUpTip GetNextTip() { return m_NextTip; }

        public float GetDisplayTipTime() { return m_DisplayTipTime; }

        private PopUpTipManager m_Manager;
        private string m_DbID;
        private string m_TextID;
        private string m_AdditionalTextID;
        private PopUpTip m_NextTip;
        private bool m_IsQueued;
        private float m_DisplayTipTime;
    }
}
