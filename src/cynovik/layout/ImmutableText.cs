/*
 * Text entity whose content is looked up by string id from TextManager on each cache rebuild.
 * Changing the id marks the case-transformed cache dirty. Duplicate copies the id along with all
 * inherited text state.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using cynovik.layout;
using cynovik.serialization;
using Vectormath.Aos;

namespace cynovik.layout
{
  // A text whose content does not depend on some variable at runtime.
  class ImmutableText : AbstractText
  {
    private String m_StringId = null;

    public ImmutableText() : base() {}

    public void SetStringId(String stringId) {
      // An equal id is ignored, so the cached transformed string is kept.
      if (stringId != m_StringId) {
        m_StringId = stringId;
        SetCaseTransformDirty ();
      }
    }

    public override string GetString() {
      return TextManager.GetInstance ().GetString (m_StringId);
    }

    public override Entity Duplicate()
    {
      ImmutableText entity = new ImmutableText();
      DuplicateTo (entity);
      return entity;
    }

    /// <summary>
    /// The inherited state is copied first, then the string id.
    /// </summary>
    protected void DuplicateTo (ImmutableText target)
    {
      base.DuplicateTo (target);
			target.m_StringId = m_StringId;
    }
  }
}
