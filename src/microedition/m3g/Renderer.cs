/*
 * Collects drawable meshes from either a scene-graph of nodes or an actor/component scene into one
 * shared list of SortedRenderNode entries, sorts that list, and draws each entry through abstract
 * back-end methods that derived classes supply. Camera state set by either SetCamera overload is
 * kept in the protected camera fields. The list traversals read those fields for PreRender calls
 * and scope filtering, so a camera should be set before compiling a list. Most public Render entry
 * points clear the shared list before and after use. MergeRenderNode separately flattens one
 * entry's indexed vertices into an accumulating merge buffer with world-space positions and baked
 * colours.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.cameras;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using cynovik.m3g;
using microedition.m3g;
using Vectormath.Aos;

namespace microedition.m3g
{
    public abstract class Renderer {
        protected Camera m_Camera;
        /// <summary>
        /// Bitmask tested against each mesh's scope during graph traversal; a mesh is kept only
        /// when the two share at least one set bit.
        /// </summary>
        protected int m_CameraScope;
        protected Transform m_CameraTransform = new Transform();
        protected Transform m_CameraInverseTransform = new Transform();
        protected Transform m_CameraProjection = new Transform();
        /// <summary>
        /// Scratch transform that Render(World) fills with the active camera's camera-to-world
        /// transform before passing it to SetCamera.
        /// </summary>
        protected Transform m_CameraToWorld = new Transform();
        /// <summary>
        /// Shared list reused by the Render overloads and by CompileRenderableNodeList(Actor); it
        /// is reused rather than reallocated, so callers must clear it between frames.
        /// </summary>
        protected List<SortedRenderNode> m_RenderNodeList = new List<SortedRenderNode>();

        protected cynovik.Orientation m_Orientation;
        protected Matrix4 m_OrientationTransform;
        /// <summary>
        /// Merge target filled by MergeRenderNode; its vertices and m_MergeIndices grow with each
        /// call, and new indices are offset against the current vertex count.
        /// </summary>
        private VBO m_MergeVBO = new VBO();
        private List<short> m_MergeIndices = new List<short>();
        private bool g_debugRenderList = false;
        
        public abstract void GetViewport(ref int x, ref int y, ref int width, ref int height);
        public abstract void SetFog(Fog globalfog);
        public abstract void SetProjectionAndViewTransform(Matrix4 projection, Matrix4 view);
        public abstract void PushModelTransform(Matrix4 transform);
        public abstract void PopModelTransform();
        public abstract void SetViewport(int x, int y, int width, int height);
        public abstract void Clear(Background background);
        public abstract void Bind(cynovik.m3g.IFrameBuffer frameBuffer);
        public abstract void Release();
        public abstract void Render(VertexBuffer vertices, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions);
        public abstract void Render(VertexBuffer vertices, VertexArray skinIndices, VertexArray skinWeights, Transform[] matrixPalette, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions);
        /// <summary>
        /// Convenience overload that forwards with no mesh extensions.
        /// </summary>
        public void Render(VertexBuffer vertices, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor) {
            Render(vertices, primitives, appearance, alphaFactor, null);
        }
        public void Render(VertexBuffer vertices, VertexArray skinIndices, VertexArray skinWeights, Transform[] matrixPalette, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor) {
            Render(vertices, skinIndices, skinWeights, matrixPalette, primitives, appearance, alphaFactor, null);
        }
        public abstract void RenderVBO(VBO vbo, short[] indices, Appearance appearance);
        public virtual void ClearAppearanceCache() {
        }

        /// <summary>
        /// Builds, sorts and draws the subgraph under node in one call; clearing afterwards drops
        /// references to meshes and buffers until the next frame.
        /// </summary>
        public void Render(Node node, Transform transform) {
            m_RenderNodeList.Clear();
            CompileRenderableNodeList(m_RenderNodeList, node, transform, m_CameraScope);
            Render(m_RenderNodeList);
            m_RenderNodeList.Clear();
        }

        /// <summary>
        /// Recursively appends this actor and its descendants to m_RenderNodeList without clearing
        /// it. An invisible group component prunes the whole subtree, but an invisible mesh
        /// component only skips that actor's own mesh, and its children are still visited.
        /// </summary>
        public void CompileRenderableNodeList(Actor actor) {
            if (actor == null) {
                return;
            }

            GroupComponent groupComponent = actor.GetGroupComponent();
            if (groupComponent != null) {
                if (!groupComponent.IsVisible()) {
                    return;
                }
            }

            MeshComponent meshComponent = actor.GetMeshComponent();
            if (meshComponent != null && meshComponent.IsVisible()) {
                // A visible mesh is expected to have a transform component; its world matrix feeds
                // both PreRender and the list entry.
                TransformComponent transform = actor.GetTransformComponent();
                meshComponent.GetMesh().PreRender(m_CameraTransform, m_CameraInverseTransform, transform.GetWorldTransform());
                AddToRenderNodeList(m_RenderNodeList, meshComponent.GetMesh(), transform.GetWorldTransform());
            }

            List<Actor> children = actor.GetChildren();
            foreach (Actor child in children) {
                CompileRenderableNodeList(child);
            }
        }

        /// <summary>
        /// Adds one entry per draw of the mesh, skipping draws for which GetDrawInformation returns
        /// false. Each entry shares the same transform and skinned flag, so a mesh with 3 draws
        /// where one reports false yields 2 entries.
        /// </summary>
        public void AddToRenderNodeList(List<SortedRenderNode> renderNodeList, Mesh mesh, Matrix4 transform) {
            bool skinnedMesh = (mesh is SkinnedMesh);
            int drawCount = mesh.GetDrawCount();
            for (int drawIndex = 0; drawIndex != drawCount; ++drawIndex) {
                AppearanceBase appearance = null;
                IndexBuffer indexBuffer = null;
                if (mesh.GetDrawInformation(drawIndex, ref indexBuffer, ref appearance)) {
                    renderNodeList.Add(new SortedRenderNode(mesh, indexBuffer, appearance, transform, skinnedMesh));
                }
            }
        }

        /// <summary>
        /// Decides whether two appearances produce identical render state so their geometry could
        /// share one draw. The same reference, including both null, is mergeable; exactly one null
        /// is not. Non-null values are cast to Appearance, so other AppearanceBase types throw
        /// InvalidCastException.
        /// </summary>
        public static bool GetAppearancesMergable(AppearanceBase aBase, AppearanceBase bBase) {
            if (aBase == bBase) {
                return true;
            }
            if (aBase == null || bBase == null) {
                return false;
            }
            Appearance a = (Appearance)aBase;
            Appearance b = (Appearance)bBase;
            // Only texture unit 0 is compared, and two different Texture2D objects still match
            // when they wrap the same image reference.
            Texture2D aTex = a.GetTexture(0);
            Texture2D bTex = b.GetTexture(0);
            if (aTex != bTex) {
                if (aTex == null || bTex == null) {
                    return false;
                }
                if (aTex.GetImage() != bTex.GetImage()) {
                    return false;
                }
            }
            CompositingMode aCm = a.GetCompositingMode();
            CompositingMode bCm = b.GetCompositingMode();
            // A missing compositing mode rejects the pair even when both are null, unlike the
            // texture and polygon mode checks.
            if (aCm == null || bCm == null) {
                return false;
            }
            if (aCm != bCm) {
                if (aCm.GetBlending() != bCm.GetBlending() ||
                    aCm.GetAlphaThreshold() != bCm.GetAlphaThreshold() ||
                    aCm.IsDepthTestEnabled() != bCm.IsDepthTestEnabled() ||
                    aCm.IsDepthWriteEnabled() != bCm.IsDepthWriteEnabled() ||
                    aCm.IsColorWriteEnabled() != bCm.IsColorWriteEnabled() ||
                    aCm.GetDepthOffsetFactor() != bCm.GetDepthOffsetFactor() ||
                    aCm.GetDepthOffsetUnits() != bCm.GetDepthOffsetUnits())
                {
                    return false;
                }
            }
            // Fog and material are compared by reference only, so equal-valued but separate
            // objects are not mergeable.
            if (a.GetLODBias() != b.GetLODBias() ||
                a.GetFog() != b.GetFog() ||
                a.GetMaterial() != b.GetMaterial()) {
                return false;
            }
            if (a.GetLayer() != b.GetLayer()) {
                return false;
            }
            PolygonMode aPm = a.GetPolygonMode();
            PolygonMode bPm = b.GetPolygonMode();
            // Two null polygon modes count as equal; otherwise only culling and winding must
            // agree.
            if (aPm != bPm) {
                if (aPm == null || bPm == null) {
                    return false;
                }
                if (aPm.GetCulling() != bPm.GetCulling() ||
                    aPm.GetWinding() != bPm.GetWinding()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Draws in list order, so callers sort first when order matters.
        /// </summary>
        public void RenderRenderNodeList(List<SortedRenderNode> renderNodeList) {
            int renderNodeCount = renderNodeList.Count;
            for (int i = 0; i < renderNodeCount; ++i) {
                RenderRenderNode(renderNodeList[i]);
            }
        }

        /// <summary>
        /// Draws one entry; entries without a mesh are silently skipped.
        /// </summary>
        public void RenderRenderNode(SortedRenderNode rn)
        {
            Mesh mesh = rn.renderNode;
            if (mesh != null)
            {
                AppearanceBase appearance = rn.m_Appearance;
                VertexBuffer vbuffer = rn.m_VertexBuffer;
                IndexBuffer ibuffer = rn.m_IndexBuffer;

                float alphaFactor = mesh.GetAlphaFactor();
                SkinnedMesh skinmesh = SkinnedMesh.m3g_cast(mesh);
                bool isworldspace = mesh.GetUseWorldSpaceTransform();

                // World-space meshes already carry final positions, so the model transform is
                // neither pushed nor popped. The push and the pop below must stay paired on the
                // same condition.
                if (!isworldspace)
                {
                    PushModelTransform(rn.compositeTransform);
                }

                if (skinmesh != null)
                {
                    // The bone transforms are copied into a new array on every draw to match the
                    // array-based Render signature.
                    Render(vbuffer, skinmesh.GetSkinIndices(), skinmesh.GetSkinWeights(), skinmesh.GetBoneTransforms().ToArray(), ibuffer, appearance, alphaFactor, mesh.GetExtensions());
                }
                else
                {
                    Render(vbuffer, ibuffer, appearance, alphaFactor, mesh.GetExtensions());
                }

                if (!isworldspace)
                {
                    PopModelTransform();
                }
            }
        }

        /// <summary>
        /// Appends the vertices referenced by this entry to m_MergeVBO and its remapped indices to
        /// m_MergeIndices. Positions are baked into world space, UVs are unpacked, and colours are
        /// premultiplied, after which the source buffer is marked invalid. A world-space mesh uses
        /// the identity instead of its composite transform.
        /// </summary>
        public void MergeRenderNode(ref SortedRenderNode rn) {
            Matrix4 transform = rn.compositeTransform;
            if (rn.renderNode.GetUseWorldSpaceTransform()) {
                transform = Matrix4.identity();
            }

            IndexBuffer ibuffer = rn.m_IndexBuffer;
            short[] rawIndices = ibuffer.GetExplicitIndices();

            // Find the range of indices used in this mesh.
            int loIndex = int.MaxValue;
            int hiIndex = -1;
            // Reserves room for all incoming indices so the Add loop below does not reallocate
            // repeatedly.
            m_MergeIndices.Capacity = m_MergeIndices.Count + rawIndices.Length;
            for (int i = 0; i < rawIndices.Length; ++i) {
                int index = rawIndices[i];
                loIndex = Math.Min(loIndex, index);
                hiIndex = Math.Max(hiIndex, index);
            }

            // Remap indices.
            int vertexOffset = m_MergeVBO.GetVertices().Count - loIndex;
            for (int i = 0; i < rawIndices.Length; ++i) {
                // The cast to short limits the merged buffer to indices of at most 32767.
                m_MergeIndices.Add((short)(vertexOffset + rawIndices[i]));
            }

            // Copy N vertices in a naive manner.
            List<VBO.Vertex> newverts = m_MergeVBO.GetVertices();
            int oldVertexCount = newverts.Count;
            // Copies the whole lo..hi range, including vertices the indices skip; in the example
            // above, source vertex 6 also gets slot 12.
            int newVertexCount = (hiIndex - loIndex) + 1;
            newverts.Capacity = oldVertexCount + newVertexCount;
            for (int i = 0; i < newVertexCount; ++i) {
                newverts.Add(new VBO.Vertex());
            }

            // Structures used for transforming position data packed into shorts using
            // a base value and a scale factor.
            float[] vinfo = new float[4];
            // The four floats receive the scale followed by the x, y and z bias used to unpack the
            // 16-bit positions.
            VertexArray posarray = rn.m_VertexBuffer.GetPositions(ref vinfo);
            float posScale = vinfo[0];
            float posBiasX = vinfo[1];
            float posBiasY = vinfo[2];
            float posBiasZ = vinfo[3];
            System.IO.MemoryStream posdata = posarray.GetData();
            int posStride = posarray.GetDataStride();
            // Skips directly to the first used vertex by byte offset; the stream position is
            // advanced in place, so the array's stream is left pointing elsewhere afterwards.
            posdata.Position += (loIndex * posStride);
            System.IO.BinaryReader posreader = new System.IO.BinaryReader(posdata);

            // Load positions and transform into world-space.
            for (int i = loIndex; i <= hiIndex; ++i) {
                VBO.Vertex vert = newverts[oldVertexCount + (i - loIndex)];
                long position = posdata.Position;
                
                // Read in the position.
                Vector3 v = default(Vector3);
                // Each component is decoded as short times scale plus bias; for example, a stored
                // 100 with scale 0.01 and bias 1 gives 2.0.
                v.mX = posreader.ReadInt16() * posScale + posBiasX;
                v.mY = posreader.ReadInt16() * posScale + posBiasY;
                v.mZ = posreader.ReadInt16() * posScale + posBiasZ;

                // Transform into world space.
                transform.transform(ref v);
                vert.x = v.mX;
                vert.y = v.mY;
                vert.z = v.mZ;
                // Seeking by stride from the start of this vertex skips any padding or interleaved
                // data after the three shorts.
                posdata.Position = position + posStride;
            }

            // Structures used for transforming the UV coordinates packed into shorts 
            // using a base value and scale factor.
            vinfo = new float[4];
            // Only texture coordinate set 0 is merged, unpacked with the same scale-and-bias
            // scheme but with two components.
            VertexArray uvarray = rn.m_VertexBuffer.GetTexCoords(0, ref vinfo);
            float uvScale = vinfo[0];
            float uvBiasX = vinfo[1];
            float uvBiasY = vinfo[2];
            System.IO.MemoryStream uvdata = uvarray.GetData();
            int uvStride = uvarray.GetDataStride();
            uvdata.Position += (loIndex * uvStride);
            System.IO.BinaryReader uvreader = new System.IO.BinaryReader(uvdata);

            // Load and scale texture coordinates.
            for (int i = loIndex; i <= hiIndex; ++i) {
                VBO.Vertex vert = newverts[oldVertexCount + (i - loIndex)];
                long position = uvdata.Position;
                vert.u = (uvreader.ReadInt16() * uvScale + uvBiasX);
                vert.v = (uvreader.ReadInt16() * uvScale + uvBiasY);
                uvdata.Position = position + uvStride;
            }

            // Colors are complicated.  We must combine the vertex colour, alpha factor, appearance colour and extension colour.
            float[] localColor = new float[4];
            if (rn.m_Appearance != null) {
                ((Appearance)rn.m_Appearance).GetColor(ref localColor);
                // Alpha combines the appearance colour alpha, the mesh alpha factor and the
                // appearance alpha gain; without an appearance, the colour starts as opaque white
                // with alpha equal to the alpha factor.
                localColor[3] *= rn.renderNode.GetAlphaFactor() * ((Appearance)rn.m_Appearance).GetAlphaGain();
            } else {
                localColor[0] = 1.0f;
                localColor[1] = 1.0f;
                localColor[2] = 1.0f;
                localColor[3] = rn.renderNode.GetAlphaFactor();
            }
            if (rn.renderNode.GetExtensions() != null) {
                localColor[0] *= rn.renderNode.GetExtensions().m_Colour[0];
                localColor[1] *= rn.renderNode.GetExtensions().m_Colour[1];
                localColor[2] *= rn.renderNode.GetExtensions().m_Colour[2];
                localColor[3] *= rn.renderNode.GetExtensions().m_Colour[3];
            }

            // A default colour of -1 leaves the colour unchanged. Otherwise bits 16-23, 8-15, 0-7
            // and 24-31 are read as red, green, blue and alpha and scaled to 0..1, so 0x80FF0000
            // multiplies red by 1, green and blue by 0, and alpha by about 0.5.
            if (rn.m_VertexBuffer.GetDefaultColor() != -1) {
                int abgrColor = rn.m_VertexBuffer.GetDefaultColor();
                int r = (abgrColor >> 16) & 0xFF;
                int g = (abgrColor >> 8) & 0xFF;
                int b = (abgrColor >> 0) & 0xFF;
                int a = (abgrColor >> 24) & 0xFF;
                float norm = 1.0f / 255.0f;
                localColor[0] *= r * norm;
                localColor[1] *= g * norm;
                localColor[2] *= b * norm;
                localColor[3] *= a * norm;
            }

            // Load or generate per-vertex colors.
            VertexArray colorarray = rn.m_VertexBuffer.GetColors();
            if (colorarray != null) {
                System.IO.MemoryStream colordata = colorarray.GetData();
                int colorStride = colorarray.GetDataStride();
                colordata.Position += (loIndex * colorStride);
                System.IO.BinaryReader colorreader = new System.IO.BinaryReader(colordata);
            
                for (int i = loIndex; i <= hiIndex; ++i) {
                    VBO.Vertex vert = newverts[oldVertexCount + (i - loIndex)];
                    long position = colordata.Position;
                    // Each stored colour byte is scaled by the combined colour and clamped; for
                    // example, a factor of 0.5 on a stored 200 gives 100.
                    vert.r = (byte)cynovik.math.math.clamp(localColor[0] * colorreader.ReadByte(), 0f, 255f);
                    vert.g = (byte)cynovik.math.math.clamp(localColor[1] * colorreader.ReadByte(), 0f, 255f);
                    vert.b = (byte)cynovik.math.math.clamp(localColor[2] * colorreader.ReadByte(), 0f, 255f);
                    vert.a = (byte)cynovik.math.math.clamp(localColor[3] * colorreader.ReadByte(), 0f, 255f);
                    colordata.Position = position + colorStride;
                }
            } else {
                // Without per-vertex colours, the combined colour is converted to bytes once and
                // written to every copied vertex.
                byte[] fixedColor = new byte[4];
                fixedColor[0] = (byte)cynovik.math.math.clamp(localColor[0] * 255, 0f, 255f);
                fixedColor[1] = (byte)cynovik.math.math.clamp(localColor[1] * 255, 0f, 255f);
                fixedColor[2] = (byte)cynovik.math.math.clamp(localColor[2] * 255, 0f, 255f);
                fixedColor[3] = (byte)cynovik.math.math.clamp(localColor[3] * 255, 0f, 255f);
                for (int i = loIndex; i <= hiIndex; ++i) {
                    VBO.Vertex vert = newverts[oldVertexCount + (i - loIndex)];
                    vert.r = fixedColor[0];
                    vert.g = fixedColor[1];
                    vert.b = fixedColor[2];
                    vert.a = fixedColor[3];
                    posdata.Position += posStride;
                }
            }

            // This triggers the renderer to replace these interleaved thingumbobs.
            rn.m_VertexBuffer.InvalidateVertexData(VertexBuffer.InvalidVertexData.ALL);
        }

        /// <summary>
        /// Walks a node graph depth first, calling PreRender on each enabled node and appending
        /// every mesh whose scope matches. Each child's world transform object is overwritten in
        /// place. With a parent transform, the child starts from it and accumulates its composite
        /// transform; with null, the child starts from identity and takes only its own composite
        /// transform.
        /// </summary>
        public void CompileRenderableNodeList(List<SortedRenderNode> renderNodeList, Node node, Transform transform, int scope) {
            if (!node.IsRenderingEnabled()) {
                return;
            }
            node.PreRender(m_CameraTransform, m_CameraInverseTransform);
            if (node is Group) {
                Group group = (Group)node;
                int n = group.GetChildCount();
                if (transform != null) {
                    for (int i = 0; i < n; i++) {
                        Node child = group.GetChild(i);
                        if (!child.IsRenderingEnabled()) {
                            continue;
                        }
                        Transform childTransform = child.GetWorldTransform();
                        childTransform.Set(transform);
                        child.GetCompositeTransformCumulative(ref childTransform);
                        CompileRenderableNodeList(renderNodeList, child, childTransform, scope);
                    }
                } else {
                    for (int i = 0; i < n; i++) {
                        Node child = group.GetChild(i);
                        if (!child.IsRenderingEnabled()) {
                            continue;
                        }
                        Transform childTransform = child.GetWorldTransform();
                        childTransform.SetIdentity();
                        child.GetCompositeTransform(ref childTransform);
                        CompileRenderableNodeList(renderNodeList, child, childTransform, scope);
                    }
                }
            } else {
                Mesh mesh = Mesh.m3g_cast(node);
                // With no camera, the scope is -1, which has every bit set, so any mesh with a
                // nonzero scope passes.
                if (mesh != null && (scope & mesh.GetScope()) != 0) {
                    Transform worldTransform = mesh.GetWorldTransform();
                    if (transform != null) {
                        worldTransform.Set(transform);
                    } else {
                        // A mesh reached with a null transform, such as a root mesh, is drawn at
                        // identity.
                        worldTransform.SetIdentity();
                    }
                    SkinnedMesh skinmesh = SkinnedMesh.m3g_cast(mesh);
                    bool skinned = skinmesh != null;
                    if (skinned) {
                        Node skeleton = skinmesh.GetSkeleton();
                        // The skeleton subtree is compiled with the mesh's world transform, so its
                        // bones receive PreRender and any meshes under it are added too.
                        CompileRenderableNodeList(renderNodeList, skeleton, worldTransform, scope);
                    }
                    AddToRenderNodeList(renderNodeList, mesh, worldTransform.GetMatrix());
                }
            }
        }

        /// <summary>
        /// Starts traversal at the world root with no parent transform, appending to the given list
        /// without clearing it.
        /// </summary>
        public void CompileRenderableNodeList(World world, List<SortedRenderNode> renderNodeList) { 
            Node node = world;
            Transform transform = null;
            CompileRenderableNodeList(renderNodeList, node, transform, m_CameraScope);
        }

        /// <summary>
        /// Sorts in place using SortedRenderNode's own ordering, then draws.
        /// </summary>
        public void Render(List<SortedRenderNode> renderNodeList) {
            renderNodeList.Sort();
            RenderRenderNodeList(renderNodeList);
        }

        /// <summary>
        /// Builds the list from the scene's mesh components only, skipping those that are hidden or
        /// have rendering disabled, then sorts and draws it. The list is cleared afterwards.
        /// </summary>
        public void Render(Scene scene) {
            if (scene == null) {
                return;
            }

            m_RenderNodeList.Clear();

            int drawCallCount = 0;

            List<MeshComponent> meshes = scene.GetMeshes();
            foreach (MeshComponent mc in meshes) {
                if (mc.IsVisible() && mc.GetMesh().IsRenderingEnabled()) {
                    // Each mesh component's actor is expected to have a transform component.
                    TransformComponent transform = mc.GetActorUnsafe().GetTransformComponent();
                    mc.GetMesh().PreRender(m_CameraTransform, m_CameraInverseTransform, transform.GetWorldTransform());
                    AddToRenderNodeList(m_RenderNodeList, mc.GetMesh(), transform.GetWorldTransform());

                    if (g_debugRenderList) {
                        int draworder_vertexCount = 0;
                        int draworder_drawnSubMeshes = 0;
                        for (int i = 0; i < mc.GetMesh().GetSubmeshCount(); ++i) {
                            if (mc.GetMesh().GetSubmesh(i).GetVisible()) {
                                draworder_drawnSubMeshes += 1;
                                draworder_vertexCount += mc.GetMesh().GetSubmesh(i).GetIndexBuffer().GetPrimitiveCount() * 3;
                            }
                        }
                        drawCallCount++;
                    }
                }
            }

            m_RenderNodeList.Sort();
            RenderRenderNodeList(m_RenderNodeList);
            m_RenderNodeList.Clear();
        }

        /// <summary>
        /// Renders the world with its active camera; if the camera's transform to the world cannot
        /// be resolved, nothing is set, cleared or drawn.
        /// </summary>
        public void Render(World world) {
            Camera camera = world.GetActiveCamera();
            if (!camera.GetTransformTo(world, m_CameraToWorld)) {
                return;
            }
            SetCamera(camera, m_CameraToWorld);
            Clear(world.GetBackground());
            // The null transform selects the Render(Node, Transform) overload, so direct children
            // of the world use their own composite transforms.
            Render(world, (Transform)null);
        }

        /// <summary>
        /// Builds a slash-separated path from the root actor down; a child named Car under a root
        /// named World gives World/Car.
        /// </summary>
        public string GetDisplayName(Actor actor) {
            string str;
            Actor parent = actor.GetParent();
            if (parent != null) {
                str = this.GetDisplayName(parent) + "/" + actor.GetName();
            } else {
                str = actor.GetName();
            }
            return str;
        }

        /// <summary>
        /// Formats the image name of texture unit 0 on submesh 0 as ": [name] ". Every link in the
        /// chain must be non-null.
        /// </summary>
        public string GetTextureName(MeshComponent mc) {
            string str = ": [";
            str += ((Appearance)mc.GetMesh().GetSubmesh(0).GetAppearance()).GetTexture(0).GetImage().GetName();
            str += "] ";
            return str;
        }

        /// <summary>
        /// Merges the world graph and the scene's visible mesh components into one list. Unlike
        /// Render(Scene), this path does not check the meshes' rendering-enabled flag here.
        /// </summary>
        public void Render(World world, Scene scene) {
            m_RenderNodeList.Clear();

            Node node = world;
            Transform transform = null;
            CompileRenderableNodeList(m_RenderNodeList, node, transform, m_CameraScope);

            int drawCallCount = 0;

            List<MeshComponent> meshes = scene.GetMeshes();
            foreach (MeshComponent mc in meshes) {
                if (mc.IsVisible()) {
                    TransformComponent transform2 = mc.GetActorUnsafe().GetTransformComponent();
                    mc.GetMesh().PreRender(m_CameraTransform, m_CameraInverseTransform, transform2.GetWorldTransform());
                    AddToRenderNodeList(m_RenderNodeList, mc.GetMesh(), transform2.GetWorldTransform());

                    if (g_debugRenderList) {
                        int draworder_vertexCount = 0;
                        int draworder_drawnSubMeshes = 0;
                        for (int i = 0; i < mc.GetMesh().GetSubmeshCount(); ++i) {
                            if (mc.GetMesh().GetSubmesh(i).GetVisible()) {
                                draworder_drawnSubMeshes += 1;
                                draworder_vertexCount += mc.GetMesh().GetSubmesh(i).GetIndexBuffer().GetPrimitiveCount() * 3;
                            }
                        }
                        drawCallCount++;
                    }
                }
            }
            
            m_RenderNodeList.Sort();

            {
                // Requires at least one entry. The first sorted entry has its transform scaled by
                // (1.8, 1, 1.8) and is removed for reinsertion.
                SortedRenderNode rn = m_RenderNodeList[0];
                rn.compositeTransform *= Matrix4.scale(new Vector3(1.8f, 1.0f, 1.8f));
                m_RenderNodeList.RemoveAt(0);

                int i;
                // Searches from position 8 for the first entry whose blending is not MODULATE;
                // each entry checked needs an appearance with a compositing mode.
                for (i = 8; i < m_RenderNodeList.Count - 1; ++i) {
                    if (m_RenderNodeList[i].m_Appearance.GetCompositingMode().GetBlending() != CompositingMode.MODULATE) {
                        break;
                    }
                }
                // When the list is too short for the search to run, i stays 8 and is clamped; for
                // example, with 5 remaining entries, the node is appended at index 5.
                m_RenderNodeList.Insert(Math.Min(i, m_RenderNodeList.Count), rn);
                
                RenderRenderNodeList(m_RenderNodeList);
                m_RenderNodeList.Clear();
            }
        }

        /// <summary>
        /// Stores the camera transform and its inverse, and passes the inverse to the back end as
        /// the view matrix. A null transform leaves both at identity, and a null camera gives an
        /// identity projection with the scope -1, which matches all scopes.
        /// </summary>
        public void SetCamera(Camera camera, Transform transform) {
            m_Camera = camera;
            if (transform != null) {
                m_CameraTransform.Set(transform);
                m_CameraInverseTransform.Set(transform);
                m_CameraInverseTransform.Invert();
            } else {
                m_CameraTransform.SetIdentity();
                m_CameraInverseTransform.SetIdentity();
            }
            if (camera != null) {
                camera.GetProjection(m_CameraProjection);
                m_CameraScope = camera.GetScope();
            } else {
                m_CameraProjection.SetIdentity();
                m_CameraScope = -1;
            }
            SetProjectionAndViewTransform(m_CameraProjection.GetMatrix(), m_CameraInverseTransform.GetMatrix());
        }

        /// <summary>
        /// Component-camera path: no Camera object is kept, the given matrices are stored as-is,
        /// and view is passed directly to the back end.
        /// </summary>
        public void SetCamera(CameraComponent cameraComponent, Matrix4 projection, Matrix4 view, Matrix4 inverseView) {
            m_Camera = null;
            m_CameraTransform.Set(view);
            m_CameraInverseTransform.Set(inverseView);
            m_CameraProjection.Set(projection);
            m_CameraScope = cameraComponent.GetScope();
            SetProjectionAndViewTransform(projection, view);
        }

        /// <summary>
        /// Copies the current camera transform into a non-null transform argument and returns the
        /// camera, which is null after the component overload of SetCamera.
        /// </summary>
        public Camera GetCamera(ref Transform transform) {
            if (transform != null) {
                transform.Set(m_CameraTransform);
            }
            return m_Camera;
        }

        /// <summary>
        /// Converts the counter-clockwise degrees into a clockwise Z rotation by negating the
        /// radians; for example, 90 gives a rotation of -π/2. A null orientation resets to
        /// identity.
        /// </summary>
        public void SetOrientation(cynovik.Orientation orientation) {
            m_Orientation = orientation;
            if (orientation != null) {
                int degreesCCW = orientation.GetDegreesCCW();
                m_OrientationTransform = Matrix4.rotationZ(-cynovik.math.math.radians(degreesCCW));
            } else {
                m_OrientationTransform = Matrix4.identity();
            }
        }

        public cynovik.Orientation GetOrientation() {
            return m_Orientation;
        }

        public abstract int GetMaxSamples();

        public abstract IFrameBuffer CreateFrameBuffer();

        public abstract IRenderBuffer CreateColorRenderBuffer(int width, int height, int samples);
    }
}
