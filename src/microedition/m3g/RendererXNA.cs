using System;
using System.Collections.Generic;
using cynovik.m3g;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;
using Vectormath.Aos;

namespace microedition.m3g
{
    // The renderer on the XNA device: vertex buffers become VertexPositionColorTexture lists drawn with
    // BasicEffect (AlphaTestEffect for appearances with an alpha threshold), appearances become device states.
    public class RendererXNA : Renderer
    {
        public static BlendState blendStateAlpha = BlendState.NonPremultiplied;
        /// <summary>
        /// Result is dst + src * srcAlpha. The premultiplied one below is dst + src.
        /// </summary>
        public static BlendState blendStateAlphaAdd = new BlendState
        {
            ColorSourceBlend = Blend.SourceAlpha, AlphaSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One
        };
        public static BlendState blendStateAlphaAddPremultiplied = new BlendState
        {
            ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One
        };
        /// <summary>
        /// Result is src * dst.
        /// </summary>
        public static BlendState blendStateModulate = new BlendState
        {
            ColorSourceBlend = Blend.DestinationColor, AlphaSourceBlend = Blend.DestinationAlpha,
            ColorDestinationBlend = Blend.Zero, AlphaDestinationBlend = Blend.Zero
        };
        /// <summary>
        /// Result is src * dst + dst * src = 2 * src * dst. For example, 0.5 and 0.5 give 0.5.
        /// </summary>
        public static BlendState blendStateModulatex2 = new BlendState
        {
            ColorSourceBlend = Blend.DestinationColor, AlphaSourceBlend = Blend.DestinationAlpha,
            ColorDestinationBlend = Blend.SourceColor, AlphaDestinationBlend = Blend.SourceAlpha
        };
        private static BlendState blendStateNoColorWrite = new BlendState
        {
            ColorWriteChannels = ColorWriteChannels.None
        };

        // M3G's projections give clip depth in [-w, w]; the XNA device takes [0, w].
        private static readonly Matrix4 s_ClipDepthToXna = new Matrix4(
            new Vector4( 1.0f, 0.0f, 0.0f, 0.0f ), new Vector4( 0.0f, 1.0f, 0.0f, 0.0f ),
            new Vector4( 0.0f, 0.0f, 0.5f, 0.0f ), new Vector4( 0.0f, 0.0f, 0.5f, 1.0f ) );

        public RendererXNA( GraphicsDevice device )
        {
            m_Device = device;
            m_BasicEffect = new BasicEffect( device );
            // Vertex colours are multiplied by DiffuseColor and Alpha, which carry the appearance
            // colour.
            m_BasicEffect.VertexColorEnabled = true;
            m_BasicEffect.LightingEnabled = false;
            m_AlphaTestEffect = new AlphaTestEffect( device );
            m_AlphaTestEffect.VertexColorEnabled = true;
            m_AlphaTestEffect.AlphaFunction = CompareFunction.GreaterEqual;
        }

        public override void GetViewport( ref int x, ref int y, ref int width, ref int height )
        {
            Viewport viewport = m_Device.Viewport;
            x = viewport.X;
            y = viewport.Y;
            width = viewport.Width;
            height = viewport.Height;
        }

        public override void SetViewport( int x, int y, int width, int height )
        {
            m_Device.Viewport = new Viewport( x, y, width, height );
        }

        public override void SetFog( Fog globalfog )
        {
            m_GlobalFog = globalfog;
        }

        // The XNA back buffer already stands in the view's orientation (landscape, as the sprites draw into it),
        // so the projection is not turned by it.
        public override void SetProjectionAndViewTransform( Matrix4 projection, Matrix4 view )
        {
            // The depth remap comes after the projection: z' = 0.5 * z + 0.5 * w. So z = -w
            // becomes 0 and z = w stays w.
            m_Projection = ToXna( s_ClipDepthToXna * projection );
            m_View = ToXna( view );
        }

        public override void PushModelTransform( Matrix4 transform )
        {
            m_ModelStack.Push( ToXna( transform ) );
        }

        public override void PopModelTransform()
        {
            m_ModelStack.Pop();
        }

        public override void Clear( Background background )
        {
            // Without a background, colour is cleared to black and depth to the far value. A
            // background with both clears off clears nothing.
            ClearOptions options = ClearOptions.Target | ClearOptions.DepthBuffer;
            Color color = Color.Black;
            if( background != null )
            {
                options = 0;
                if( background.IsColorClearEnabled() )
                {
                    options |= ClearOptions.Target;
                    color = FromARGB( background.GetColor() );
                }
                if( background.IsDepthClearEnabled() )
                {
                    options |= ClearOptions.DepthBuffer;
                }
            }
            if( options != 0 )
            {
                m_Device.Clear( options, color, 1.0f, 0 );
            }
        }

        // Draws into the frame buffer's colour texture when it has one, else onto the screen.
        public override void Bind( IFrameBuffer frameBuffer )
        {
            RenderTarget2D target = null;
            if( frameBuffer != null && frameBuffer.GetColorTexture2D() != null && frameBuffer.GetColorTexture2D().GetImage() != null )
            {
                // Only a colour texture that is a RenderTarget2D can be drawn into; anything else
                // falls back to the screen.
                target = frameBuffer.GetColorTexture2D().GetImage().texture2d as RenderTarget2D;
            }
            m_Device.SetRenderTarget( target );
            m_BoundTarget = target != null;
            if( frameBuffer != null )
            {
                SetViewport( 0, 0, frameBuffer.GetViewportWidth(), frameBuffer.GetViewportHeight() );
            }
            // Model transforms never carry over from one bind to the next.
            m_ModelStack.Clear();
        }

        public override void Release()
        {
            // The render target is reset only when this renderer set one.
            if( m_BoundTarget )
            {
                m_Device.SetRenderTarget( null );
                m_BoundTarget = false;
            }
            m_ModelStack.Clear();
        }

        public override void Render( VertexBuffer vertices, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions )
        {
            if( vertices == null || primitives == null )
                return;
            Draw( GetVertices( vertices ), primitives, appearance, alphaFactor, extensions );
        }

        // Skinning on the CPU: each position is the weighted sum of the palette matrices of its bones applied to it.
        public override void Render( VertexBuffer vertices, VertexArray skinIndices, VertexArray skinWeights, Transform[] matrixPalette, IndexBuffer primitives, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions )
        {
            if( vertices == null || primitives == null )
                return;
            VertexPositionColorTexture[] source = GetVertices( vertices );
            if( skinIndices == null || skinWeights == null || matrixPalette == null || matrixPalette.Length == 0 )
            {
                Draw( source, primitives, appearance, alphaFactor, extensions );
                return;
            }

            // The scratch buffer is shared with RenderVBO and TransformTexCoords. It holds this
            // draw's vertices only until the next call that takes it. Array.Copy keeps the
            // colours, texture coordinates and any vertex past the skin data.
            VertexPositionColorTexture[] skinned = GetScratch( source.Length );
            Array.Copy( source, skinned, source.Length );
            int influences = skinIndices.GetComponentCount();
            int count = Math.Min( source.Length, skinIndices.GetVertexCount() );
            for( int v = 0; v < count; v++ )
            {
                XnaVector3 p = source[ v ].Position;
                Vector4 position = new Vector4( p.X, p.Y, p.Z, 1.0f );
                Vector4 sum = new Vector4( 0.0f, 0.0f, 0.0f, 0.0f );
                float weightSum = 0.0f;
                for( int k = 0; k < influences; k++ )
                {
                    int bone = skinIndices.GetByte( v * influences + k );
                    float weight = skinWeights.GetByte( v * influences + k );
                    // Zero weights and bone indices past the palette add nothing.
                    if( weight <= 0.0f || bone >= matrixPalette.Length )
                        continue;
                    Vector4 t = matrixPalette[ bone ].GetMatrix() * position;
                    sum = new Vector4( sum.mX + t.mX * weight, sum.mY + t.mY * weight, sum.mZ + t.mZ * weight, 0.0f );
                    weightSum += weight;
                }
                // Weights are normalised by their sum, so only their ratio counts. Weights 100 and
                // 50 give 2/3 and 1/3. A vertex with no usable bone keeps its unskinned position.
                if( weightSum > 0.0f )
                {
                    skinned[ v ].Position = new XnaVector3( sum.mX / weightSum, sum.mY / weightSum, sum.mZ / weightSum );
                }
            }
            Draw( skinned, primitives, appearance, alphaFactor, extensions );
        }

        public override void RenderVBO( VBO vbo, short[] indices, Appearance appearance )
        {
            List<VBO.Vertex> source = vbo.GetVertices();
            VertexPositionColorTexture[] vertices = GetScratch( source.Count );
            for( int i = 0; i < source.Count; i++ )
            {
                VBO.Vertex v = source[ i ];
                vertices[ i ] = new VertexPositionColorTexture( new XnaVector3( v.x, v.y, v.z ), new Color( v.r, v.g, v.b, v.a ), new XnaVector2( v.u, v.v ) );
            }
            // Marks the vertex data as consumed after it has been copied.
            vbo.SetModified( false );

            int[] list = new int[ indices.Length ];
            for( int i = 0; i < indices.Length; i++ )
                list[ i ] = (ushort)indices[ i ];
            DrawList( vertices, list, PrimitiveType.TriangleList, list.Length / 3, appearance, 1.0f, null );
        }

        public override int GetMaxSamples()
        {
            return m_Device.PresentationParameters.MultiSampleCount;
        }

        public override IFrameBuffer CreateFrameBuffer()
        {
            return new WP7_FrameBuffer();
        }

        public override IRenderBuffer CreateColorRenderBuffer( int width, int height, int samples )
        {
            return new WP7_RenderBuffer( width, height );
        }

        private void Draw( VertexPositionColorTexture[] vertices, IndexBuffer ib, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions )
        {
            PrimitiveType type;
            int perPrimitive;
            switch( ib.GetPrimitiveType() )
            {
            case IndexBuffer.TRIANGLES:
                type = PrimitiveType.TriangleList;
                perPrimitive = 3;
                break;
            case IndexBuffer.LINES:
                type = PrimitiveType.LineList;
                perPrimitive = 2;
                break;
            default:
                // Any other primitive type draws nothing.
                return;
            }
            int[] indices = GetIndices( ib );
            // The drawn count never exceeds what the index array holds. A claim of 10 triangles
            // over 27 indices draws 9.
            int primitiveCount = Math.Min( ib.GetPrimitiveCount(), indices.Length / perPrimitive );
            DrawList( vertices, indices, type, primitiveCount, appearance, alphaFactor, extensions );
        }

        private void DrawList( VertexPositionColorTexture[] vertices, int[] indices, PrimitiveType type, int primitiveCount, AppearanceBase appearance, float alphaFactor, MeshExtensions extensions )
        {
            if( primitiveCount <= 0 || vertices.Length == 0 )
                return;
            int perPrimitive = type == PrimitiveType.LineList ? 2 : 3;
            int maxIndex = 0;
            // Only the indices actually drawn are scanned. maxIndex + 1 is the vertex range handed
            // to the device and to ApplyAppearance.
            for( int i = 0; i < primitiveCount * perPrimitive; i++ )
                maxIndex = Math.Max( maxIndex, indices[ i ] );
            // A draw whose indices reach past the vertex array is dropped whole.
            if( maxIndex >= vertices.Length )
                return;

            Effect effect = ApplyAppearance( appearance, alphaFactor, extensions, ref vertices, maxIndex + 1 );
            foreach( EffectPass pass in effect.CurrentTechnique.Passes )
            {
                pass.Apply();
                m_Device.DrawUserIndexedPrimitives( type, vertices, 0, maxIndex + 1, indices, 0, primitiveCount );
            }
        }

        // Sets the device states and the effect for an appearance; vertices is replaced by a copy when the
        // texture's own transform moves the texture coordinates.
        private Effect ApplyAppearance( AppearanceBase appearanceBase, float alphaFactor, MeshExtensions extensions, ref VertexPositionColorTexture[] vertices, int vertexCount )
        {
            Appearance appearance = appearanceBase as Appearance;
            CompositingMode cm = appearanceBase != null ? appearanceBase.GetCompositingMode() : null;
            PolygonMode pm = appearanceBase != null ? appearanceBase.GetPolygonMode() : null;

            // States are set here for every draw, so nothing leaks from the previous appearance.
            m_Device.BlendState = GetBlendState( cm );
            m_Device.DepthStencilState = GetDepthStencilState( cm );
            m_Device.RasterizerState = GetRasterizerState( pm, cm );

            float[] colour = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
            if( appearance != null )
            {
                appearance.GetColor( ref colour );
                // The alpha product chains as follows. Colour alpha 1, gain 0.5, extension 1 and
                // alphaFactor 0.5 give 0.25.
                colour[ 3 ] *= appearance.GetAlphaGain();
            }
            if( extensions != null )
            {
                for( int i = 0; i < 4; i++ )
                    colour[ i ] *= extensions.m_Colour[ i ];
            }
            colour[ 3 ] *= alphaFactor;

            Texture2D texture = appearance != null ? appearance.GetTexture( 0 ) : null;
            Microsoft.Xna.Framework.Graphics.Texture2D xnaTexture = null;
            if( texture != null && texture.GetImage() != null )
            {
                Image2D image = texture.GetImage();
                if( image.texture2d == null )
                    image.LoadTexture();
                xnaTexture = image.texture2d;
                // If loading leaves no texture, the draw goes untextured.
                if( xnaTexture != null )
                {
                    m_Device.SamplerStates[ 0 ] = GetSamplerState( texture );
                    vertices = TransformTexCoords( texture, vertices, vertexCount );
                }
            }

            // The appearance's own fog takes the place of the global fog. Only LINEAR maps to the
            // effect's fog; any other mode draws without fog.
            Fog fog = appearance != null && appearance.GetFog() != null ? appearance.GetFog() : m_GlobalFog;
            bool fogEnabled = fog != null && fog.GetMode() == Fog.LINEAR;

            IEffectMatrices matrices;
            IEffectFog effectFog;
            Effect effect;
            float alphaThreshold = cm != null ? cm.GetAlphaThreshold() : 0.0f;
            // Alpha testing happens only for textured draws with a threshold above 0. Untextured
            // ones go through BasicEffect with no test.
            if( xnaTexture != null && alphaThreshold > 0.0f )
            {
                m_AlphaTestEffect.Texture = xnaTexture;
                // Truncates, so a threshold of 0.5 gives 127. With GreaterEqual from the
                // constructor, pixels with alpha 127 or more pass.
                m_AlphaTestEffect.ReferenceAlpha = (int)( alphaThreshold * 255.0f );
                m_AlphaTestEffect.DiffuseColor = new XnaVector3( colour[ 0 ], colour[ 1 ], colour[ 2 ] );
                m_AlphaTestEffect.Alpha = colour[ 3 ];
                matrices = m_AlphaTestEffect;
                effectFog = m_AlphaTestEffect;
                effect = m_AlphaTestEffect;
            }
            else
            {
                // BasicEffect is shared across draws, so texturing is set on every call.
                m_BasicEffect.TextureEnabled = xnaTexture != null;
                m_BasicEffect.Texture = xnaTexture;
                m_BasicEffect.DiffuseColor = new XnaVector3( colour[ 0 ], colour[ 1 ], colour[ 2 ] );
                m_BasicEffect.Alpha = colour[ 3 ];
                matrices = m_BasicEffect;
                effectFog = m_BasicEffect;
                effect = m_BasicEffect;
            }

            matrices.Projection = m_Projection;
            matrices.View = m_View;
            // The top of the model stack is the world transform; an empty stack draws in world
            // space.
            matrices.World = m_ModelStack.Count > 0 ? m_ModelStack.Peek() : Matrix.Identity;
            effectFog.FogEnabled = fogEnabled;
            if( fogEnabled )
            {
                effectFog.FogStart = fog.GetNearDistance();
                effectFog.FogEnd = fog.GetFarDistance();
                effectFog.FogColor = FromARGB( fog.GetColor() ).ToVector3();
            }
            return effect;
        }

        private VertexPositionColorTexture[] TransformTexCoords( Texture2D texture, VertexPositionColorTexture[] vertices, int vertexCount )
        {
            texture.GetCompositeTransform( ref m_TextureTransform );
            Matrix4 m = m_TextureTransform.GetMatrix();
            // Exact comparison; an identity transform leaves the shared vertex array untouched.
            if( IsIdentity( m ) )
                return vertices;
            // When vertices is already the scratch buffer (skinned or VBO draws), moved is that
            // same array, so the copy is onto itself. The loop still works because each element's
            // coordinate is read before it is written. GetScratch never reallocates here, since
            // the length asked for is the array's own.
            VertexPositionColorTexture[] moved = GetScratch( vertices.Length );
            Array.Copy( vertices, moved, vertexCount );
            for( int i = 0; i < vertexCount; i++ )
            {
                XnaVector2 uv = vertices[ i ].TextureCoordinate;
                Vector4 t = m * new Vector4( uv.X, uv.Y, 0.0f, 1.0f );
                moved[ i ].TextureCoordinate = new XnaVector2( t.mX, t.mY );
            }
            return moved;
        }

        private static bool IsIdentity( Matrix4 m )
        {
            return m.mCol0.mX == 1.0f && m.mCol0.mY == 0.0f && m.mCol0.mZ == 0.0f && m.mCol0.mW == 0.0f
                && m.mCol1.mX == 0.0f && m.mCol1.mY == 1.0f && m.mCol1.mZ == 0.0f && m.mCol1.mW == 0.0f
                && m.mCol2.mX == 0.0f && m.mCol2.mY == 0.0f && m.mCol2.mZ == 1.0f && m.mCol2.mW == 0.0f
                && m.mCol3.mX == 0.0f && m.mCol3.mY == 0.0f && m.mCol3.mZ == 0.0f && m.mCol3.mW == 1.0f;
        }

        private static BlendState GetBlendState( CompositingMode cm )
        {
            if( cm == null )
                return BlendState.Opaque;
            // A disabled colour write takes precedence over every blending mode.
            if( !cm.IsColorWriteEnabled() )
                return blendStateNoColorWrite;
            switch( cm.GetBlending() )
            {
            case CompositingMode.ALPHA:
                return blendStateAlpha;
            case CompositingMode.ALPHA_ADD:
                return blendStateAlphaAdd;
            case CompositingMode.ALPHA_ADD_PREMULTIPLIED:
                return blendStateAlphaAddPremultiplied;
            case CompositingMode.ALPHA_PREMULTIPLIED:
                return BlendState.AlphaBlend;
            case CompositingMode.MODULATE:
            case CompositingMode.MULTIPLY:
                return blendStateModulate;
            case CompositingMode.MODULATE_X2:
            case CompositingMode.MODULATE_X4:
                return blendStateModulatex2;
            default:
                return BlendState.Opaque;
            }
        }

        private DepthStencilState GetDepthStencilState( CompositingMode cm )
        {
            bool test = cm == null || cm.IsDepthTestEnabled();
            bool write = cm == null || cm.IsDepthWriteEnabled();
            // Two bits: test is 1 and write is 2. Write without test gives key 2.
            int key = ( test ? 1 : 0 ) | ( write ? 2 : 0 );
            if( m_DepthStates[ key ] == null )
            {
                DepthStencilState state = new DepthStencilState();
                // A write-only state still needs the buffer on; Always lets every fragment write.
                state.DepthBufferEnable = test || write;
                state.DepthBufferWriteEnable = write;
                // LessEqual matches the clear depth of 1.0.
                state.DepthBufferFunction = test ? CompareFunction.LessEqual : CompareFunction.Always;
                m_DepthStates[ key ] = state;
            }
            return m_DepthStates[ key ];
        }

        // M3G's front faces are counter-clockwise on screen unless the winding says otherwise.
        private RasterizerState GetRasterizerState( PolygonMode pm, CompositingMode cm )
        {
            int culling = pm != null ? pm.GetCulling() : PolygonMode.CULL_BACK;
            // XNA's CullMode names the winding that is culled, so with counter-clockwise front
            // faces, back culling removes the clockwise ones.
            bool ccwFront = pm == null || pm.GetWinding() == PolygonMode.WINDING_CCW;
            CullMode cull = CullMode.None;
            if( culling == PolygonMode.CULL_BACK )
                cull = ccwFront ? CullMode.CullClockwiseFace : CullMode.CullCounterClockwiseFace;
            else if( culling == PolygonMode.CULL_FRONT )
                cull = ccwFront ? CullMode.CullCounterClockwiseFace : CullMode.CullClockwiseFace;
            float factor = cm != null ? cm.GetDepthOffsetFactor() : 0.0f;
            float units = cm != null ? cm.GetDepthOffsetUnits() : 0.0f;

            // One state is kept per distinct cull, factor and units combination.
            Tuple<CullMode, float, float> key = Tuple.Create( cull, factor, units );
            RasterizerState state;
            if( !m_RasterizerStates.TryGetValue( key, out state ) )
            {
                state = new RasterizerState();
                state.CullMode = cull;
                state.SlopeScaleDepthBias = factor;
                // Units are scaled down by 65536, so 1 unit becomes about 1.5e-5 of depth.
                state.DepthBias = units / 65536.0f;
                state.ScissorTestEnable = false;
                m_RasterizerStates.Add( key, state );
            }
            return state;
        }

        private SamplerState GetSamplerState( Texture2D texture )
        {
            bool clampS = texture.GetWrappingS() == Texture2D.WRAP_CLAMP;
            bool clampT = texture.GetWrappingT() == Texture2D.WRAP_CLAMP;
            bool point = texture.GetImageFilter() == Texture2D.FILTER_NEAREST;
            // Three bits for clamp S (1), clamp T (2) and nearest (4); clamp S with nearest gives
            // key 5. Any other wrap mode wraps and any other filter is linear.
            int key = ( clampS ? 1 : 0 ) | ( clampT ? 2 : 0 ) | ( point ? 4 : 0 );
            if( m_SamplerStates[ key ] == null )
            {
                SamplerState state = new SamplerState();
                state.AddressU = clampS ? TextureAddressMode.Clamp : TextureAddressMode.Wrap;
                state.AddressV = clampT ? TextureAddressMode.Clamp : TextureAddressMode.Wrap;
                state.Filter = point ? TextureFilter.Point : TextureFilter.Linear;
                m_SamplerStates[ key ] = state;
            }
            return m_SamplerStates[ key ];
        }

        // The vertices of a vertex buffer, rebuilt when it says its data changed.
        private static VertexPositionColorTexture[] GetVertices( VertexBuffer vb )
        {
            VertexPositionColorTexture[] vertices = vb.m_RendererData as VertexPositionColorTexture[];
            VertexBuffer.InvalidVertexData invalid = vb.TakeInvalidData();
            int count = vb.GetVertexCount();
            // The cached array is reused only while its length matches and no data is flagged
            // invalid.
            if( vertices != null && vertices.Length == count && invalid == 0 )
                return vertices;

            if( vertices == null || vertices.Length != count )
                vertices = new VertexPositionColorTexture[ count ];

            float[] scaleBias = new float[ 4 ];
            VertexArray positions = vb.GetPositions( ref scaleBias );
            int pc = positions != null ? positions.GetComponentCount() : 0;
            for( int i = 0; i < count; i++ )
            {
                float x = positions.GetComponent( i * pc );
                float y = pc > 1 ? positions.GetComponent( i * pc + 1 ) : 0.0f;
                float z = pc > 2 ? positions.GetComponent( i * pc + 2 ) : 0.0f;
                // Position scale is one factor for all axes, with a bias per axis. For example, x
                // = 10 with scale 0.5 and bias 1 gives 6.
                vertices[ i ].Position = new XnaVector3( x * scaleBias[ 0 ] + scaleBias[ 1 ], y * scaleBias[ 0 ] + scaleBias[ 2 ], z * scaleBias[ 0 ] + scaleBias[ 3 ] );
            }

            VertexArray colors = vb.GetColors();
            Color defaultColor = FromARGB( vb.GetDefaultColor() );
            int cc = colors != null ? colors.GetComponentCount() : 0;
            for( int i = 0; i < count; i++ )
            {
                if( colors == null || i >= colors.GetVertexCount() )
                    vertices[ i ].Color = defaultColor;
                else
                    vertices[ i ].Color = new Color( colors.GetByte( i * cc ), colors.GetByte( i * cc + 1 ), colors.GetByte( i * cc + 2 ), cc > 3 ? colors.GetByte( i * cc + 3 ) : (byte)255 );
            }

            // GetTexCoords overwrites scaleBias, so the positions must be built from it before
            // this call.
            VertexArray texCoords = vb.GetTexCoords( 0, ref scaleBias );
            int tc = texCoords != null ? texCoords.GetComponentCount() : 0;
            for( int i = 0; i < count; i++ )
            {
                if( texCoords == null || i >= texCoords.GetVertexCount() )
                    vertices[ i ].TextureCoordinate = XnaVector2.Zero;
                else
                    vertices[ i ].TextureCoordinate = new XnaVector2( texCoords.GetComponent( i * tc ) * scaleBias[ 0 ] + scaleBias[ 1 ], texCoords.GetComponent( i * tc + 1 ) * scaleBias[ 0 ] + scaleBias[ 2 ] );
            }

            // The vertex buffer owns the cache from here, so the next call can skip the rebuild.
            vb.m_RendererData = vertices;
            return vertices;
        }

        private static int[] GetIndices( IndexBuffer ib )
        {
            return ib.GetPrimitiveIndices();
        }

        private VertexPositionColorTexture[] GetScratch( int count )
        {
            if( m_Scratch.Length < count )
                m_Scratch = new VertexPositionColorTexture[ count ];
            return m_Scratch;
        }

        private static Matrix ToXna( Matrix4 m )
        {
            // Vectormath multiplies column vectors (M * v), while XNA multiplies row vectors (v *
            // M). Writing each column out as a row gives the transpose, which is the same
            // transform in XNA's convention.
            return new Matrix(
                m.mCol0.mX, m.mCol0.mY, m.mCol0.mZ, m.mCol0.mW,
                m.mCol1.mX, m.mCol1.mY, m.mCol1.mZ, m.mCol1.mW,
                m.mCol2.mX, m.mCol2.mY, m.mCol2.mZ, m.mCol2.mW,
                m.mCol3.mX, m.mCol3.mY, m.mCol3.mZ, m.mCol3.mW );
        }

        private static Color FromARGB( int argb )
        {
            // 0x80FF0000 gives red 255, green 0, blue 0 and alpha 128. The masks keep the sign of
            // a negative int out of the channels.
            return new Color( ( argb >> 16 ) & 0xFF, ( argb >> 8 ) & 0xFF, argb & 0xFF, ( argb >> 24 ) & 0xFF );
        }

        private GraphicsDevice m_Device;
        private BasicEffect m_BasicEffect;
        private AlphaTestEffect m_AlphaTestEffect;
        private Matrix m_Projection = Matrix.Identity;
        private Matrix m_View = Matrix.Identity;
        private Stack<Matrix> m_ModelStack = new Stack<Matrix>();
        private Fog m_GlobalFog;
        private bool m_BoundTarget;
        private Transform m_TextureTransform = new Transform();
        private VertexPositionColorTexture[] m_Scratch = new VertexPositionColorTexture[ 0 ];
        private DepthStencilState[] m_DepthStates = new DepthStencilState[ 4 ];
        private SamplerState[] m_SamplerStates = new SamplerState[ 8 ];
        private Dictionary<Tuple<CullMode, float, float>, RasterizerState> m_RasterizerStates = new Dictionary<Tuple<CullMode, float, float>, RasterizerState>();
    }
}
