/*
 * Uploads the textures of each Mesh reached during an M3GVisitor walk, through the renderer held
 * since construction. Visit returns continue for every node, so nothing is skipped or aborted.
 */
namespace general.rendering
{
    public class M3GVisitorValidateTexture : M3GVisitor
    {
        private microedition.m3g.Renderer m_Renderer;

        public M3GVisitorValidateTexture( microedition.m3g.Renderer renderer )
        {
            m_Renderer = renderer;
        }

        public override Result Visit( microedition.m3g.Object3D node )
        {
            microedition.m3g.Mesh mesh = microedition.m3g.Mesh.m3g_cast( node );

            if ( mesh != null )
            {
                ImageUtilities.UploadTexturesForMesh( m_Renderer, mesh );
            }

            return Result.RESULT_CONTINUE;
        }
    }
}
