/*
 * Builds one row of a friend list: it finds the row's name and rank texts and its accept and
 * decline button areas inside the row's sublayout, and turns presses on those buttons into
 * callbacks carrying the row's index. The accept button exists only for a friend in the requested
 * state, while the decline button is built for every row. Each event goes to the buttons after
 * they are moved to the row's current on-screen position. Each update runs the base item first and
 * then the buttons.
 */
using Microsoft.Xna.Framework.Input.Touch;

using cynovik;
using cynovik.layout;

using sydaro.sound;


using general.http.blaze;

namespace sydaro.ui
{
    public class FriendListItem : ListItem
    {
        MutableText m_PersonaText;
        MutableText m_RankText;
        
        SubLayout m_AcceptSubLayout;
        SubLayout m_DeclineSubLayout;

        // Callbacks
        ListItemCallback m_AcceptButtonCallback;
        ListItemCallback m_DeclineButtonCallback;

        FriendState m_FriendState;

        // Interaction
        LayoutButton m_AcceptButton;
        LayoutButton m_DeclineButton;

        /// <summary>
        /// Entity IDs name children of the row's own layout. A text entity that is not a
        /// MutableText leaves its field null, and its setter then does nothing.
        /// </summary>
        public FriendListItem(SubLayout sublayout, FloatRectangle listItemBounds, FloatRectangle parentListClipRegion,
            string personaEntityID, string rankEntityID, string acceptEntityID, string declineEntityID,
            ListItemCallback acceptButtonCallback, ListItemCallback declineButtonCallback,
            FriendState friendState) 
            : base(sublayout, listItemBounds, parentListClipRegion)
        {
            m_AcceptButtonCallback = acceptButtonCallback;
            m_DeclineButtonCallback = declineButtonCallback;
            m_FriendState = friendState;

            if (m_SubLayout != null)
            {
                m_PersonaText = m_SubLayout.GetLayout().GetTextEntity(personaEntityID) as MutableText;
                m_RankText = m_SubLayout.GetLayout().GetTextEntity(rankEntityID) as MutableText;

                m_AcceptSubLayout = m_SubLayout.GetLayout().GetSubLayout(acceptEntityID);
                m_DeclineSubLayout = m_SubLayout.GetLayout().GetSubLayout(declineEntityID);

                // Accept button, we assume the buttons exist on the GUI
                if (m_FriendState == FriendState.FRIENDSTATE_REQUESTED)
                {
                    // Only a pending request gets an accept area and button; a press runs
                    // OnAcceptButtonPressed.
                    m_AcceptSubLayout.SetVisible(true);  
                    m_AcceptButton = new LayoutButton(m_SubLayout.GetLayout(), acceptEntityID, OnAcceptButtonPressed,
                        SoundLoader.GetUISoundNavigate(), false);
                }
                else
                {
                    // Rows in other states hide the accept area and build no accept button, so
                    // OnEvent and OnUpdate skip it.
                    m_AcceptSubLayout.SetVisible(false);
                }
                // Decline is built for every row, whatever its state.
                m_DeclineButton = new LayoutButton(m_SubLayout.GetLayout(), declineEntityID, OnDeclineButtonPressed,
                    SoundLoader.GetUISoundNavigate(), false);
            }
        }

        /// <summary>
        /// Resetting the scroll and passing the list's clip region again makes new text start from
        /// its beginning and stay clipped to the list.
        /// </summary>
        public void SetPersonaText(string personaText)
        {
            if (m_PersonaText != null)
            {
                m_PersonaText.SetText(personaText);
                m_PersonaText.ResetScrolling();
                m_PersonaText.SetParentClipRegion(m_ParentListClipRegion);
            }
        }

        public void SetRankText(string rankText)
        {
            if (m_RankText != null)
            {
                m_RankText.SetText(rankText);
                m_RankText.ResetScrolling();
                m_RankText.SetParentClipRegion(m_ParentListClipRegion); 
            }
        }

        public override void OnEvent(Event event_)
        {
            // Buttons sit at the row's bounds plus its current scroll translation. The position is
            // set before each event, so hit tests follow the row as the list moves.
            Vectormath.Aos.Vector2 translation = new Vectormath.Aos.Vector2(m_ListItemBounds.Left + m_Translation.mX, m_ListItemBounds.Top + m_Translation.mY);

            if (m_AcceptButton != null)
            {
                m_AcceptButton.SetTranslation(translation);

                m_AcceptButton.OnEvent(event_);
            }
            if (m_DeclineButton != null)
            {
                m_DeclineButton.SetTranslation(translation);

                m_DeclineButton.OnEvent(event_);
            }
        }

        public override void OnUpdate(Timestep timestep)
        {
            // The base item updates before the buttons do.
            base.OnUpdate(timestep);

            if (m_AcceptButton != null)
            {
                m_AcceptButton.OnUpdate(timestep);
            }
            if (m_DeclineButton != null)
            {
                m_DeclineButton.OnUpdate(timestep);
            }
        }

        /// <summary>
        /// Passes the row's index to the accept callback if one was given, and returns true either
        /// way.
        /// </summary>
        bool OnAcceptButtonPressed()
        {
            // Call the callback
            if (m_AcceptButtonCallback != null)
            {
                m_AcceptButtonCallback(m_Index);
            }

            return true;
        }

        /// <summary>
        /// Same as accept, for the decline callback.
        /// </summary>
        bool OnDeclineButtonPressed()
        {
            // Call the callback
            if (m_DeclineButtonCallback != null)
            {
                m_DeclineButtonCallback(m_Index);
            }

            return true;
        }
    }
}
