/*
 * Base for minimap markers. Each icon loads its texture from the M3G object cache and builds a
 * flat textured quad mesh. It can also build a second mesh with an arrow texture that shares the
 * quad's geometry. Subclasses supply the world position and yaw. OnUpdate then places the quad in
 * the XZ plane, scales and colours it, and switches between icon and arrow using the squared
 * distance last given to SetDistanceFromPlayerIconSqr. Destructor calls Destructor on both meshes
 * and both textures and drops the references.
 */
using System.Collections.Generic;

using microedition.m3g;
using cynovik;
using cynovik.layout;
using cynovik.app;
using sydaro.debug;

namespace sydaro.minimap
{
	public abstract class MinimapIcon
	{
		/// <summary>
		/// Convenience overloads: the three-argument form uses layer 0, and neither overload
		/// creates the arrow indicator.
		/// </summary>
		public MinimapIcon( MinimapIconType type, string iconFilename, Color color, int layer ) :
											this(type, iconFilename, color, layer, false)
		{
			
		}
		
		public MinimapIcon( MinimapIconType type, string iconFilename, Color color ) :
											this(type, iconFilename, color, 0, false)
		{
			
		}

		/// <summary>
		/// The steps run in a fixed order. Textures are loaded first because Create reads them.
		/// Create must run before SetEnabled, because SetEnabled dereferences m_IconMesh.
		/// </summary>
		public MinimapIcon( MinimapIconType type, string iconFilename, Color color, int layer, bool createIndicator )
		{
			m_Type				= type;
			m_Enabled			= true;
			
			m_IconMesh			= null;
			m_IndicatorIconMesh = null;

			m_TextureImage		= null;
			m_IndicatorTextureImage = null;

			m_Layer				= layer;
			m_Alpha				= new InterpolatorFloat( 1.0f );
			m_Color				= new InterpolatorColor( color );
			// Grey used in place of the normal colour whenever a subclass reports IsDead.
			m_DeadColor			= new InterpolatorColor( LayoutData.GetInstance().GetColorByID( "HUD_GREY2" ) );
			// The icon mesh's starting colour in Create. It starts equal to m_Color, since both
			// are built from the same argument.
			m_IndicatorColor	= new InterpolatorColor( color );
			m_DistanceFromPlayerIconSqr = 0.0f;
			m_PlayerIconPosition = new Vectormath.Aos.Vector3();

			cynovik.m3g.ObjectCache cache = Application.GetApplication().GetM3GCache();
			List< Object3D > imageObjects = cache.GetObjects( iconFilename );
			// Only the first cached object is used; an empty list makes the indexer throw.
			Object3D iconObject = imageObjects[ 0 ];
			Image2D img = Image2D.m3g_cast( iconObject );
			img.LoadTexture();
			m_TextureImage = new Texture2D( img );
			// Linear magnification and clamped wrapping, so texels at the quad border are not
			// sampled from the opposite edge.
			m_TextureImage.SetFiltering( m_TextureImage.GetLevelFilter(), Texture2D.FILTER_LINEAR );
			m_TextureImage.SetWrapping( Texture2D.WRAP_CLAMP, Texture2D.WRAP_CLAMP );

			if( createIndicator )
			{
				// Every indicator uses this same arrow texture, whatever the icon's own texture
				// is.
				List< Object3D > indicatorImageObjects = cache.GetObjects( "/published/ui/texture_hud_minimap_arrow_follow.m3g" );
				Object3D indicatorObject = indicatorImageObjects[ 0 ];
				Image2D indicatorImage = Image2D.m3g_cast( indicatorObject );
				indicatorImage.LoadTexture();
				m_IndicatorTextureImage = new Texture2D( indicatorImage );
				m_IndicatorTextureImage.SetFiltering( m_IndicatorTextureImage.GetLevelFilter(), Texture2D.FILTER_LINEAR );
				m_IndicatorTextureImage.SetWrapping( Texture2D.WRAP_CLAMP, Texture2D.WRAP_CLAMP );
			}

			// Radius icons pulse between blue and red. Their m_Color is advanced only in OnUpdate,
			// in the branches for these two types.
			if( m_Type == MinimapIconType.CopRadiusIcon ||
				m_Type == MinimapIconType.RoadBlockRadiusIcon )
			{
				m_Color.Reset( Color.BLUE, Color.RED, 500, InterpolationType.INTERP_PulseLoop );
			}

			
			
			Create();
			SetEnabled( true );
		}

		/// <summary>
		/// Meshes are released before the textures their appearances reference. The null checks
		/// make a second call harmless. Afterwards m_IconMesh is null, so SetEnabled, IsEnabled and
		/// an enabled OnUpdate can no longer be used.
		/// </summary>
		public virtual void Destructor()
		{
			if( m_IndicatorIconMesh != null )
			{
				m_IndicatorIconMesh.Destructor();
			}
			m_IndicatorIconMesh = null;

			if( m_IconMesh != null )
			{
				m_IconMesh.Destructor();
			}
			m_IconMesh = null;

			if( m_IndicatorTextureImage != null )
			{
				m_IndicatorTextureImage.Destructor();
			}
			m_IndicatorTextureImage = null;

			if( m_TextureImage != null )
			{
				m_TextureImage.Destructor();
			}
			m_TextureImage = null;
		}

		/// <summary>
		/// Returns the minimap type; this member hides object.GetType when called through a
		/// MinimapIcon reference.
		/// </summary>
		public MinimapIconType GetType() 
		{
			return m_Type; 
		}

		public Mesh GetIconMesh()
		{
			return m_IconMesh;
		}

		public Texture2D GetIconTextureImage()
		{
			return m_TextureImage;
		}

		public Mesh GetIndicatorIconMesh()
		{
			return m_IndicatorIconMesh;
		}

		public Texture2D GetIndicatorIconTextureImage()
		{
			return m_IndicatorTextureImage;
		}

		/// <summary>
		/// OnUpdate can switch the mesh off while m_Enabled stays true. An out-of-range icon
		/// therefore reports false here even though it was never disabled.
		/// </summary>
		public bool IsEnabled() 
		{
			return m_Enabled && m_IconMesh.IsRenderingEnabled();
		}

		/// <summary>
		/// Enabling leaves the indicator mesh alone, and the next OnUpdate decides its state.
		/// Disabling hides both meshes, and OnUpdate then skips all work.
		/// </summary>
		public void SetEnabled( bool enabled )
		{
			if( enabled )
			{
				m_Enabled = true;
				m_IconMesh.SetRenderingEnable( true );
			}
			else
			{
				m_Enabled = false;
				m_IconMesh.SetRenderingEnable( false );
				if( HasIndicator() )
				{
					m_IndicatorIconMesh.SetRenderingEnable( false );
				}
			}
		}

		public void SetLayer( int layer )
		{
			m_Layer = layer;
		}

		public int GetLayer()
		{
			return m_Layer;
		}

		/// <summary>
		/// Replaces the interpolator with a new one built from the value. Any pulse set up by Reset
		/// is lost; for example, SetColor on a CopRadiusIcon stops its blue/red cycle.
		/// </summary>
		public void SetAlpha( float alpha )
		{
			m_Alpha = new InterpolatorFloat( alpha );
		}

		public Color GetColor()
		{
			return m_Color.GetValue();
		}

		public void SetColor( Color color )
		{
			m_Color = new InterpolatorColor( color );
		}

		public abstract Vectormath.Aos.Vector3 GetWorldPosition();

		public abstract void SetWorldPosition( Vectormath.Aos.Vector3 worldPos );

		public abstract float GetYaw();
		
		/// <summary>
		/// True only when the constructor was given createIndicator, because Create builds the
		/// arrow mesh only when the arrow texture exists.
		/// </summary>
		public bool HasIndicator() 
		{
			if( m_IndicatorIconMesh != null )
			{
				return true;
			}				
			return false; 
		}

		public void SetDistanceFromPlayerIconSqr( float distanceSqr )
		{
			m_DistanceFromPlayerIconSqr = distanceSqr;  
		}

		public void SetPlayerIconPosition( Vectormath.Aos.Vector3 playerIconPos )
		{
			m_PlayerIconPosition = playerIconPos;  
		}

		/// <summary>
		/// True when an arrow exists and the last OnUpdate switched it on, which happens only when
		/// the icon was out of range and not dead.
		/// </summary>
		public bool DrawIndicator()
		{
			return HasIndicator() && m_IndicatorIconMesh.IsRenderingEnabled();
		}

		protected virtual bool IsDead() 
		{ 
			return false; 
		}

		/// <summary>
		/// Expects m_DistanceFromPlayerIconSqr to have been set for this frame; it is compared
		/// against the squared minimap range.
		/// </summary>
		public virtual void OnUpdate( Timestep timestep )
		{
			if( m_Enabled )
			{
				// The visible radius is the tweak FOV divided by the distance-check scale.
				// Squaring it lets it be compared with the squared distance without a square root.
				float FOVY_Max			= Tweaks.GetMinimapFovyMax() / Tweaks.GetMinimapDistanceCheckScale();
				float FOVY_SQR			= FOVY_Max * FOVY_Max;
				// Between FOVY_SQR and FOVY_SQR_OFFSETY, neither branch runs and the previous
				// visibility is kept. Example: FOV max 100 and check scale 2 give 50, so FOVY_SQR
				// is 2500; with icon scale 4 the hide threshold is 2501, and a distance² of 2500.5
				// changes nothing.
				float FOVY_SQR_OFFSETY	= FOVY_SQR + Tweaks.GetMinimapIconScale() / 4.0f;
	

				if( m_DistanceFromPlayerIconSqr > FOVY_SQR_OFFSETY )
				{
					m_IconMesh.SetRenderingEnable( false );
					if( HasIndicator() )
					{
						// Off-range icons show the arrow instead, unless the subclass reports the
						// owner dead.
						m_IndicatorIconMesh.SetRenderingEnable( !IsDead() );
					}
				}
				else if( m_DistanceFromPlayerIconSqr <= FOVY_SQR )
				{
					m_IconMesh.SetRenderingEnable( true );
					if( HasIndicator() )
					{
						m_IndicatorIconMesh.SetRenderingEnable( false );
					}
				}

				// The player's own marker is drawn 1.5 times larger than the others.
				float iconScale = m_Type == MinimapIconType.PlayerDriverIcon ? 1.5f * Tweaks.GetMinimapIconScale() : Tweaks.GetMinimapIconScale();

				Vectormath.Aos.Vector3 worldPos	= GetWorldPosition();
				// Height is dropped, so every icon lies in the y = 0 plane of the minimap scene.
				worldPos.mY						= 0.0f;
				float yaw						= GetYaw();
				Vectormath.Aos.Quat orientQ					= Vectormath.Aos.Quat.rotationY( yaw );
				m_IconMesh.SetTranslation( worldPos.mX, 0.0f, worldPos.mZ );
				m_IconMesh.SetOrientationQuat( orientQ.mX, orientQ.mY, orientQ.mZ, orientQ.mW );

				// The quad spans -1 to 1. Scaling it by a distance r therefore makes a disc of
				// radius r in world units.
				if( m_Type == MinimapIconType.CopRadiusIcon )
				{
					m_Color.OnUpdate( timestep );
					iconScale = Tweaks.GetInterceptorDistance();

					// In multiplayer races the multiplayer distance overrides the interceptor
					// distance.
					if( Application.GetApplication().GetRaceLayer().GetRaceComponent().IsMultiplayer() )
					{
						iconScale = Tweaks.GetMultiplayerDistance();
					}
				}

				if( m_Type == MinimapIconType.RoadBlockRadiusIcon )
				{
					m_Color.OnUpdate( timestep );
					iconScale = Tweaks.GetRoadblockRadius();
				}
				
				// Y keeps scale 1 because the quad has no height.
				m_IconMesh.SetScale( iconScale, 1.0f, iconScale );
				m_IconMesh.SetAlphaFactor( m_Alpha.GetValue() );
				// The dead colour replaces the interpolated colour while IsDead is true.
				m_IconMesh.SetColor( (uint)( IsDead() ? m_DeadColor.GetValue().GetARGB() : m_Color.GetValue().GetARGB() ) );
			}
		}
		
		//make an m3g indexed mesh
		private void Create() 
		{
			// Positions have three components and texture coordinates two, per vertex.
			int dimension		= 3;
			int textDimension	= 2;
			
			List< float > coordinates = new List<float>();
			List< float > textcoords = new List<float>();
			
			List< int >	  indices = new List<int>();
			
			// Four corners of a 2×2 square in the XZ plane, centred on the origin.
			coordinates.Add( -1.0f ); coordinates.Add(  0.0f ); coordinates.Add( -1.0f );
			coordinates.Add(  1.0f ); coordinates.Add(  0.0f ); coordinates.Add( -1.0f );
			coordinates.Add( -1.0f ); coordinates.Add(  0.0f ); coordinates.Add(  1.0f );
			coordinates.Add(  1.0f ); coordinates.Add(  0.0f ); coordinates.Add(  1.0f );
			
			// V is flipped against Z: the z = -1 corners get v = 1 and the z = 1 corners get v =
			// 0.
			textcoords.Add( 0.0f ); textcoords.Add( 1.0f );
			textcoords.Add( 1.0f ); textcoords.Add( 1.0f );
			textcoords.Add( 0.0f ); textcoords.Add( 0.0f );
			textcoords.Add( 1.0f ); textcoords.Add( 0.0f );
			
			// Two triangles, 0-1-2 and 1-3-2, cover the square. Culling is disabled below, so
			// their winding does not matter.
			indices.Add( 0 ); indices.Add( 1 ); indices.Add( 2 );
			indices.Add( 1 ); indices.Add( 3 ); indices.Add( 2 );
			
			//-- init vertices
			int numVertices = coordinates.Count / dimension;
			int numIndices	= indices.Count;
			// 12 coordinates / 3 gives 4 vertices, and 6 indices / 3 gives 2 faces.
			int numFaces	= numIndices / 3;
			
			int[] arrayIndices = new int[indices.Count];
			for( int i = 0; i < indices.Count; ++i )
			{
				arrayIndices[i] = indices[i];
			}
			
			//-- create coordinates
			VertexArray positionArray = new VertexArray( numVertices, dimension, 4 );
			float[] arrayCoordinates = new float[coordinates.Count];
			for( int i = 0; i < arrayCoordinates.Length; ++i )
			{
				arrayCoordinates[i] = coordinates[i];
			}
			positionArray.Set( 0, numVertices, arrayCoordinates );
			
			//-- textcoordinates
			VertexArray textureArray = new VertexArray( numVertices, textDimension, 4 );
			float[] arrayTextCoordinates = new float[textcoords.Count];
			for( int i = 0; i < arrayTextCoordinates.Length; ++i )
			{
				arrayTextCoordinates[i] = textcoords[i];
			}
			textureArray.Set( 0, numVertices, arrayTextCoordinates );
			
			//-- create indices
			VertexBuffer vertexBuffer = new VertexBuffer();
			// Scale 1 and a null bias keep the coordinates exactly as listed.
			vertexBuffer.SetPositions( positionArray, 1.0f, null );
			vertexBuffer.SetTexCoords( 0, textureArray, 1.0f, null );
			IndexBuffer indexBuffer = new IndexBuffer( IndexBuffer.TRIANGLES, numFaces, arrayIndices );
			
			// create appearance
			Appearance app = new Appearance();
			app.SetPolygonMode( new PolygonMode() );
			app.GetPolygonMode().SetCulling( PolygonMode.CULL_NONE );
			CompositingMode compositingMode = new CompositingMode();
			// With depth testing off and alpha blending on, overlap between icons is resolved by
			// the appearance layer, not by depth.
			compositingMode.SetDepthWriteEnable( false );
			compositingMode.SetDepthTestEnable( false );
			app.SetCompositingMode( compositingMode );
			app.GetCompositingMode().SetBlending( CompositingMode.ALPHA );
			app.SetTexture( 0, m_TextureImage );
			// The layer is read once here. A later SetLayer changes only the field, not this
			// appearance.
			app.SetLayer( m_Layer );
			
			// mesh
			m_IconMesh = new Mesh( vertexBuffer, indexBuffer, app );
			m_IconMesh.SetColor( (uint)m_IndicatorColor.GetValue().GetARGB() );

			// indicator mesh
			if( m_IndicatorTextureImage != null )
			{
				// create appearance
				Appearance indicatorApp = new Appearance();
				indicatorApp.SetPolygonMode( new PolygonMode() );
				indicatorApp.GetPolygonMode().SetCulling( PolygonMode.CULL_NONE );
				CompositingMode indicatorCompositingMode = new CompositingMode();
				indicatorCompositingMode.SetDepthWriteEnable( false );
				indicatorCompositingMode.SetDepthTestEnable( false );
				indicatorApp.SetCompositingMode( indicatorCompositingMode );
				indicatorApp.GetCompositingMode().SetBlending( CompositingMode.ALPHA );
				indicatorApp.SetTexture( 0, m_IndicatorTextureImage );
				indicatorApp.SetLayer( m_Layer );
				// mesh
				m_IndicatorIconMesh = new Mesh( vertexBuffer, indexBuffer, indicatorApp );
				m_IndicatorIconMesh.SetColor( (uint)m_Color.GetValue().GetARGB() );
			}
		}
		
		protected MinimapIconType	m_Type;

		protected Mesh				m_IndicatorIconMesh;
		protected Mesh				m_IconMesh;
		protected InterpolatorColor m_Color;

		private bool				m_Enabled;

		private Texture2D			m_TextureImage;

		private Texture2D			m_IndicatorTextureImage;

		private int					m_Layer;
		private InterpolatorFloat	m_Alpha;
		private InterpolatorColor m_DeadColor;
		private InterpolatorColor m_IndicatorColor;

		/// <summary>
		/// Written each frame from outside through SetDistanceFromPlayerIconSqr, and read only by
		/// OnUpdate.
		/// </summary>
		private float m_DistanceFromPlayerIconSqr;
		private Vectormath.Aos.Vector3 m_PlayerIconPosition;
	}
}
