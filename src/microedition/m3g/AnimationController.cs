namespace microedition.m3g
{
    // Maps world time to sequence time (position + speed * (worldTime - reference)) within an active interval.
    public class AnimationController : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 1;

        /// <summary>
        /// The reference times start at 0, so until SetPosition is called the position equals the
        /// world time.
        /// </summary>
        public AnimationController()
        {
            m_Speed = 1.0f;
            m_Weight = 1.0f;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        // Active in [start, end); always active when start == end.
        public void SetActiveInterval( int start, int end )
        {
            m_ActiveIntervalStart = start;
            m_ActiveIntervalEnd = end;
        }

        public bool IsActive( int worldTime )
        {
            if( m_ActiveIntervalStart == m_ActiveIntervalEnd )
                return true;
            return worldTime >= m_ActiveIntervalStart && worldTime < m_ActiveIntervalEnd;
        }

        public void SetPosition( float sequenceTime, int worldTime )
        {
            m_ReferenceSequenceTime = sequenceTime;
            m_ReferenceWorldTime = worldTime;
        }

        public float GetPosition( int worldTime )
        {
            // For example, reference 2, reference world time 1000, speed 0.5 and world time 1400
            // give 2 + 0.5 * 400 = 202.
            return m_ReferenceSequenceTime + m_Speed * ( worldTime - m_ReferenceWorldTime );
        }

        // The sequence time at worldTime stays where it is; from there it runs at the new speed.
        public void SetSpeed( float speed, int worldTime )
        {
            // The position must be taken with the old speed before m_Speed changes. In the other
            // order the sequence time would jump.
            m_ReferenceSequenceTime = GetPosition( worldTime );
            m_ReferenceWorldTime = worldTime;
            m_Speed = speed;
        }

        public float GetSpeed()
        {
            return m_Speed;
        }

        public float GetWeight()
        {
            return m_Weight;
        }

        public void SetWeight( float weight )
        {
            m_Weight = weight;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            AnimationController controller = (AnimationController)ret;
            controller.m_ActiveIntervalStart = m_ActiveIntervalStart;
            controller.m_ActiveIntervalEnd = m_ActiveIntervalEnd;
            controller.m_Speed = m_Speed;
            controller.m_Weight = m_Weight;
            controller.m_ReferenceSequenceTime = m_ReferenceSequenceTime;
            controller.m_ReferenceWorldTime = m_ReferenceWorldTime;
        }

        private int m_ActiveIntervalStart;
        private int m_ActiveIntervalEnd;
        private float m_Speed;
        private float m_Weight;
        private float m_ReferenceSequenceTime;
        private int m_ReferenceWorldTime;
    }
}
