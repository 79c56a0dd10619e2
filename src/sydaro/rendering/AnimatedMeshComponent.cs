/*
 * Component that owns a private copy of a mesh group and an animation player, both set up from
 * scene data. LoadData duplicates the mesh asset, copies its animation tracks, wraps the copy in a
 * new Group and binds the player to it. The group joins the race layer's 3D world when the actor
 * enters a scene, or on a later Update if no race layer existed then. Each Update shows or hides
 * the group by the actor's enabled state and moves it to the actor's world transform; the
 * animation advances only while the actor is enabled.
 */
using cynovik.componentsold;
using cynovik.math;
using cynovik.serialization;
using microedition.m3g;
using Vectormath.Aos;
using general.components;
using general.math;
using sydaro.layers;
using cynovik.componentsold.transforms;
using cynovik.app;

namespace sydaro.rendering
{
	/// <summary>
	/// This component controls an animated model (a mesh with animation tracks)
	/// Because the animation tracks point back to the original mesh, the mesh needs to be part of the component
	/// </summary>
	public class AnimatedMeshComponent : UpdateComponent
	{
		/// <summary>
		/// The non-duplicated argument constructor, hidden because we shouldn't ever use it
		/// </summary>
		private AnimatedMeshComponent(AnimatedMeshComponent param)
		{
		}
		
		/// <summary>
		/// Default constructor, initializes all memory to default
		/// </summary>
		public AnimatedMeshComponent () : base("AnimationComponent")
		{
            m_AnimationFile = null;
            m_MeshFile      = null;
            m_AnimationPlayer = new AnimPlayer3D();
            m_Group = null;
            // Starting false makes Update keep trying to attach the group until a race layer
            // exists.
            m_AddedToScene = false;
		}
		
		/// <summary>
		/// Destructor, frees any allocated resources
		/// </summary>
		public override void Destructor()
		{
            // The group is destroyed and released before the base destructor runs.
            if (m_Group != null)
            {
                m_Group.Destructor();
            }
            m_Group = null;
			// Call base destructor last
			base.Destructor();
		}

        /// <summary>
        /// Returns the shared descriptor built in the static field below.
        /// </summary>
        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new AnimatedMeshComponent();
        }

        /// <summary>
        /// Must run before Update, which dereferences m_Group. The mesh asset must exist and be a
        /// Group, since the as-cast result is used without a check.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            m_AnimationFile = object_.GetString("AnimationFile", null);
            m_MeshFile      = object_.GetString("MeshFile", null);

            m_Group = new Group();

            Group meshCopy = lookup.GetAssetCollection().GetM3GObject(m_MeshFile, "") as Group;
            // The duplicate, not the shared asset, gets its tracks copied and goes into this
            // component's group, so each component animates its own instance.
            meshCopy = meshCopy.Duplicate() as Group;

            Model.DuplicateAnimationTracks(meshCopy);
            m_Group.AddChild(meshCopy);

            // With no animation file the player never receives a node, but the mesh is still added
            // to the group.
            if (m_AnimationFile != null && m_AnimationFile.Length > 0)
            {
                AnimData3D animationData = AnimData3D.GetAnimData3D(m_AnimationFile);
                m_AnimationPlayer.SetNode(meshCopy, animationData);
            }
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            // Attaches only when the application currently has a race layer; otherwise the flag
            // stays false and Update retries.
            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            if (raceLayer != null)
            {
                m_AddedToScene = true;
                raceLayer.GetM3GWorld().AddChild(m_Group);
            }
        }

        public override void Update( cynovik.Timestep timestep )
        {
            if (GetActorUnsafe().IsEnabled())
            {
                if (!m_AddedToScene)
                {
                    //we missed it the first time, try again
                    RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
                    if (raceLayer != null)
                    {
                        m_AddedToScene = true;
                        raceLayer.GetM3GWorld().AddChild(m_Group);
                    }
                }

                // The transform is applied in both branches, so a hidden group still follows the
                // actor.
                m_Group.SetRenderingEnable(true);
                m_Group.SetTransformTo(GetActorUnsafe().GetTransformComponent().GetWorldTransform());				
                // Advances the animation by the step's elapsed milliseconds.
                GetAnimPlayer().UpdateAnim( timestep.GetMilliseconds() );
            }
            else
            {
                m_Group.SetRenderingEnable(false);
                m_Group.SetTransformTo(GetActorUnsafe().GetTransformComponent().GetWorldTransform());               
            }
        }



        public AnimPlayer3D GetAnimPlayer()
        {
            return m_AnimationPlayer;
        }

        public Group GetMesh()
        {
            return m_Group;
        }

        /// <summary>
        /// Handed to the ComponentType below as this type's loader; the scene deserializer is cast
        /// to ISceneLookup for asset and component lookup.
        /// </summary>
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            AnimatedMeshComponent obj = (AnimatedMeshComponent)component;
            obj.LoadData((ISceneLookup)sceneDeserializer, object_);
        }

        /// <summary>
        /// Update reads the actor's transform component, so requiring a TransformComponent here
        /// lets that lookup find one.
        /// </summary>
        public override void AddRequiredComponents( Actor actor )
		{
			base.AddRequiredComponents(actor);
			// Mesh and transform are dependent. Add a mesh, add a transform.
			actor.AddRequiredComponent<TransformComponent>(TransformComponent.Type());
		}

        private string m_AnimationFile;
        private string m_MeshFile;
        private AnimPlayer3D m_AnimationPlayer;
        private Group m_Group;
        private bool m_AddedToScene;
        /// <summary>
        /// Descriptor whose parent is UpdateComponent.Type(), with Create as factory and
        /// Deserialize as loader; Type and GetType both return it.
        /// </summary>
        static ComponentType result = new ComponentType("AnimatedMeshComponent", UpdateComponent.Type(), Create, Deserialize);
    }
}
