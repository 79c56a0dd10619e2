/*
 * Represents a renderable mesh: one vertex buffer shared by a list of submeshes, each holding an
 * index buffer, an appearance and a visibility flag. A draw cache groups visible, complete
 * submeshes by appearance and concatenates their index buffers, so one appearance is drawn in
 * fewer calls. Submesh list changes mark the cache dirty, and GetDrawCount rebuilds it lazily, so
 * GetDrawCount must come before GetDrawInformation. Commit swaps in committed duplicates of the
 * buffers once and then marks the mesh immutable. Colour is kept as four floats and can be driven
 * by animation property 258.
 */
using System;
using System.Collections.Generic;
using cynovik;

namespace microedition.m3g
{
    public partial class Mesh
    {
        /// <summary>
        /// One draw batch: an appearance and the index buffer to draw with it, either a single
        /// submesh's buffer or a concatenation of several.
        /// </summary>
        public class DrawCacheNode
        {
            public AppearanceBase appearance;
            public IndexBuffer indexBuffer;
        }
    }
    
    public partial class Mesh : Node
    {
        public const int M3G_UNIQUE_CLASS_ID = 14;

        public Mesh()
        {
            m_DrawCacheDirty = true;
            m_DrawCacheEnabled = true;
            m_VertexBuffer = null;
            m_Submeshes = new List<Submesh>();
            m_Mutable = true;
            m_InWorldSpace = false;
        }
        
        public Mesh( int submeshCount, int morphCount )
        {
            m_DrawCacheDirty = true;
            m_DrawCacheEnabled = true;
            m_VertexBuffer = null;
            m_Submeshes = new List<Submesh>();
            m_Mutable = true;
            m_InWorldSpace = false;
            
            SetSubmeshCount( submeshCount );
        }
        
    
        public Mesh( VertexBuffer vertices, ref IndexBuffer[] submeshes, ref Appearance[] appearances )
        {
            m_DrawCacheDirty = true;
            m_DrawCacheEnabled = true;
            m_VertexBuffer = null;
            m_Submeshes = new List<Submesh>();
            m_Mutable = true;
            m_InWorldSpace = false;
            SetVertexBuffer( vertices );
            SetSubmeshCount( submeshes.Length );
            for( int i = 0; i < submeshes.Length; i++ )
            {
                SetIndexBuffer( i, submeshes[ i ] );
            }

            // Appearances are assigned by index, so this array must not be longer than submeshes
            // or SetAppearance indexes past the list. A shorter array leaves later submeshes with
            // the appearance a new Submesh starts with.
            for( int i = 0; i < appearances.Length; i++ )
            {
                SetAppearance( i, appearances[ i ] );
            }
            
        }

        public Mesh( VertexBuffer vertices, ref Submesh[] submeshes )
        {
            m_DrawCacheDirty = true;
            m_DrawCacheEnabled = true;
            m_VertexBuffer = null;
            m_Submeshes = new List<Submesh>();
            m_Mutable = true;
            m_InWorldSpace = false;
            SetVertexBuffer( vertices );
            SetSubmeshCount( submeshes.Length );
            for( int i = 0; i < submeshes.Length; i++ )
            {
                m_Submeshes[ i ] = submeshes[ i ];
            }
        }

        public Mesh( VertexBuffer vertices, IndexBuffer submesh, Appearance appearance )
        {
            m_DrawCacheDirty = true;
            m_DrawCacheEnabled = true;
            m_VertexBuffer = null;
            m_Submeshes = new List<Submesh>();
            m_Mutable = true;
            m_InWorldSpace = false;
            SetVertexBuffer( vertices );
            SetSubmeshCount( 1 );
            SetIndexBuffer( 0, submesh );
            SetAppearance( 0, appearance );
        }


        /// <summary>
        /// Tears down owned resources before the base class: the vertex buffer and every submesh
        /// are destructed, and the list is empty afterwards.
        /// </summary>
        public override void Destructor()
        {
            if( m_VertexBuffer != null )
            {
                m_VertexBuffer.Destructor();
            }
            
            m_VertexBuffer = null;
            
            foreach( Submesh sub in m_Submeshes )
            {
                sub.Destructor();
            }
            
            m_Submeshes.Clear();
            
            base.Destructor();
        }
        
        public void Commit()
        {
            // Runs once: after the buffers are replaced, m_Mutable is false and later calls do
            // nothing. A vertex buffer must be set, since it is duplicated without a null check.
            if( m_Mutable )
            {
                VertexBuffer new_vb = (VertexBuffer)GetVertexBuffer().Duplicate();
                new_vb.Commit();
                SetVertexBuffer( new_vb );
                
                for( int i = 0; i < GetSubmeshCount(); i++ )
                {
                    IndexBuffer new_ib = GetIndexBuffer( i ).CommitDuplicate();
                    
                    SetIndexBuffer( i, new_ib );
                }
                
                m_Mutable = false;
            }
        }
        
        public Appearance GetAppearance( int index )
        {
            // The cast throws InvalidCastException when the submesh holds an AppearanceBase that
            // is not an Appearance, which SetAppearanceBase allows.
            return (Appearance)m_Submeshes[ index ].GetAppearance();
        }
    
        public IndexBuffer GetIndexBuffer( int index )
        {
            return m_Submeshes[ index ].GetIndexBuffer();
        }

        public int GetSubmeshCount()
        {
            return m_Submeshes.Count;
        }
        
        public VertexBuffer GetVertexBuffer()
        {
            return m_VertexBuffer;
        }
        
        /// <summary>
        /// Like SetAppearanceBase, this changes the submesh without touching the dirty flag; only
        /// the submesh list operations below mark the draw cache for rebuild.
        /// </summary>
        public void SetIndexBuffer( int index, IndexBuffer indexBuffer )
        {
            m_Submeshes[ index ].SetIndexBuffer( indexBuffer );
        }
        
        public void SetAppearance( int index, Appearance appearance )
        {
            SetAppearanceBase( index, appearance );
        }
        
        public void SetAppearanceBase( int index, AppearanceBase appearance )
        {
            m_Submeshes[ index ].SetAppearance( appearance );
        }
        
        public bool IsMutable()
        {
            return m_Mutable;
        }
        
        public void SetColor( float r, float g, float b, float a )
        {
            m_MeshExtensions.m_Colour[ 0 ] = r;
            m_MeshExtensions.m_Colour[ 1 ] = g;
            m_MeshExtensions.m_Colour[ 2 ] = b;
            m_MeshExtensions.m_Colour[ 3 ] = a;
        }
        
        public void SetColor( uint argb )
        {
            // Channels are unpacked from bits 16-23 (red), 8-15 (green), 0-7 (blue) and 24-31
            // (alpha) and scaled to 0..1, e.g. 0x80FF0000 gives red 1.0, green 0, blue 0 and alpha
            // 128/255, about 0.502.
            m_MeshExtensions.m_Colour[ 0 ] = ( ( ( argb >> 16 ) & 0xFF ) * ( 1.0f / 255.0f ) );
            m_MeshExtensions.m_Colour[ 1 ] = ( ( ( argb >> 8 ) & 0xFF ) * ( 1.0f / 255.0f ) );
            m_MeshExtensions.m_Colour[ 2 ] = ( ( ( argb ) & 0xFF ) * ( 1.0f / 255.0f ) );
            m_MeshExtensions.m_Colour[ 3 ] = ( ( ( argb >> 24 ) & 0xFF ) * ( 1.0f / 255.0f ) );
        }
        
        public int GetColor()
        {
            // Inverse of the packed setter with truncation, e.g. 0.5 becomes (int)127.5=127, with
            // components assumed to lie in 0..1. An alpha of 128 or more sets the sign bit, so the
            // returned int is negative.
            int argb = ( (int)( m_MeshExtensions.m_Colour[ 0 ] * 255.0f ) << 16 )
            | ( (int)( m_MeshExtensions.m_Colour[ 1 ] * 255.0f ) << 8 )
            | ( (int)( m_MeshExtensions.m_Colour[ 2 ] * 255.0f ) )
            | ( (int)( m_MeshExtensions.m_Colour[ 3 ] * 255.0f ) << 24 );
            
            return argb;
        }
        
        public virtual bool GetUseWorldSpaceTransform()
        {
            return m_InWorldSpace;
        }
        
        public virtual void SetUseWorldSpaceTransform( bool worldspace )
        {
            m_InWorldSpace = worldspace;
        }
        
        public MeshExtensions GetExtensions()
        {
            return m_MeshExtensions;
        }
        
        public void SetVertexBuffer( VertexBuffer vertexBuffer )
        {
            if( !VerifyMutable() )
                return;
                
            m_VertexBuffer = vertexBuffer;
        }
        
        protected override void DuplicateTo( ref Object3D ret )
        {
            // The base copies its own state into ret first. The copy then gets the same submesh
            // count, the same vertex buffer object, a duplicate of every non-null submesh and the
            // same mutability.
            base.DuplicateTo( ref ret );
            
            Mesh mesh = (Mesh)ret;
            mesh.SetSubmeshCount( GetSubmeshCount() );
            VertexBuffer vb = GetVertexBuffer();
            
            if( vb != null )
                mesh.SetVertexBuffer( vb );
            for( int i = 0; i < GetSubmeshCount(); i++ )
            {
                // A null source slot leaves in the copy the fresh placeholder Submesh that
                // SetSubmeshCount created.
                if( m_Submeshes[ i ] != null )
                    mesh.SetSubmesh( i, (Submesh)m_Submeshes[ i ].Duplicate() );
            }
            
            mesh.m_Mutable = IsMutable();
        }
        
        public virtual int GetDrawCount()
        {
            // With the cache on, the count is the number of merged batches, e.g. three visible
            // submeshes where two share appearance A and their buffers concatenate give 2. With
            // the cache off, every submesh slot is counted, drawable or not.
            if( m_DrawCacheEnabled )
            {
                if( m_DrawCacheDirty )
                {
                    RebuildDrawCache();
                }
                
                return m_DrawCache.Count;
            }
            
            return GetSubmeshCount();
        }
        
        public virtual bool GetDrawInformation( int index, ref IndexBuffer ib, ref AppearanceBase app )
        {
            // This path reads m_DrawCache without checking the dirty flag, so index must come from
            // the latest GetDrawCount, and every cached batch counts as visible.
            if( m_DrawCacheEnabled )
            {
                DrawCacheNode node = m_DrawCache[ index ];
                ib = node.indexBuffer;
                app = node.appearance;
                return true;
            }
            else
            {
                Submesh submesh = GetSubmesh( index );
                // If the submesh, its appearance or its index buffer is missing, false is returned
                // and ib and app keep the caller's values. Otherwise both are filled and the
                // submesh's visibility is returned.
                if( ( submesh != null ) && ( submesh.GetAppearance() != null ) && ( submesh.GetIndexBuffer() != null ) )
                {
                    ib = submesh.GetIndexBuffer();
                    app = submesh.GetAppearance();
                    return submesh.GetVisible();
                }
            }
            return false;
        }
        
        public override int GetReferences( ref Object3D[] references )
        {
            // Two passes: call with null to get the count, then with an array of that size to fill
            // it. Entries from o on follow the base's n entries, e.g. base 2 plus three submeshes
            // with one null gives 5: submeshes at 2 and 3, and the vertex buffer at 4 even if
            // null.
            int n = base.GetReferences( ref references );
            
            int o = n;
            for( int i = 0; i < GetSubmeshCount(); i++ )
            {
                Submesh submesh = m_Submeshes[ i ];
                if( submesh != null )
                {
                    n++;
                }
            }
            n++; // m_VertexBuffer
            
            if( references != null )
            {
                for( int i = 0; i < GetSubmeshCount(); i++ )
                {
                    Submesh submesh = m_Submeshes[ i ];
                    if( submesh != null )
                    {
                        references[ o++ ] = submesh;
                    }
                }
                references[ o++ ] = GetVertexBuffer();
            }
            
            return n;
        }
        
        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );
            
            // The vertex buffer is passed to the finder before the submeshes, whether or not one
            // is set.
            finder.Find( GetVertexBuffer() );
            
            for( int i = 0; i < GetSubmeshCount(); i++ )
            {
                Submesh submesh = m_Submeshes[ i ];
                if( submesh != null )
                {
                    finder.Find( submesh );
                }
            }
        }
        
        protected override int AnimateReferences( int time )
        {
            if( !IsAnimateEnabled() )
                return 0;
                
            // The result is the smallest of this object's own value and every non-null submesh's
            // Animate result. When animation is disabled, 0 is returned and no submesh is
            // animated.
            int ret = AnimateReferencesObject3D( time );
            
            for( int i = 0; i < GetSubmeshCount(); i++ )
            {
                Submesh submesh = m_Submeshes[ i ];
                if( submesh != null )
                {
                    ret = Math.Min( submesh.Animate( time ), ret );
                }
            }
            
            return ret;
        }
        
        public override void UpdateAnimationProperty( int property, float[] value )
        {
            base.UpdateAnimationProperty( property, value );
            
            switch( property )
            {
            case 258: // colour
                // Float components are copied unscaled, so value needs at least four entries.
                m_MeshExtensions.m_Colour[ 0 ] = value[ 0 ];
                m_MeshExtensions.m_Colour[ 1 ] = value[ 1 ];
                m_MeshExtensions.m_Colour[ 2 ] = value[ 2 ];
                m_MeshExtensions.m_Colour[ 3 ] = value[ 3 ];
                break;
            }
        }
        
        public override void UpdateAnimationProperty( int property, int[] value )
        {
            base.UpdateAnimationProperty( property, value );
            
            switch( property )
            {
            case 258: // colour
                // Integer components are scaled from 0..255 to 0..1, and a three-entry value sets
                // alpha to 1, e.g. {255, 128, 0} gives 1.0, about 0.502, 0 and alpha 1.0.
                m_MeshExtensions.m_Colour[ 0 ] = value[ 0 ] * ( 1.0f / 255.0f );
                m_MeshExtensions.m_Colour[ 1 ] = value[ 1 ] * ( 1.0f / 255.0f );
                m_MeshExtensions.m_Colour[ 2 ] = value[ 2 ] * ( 1.0f / 255.0f );
                if( value.Length == 4 )
                {
                    m_MeshExtensions.m_Colour[ 3 ] = value[ 3 ] * ( 1.0f / 255.0f );
                }
                else
                {
                    m_MeshExtensions.m_Colour[ 3 ] = 1.0f;
                }
                break;
            }
        }
        
        public List<Submesh> GetSubmeshes()
        {
            // The live list is returned; adding or removing through it does not set the draw cache
            // dirty flag.
            return m_Submeshes;
        }
        
        public void SetSubmeshCount( int count )
        {
            int current = GetSubmeshCount();
            
            // Shrinking removes the tail first, so setting Capacity below the old Count cannot
            // throw, e.g. going from 3 to 1 removes slots 1 and 2. A negative count makes
            // RemoveRange throw.
            if( count < current )
            {
                m_Submeshes.RemoveRange( count, current - count );
                SetDrawCacheDirty( true );
            }
            
            m_Submeshes.Capacity = count;
            // Growing appends new Submesh objects owned by this mesh, e.g. going from 3 to 5 adds
            // slots 3 and 4. An unchanged count leaves the dirty flag alone.
            for( int i = current; i < count; i++ )
            {
                m_Submeshes.Add( new Submesh() );
                m_Submeshes[ i ].m_Mesh = this;
                SetDrawCacheDirty( true );
            }
        }
        
        public void SetSubmesh( int index, Submesh submesh )
        {
            m_Submeshes[ index ] = submesh;
            // Storing null leaves the dirty flag unchanged; a non-null submesh is claimed by this
            // mesh and forces a cache rebuild.
            if( submesh != null )
            {
                submesh.m_Mesh = this;
                SetDrawCacheDirty( true );
            }
        }
        
        public Submesh GetSubmesh( int index )
        {
            return m_Submeshes[ index ];
        }

        public void AddSubmesh( Submesh submesh )
        {
            m_Submeshes.Add( submesh );
            submesh.m_Mesh = this;
            SetDrawCacheDirty( true );
        }
        
        public void RemoveSubmesh( Submesh submesh )
        {
            // List.Remove drops only the first matching entry and does nothing if none matches,
            // but the submesh's owner link is cleared either way.
            m_Submeshes.Remove( submesh );
            submesh.m_Mesh = null;
            SetDrawCacheDirty( true );
        }
        
        public void SetDrawCacheDirty( bool dirty )
        {
            m_DrawCacheDirty = dirty;
        }
        
        public bool GetDrawCacheDirty()
        {
            return m_DrawCacheDirty;
        }
        
        public void RebuildDrawCache()
        {
            // Batches are built greedily in submesh order. Each visible submesh with both an
            // appearance and an index buffer joins the first batch with the same appearance whose
            // buffer ConcatIndexBuffers can extend, or else starts a new batch, e.g. submeshes A,
            // B, A give [A: ib1+ib3, B: ib2].
            m_DrawCache.Clear();
            
            
            m_DrawCacheDirty = false;
            foreach( Submesh sub in m_Submeshes )
            {
                if( ( sub.GetVisible() ) && ( sub.GetAppearance() != null ) && ( sub.GetIndexBuffer() != null ) )
                {
                    AppearanceBase app = sub.GetAppearance();
                    bool found = false;
                    foreach( DrawCacheNode node in m_DrawCache )
                    {
                        if( node.appearance == app )
                        {
                            IndexBuffer newIB = cynovik.m3g.MeshUtil.ConcatIndexBuffers( node.indexBuffer, sub.GetIndexBuffer() );
                            // A null result means the buffers could not be joined, so the search
                            // goes on to later batches with the same appearance and may end in a
                            // new batch.
                            if( newIB != null )
                            {
                                node.indexBuffer = newIB;
                                found = true;
                                break;
                            }
                        }
                    }
                    if( found == false )
                    {
                        DrawCacheNode node = new DrawCacheNode();
                        node.indexBuffer = sub.GetIndexBuffer();
                        node.appearance = sub.GetAppearance();
                        
                        m_DrawCache.Add( node );
                    }
                }
            }
            
        }
        
        public void SetDrawCacheEnabled( bool enabled )
        {
            m_DrawCacheEnabled = enabled;
        }
        
        public bool GetDrawCacheEnabled()
        {
            return m_DrawCacheEnabled;
        }

        private bool VerifyIndex( int index )
        {
            return true;
        }

        private bool VerifyMutable()
        {
            return true;
        }
        
        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }
        
        public static Mesh m3g_cast( Object3D obj )
        {
            int iid = obj.GetM3GUniqueClassID();
            // Matches only objects whose GetM3GUniqueClassID returns exactly 14, and returns null
            // for any other object instead of throwing.
            if( iid == M3G_UNIQUE_CLASS_ID )
            {
                return (Mesh)obj;
            }
            return null;
        }
        
        /// <summary>
        /// True when the submesh list changed since the last RebuildDrawCache. It is set by the
        /// constructors and the submesh list operations, and cleared only by a rebuild.
        /// </summary>
        private bool m_DrawCacheDirty;
        private bool m_DrawCacheEnabled;
        
        private VertexBuffer m_VertexBuffer;
        private List<Submesh> m_Submeshes = new List<Submesh>();
        private List<DrawCacheNode> m_DrawCache = new List<DrawCacheNode>();

        private bool m_Mutable;
        
        private bool m_InWorldSpace;
        
        private MeshExtensions m_MeshExtensions = new MeshExtensions();
    }
}
