/*
 * Shows one multiplayer opponent as a line of text plus two icon pairs, one for ready status and
 * one for connection quality. Create wires the text and four icons into a new box; each IconSet
 * starts invalid and only reacts to state changes after SetIcons has given it both icons. Update
 * turns an Opponent into formatted text coloured for cop or racer and moves each icon pair to good
 * or bad, while Disable hides the text and dims both pairs. SetTextEntity must run before Update
 * or Disable, since both use the text entity directly.
 */
using cynovik;
using cynovik.layout;
using sydaro.multiplayer;


namespace sydaro.ui
{
    /** Replacement for the TextBox. More opaque in terms of functionality, but much richer in layout.
     */
    public class OpponentInfoBox
    {
        /// <summary>
        /// Two-icon indicator run as a small state machine: DISABLED shows the good icon dimmed,
        /// GOOD shows it at full alpha 255, and BAD hides it and shows the bad icon instead.
        /// </summary>
        private class IconSet
        {
            public enum IconSetState
            {
                ICONSET_INVALID = 0,
                ICONSET_DISABLED,
                ICONSET_GOOD,
                ICONSET_BAD
            }

            /// <summary>
            /// Stays INVALID until SetIcons runs; while INVALID every StateTransition is ignored,
            /// so the icon fields are never touched before they hold icons.
            /// </summary>
            private IconSetState m_State;
            private AbstractColoredEntity m_IconGood;
            private AbstractColoredEntity m_IconBad;

            public IconSet()
            {
                m_State = IconSetState.ICONSET_INVALID;
                m_IconGood = null;
                m_IconBad = null;
            }

            /// <summary>
            /// Both icons are used at once, so neither may be null. The pair ends in DISABLED: good
            /// icon visible at alpha 76, bad icon hidden.
            /// </summary>
            public void SetIcons(AbstractColoredEntity iconGood, AbstractColoredEntity iconBad)
            {
                m_IconGood = iconGood;
                m_IconBad = iconBad;

                m_IconGood.SetVisible(true);
                m_IconGood.SetAlpha(76);
                m_IconBad.SetVisible(false);
                m_State = IconSetState.ICONSET_DISABLED;
            }

            public void StateTransition(IconSetState newState)
            {
                // INVALID can never be entered through here, so a set icon pair cannot be reset to
                // it; asking for the current state does nothing, so Update can call this
                // repeatedly without touching the icons.
                if (m_State == IconSetState.ICONSET_INVALID || newState == IconSetState.ICONSET_INVALID) return;
                if (m_State == newState) return;

                switch (newState)
                {
                    case IconSetState.ICONSET_DISABLED:
                        m_IconGood.SetVisible(true);
                        m_IconGood.SetAlpha(76);
                        m_IconBad.SetVisible(false);
                        break;
                    case IconSetState.ICONSET_GOOD:
                        m_IconGood.SetAlpha(255);
                        m_IconGood.SetVisible(true);
                        m_IconBad.SetVisible(false);
                        break;
                    // The good icon's alpha is left as it was; the GOOD and DISABLED cases set it
                    // again when leaving BAD, so no stale alpha survives.
                    case IconSetState.ICONSET_BAD:
                        m_IconGood.SetVisible(false);
                        m_IconBad.SetVisible(true);
                        break;
                    default:
                        // invalid state - do nothing
                        break;
                }
                m_State = newState;
            }
        }

    #region members
        private AbstractText m_Text;        // "<name> (<cop/racer>) <rank> <car>"

        private IconSet m_StatusIcon;
        private IconSet m_ConnectionIcon;
    #endregion // members

    #region static_methods
        /// <summary>
        /// A new box shows no text, since SetTextEntity hides it, and both icon pairs in DISABLED
        /// until the first Update.
        /// </summary>
        static public OpponentInfoBox Create(AbstractText text, 
                                             AbstractColoredEntity statusIconGood, AbstractColoredEntity statusIconBad, 
                                             AbstractColoredEntity connectionIconGood, AbstractColoredEntity connectionIconBad)
        {
            OpponentInfoBox box = new OpponentInfoBox();
            box.SetTextEntity(text);

            box.SetStatusIcons(statusIconGood, statusIconBad);
            box.SetConnectionIcons(connectionIconGood, connectionIconBad);

            return box;
        }
    #endregion // static_methods

    #region public_methods
        public OpponentInfoBox()
        {
            m_Text = null;

            m_StatusIcon = new IconSet();
            m_ConnectionIcon = new IconSet();
        }

        /// <summary>
        /// Kept hidden until SetText gives it content during Update.
        /// </summary>
        public void SetTextEntity(AbstractText text)
        {
            m_Text = text;
            m_Text.SetVisible(false);
        }

        public void SetStatusIcons( AbstractColoredEntity iconGood, AbstractColoredEntity iconBad)
        {
            m_StatusIcon.SetIcons(iconGood, iconBad);
        }

        public void SetConnectionIcons(AbstractColoredEntity iconGood, AbstractColoredEntity iconBad)
        {
            m_ConnectionIcon.SetIcons(iconGood, iconBad);
        }

        /// <summary>
        /// From BAD this hides the bad icon and brings the good one back dimmed; before SetIcons
        /// has run the icon calls are ignored.
        /// </summary>
        public void Disable()
        {
            m_Text.SetVisible(false);

            m_StatusIcon.StateTransition(IconSet.IconSetState.ICONSET_DISABLED);
            m_ConnectionIcon.StateTransition(IconSet.IconSetState.ICONSET_DISABLED);
        }

        public void Update(Opponent data)
        {
            TextManager textMgr = TextManager.GetInstance();
            sydaro.car.CarDescriptionComponent cdc = data.GetCarDescription();

            // With no car description the car slot becomes an empty string instead of being
            // dropped, so MULTI_INFO still receives all four arguments.
            string car = (cdc == null) ? "" :
                Format_.Format("{0} {1}", textMgr.GetString(cdc.GetManufacturer()), textMgr.GetString(cdc.GetModel()));

            string text = Format_.Format(textMgr.GetString("MULTI_INFO"),
                                               data.GetName(),
                                               textMgr.GetString(data.IsCop() ? "TEXT_COP" : "TEXT_RACER"),
                                               textMgr.GetString(data.GetRank()),
                                               car);
            Color color = (data.IsCop() ? LayoutLayerFactory.GetInstance().GetCopUIEntityColour() : LayoutLayerFactory.GetInstance().GetRacerUIEntityColour());
            SetText(text, color);

            // Short-circuit order checks GetPeer() for null before its status is read, so an
            // opponent with no peer shows BAD status. Both the peer being ready and the opponent
            // being valid are needed for GOOD.
            bool goodStatus = data.GetPeer() != null && data.GetPeer().GetStatus().IsReady() && data.IsValid();
            m_StatusIcon.StateTransition(goodStatus ? IconSet.IconSetState.ICONSET_GOOD : IconSet.IconSetState.ICONSET_BAD);

            // GOOD only when the peer exists, is not doomed and reports REMOTE_STATUS_GOOD; any
            // other remote status, or a doomed peer, shows BAD.
            bool goodConnection = (data.GetPeer() != null &&
               !data.GetPeer().IsDoomed() &&
               data.GetPeer().GetStatus().GetRemoteStatus() == global::multiplayer.data.sStatus.RemoteStatus.REMOTE_STATUS_GOOD);

            m_ConnectionIcon.StateTransition(goodConnection ? IconSet.IconSetState.ICONSET_GOOD : IconSet.IconSetState.ICONSET_BAD);
        }

        public void ResetTextScroll()
        {
            if (m_Text != null) m_Text.ResetScrolling();
        }
    #endregion // public_methods

    #region private_methods
        /// <summary>
        /// Only a MutableText can take new content; any other AbstractText is left untouched and,
        /// having been hidden by SetTextEntity, stays hidden.
        /// </summary>
        private void SetText(string text, Color colour)
        {
            MutableText mt = m_Text as MutableText;
            if (mt != null)
            {
                mt.SetText(text);
                mt.SetColor(colour);
                mt.SetVisible(true);
            }
        }
    #endregion // private_methods
    }
    
}
