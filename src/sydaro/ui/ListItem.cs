/*
 * Implements list rows, each built on its own copy of a sublayout. ListItem keeps the row bounds,
 * the parent list's clip region, a translation and an index, and advances its layout on each
 * update. SpeedwallListItem finds five mutable text entities by ID and writes strings into them.
 * On a pointer release inside the translated bounds, it calls its callback with the row index,
 * which stays at -1 until SetIndex is called.
 */
using System;
using Vectormath.Aos;
using cynovik;
using cynovik.layout;

namespace sydaro.ui
{
public class ListItem
{
    public ListItem(cynovik.layout.SubLayout sublayout, cynovik.FloatRectangle listItemBounds, cynovik.FloatRectangle parentListClipRegion)
    {
        m_ListItemBounds = listItemBounds;
        m_ParentListClipRegion = parentListClipRegion;
        m_Index = -1;

        // Works on a duplicate of the given sublayout, not the sublayout itself. The as-cast
        // leaves m_SubLayout null if the copy isn't a SubLayout, and later uses check for that.
        m_SubLayout = sublayout.Duplicate() as cynovik.layout.SubLayout;
    }

    public cynovik.layout.SubLayout GetSubLayout()
    {
        return m_SubLayout;
    }

    /// <summary>
    /// Offset added to the stored bounds in SpeedwallListItem's hit test.
    /// </summary>
    public void SetTranslation(Vector2 translation)
    {
        m_Translation = translation;
    }

    public void SetIndex(int index)
    {
        m_Index = index;
    }

    public virtual void OnEvent(Event event_)
    {

    }

    public virtual void OnUpdate(Timestep timestep)
    {
        if (m_SubLayout != null)
        {
            // Advances the copied layout by the step length in seconds.
            m_SubLayout.GetLayout().Update(timestep.GetSeconds());
        }
    }

    protected cynovik.layout.SubLayout m_SubLayout;
    protected Vector2 m_Translation;

    protected cynovik.FloatRectangle m_ListItemBounds;
    protected cynovik.FloatRectangle m_ParentListClipRegion;

    protected int m_Index;
}

public class SpeedwallListItem : ListItem
{
    /// <summary>
    /// Each ID names a text entity in the copied layout. An entity that isn't MutableText leaves
    /// its field null, and the matching setter then does nothing.
    /// </summary>
    public SpeedwallListItem(cynovik.layout.SubLayout sublayout, cynovik.FloatRectangle listItemBounds, cynovik.FloatRectangle parentListClipRegion, string headingEntityID, string subHeadingEntityID, string valueEntityID, string subValueEntityID, string positionEntityID, ListItemCallback releaseCallback) : base(sublayout, listItemBounds, parentListClipRegion)
    {
        m_HeadingText = null;
        m_SubHeadingText = null;
        m_ValueText = null;
        m_SubValueText = null;
        m_PositionText = null;

        m_ReleaseCallback = releaseCallback;

        if (m_SubLayout != null)
        {
            m_HeadingText = m_SubLayout.GetLayout().GetTextEntity(headingEntityID) as cynovik.layout.MutableText;
            m_SubHeadingText = m_SubLayout.GetLayout().GetTextEntity(subHeadingEntityID) as cynovik.layout.MutableText;
            m_ValueText = m_SubLayout.GetLayout().GetTextEntity(valueEntityID) as cynovik.layout.MutableText;
            m_SubValueText = m_SubLayout.GetLayout().GetTextEntity(subValueEntityID) as cynovik.layout.MutableText;
            m_PositionText = m_SubLayout.GetLayout().GetTextEntity(positionEntityID) as cynovik.layout.MutableText;
        }
    }

    public void SetHeadingText(string headingText)
    {
        if (m_HeadingText != null)
        {
            m_HeadingText.SetText(headingText);
        }
    }

    /// <summary>
    /// The sub-heading, value and sub-value texts also reset scrolling and take the list's clip
    /// region after each change; heading and position only get the new string.
    /// </summary>
    public void SetSubHeadingText(string subHeadingText)
    {
        if (m_SubHeadingText != null)
        {
            m_SubHeadingText.SetText(subHeadingText);
            m_SubHeadingText.ResetScrolling();
            m_SubHeadingText.SetParentClipRegion(m_ParentListClipRegion);
        }
    }

    public void SetValueText(string valueText)
    {
        if (m_ValueText != null)
        {
            m_ValueText.SetText(valueText);
            m_ValueText.ResetScrolling();
            m_ValueText.SetParentClipRegion(m_ParentListClipRegion);
        }
    }

    public void SetSubValueText(string subValueText)
    {
        if (m_SubValueText != null)
        {
            m_SubValueText.SetText(subValueText);
            m_SubValueText.ResetScrolling();
            m_SubValueText.SetParentClipRegion(m_ParentListClipRegion);
        }
    }

    public void SetPositionText(string positionText)
    {
        if (m_PositionText != null)
        {
            m_PositionText.SetText(positionText);
        }
    }

    public override void OnEvent(Event event_)
    {
        // Only pointer releases count, and the stored bounds are shifted by the translation. For
        // example, bounds at (0, 100) with translation (0, -40) are tested at (0, 60).
        if (event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
        {
            PointerReleaseEvent releaseEvent = event_ as PointerReleaseEvent;

            if (m_SubLayout != null && m_ReleaseCallback != null)
            {
                cynovik.FloatRectangle listItemBounds = new cynovik.FloatRectangle(
                m_ListItemBounds.Left + m_Translation.mX,
                m_ListItemBounds.Top + m_Translation.mY,
                m_ListItemBounds.Width,
                m_ListItemBounds.Height);
                
                if (listItemBounds.ContainsPoint(releaseEvent.GetX(), releaseEvent.GetY()))
                {
                    m_ReleaseCallback.Invoke(m_Index);
                }
            }
        }
    }

    private MutableText m_HeadingText;
    private MutableText m_SubHeadingText;
    private MutableText m_ValueText;
    private MutableText m_SubValueText;
    private MutableText m_PositionText;

    /// <summary>
    /// Called with m_Index on a release inside the row; if it is null, no hit test runs.
    /// </summary>
    private ListItemCallback m_ReleaseCallback;
}
}
