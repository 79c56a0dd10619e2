/*
 * Adds a hemisphere environment map to a car's meshes and keeps it lined up with the camera. The
 * constructor uses each mesh's normals as texture coordinates on unit 1 and gives every submesh a
 * duplicated appearance carrying a private copy of the map. Update then rebuilds the map's texture
 * transform each frame from the actor's world transform and the inverse of the camera's
 * pre-horizon-tilt transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cynovik.componentsold;
using Component = cynovik.componentsold.Component;

namespace sydaro.car
{
    public class HemisphereMapComponent : general.components.UpdateComponent
    {
        private static ComponentType result = new ComponentType("HemisphereMapComponent", general.components.UpdateComponent.Type());


        //!< inherited from Component
        override public ComponentType GetType(){return Type();}
        static public ComponentType Type(){return result;}
        
        public HemisphereMapComponent()
            :base() 
        {
        }
        /// <summary>
        /// Without an environment map, nothing is set up and Update leaves everything untouched.
        /// </summary>
        public HemisphereMapComponent(List<microedition.m3g.Mesh> meshes, microedition.m3g.Texture2D environmentMap, sydaro.cameras.CameraControllerManager cameraControllerManager)
            : base() 
        {
            m_CameraControllerManager = cameraControllerManager;
            m_UseWorldTransform = true;
            if(environmentMap == null) {
                return;
            }

            // A private copy, so setting its transform each frame doesn't move the map on other
            // cars.
            m_HemisphereMap = environmentMap.Duplicate() as microedition.m3g.Texture2D;
            
            foreach(microedition.m3g.Mesh mesh in meshes)
            {
                // only enable environment maps when we have normal we can use as tex coordinates
                microedition.m3g.VertexArray normals = mesh.GetVertexBuffer().GetNormals();
                if(normals == null)
                {
                    // Leaves the constructor at the first unsuitable mesh: earlier meshes are
                    // already textured, and later ones are never visited.
                    return;
                }

                if(normals.GetComponentType() != 1 || normals.GetComponentCount() != 3)
                {
                    // we expect 8bit tuples of 3 components
                    return;
                }

                // generate tex coords for texture unit 1
                float scale = 1.0f/127.5f;
                // A scale of 1/127.5 maps signed byte normals in -127..127 to about -1..1, and
                // zero bias keeps 0 at the centre.
                float[] bias = new float[]{0, 0, 0};
                // Texture coordinates already on unit 1 are kept.
                if(mesh.GetVertexBuffer().GetTexCoords(1) == null)
                {
                    mesh.GetVertexBuffer().SetTexCoords(1, normals, scale, bias);
                }

                for (int i=0; i< mesh.GetSubmeshCount(); i++)
                {
                    // Each appearance is duplicated before texturing, so other meshes sharing the
                    // original don't gain the map; submeshes without an appearance are skipped.
                    microedition.m3g.Appearance orig = mesh.GetAppearance(i);
                    if(orig != null)
                    {
                        microedition.m3g.Appearance appear = orig.Duplicate() as microedition.m3g.Appearance;
                        appear.SetTexture(1, m_HemisphereMap);
                        mesh.SetAppearance(i, appear);
                    }
                }

            }
        }

        override public void Update(cynovik.Timestep timestep)
        {
            if(m_CameraControllerManager != null)
            {
                Vectormath.Aos.Matrix4 prehorizontiltTrans = m_CameraControllerManager.GetPreHorizonTiltTransformComponent().GetLocalTransform();

                cynovik.componentsold.transforms.TransformComponent transformComp = GetActorUnsafe().GetTransformComponent();
                if(m_HemisphereMap != null && transformComp != null)
                {
                    // With m_UseWorldTransform off, only the camera's rotation drives the map.
                    Vectormath.Aos.Matrix4 hemispheretrans = m_UseWorldTransform ? transformComp.GetWorldTransform() : Vectormath.Aos.Matrix4.identity();
                    TransformHemisphereMap(ref hemispheretrans, Vectormath.Aos.Matrix4.inverse(prehorizontiltTrans));
                    m_HemisphereMap.SetTransformTo(hemispheretrans);
                }
            }
        }

        public void SetUseWorldTransform(bool useWorldTransform){
            m_UseWorldTransform = useWorldTransform;
        }

        /// <summary>
        /// Turns the combined transform into a texture matrix. Columns are halved, row 2 (the z
        /// output) is copied into row 1 and then zeroed, and both u and v get 0.5 added. So u = 0.5
        /// * x + 0.5 and v = 0.5 * z + 0.5 of the rotated normal, which maps -1..1 onto 0..1.
        /// </summary>
        private void TransformHemisphereMap(ref Vectormath.Aos.Matrix4 hemispheretrans, Vectormath.Aos.Matrix4 cameraTransform)
        {
            local.SetMatrix(hemispheretrans * cameraTransform);

            // project normals into texture space
            local.PostScale(0.5f, 0.5f, 0.5f);
	        local.Get(ref mat);
            // The Transform array is row-major, so indices 4..6 are row 1 and 8..10 are row 2.
            mat[4] = mat[8];
            mat[5] = mat[9];
            mat[6] = mat[10];
            
            mat[8] = mat[9] = mat[10] = 0.0f;

            // project texture coordinate back onto sphere
            mat[3] = 0.5f;
            // The 0.5 offsets move the halved -0.5..0.5 range to 0..1, centred on the texture.
            mat[7] = 0.5f;
            mat[11] = 0.0f;
            local.Set(mat);

            hemispheretrans = local.GetMatrix();
        }

        private microedition.m3g.Texture2D m_HemisphereMap;
        private sydaro.cameras.CameraControllerManager m_CameraControllerManager;
        private bool m_UseWorldTransform;

        // statics

        static microedition.m3g.Transform local = new microedition.m3g.Transform();
        /// <summary>
        /// local and mat are static scratch space shared by every instance, so
        /// TransformHemisphereMap must not run on two threads at once.
        /// </summary>
        static float[] mat = new float[16];

    }
}
