using System.Collections.Generic;
using cynovik;

namespace microedition.m3g
{
    // The named animations (start time, duration, repeat mode) of a node's animation group.
    public partial class AnimationGroup
    {
        public void SetAnimationMap( Dictionary<Symbol, Animation> animationMap )
        {
            // The map is kept by reference, not copied.
            m_AnimationMap = animationMap;
        }

        private Dictionary<Symbol, Animation> m_AnimationMap;
    }

    public partial class Node
    {
        public void SetAnimationMap( Dictionary<Symbol, Animation> animationMap )
        {
            // The animation group is made on first use.
            if( m_AnimationGroup == null )
                m_AnimationGroup = new AnimationGroup();
            m_AnimationGroup.SetAnimationMap( animationMap );
        }
    }
}
