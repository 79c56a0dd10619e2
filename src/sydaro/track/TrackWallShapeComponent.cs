/*
 * Track wall collision component. On load it resolves each path in the WallMeshShapes array to a
 * MeshShapeComponent, and when its actor is added to the scene it combines them into a single
 * TriangleMeshShape used for ray tests. That shape is built only if at least one path was listed,
 * and RayTest depends on it.
 */
using System.Collections.Generic;

using cynovik.componentsold;
using cynovik.serialization;

using Vectormath.Aos;

using sydaro.physics;

namespace sydaro.track
{
    public class TrackWallShapeComponent : cynovik.componentsold.Component
    {
        public static ComponentType Type()
        {
            return TrackWallShapeComponent.TrackWallShapeComponentType;
        }
   
        public static Component Create()
        {
            return new TrackWallShapeComponent();
        }
    
        public static void Deserialize(Component component, Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            TrackWallShapeComponent TrackWallShapeComponent = component as TrackWallShapeComponent;
            TrackWallShapeComponent.LoadData(sceneDeserializer, object_);
        }
        
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            Array meshShapePaths = object_.GetArray("WallMeshShapes");
            // Each entry's "path" is looked up as a MeshShapeComponent; any result that isn't one
            // is added to the list as null.
            for (int i = 0; i < meshShapePaths.Size(); i++)
            {
                string path = meshShapePaths.GetObject(i).GetString("path");
                MeshShapeComponent meshShapeComponent = lookup.FindComponent(path, MeshShapeComponent.Type()) as MeshShapeComponent;
                m_MeshShapeComponents.Add(meshShapeComponent);
            }
        }
    
        
        
        public TrackWallShapeComponent()
        {      
            m_MeshShapeComponents = new List<MeshShapeComponent>();
            m_TriangleMeshShape = null;
        }   

        public override ComponentType GetType()
        {
            return TrackWallShapeComponent.TrackWallShapeComponentType;
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            if (m_MeshShapeComponents.Count > 0)
            {
                BuildInternalTriangleMeshShape(m_MeshShapeComponents);
            }
        }

        public bool RayTest(ref RaycastResult result, Vector3 fromPosition, Vector3 direction, float maxDistance)
        {
            // m_TriangleMeshShape stays null until OnActorAddedToScene has built it from a
            // non-empty list.
            return m_TriangleMeshShape.RayTest(ref result, fromPosition, direction, maxDistance);
        }

        private void BuildInternalTriangleMeshShape(List<MeshShapeComponent> meshShapeComponents)
        {
            m_TriangleMeshShape = new TriangleMeshShape(meshShapeComponents);
        }

        private List<MeshShapeComponent> m_MeshShapeComponents;

        private TriangleMeshShape m_TriangleMeshShape;

        
        /// <summary>
        /// Registers the type under the name "WallShapeComponent", with the base Component type as
        /// parent and Create and Deserialize as its factory and loader.
        /// </summary>
        private static ComponentType TrackWallShapeComponentType = new ComponentType("WallShapeComponent", Component.Type(), Create, Deserialize);
        
    }
}
