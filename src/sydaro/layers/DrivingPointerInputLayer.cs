/*
 * Abstract base for driving input layers that keeps a list of listeners, fans each posted event
 * out to all of them, and mirrors every listener onto a SwipeInputLayer it owns. When this layer
 * is inserted into a layer stack, the swipe layer is configured from Tweaks and inserted below it.
 * On removal the swipe layer is taken out and dropped, and the next insertion builds a fresh one
 * and re-adds the stored listeners. Subclasses supply reset, manual-control and invalid-pointer
 * handling. One pointer id can be marked invalid at a time, with -1 meaning none.
 */
using general.ui;
using cynovik;
using cynovik.debug;
using sydaro.car;
using sydaro.debug;
using sydaro.powerups;
using System.Collections.Generic;

namespace sydaro.layers {
    abstract public class DrivingPointerInputLayer : cynovik.ui.UILayer {
        public DrivingPointerInputLayer()
            : base() {

            // Handlers are stored once as delegates so each OnEvent call passes the same instances
            // to EventDispatch.
            OnLayerInsertedDelegate = OnLayerInserted;
            OnLayerRemovedDelegate = OnLayerRemoved;

            m_EventListeners = new List<IEventListener>();
            // Created up front so AddEventListener can forward listeners before the layer is ever
            // inserted.
            m_SwipeInput = new SwipeInputLayer();
            m_InvalidPointerId = -1;
        }

        public override bool OnEvent(Event event_) {
            EventDispatch eventDispatch = new EventDispatch(event_);
            // Insert and remove events reach the handlers below first, and the base UILayer still
            // sees every event afterwards.
            eventDispatch.Dispatch(this, OnLayerInsertedDelegate, Event.CoreEventType.LAYER_INSERT);
            eventDispatch.Dispatch(this, OnLayerRemovedDelegate, Event.CoreEventType.LAYER_REMOVE);
            return base.OnEvent(event_);
        }

        public bool OnLayerInserted(Event event_) {
            // A null swipe layer means it was removed earlier; the replacement starts with no
            // listeners, so every stored one is copied onto it.
            if (m_SwipeInput == null) {
                m_SwipeInput = new SwipeInputLayer();
                foreach (IEventListener eventListener in m_EventListeners)
                    m_SwipeInput.AddEventListener(eventListener);
            }
            // Timeouts and swipe thresholds are re-read from Tweaks on every insertion, so tweak
            // changes take effect the next time the layer is inserted. Up, left and right use the
            // nitro distance and tolerance, down uses the handbrake ones.
            m_SwipeInput.SetSwipeTimeout(Tweaks.GetSwipeGameTimeoutSecs());
            m_SwipeInput.SetRegisterSwipe(SwipeInputLayer.SwipeType.SWIPE_TRACK_UP, 2, Tweaks.GetSwipeNitroMinDistance(), Tweaks.GetSwipeNitroTolerance());
            m_SwipeInput.SetRegisterSwipe(SwipeInputLayer.SwipeType.SWIPE_TRACK_DOWN, 6, Tweaks.GetSwipeHandbrakeMinDistance(), Tweaks.GetSwipeHandbrakeTolerance());
            m_SwipeInput.SetRegisterSwipe(SwipeInputLayer.SwipeType.SWIPE_TRACK_LEFT, 1, Tweaks.GetSwipeNitroMinDistance(), Tweaks.GetSwipeNitroTolerance());
            m_SwipeInput.SetRegisterSwipe(SwipeInputLayer.SwipeType.SWIPE_TRACK_RIGHT, 1, Tweaks.GetSwipeNitroMinDistance(), Tweaks.GetSwipeNitroTolerance());
            GetLayerStack().InsertBelow(this, m_SwipeInput);
            return false;
        }

        /// <summary>
        /// Does nothing without a layer stack or when already removed; clearing the field makes the
        /// next OnLayerInserted build a new swipe layer.
        /// </summary>
        public bool OnLayerRemoved(Event event_) {
            if(GetLayerStack() == null || m_SwipeInput == null) {
                return false;
            }
            GetLayerStack().Remove(m_SwipeInput);
            m_SwipeInput = null;
            return false;
        }

        /// <summary>
        /// Listeners are called synchronously in the order they were added, and their return values
        /// are ignored.
        /// </summary>
        protected void PostEvent(Event event_) {
            foreach (IEventListener eventListener in m_EventListeners)
                eventListener.OnEvent(event_);
        }

        /// <summary>
        /// Adding the same listener twice registers it twice, so it receives each event twice.
        /// Between OnLayerRemoved and the next insertion the swipe field is null, and this call
        /// throws a NullReferenceException.
        /// </summary>
        public void AddEventListener(IEventListener eventListener) {
            m_EventListeners.Contains(eventListener);
            m_EventListeners.Add(eventListener);
            m_SwipeInput.AddEventListener(eventListener);
        }

        public void Reset() {
            // The invalid pointer is cleared before OnReset so the subclass resets with no pointer
            // blocked; the swipe layer is reset last and, as in AddEventListener, must be present.
            m_InvalidPointerId = -1;
            OnReset();
            m_SwipeInput.Reset();
        }

        // STEERING

        abstract public void ManualControlSet();

        protected abstract void OnReset();
        protected abstract void OnInvalidPointer(int pointerId);

        // NITROUS

        public void StartNitro() {
            // Unlike the subclass's cached events, nitro and power-up events are allocated on
            // every call.
            PostEvent(new StartNitroEvent());
        }

        public void StopNitro() {
            PostEvent(new StopNitroEvent());
        }

        public void ToggleNitro() {
            PostEvent(new ToggleNitroEvent());
        }

        // POWERUPS

        public void StartPowerUp(PowerUpID powerUpID) {

            // Any PowerUpID without a case here posts nothing.
            switch (powerUpID) {
                case PowerUpID.Jammer:
                    StartJammer();
                    break;

                case PowerUpID.Overdrive:
                    StartOverdrive();
                    break;

                case PowerUpID.OilSlick:
                    StartOilSlick();
                    break;

                case PowerUpID.EMP:
                    StartEMP();
                    break;

                case PowerUpID.Roadblock:
                    StartRoadblock();
                    break;

                case PowerUpID.SpikeStrip:
                    StartSpikeStrip();
                    break;

                default:
                    break;
            }
        }
        public SwipeInputLayer GetSwipeInputLayer() {
            return m_SwipeInput;
        }

        // INVALID POINTER

        public bool IsInvalidPointerSet(int pointerId) {
            // With nothing marked, m_InvalidPointerId is -1, so an id of -1 also counts as
            // invalid.
            return m_InvalidPointerId == pointerId;
        }

        public void SetInvalidPointerId(int invalidPointerId) {
            // The id is stored before OnInvalidPointer runs, so the subclass's start methods
            // already treat that pointer as invalid while it posts stop events.
            m_InvalidPointerId = invalidPointerId;
            OnInvalidPointer(m_InvalidPointerId);
        }

        public void ClearInvalidPointerId(int pointerId) {
            // Clearing only happens for the pointer currently marked; any other id leaves the mark
            // in place.
            if (m_InvalidPointerId == pointerId) {
                m_InvalidPointerId = -1;
            }
        }



        // PRIVATE
        private void StartOverdrive() {
            PostEvent(new StartOverdriveEvent());
        }

        private void StartOilSlick() {
            PostEvent(new StartOilSlickEvent());
        }

        private void StartJammer() {
            PostEvent(new StartJammerEvent());
        }

        private void StartRoadblock() {
            PostEvent(new StartRoadblockEvent());
        }

        private void StartSpikeStrip() {
            PostEvent(new StartSpikeStripEvent());
        }

        private void StartEMP() {
            PostEvent(new StartEMPEvent());
        }


        // Members
        private List<IEventListener> m_EventListeners;
        private SwipeInputLayer m_SwipeInput;
        private int m_InvalidPointerId;
        private EventDispatch.DispathEventToTypeCallback OnLayerInsertedDelegate;
        private EventDispatch.DispathEventToTypeCallback OnLayerRemovedDelegate;

    }
}
