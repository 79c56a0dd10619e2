using System;
using System.Collections.Generic;
using cynovik.serialization;

using transformm = cynovik.componentsold.transforms;
using microedition.m3g;

namespace cynovik.componentsold.transforms
{
    /// <summary>
    /// Builds a local matrix from position, rotation and scale, and a world matrix from the nearest
    /// ancestor transform times the local one. Both are cached behind dirty flags that the setters
    /// raise.
    /// </summary>
    public class TransformComponent : Component
    {
        #region Static Fields and Members

        /// <summary>
        /// Gets the type definition for the TransformComponent class.
        /// </summary>
        /// <returns>The component type definition for Transform</returns>
        public static ComponentType Type() { return myComponentType; }

        public override ComponentType GetType()
        {
            return Type();
        }

        /// <summary>
        /// Updates the cached parent transform.
        /// </summary>
        private void UpdateCachedParentTransform()
        {
            m_CachedParentTransform = null;

            if ( !m_WorldSpace )
            {
                // Ancestors without a TransformComponent are skipped, so the nearest one up the
                // chain becomes the parent. In world space no parent is kept, so the world matrix
                // equals the local one.
                for ( Actor parentActor = GetActor().GetParent(); parentActor != null; parentActor = parentActor.GetParent() )
                {
                    TransformComponent parentTransform = parentActor.GetComponent<TransformComponent>( Type() );

                    if ( parentTransform != null )
                    {
                        m_CachedParentTransform = parentTransform;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the TransformComponent class.
        /// </summary>
        public TransformComponent()
        {
            // Dirty flags
            m_CachedParentTransform = null;
            // Filled only by OnActorParentChanged. It is used only to pass world-matrix
            // invalidation down to dependents.
            m_Children = new List<TransformComponent>();
            m_WorldSpace = false;
            m_Node = null;
            // The world matrix starts dirty so the first read computes it. The local matrix starts
            // clean because identity already matches position 0, scale 1 and the identity
            // rotation.
            m_WorldTransformDirty = true;
            m_LocalTransformDirty = false;
            m_LocalTransformSetManually = false;

            // Construct to identity transform
            m_LocalPosition = new Vectormath.Aos.Vector3( 0.0f );
            m_LocalScale = new Vectormath.Aos.Vector3( 1.0f );
            m_LocalRotation = Vectormath.Aos.Quat.identity();

            m_LocalTransform = Vectormath.Aos.Matrix4.identity();
            m_WorldTransform = Vectormath.Aos.Matrix4.identity();
        }

        /// <summary>
        /// Initializes a new instance of the TransformComponent class.
        /// </summary>
        public TransformComponent(Group group)
        {
            // Dirty flags
            m_CachedParentTransform = null;
            m_Children = new List<TransformComponent>();
            m_WorldSpace = false;
            m_Node = group;
            m_WorldTransformDirty = true;
            m_LocalTransformDirty = false;
            m_LocalTransformSetManually = false;

            // Construct to identity transform
            m_LocalPosition = new Vectormath.Aos.Vector3(0.0f);
            m_LocalScale = new Vectormath.Aos.Vector3(1.0f);
            m_LocalRotation = Vectormath.Aos.Quat.identity();

            m_LocalTransform = Vectormath.Aos.Matrix4.identity();
            m_WorldTransform = Vectormath.Aos.Matrix4.identity();
        }

        public override void Destructor()
        {
            if ( m_Node != null )
            {
                m_Node.Destructor();
            }

            m_Node = null;

            base.Destructor();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// A component factory method to create a TransformComponent.
        /// </summary>
        /// <returns>A pointer to the created component</returns>
        public static Component Create()
        {
            return new TransformComponent();
        }

        /// <summary>
        /// Deserializes the TransformComponent from a serialized object.
        /// </summary>
        /// <param name="component">The component under construction.</param>
        /// <param name="object_">The serialized component data</param>
        /// <param name="sceneDeserializer">The scene deserializer</param>
        public static void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer )
        {
            TransformComponent position = (component as TransformComponent);
            position.LoadData( (ISceneLookup)sceneDeserializer, object_ );
        }

        /// <summary>
        /// Method bound to the component type definition and used to create the component from the registry.
        /// </summary>
        internal static ComponentType myComponentType = new ComponentType( "TransformComponent", Component.Type(), TransformComponent.Create, TransformComponent.Deserialize );
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets this transform at the given data store.
        /// </summary>
        /// <param name="data">The transform data store to reset on.</param>
        public void ResetFromResettableComponent( ref ResettableComponent.TransformComponentDataStore data )
        {
            SetLocalPosition( data.m_Position );
            SetLocalRotation( data.m_Rotation );
            SetLocalScale( data.m_Scale );

            // Resetting always returns to parent-relative space, and the cached parent has to be
            // found again.
            if ( m_WorldSpace )
            {
                m_WorldSpace = false;
                UpdateCachedParentTransform();
            }

            // Forces a recompute even when the setters returned early in manual mode. This
            // assignment does not reach the children.
            m_WorldTransformDirty = true;
        }

        /// <summary>
        /// Sets the space for this transform. Currently either world or relative to parent.
        /// </summary>
        /// <param name="worldSpace">Flag indicating if position should be in world space, false indicates relative to the parent</param>
        public void SetWorldSpace( bool worldSpace )
        {
            SetWorldSpace( worldSpace, false );
        }
        
        /// <summary>
        /// Sets the space for this transform. Currently either world or relative to parent.
        /// </summary>
        /// <param name="worldSpace">Flag indicating if position should be in world space, false indicates relative to the parent</param>
        /// <param name="copyWorldPositionAndRotation">Flag indicating whether to copy the world position and rotation over</param>
        public void SetWorldSpace( bool worldSpace, bool copyWorldPositionAndRotation )
        {
            // Copying must happen before the space flag changes, because the world matrix read
            // here still uses the old space and parent. Scale is not copied.
            if (copyWorldPositionAndRotation)
            {
                m_LocalPosition = GetWorldTransform().getTranslation();
                m_LocalRotation = new Vectormath.Aos.Quat(GetWorldTransform().getUpper3x3());
                InvalidateLocalTransform();
            }

            m_WorldSpace = worldSpace;
            UpdateCachedParentTransform();
            InvalidateWorldTransform();
        }

        /// <summary>
        /// Obtains the coordinate space currently in use.
        /// </summary>
        /// <returns>The current coordinate space</returns>
        public bool GetWorldSpace()
        {
            return m_WorldSpace;
        }

        public Node GetNode()
        {
            return m_Node;
        }

        /// <summary>
        /// Sets the local position of this component. If local transform is set manually then 
        /// it should not be part of any actors on a scene, and we will override the given transform
        /// with a manually set local one.
        /// </summary>
        /// <param name="localPosition">The new local position</param>
        public void SetLocalPosition( Vectormath.Aos.Vector3 localPosition )
        {
            // In manual mode only the translation column of the manual matrix changes. The
            // rotation and scale setters are ignored in this mode.
            if (m_LocalTransformSetManually)
            {
                m_LocalTransform.setTranslation(localPosition);
                InvalidateWorldTransform();
                return;
            }

            m_LocalPosition = localPosition;
            InvalidateLocalTransform();
        }

        /// <summary>
        /// Gets the local coordinate position.
        /// </summary>
        /// <returns>The local position</returns>
        public Vectormath.Aos.Vector3 GetLocalPosition()
        {
            if ( m_LocalTransformSetManually ) 
            {
                return m_LocalTransform.getTranslation();
            }

            return m_LocalPosition;
        }

        /// <summary>
        /// Gets the world coordinate position.
        /// </summary>
        /// <returns>The world position</returns>
        public Vectormath.Aos.Vector3 GetWorldPosition()
        {
            if ( m_WorldTransformDirty )
            {
                UpdateWorldTransform();
            }

            return m_WorldTransform.getTranslation();
        }

        /// <summary>
        /// Sets the local rotation of this component.
        /// </summary>
        /// <param name="localRotation">The new local rotation</param>
        public void SetLocalRotation( Vectormath.Aos.Quat localRotation )
        {
            if (m_LocalTransformSetManually)
            {
                return;
            }

            m_LocalRotation = localRotation;
            InvalidateLocalTransform();
        }

        /// <summary>
        /// Gets the local coordinate rotation.
        /// </summary>
        /// <returns>The local rotation</returns>
        public Vectormath.Aos.Quat GetLocalRotation()
        {
            // Returns the stored quaternion even in manual mode, so it may not match the manual
            // matrix.
            return m_LocalRotation;
        }

        /// <summary>
        /// Sets the scale of this component.
        /// </summary>
        /// <param name="localScale">The new local scale</param>
        public void SetLocalScale( Vectormath.Aos.Vector3 localScale )
        {
            if (m_LocalTransformSetManually)
            {
                return;
            }

            m_LocalScale = localScale;
            InvalidateLocalTransform();
        }

        public Vectormath.Aos.Vector3 GetLocalScale()
        {
            // Scale is not tracked in manual mode, so a default-constructed vector is returned
            // instead of the scale in the matrix.
            if (m_LocalTransformSetManually)
            {
                // Error!
                return new Vectormath.Aos.Vector3();
            }

            return m_LocalScale;
        }

        /// <summary>
        /// Sets the local transform, this bypasses the normal mechanism of producing a local transform from a distinct
        /// scale, position and rotation. Both componont based transformations and manual tranformations can co-exist.         
        /// </summary>
        /// <param name="transform">The new local transform</param>
        public void SetLocalTransform( Vectormath.Aos.Matrix4 transform )
        {
            m_LocalTransform = transform;
            m_LocalTransformSetManually = true;
            InvalidateWorldTransform();
        }

        /// <summary>
        /// Reset the manual transform, we will cease to base our calculations on the manually set local transform and
        /// revert back to the default.
        /// </summary>
        public void ResetManualTransform()
        {
            // The local matrix is rebuilt from the stored position, rotation and scale. A
            // translation written while in manual mode is lost.
            m_LocalTransformSetManually = false;
            InvalidateLocalTransform();
        }

        /// <summary>
        /// Gets the local transform matrix.
        /// </summary>
        /// <returns>The local transform matrix</returns>
        public Vectormath.Aos.Matrix4 GetLocalTransform()
        {
            if ( m_LocalTransformDirty )
            {
                UpdateLocalTransform();
            }

            return m_LocalTransform;
        }

        /// <summary>
        /// Gets the world transform matrix.
        /// </summary>
        /// <returns>The world transform matrix</returns>
        public Vectormath.Aos.Matrix4 GetWorldTransform()
        {
            if ( m_WorldTransformDirty )
            {
                UpdateWorldTransform();
            }

            return m_WorldTransform;
        }

        /// <summary>
        /// Writes the cache directly. It neither clears the dirty flag nor invalidates the
        /// children, so a pending recompute overwrites this value.
        /// </summary>
        public void SetWorldTransform(Vectormath.Aos.Matrix4 m )
        {
            m_WorldTransform = m;
        }

        /// <summary>
        /// Transforms position from local space to world space.
        /// </summary>
        /// <param name="point">A point in local space</param>
        /// <returns>The point transformed by the world transformation matrix</returns>
        public Vectormath.Aos.Vector3 TransformPoint( Vectormath.Aos.Vector3 point )
        {
            // w = 1 so the translation applies. TransformDirection below drops it.
            Vectormath.Aos.Vector4 point4 = new Vectormath.Aos.Vector4( point.mX, point.mY, point.mZ, 1.0f );
            point4 = GetWorldTransform() * point4;
            return new Vectormath.Aos.Vector3( point4.mX, point4.mY, point4.mZ );
        }

        /// <summary>
        /// Transforms direction from local space to world space.
        /// </summary>
        /// <param name="direction">A direction in local space</param>
        /// <returns>The direction transformed by the world transformation matrix</returns>
        public Vectormath.Aos.Vector3 TransformDirection( Vectormath.Aos.Vector3 direction )
        {
            // The upper 3x3 carries both rotation and scale, so the result is scaled as well as
            // rotated.
            return GetWorldTransform().getUpper3x3() * direction;
        }

        /// <summary>
        /// Transforms position from world space to local space.
        /// </summary>
        /// <param name="point">A point in world space</param>
        /// <returns>The point transformed by the inverse world transformation matrix</returns>
        public Vectormath.Aos.Vector3 InverseTransformPoint( Vectormath.Aos.Vector3 point)
        {
            Vectormath.Aos.Vector4 point4 = new Vectormath.Aos.Vector4( point.mX, point.mY, point.mZ, 1.0f);
            // Inverts the full matrix on every call.
            point4 = Vectormath.Aos.Matrix4.inverse( GetWorldTransform() ) * point4;
            return new Vectormath.Aos.Vector3(point4.mX, point4.mY, point4.mZ);
        }

        /// <summary>
        /// Transforms direction from world space to local space.
        /// </summary>
        /// <param name="direction">A direction in world space</param>
        /// <returns>The direction transformed by the inverse world transformation matrix</returns>
        public Vectormath.Aos.Vector3 InverseTransformDirection( Vectormath.Aos.Vector3 direction )
        {
            // The conjugate undoes only the rotation. Any scale in the world matrix is not undone,
            // unlike InverseTransformPoint.
            return Vectormath.Aos.Quat.rotate( Vectormath.Aos.Quat.conj( new Vectormath.Aos.Quat( GetWorldTransform().getUpper3x3() ) ), direction );
        }

        /// <summary>
        /// Calculates the relative transform from this transform component to another.
        /// </summary>
        /// <param name="transform">The transform to calculate relative to</param>
        /// <returns>The relative transformation matrix</returns>
        public Vectormath.Aos.Matrix4 CalculateRelativeTransformTo( Vectormath.Aos.Matrix4 transform )
        {
            Vectormath.Aos.Matrix4 inverse = Vectormath.Aos.Matrix4.inverse( GetWorldTransform() );
            // Expresses the given matrix relative to this component's world frame.
            return inverse * transform;
        }

        /// <summary>
        /// Overrides the node backing this transform component..
        /// </summary>
        public void OverrideNode( Node node )
        {
            m_Node = node;
        }
        #endregion

        #region Code Callbacks
        /// <summary>
        /// Message relayed from actor that our actor has been added to a certain object.
        /// </summary>
        /// <param name="scene">The scene this actor associated with this component has been added to</param>
        public override void OnActorAddedToScene( Scene scene )
        {
            base.OnActorAddedToScene( scene );
            UpdateCachedParentTransform();
        }

        /// <summary>
        /// Message relayed from actor that our actor's parent has been changed.
        /// </summary>
        public override void OnActorParentChanged()
        {
            base.OnActorParentChanged();

            // Leave the old parent's list first. Otherwise the old parent would keep invalidating
            // this transform.
            if ( m_CachedParentTransform != null )
            {
                List<TransformComponent> sibling = m_CachedParentTransform.m_Children;

                if ( sibling.Contains( this ) )
                {
                    sibling.Remove(this);
                }
            }

            UpdateCachedParentTransform();

            if (m_CachedParentTransform != null)
            {
                m_CachedParentTransform.m_Children.Add(this);
            }

            // A new parent gives a new world matrix, even when the local values are unchanged.
            InvalidateWorldTransform();
        }

        /// <summary>
        /// Informs us that a required component is being added to an acor.
        /// </summary>
        /// <param name="actor">The actor being worked on</param>
        public override void AddRequiredComponents( Actor actor )
        {
            base.AddRequiredComponents( actor );
        }

        /// <summary>
        /// Gets the child transforms that are invalidated if our world transform changes.
        /// </summary>
        /// <returns>List of child transform components</returns>
        public List<TransformComponent> GetChildren()
        {
            return m_Children;
        }

        #endregion
        #region Serialization

        public override void LoadData(ISceneLookup lookup, serialization.Object object_)
        {
            serialization.Object lTranslation = object_.GetObject("LocalTranslation");

            serialization.Object lRotation = object_.GetObject("LocalRotation");

            serialization.Object lScale = object_.GetObject("LocalScale");

            float yaw = lRotation.GetFloat("yaw");
            float pitch = lRotation.GetFloat("pitch");
            float roll = lRotation.GetFloat("roll");
            

            // Angles are stored in degrees and converted here. For example, yaw 90 becomes π/2 ≈
            // 1.5708.
            Vectormath.Aos.Quat rot = math.math.eulerRotation(math.math.radians(yaw), math.math.radians(pitch), math.math.radians(roll));
           
            // This goes through the setters, so in manual mode only the translation takes effect.
            SetLocalPosition(new Vectormath.Aos.Vector3(lTranslation.GetFloat("x"), lTranslation.GetFloat("y"), lTranslation.GetFloat("z")));

            SetLocalRotation(rot);

            SetLocalScale(new Vectormath.Aos.Vector3(lScale.GetFloat("x"), lScale.GetFloat("y"), lScale.GetFloat("z")));

            if (m_WorldSpace)
            {
                m_WorldSpace = false;
                UpdateCachedParentTransform();
            }

            m_WorldTransformDirty = true;

        }

        public override int GetDeserializePriority()
        {
            return -5;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Invalidates the world transform of this component.
        /// </summary>
        private void InvalidateWorldTransform()
        {
            // Stops at an already-dirty transform. This keeps invalidation cheap, but relies on
            // every dirty transform's children already being dirty.
            if ( m_WorldTransformDirty )
            {
                return;
            }

            m_WorldTransformDirty = true;

            InvalidateChildrenWorldTransforms();
        }

        /// <summary>
        /// Updates the world transform.
        /// </summary>
        private void UpdateWorldTransform()
        {
            Vectormath.Aos.Matrix4 local = GetLocalTransform();

            // With no ancestor transform, or in world space, the local matrix is used as the world
            // matrix.
            if ( m_WorldSpace || m_CachedParentTransform == null )
            {
                m_WorldTransform = local;
            }
            else
            {
                // Resolves the parent first, recursively up the chain. The local matrix is applied
                // to points before the parent's.
                m_WorldTransform = m_CachedParentTransform.GetWorldTransform() * local;
            }

            m_WorldTransformDirty = false;
        }

        /// <summary>
        /// Invalidates the local transform of this component.
        /// </summary>
        private void InvalidateLocalTransform()
        {
            m_LocalTransformDirty = true;
            InvalidateWorldTransform();
        }

        /// <summary>
        /// Updates the local transform.
        /// </summary>
        private void UpdateLocalTransform()
        {
            if ( m_LocalTransformDirty )
            {
                // Update local transform.
                m_LocalTransform = new Vectormath.Aos.Matrix4( m_LocalRotation, m_LocalPosition );
                // Scale is appended on the right, so it applies before rotation and translation.
                // For example, with scale 2, position (1,0,0) and no rotation, the point (1,0,0)
                // maps to (3,0,0).
                m_LocalTransform = Vectormath.Aos.Matrix4.appendScale( m_LocalTransform, m_LocalScale );

                m_LocalTransformDirty = false;
            }
        }

        /// <summary>
        /// Invalidates the cached world transform of all children.
        /// </summary>
        private void InvalidateChildrenWorldTransforms()
        {
            // Recurses through the whole descendant tree.
            foreach ( TransformComponent act in m_Children )
            {
                act.InvalidateWorldTransform();
            }
        }
        #endregion

        #region Private Fields
        private TransformComponent m_CachedParentTransform;
        private List<TransformComponent> m_Children;

        private bool m_WorldSpace;

        private Node m_Node;

        private bool m_WorldTransformDirty;
        private bool m_LocalTransformDirty;
        private bool m_LocalTransformSetManually;

        private Vectormath.Aos.Vector3 m_LocalPosition;
        private Vectormath.Aos.Vector3 m_LocalScale;
        private Vectormath.Aos.Quat m_LocalRotation;

        private Vectormath.Aos.Matrix4 m_LocalTransform;
        private Vectormath.Aos.Matrix4 m_WorldTransform;
        #endregion
    }
}
