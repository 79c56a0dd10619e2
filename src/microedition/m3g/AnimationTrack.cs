namespace microedition.m3g
{
    // Binds a keyframe sequence to a property of the object that holds the track, under a controller.
    public class AnimationTrack : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 2;

        /// <summary>
        /// Property ids that UpdateAnimationProperty switches on, for example in Appearance and
        /// Fog.
        /// </summary>
        public const int ALPHA = 256;
        public const int COLOR = 258;
        public const int DENSITY = 260;
        public const int FAR_DISTANCE = 263;
        public const int NEAR_DISTANCE = 267;
        public const int ORIENTATION = 268;
        public const int PICKABILITY = 269;
        public const int SCALE = 270;
        public const int TRANSLATION = 275;
        public const int VISIBILITY = 276;

        /// <summary>
        /// The sequence, property and controller stay unset until their setters are called.
        /// </summary>
        public AnimationTrack()
        {
        }

        public AnimationTrack( KeyframeSequence sequence, int property )
        {
            m_KeyframeSequence = sequence;
            m_Property = property;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public KeyframeSequence GetKeyframeSequence()
        {
            return m_KeyframeSequence;
        }

        public void SetKeyframeSequence( KeyframeSequence sequence )
        {
            m_KeyframeSequence = sequence;
        }

        public int GetTargetProperty()
        {
            return m_Property;
        }

        public void SetProperty( int property )
        {
            m_Property = property;
        }

        public AnimationController GetController()
        {
            return m_Controller;
        }

        public void SetController( AnimationController controller )
        {
            m_Controller = controller;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            AnimationTrack track = (AnimationTrack)ret;
            // A duplicate shares the keyframe sequence and controller with this track; they are
            // not duplicated.
            track.m_KeyframeSequence = m_KeyframeSequence;
            track.m_Property = m_Property;
            track.m_Controller = m_Controller;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_KeyframeSequence );
            finder.Find( m_Controller );
        }

        private KeyframeSequence m_KeyframeSequence;
        private int m_Property;
        private AnimationController m_Controller;
    }
}
