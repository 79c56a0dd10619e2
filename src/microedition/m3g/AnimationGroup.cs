using System.Collections.Generic;

namespace microedition.m3g
{
    public partial class AnimationGroup
    {
        /// <summary>
        /// One keyframe sequence driving one property of one object.
        /// </summary>
        public class Target
        {
            public Object3D object_;
            public int property;
            public KeyframeSequence keyframeSequence;
        }

        /// <summary>
        /// This is the group's own list, so changes made through it change the group.
        /// </summary>
        public List<Target> GetTargets()
        {
            return m_Targets;
        }

        /// <summary>
        /// Duplicates are not checked; adding the same target twice gives two entries.
        /// </summary>
        public void AddTarget( Object3D object_, int property, KeyframeSequence keyframeSequence )
        {
            Target target = new Target();
            target.object_ = object_;
            target.property = property;
            target.keyframeSequence = keyframeSequence;
            m_Targets.Add( target );
        }

        private List<Target> m_Targets = new List<Target>();
    }
}
