using System;
using System.Collections.Generic;
using Vectormath.Aos;

namespace microedition.m3g
{
    public partial class Node : Transformable
    {
        /// <summary>
        /// Scope -1 sets every bit, so the node matches any non-zero camera scope in the Renderer's
        /// scope test.
        /// </summary>
        public Node()
        {
            m_RenderingEnabled = true;
            m_PickingEnabled = true;
            m_AlphaFactor = 1.0f;
            m_Scope = -1;
        }

        /// <summary>
        /// Returns null, not an exception, when obj is null or not a Node.
        /// </summary>
        public static Node m3g_cast( Object3D obj )
        {
            return obj as Node;
        }

        public Node GetParent()
        {
            return m_Parent;
        }

        internal void SetParent( Node parent )
        {
            m_Parent = parent;
        }

        public bool IsRenderingEnabled()
        {
            return m_RenderingEnabled;
        }

        public void SetRenderingEnable( bool enable )
        {
            m_RenderingEnabled = enable;
        }

        public void SetPickingEnable( bool enable )
        {
            m_PickingEnabled = enable;
        }

        public float GetAlphaFactor()
        {
            return m_AlphaFactor;
        }

        public void SetAlphaFactor( float alphaFactor )
        {
            m_AlphaFactor = alphaFactor;
        }

        public int GetScope()
        {
            return m_Scope;
        }

        public void SetScope( int scope )
        {
            m_Scope = scope;
        }

        // The transform the renderer composes for this node from the root down.
        public Transform GetWorldTransform()
        {
            // This is the stored instance, so the Renderer's writes into it while compiling its
            // list land here.
            return m_WorldTransform;
        }

        // transform = transform * (T R S M of this node).
        public void GetCompositeTransformCumulative( ref Transform transform )
        {
            // Post-multiplying maps points by this node's matrix first and then by what transform
            // already holds, so pass the parent's world transform in.
            transform.Set( transform.GetMatrix() * GetCompositeMatrix() );
        }

        // Sets transform to the transform from this node's coordinates to the target's; false when they share no root.
        public bool GetTransformTo( Node target, Transform transform )
        {
            if( target == null )
                return false;
            Node rootThis;
            Node rootTarget;
            Matrix4 toRootThis = GetTransformToRoot( this, out rootThis );
            Matrix4 toRootTarget = GetTransformToRoot( target, out rootTarget );
            // Nodes under different roots share no common frame, so no transform between them
            // exists.
            if( rootThis != rootTarget )
                return false;
            // Root-from-this followed by target-from-root; when target is this node the result is
            // the identity.
            transform.Set( Matrix4.inverse( toRootTarget ) * toRootThis );
            return true;
        }

        /// <summary>
        /// Sets root to the topmost ancestor, which is node itself when it has no parent.
        /// </summary>
        private static Matrix4 GetTransformToRoot( Node node, out Node root )
        {
            Matrix4 m = Matrix4.identity();
            root = node;
            for( Node n = node; n != null; n = n.m_Parent )
            {
                // Left-multiplying each ancestor gives root * ... * parent * node, the order that
                // maps node coordinates up to the root.
                m = n.GetCompositeMatrix() * m;
                root = n;
            }
            return m;
        }

        // Called by the renderer before it draws the node.
        public virtual void PreRender( Transform camera, Transform cameraInverse )
        {
        }

        /// <summary>
        /// The Renderer calls this overload for meshes placed by a transform component, passing
        /// their world matrix.
        /// </summary>
        public virtual void PreRender( Transform camera, Transform cameraInverse, Matrix4 world )
        {
        }

        /// <summary>
        /// The parent is not copied. Animation targets are re-added, so the copy gets its own group
        /// naming the same objects and sequences.
        /// </summary>
        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Node node = (Node)ret;
            node.m_RenderingEnabled = m_RenderingEnabled;
            node.m_PickingEnabled = m_PickingEnabled;
            node.m_AlphaFactor = m_AlphaFactor;
            node.m_Scope = m_Scope;
            if( m_AnimationGroup != null )
            {
                foreach( AnimationGroup.Target target in m_AnimationGroup.GetTargets() )
                    node.AddAnimationTarget( target.object_, target.property, target.keyframeSequence );
            }
        }

        public override void UpdateAnimationProperty( int property, float[] value )
        {
            // The base class is called first so inherited properties are handled; the switch
            // covers only this node's own.
            base.UpdateAnimationProperty( property, value );

            switch( property )
            {
            case AnimationTrack.ALPHA:
                // Blended values can leave 0..1, so alpha is clamped, e.g. 1.3 becomes 1.0 and
                // -0.2 becomes 0.
                m_AlphaFactor = Math.Max( 0.0f, Math.Min( 1.0f, value[ 0 ] ) );
                break;
            case AnimationTrack.PICKABILITY:
                // The blended value becomes a flag at 0.5, e.g. two tracks of weight 0.5 giving 1
                // and 0 sum to 0.5, which enables.
                m_PickingEnabled = value[ 0 ] >= 0.5f;
                break;
            case AnimationTrack.VISIBILITY:
                m_RenderingEnabled = value[ 0 ] >= 0.5f;
                break;
            }
        }

        // Animation targets of a version 2 file: keyframe sequences that drive properties of objects under this node.
        public void ReserveAnimationTargets( int count )
        {
            if( m_AnimationGroup == null )
                m_AnimationGroup = new AnimationGroup();
            // Only reserves room; no target is added.
            m_AnimationGroup.GetTargets().Capacity = count;
        }

        public void AddAnimationTarget( Object3D target, int property, KeyframeSequence keyframeSequence )
        {
            if( m_AnimationGroup == null )
                m_AnimationGroup = new AnimationGroup();
            m_AnimationGroup.AddTarget( target, property, keyframeSequence );
        }

        public bool HasAnimationGroup()
        {
            return m_AnimationGroup != null;
        }

        public AnimationGroup GetAnimationGroup()
        {
            return m_AnimationGroup;
        }

        /// <summary>
        /// Drops every target; the next AddAnimationTarget starts a new empty group.
        /// </summary>
        public void RemoveAnimationGroup()
        {
            m_AnimationGroup = null;
        }

        private Node m_Parent;
        private bool m_RenderingEnabled;
        private bool m_PickingEnabled;
        private float m_AlphaFactor;
        private int m_Scope;
        private Transform m_WorldTransform = new Transform();
        private AnimationGroup m_AnimationGroup;
    }
}
