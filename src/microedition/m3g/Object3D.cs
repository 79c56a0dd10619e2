using System;
using System.Collections.Generic;
using cynovik;

namespace microedition.m3g
{
    /// <summary>
    /// Base of every scene object: user ID, name, indexed user data and animation tracks, with
    /// duplication and search by ID or name.
    /// </summary>
    public class Object3D
    {
        public const int M3G_UNIQUE_CLASS_ID = 0;

        public Object3D()
        {
            // User ID 0 is the default, so Find(0) can match any object never given an ID.
            m_UserID = 0;
            m_AnimateEnabled = true;
        }

        /// <summary>
        /// Virtual so a call through an Object3D reference reports the subclass's own constant.
        /// </summary>
        public virtual int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetUserID()
        {
            return m_UserID;
        }

        public void SetUserID( int userID )
        {
            m_UserID = userID;
        }

        public string GetName()
        {
            return m_Name;
        }

        public void SetName( string name )
        {
            m_Name = name;
        }

        // User parameters by index (see cynovik.m3g.m3g.M3GUserParameter); an empty buffer when absent.
        public MemoryBuffer GetUserData( int index )
        {
            MemoryBuffer data;
            // User data is allocated on the first SetUserData.
            if( m_UserData != null && m_UserData.TryGetValue( index, out data ) )
            {
                return data;
            }
            // A new buffer on every call that is never stored, so filling it does not set user
            // data.
            return new MemoryBuffer();
        }

        public void SetUserData( int index, MemoryBuffer data )
        {
            if( m_UserData == null )
            {
                m_UserData = new Dictionary<int, MemoryBuffer>();
            }
            // Replaces any buffer already held at this index.
            m_UserData[ index ] = data;
        }

        public void AddAnimationTrack( AnimationTrack animationTrack )
        {
            // Null and repeated tracks are ignored, so a track adds into its property at most once
            // per Animate.
            if( animationTrack == null || m_AnimationTracks.Contains( animationTrack ) )
                return;
            m_AnimationTracks.Add( animationTrack );
        }

        public void RemoveAnimationTrack( AnimationTrack animationTrack )
        {
            m_AnimationTracks.Remove( animationTrack );
        }

        public AnimationTrack GetAnimationTrack( int index )
        {
            // Throws ArgumentOutOfRangeException outside 0..GetAnimationTrackCount()-1.
            return m_AnimationTracks[ index ];
        }

        public int GetAnimationTrackCount()
        {
            return m_AnimationTracks.Count;
        }

        public bool IsAnimateEnabled()
        {
            return m_AnimateEnabled;
        }

        public void SetAnimateEnable( bool enabled )
        {
            m_AnimateEnabled = enabled;
        }

        // Updates the animated properties of this object and of all objects it references to the given world time.
        // Returns the time in milliseconds for which the result stays valid.
        public int Animate( int time )
        {
            // Goes through the virtual AnimateReferences so subclasses can animate what they
            // reference as well.
            return AnimateReferences( time );
        }

        protected virtual int AnimateReferences( int time )
        {
            // A disabled object reports a validity of 0 and leaves its properties as they are.
            if( !IsAnimateEnabled() )
                return 0;

            return AnimateReferencesObject3D( time );
        }

        // Applies this object's own animation tracks: the tracks that target one property are blended by the
        // weights of their controllers.
        protected int AnimateReferencesObject3D( int time )
        {
            // int.MaxValue means no track limits how long the result holds; an object without
            // tracks returns it.
            int validity = int.MaxValue;
            if( m_AnimationTracks.Count == 0 )
                return validity;

            // Properties already written are kept here so each one is updated once however many
            // tracks target it.
            List<int> done = new List<int>();
            foreach( AnimationTrack track in m_AnimationTracks )
            {
                int property = track.GetTargetProperty();
                if( done.Contains( property ) )
                    continue;
                done.Add( property );

                float[] sum = null;
                foreach( AnimationTrack other in m_AnimationTracks )
                {
                    if( other.GetTargetProperty() != property )
                        continue;
                    AnimationController controller = other.GetController();
                    KeyframeSequence sequence = other.GetKeyframeSequence();
                    // A track without a controller or sequence, or whose controller is inactive at
                    // this time, adds nothing; if none adds, sum stays null and the property is
                    // left untouched.
                    if( controller == null || sequence == null || !controller.IsActive( time ) )
                        continue;
                    float weight = controller.GetWeight();
                    // A zero weight neither contributes nor shortens the validity.
                    if( weight == 0.0f )
                        continue;

                    float[] value = new float[ sequence.GetComponentCount() ];
                    // Sequence time is truncated to whole units, e.g. 12.9 samples at 12.
                    int sequenceTime = (int)controller.GetPosition( time );
                    // The result holds only as long as the shortest validity of any contributing
                    // sample.
                    validity = Math.Min( validity, sequence.Sample( sequenceTime, value ) );
                    if( sum == null )
                        sum = new float[ value.Length ];
                    // Weights are not normalised: weights 0.25 and 0.75 on values 2 and 4 give 0.5
                    // + 3 = 3.5. Sum is sized by the first contributing track and extra components
                    // of wider ones are dropped.
                    for( int i = 0; i < value.Length && i < sum.Length; i++ )
                        sum[ i ] += value[ i ] * weight;
                }

                if( sum != null )
                {
                    UpdateAnimationProperty( property, sum );
                }
            }
            return validity;
        }

        public virtual void UpdateAnimationProperty( int property, float[] value )
        {
        }

        public virtual void UpdateAnimationProperty( int property, int[] value )
        {
        }

        // Makes a new object of the same class and copies this one into it; references are shared.
        public Object3D Duplicate()
        {
            // nonPublic true lets classes with a private parameterless constructor be duplicated;
            // a class without one throws MissingMethodException.
            Object3D ret = (Object3D)Activator.CreateInstance( GetType(), true );
            DuplicateTo( ref ret );
            return ret;
        }

        /// <summary>
        /// Overrides call this first and then cast ret to their own type.
        /// </summary>
        protected virtual void DuplicateTo( ref Object3D ret )
        {
            ret.m_UserID = m_UserID;
            ret.m_Name = m_Name;
            ret.m_AnimateEnabled = m_AnimateEnabled;
            if( m_UserData != null )
                ret.m_UserData = new Dictionary<int, MemoryBuffer>( m_UserData );
            // A new list holding the same track objects.
            ret.m_AnimationTracks = new List<AnimationTrack>( m_AnimationTracks );
        }

        // Counts the objects this one references; fills references too when it is not null.
        public virtual int GetReferences( ref Object3D[] references )
        {
            // references must have room for at least the returned count; call once with null to
            // learn it.
            if( references != null )
            {
                for( int i = 0; i < m_AnimationTracks.Count; i++ )
                    references[ i ] = m_AnimationTracks[ i ];
            }
            return m_AnimationTracks.Count;
        }

        /// <summary>
        /// Overrides add their own references so Find can walk into them.
        /// </summary>
        protected virtual void FindReferences( ref Object3DFinder finder )
        {
            foreach( AnimationTrack track in m_AnimationTracks )
            {
                finder.Find( track );
            }
        }

        /// <summary>
        /// Lets Object3DFinder reach the protected virtual FindReferences.
        /// </summary>
        internal void FindReferencesInternal( Object3DFinder finder )
        {
            FindReferences( ref finder );
        }

        // Returns this object or the first object reachable from it with the given user ID.
        public Object3D Find( int userID )
        {
            // Depth first, this object before its references; the first match wins.
            Object3DFinder finder = new Object3DFinder( userID );
            finder.Find( this );
            return finder.GetResult();
        }

        // Returns this object or the first object reachable from it with the given name.
        public Object3D Find( string name )
        {
            Object3DFinder finder = new Object3DFinder( name );
            finder.Find( this );
            return finder.GetResult();
        }

        public virtual void Destructor()
        {
        }

        private int m_UserID;
        private string m_Name;
        private bool m_AnimateEnabled;
        private Dictionary<int, MemoryBuffer> m_UserData;
        private List<AnimationTrack> m_AnimationTracks = new List<AnimationTrack>();
    }

    // Walks the references of an object looking for a user ID or a name.
    public class Object3DFinder
    {
        public Object3DFinder( int userID )
        {
            m_UserID = userID;
        }

        public Object3DFinder( string name )
        {
            m_Name = name;
        }

        public void Find( Object3D object_ )
        {
            // Once a match is found, every further call returns at once, ending the walk.
            if( object_ == null || m_Result != null )
                return;
            // Names are compared when the finder was built with a non-null name, user IDs
            // otherwise.
            if( m_Name != null ? object_.GetName() == m_Name : object_.GetUserID() == m_UserID )
            {
                m_Result = object_;
                return;
            }
            object_.FindReferencesInternal( this );
        }

        public Object3D GetResult()
        {
            return m_Result;
        }

        private int m_UserID;
        private string m_Name;
        private Object3D m_Result;
    }
}
