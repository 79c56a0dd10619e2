/*
 * Builds a mesh whose bones are nodes in a skeleton group, kept as this mesh's child, and computes
 * a skinning transform for each bone. SetBonePaletteSize makes a palette of empty slots.
 * SetBonePaletteEntry fills one slot with the inverse of the bone's current transform to the mesh.
 * GetBoneTransforms later multiplies each bone's current transform by that stored inverse.
 * Duplication copies the skeleton and remaps each bone onto the matching node of the copy, and
 * animation and reference finding also reach into the skeleton.
 */
using System;
using System.Collections.Generic;

namespace microedition.m3g
{
    // A mesh whose vertices follow the bones of its skeleton, weighted by the vertex buffer's bone influences.
    public class SkinnedMesh : Mesh
    {
        public new const int M3G_UNIQUE_CLASS_ID = 16;

        /// <summary>
        /// Pairs a bone node with the inverse of its rest-pose transform to the mesh; neither can
        /// be changed after construction.
        /// </summary>
        public class Bone
        {
            public Bone( Node node, Transform atRestInverse )
            {
                m_Node = node;
                m_AtRestInverse = atRestInverse;
            }

            public Node GetNode()
            {
                return m_Node;
            }

            public Transform GetAtRestInverse()
            {
                return m_AtRestInverse;
            }

            private Node m_Node;
            private Transform m_AtRestInverse;
        }

        public SkinnedMesh()
        {
        }

        // A skinned mesh is drawn as a mesh: Mesh.m3g_cast finds it too.
        public static new SkinnedMesh m3g_cast( Object3D obj )
        {
            return obj as SkinnedMesh;
        }

        public Group GetSkeleton()
        {
            return m_Skeleton;
        }

        // The skeleton hangs under this mesh.
        public void SetSkeleton( Group skeleton )
        {
            // Detaching the old skeleton first keeps it from still naming this mesh as its parent
            // after replacement; passing null just removes it.
            if( m_Skeleton != null )
                m_Skeleton.SetParent( null );
            m_Skeleton = skeleton;
            if( skeleton != null )
                skeleton.SetParent( this );
        }

        public void SetBonePaletteSize( int size )
        {
            // Replaces any earlier palette: all size slots start null, and GetBoneTransforms
            // yields identity for them until SetBonePaletteEntry fills them.
            m_Bones = new List<Bone>( size );
            for( int i = 0; i < size; i++ )
                m_Bones.Add( null );
        }

        // The bone's transform to this mesh now is its rest pose.
        public void SetBonePaletteEntry( int index, Node node )
        {
            Transform atRest = new Transform();
            // A null node, or one whose transform to this mesh can't be found, gets identity as
            // its rest inverse.
            if( node != null && node.GetTransformTo( this, atRest ) )
                atRest.Invert();
            else
                atRest.SetIdentity();
            // index must lie from 0 to palette size minus one, or the list indexer throws.
            m_Bones[ index ] = new Bone( node, atRest );
        }

        public List<Bone> GetBones()
        {
            return m_Bones;
        }

        public VertexArray GetSkinIndices()
        {
            return GetVertexBuffer() != null ? GetVertexBuffer().GetBoneIndices() : null;
        }

        public VertexArray GetSkinWeights()
        {
            return GetVertexBuffer() != null ? GetVertexBuffer().GetBoneWeights() : null;
        }

        // For each bone: its transform to this mesh now, times the inverse of its rest pose.
        public List<Transform> GetBoneTransforms()
        {
            // The cache grows to the palette size but never shrinks, and its Transform objects are
            // reused, so a list returned earlier is overwritten by the next call.
            while( m_BoneTransforms.Count < m_Bones.Count )
                m_BoneTransforms.Add( new Transform() );
            for( int i = 0; i < m_Bones.Count; i++ )
            {
                Transform t = m_BoneTransforms[ i ];
                Bone bone = m_Bones[ i ];
                // If the bone is still where it was when its entry was set, its current transform
                // times the stored inverse is identity.
                if( bone != null && bone.GetNode() != null && bone.GetNode().GetTransformTo( this, t ) )
                    t.PostMultiply( bone.GetAtRestInverse() );
                else
                    t.SetIdentity();
            }
            return m_BoneTransforms;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            SkinnedMesh mesh = (SkinnedMesh)ret;
            if( m_Skeleton != null )
                mesh.SetSkeleton( (Group)m_Skeleton.Duplicate() );
            // The copy's bones point at matching nodes of the duplicated skeleton but share the
            // original's rest-inverse Transform objects.
            mesh.m_Bones = new List<Bone>( m_Bones.Count );
            foreach( Bone bone in m_Bones )
                mesh.m_Bones.Add( bone != null ? new Bone( Counterpart( bone.GetNode(), m_Skeleton, mesh.m_Skeleton ), bone.GetAtRestInverse() ) : null );
        }

        // The node that stands in the copy of the skeleton where node stands in the skeleton; a node outside it is kept.
        private static Node Counterpart( Node node, Group skeleton, Group copy )
        {
            // Walks up from node to the skeleton, then back down by child index. For example,
            // child 2 of a group that is child 0 of the skeleton maps to
            // copy.GetChild(0).GetChild(2). This relies on the copy keeping the same child order.
            if( node == skeleton )
                return copy;
            Group parent = node != null ? node.GetParent() as Group : null;
            Group parentCopy = parent != null ? Counterpart( parent, skeleton, copy ) as Group : null;
            // A chain that never reaches the skeleton resolves its ancestors to themselves, so
            // node comes back unchanged.
            if( parentCopy == null || parentCopy == parent )
                return node;
            for( int i = 0; i < parent.GetChildCount(); i++ )
                if( parent.GetChild( i ) == node )
                    return parentCopy.GetChild( i );
            return node;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_Skeleton );
        }

        protected override int AnimateReferences( int time )
        {
            int ret = base.AnimateReferences( time );
            // The skeleton is animated only when animation is enabled, and the smaller of its
            // result and the base result is returned.
            if( m_Skeleton != null && IsAnimateEnabled() )
                ret = Math.Min( m_Skeleton.Animate( time ), ret );
            return ret;
        }

        private Group m_Skeleton;
        private List<Bone> m_Bones = new List<Bone>();
        private List<Transform> m_BoneTransforms = new List<Transform>();
    }
}
