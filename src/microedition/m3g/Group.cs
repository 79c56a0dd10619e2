using System;
using System.Collections.Generic;

namespace microedition.m3g
{
    public class Group : Node
    {
        public new const int M3G_UNIQUE_CLASS_ID = 9;

        public Group()
        {
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public static new Group m3g_cast( Object3D obj )
        {
            return obj as Group;
        }

        // A node has one parent: adding it here takes it from its old group.
        public void AddChild( Node child )
        {
            // Null and the group itself are ignored.
            if( child == null || child == this )
                return;
            // A child that is already here is removed and added again, so it moves to the end
            // rather than appearing twice. A parent that is not a Group is not detached.
            Group oldParent = child.GetParent() as Group;
            if( oldParent != null )
                oldParent.RemoveChild( child );
            m_Children.Add( child );
            child.SetParent( this );
        }

        public void RemoveChild( Node child )
        {
            // The parent is cleared only when the node really was a child.
            if( m_Children.Remove( child ) )
                child.SetParent( null );
        }

        public Node GetChild( int index )
        {
            // An index out of range throws.
            return m_Children[ index ];
        }

        public int GetChildCount()
        {
            return m_Children.Count;
        }

        public override void Destructor()
        {
            // The whole subtree is destroyed. The list is cleared after the loop, because changing
            // it inside foreach would throw.
            foreach( Node child in m_Children )
            {
                child.Destructor();
            }
            m_Children.Clear();

            base.Destructor();
        }

        // The children are duplicated with the group.
        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Group group = (Group)ret;
            foreach( Node child in m_Children )
            {
                // AddChild makes the new group the parent of each duplicated child.
                group.AddChild( (Node)child.Duplicate() );
            }
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            foreach( Node child in m_Children )
            {
                finder.Find( child );
            }
        }

        protected override int AnimateReferences( int time )
        {
            if( !IsAnimateEnabled() )
                return 0;

            int ret = AnimateReferencesObject3D( time );
            foreach( Node child in m_Children )
            {
                // The result is the smallest value returned by the group and its children.
                ret = Math.Min( child.Animate( time ), ret );
            }
            return ret;
        }

        private List<Node> m_Children = new List<Node>();
    }
}
