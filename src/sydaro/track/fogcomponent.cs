/*
 * Wraps an M3G Fog in the scene component system. A static ComponentType registers the component's
 * name, parent type, factory and deserializer. LoadData sets a linear fog range from "Near" and
 * "Far", then a colour from either flat Red/Green/Blue fields or a nested "Colour" object. Either
 * way the colour is packed as opaque ARGB. CopyFrom copies another component's colour and range,
 * and Destructor releases the fog.
 */
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using microedition.m3g;

namespace sydaro.track
{
	public class FogComponent : Component
	{
        private Fog m_Fog;

        public FogComponent()
        {
            m_Fog = new Fog();
		}
        public override void Destructor()
        {
            if(m_Fog != null)
            {
                m_Fog.Destructor();
            }
            m_Fog = null;
            base.Destructor();
        }
        public static ComponentType Type()
        {
            return result;
        }
        public static Component Create()
        {
            return new FogComponent();
        }
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            FogComponent fogComponent = component as FogComponent;
            // The cast yields null if the registered component is not a FogComponent.
            fogComponent.LoadData(sceneDeserializer, object_);
        }
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            // Range is always linear, using the stored near and far distances.
            this.m_Fog.SetLinear(object_.GetFloat("Near"), object_.GetFloat("Far"));
            // The presence of a flat "Red" field decides the layout; Green and Blue are then
            // expected alongside it. Otherwise a "Colour" object must exist.
            if (object_.HasField("Red"))
            {
                int R = object_.GetUnsignedChar("Red");
                int G = object_.GetUnsignedChar("Green");
                int B = object_.GetUnsignedChar("Blue");
                // Alpha is fixed at 0xff, so the fog colour is always opaque.
                cynovik.Color colour = new cynovik.Color((byte)0xff, (byte)R, (byte)G, (byte)B);
                this.m_Fog.SetColor(colour.GetARGB());
            }
            else
            {
                Object colourObject = object_.GetObject("Colour");
                int red = colourObject.GetUnsignedChar("Red");
                int green = colourObject.GetUnsignedChar("Green");
                int blue = colourObject.GetUnsignedChar("Blue");
                cynovik.Color colour = new cynovik.Color((byte)0xff, (byte)red, (byte)green, (byte)blue);
                this.m_Fog.SetColor(colour.GetARGB());
            }
        }
        public override ComponentType GetType()
        {
            return FogComponent.Type();
        }
        public Fog GetFog()
        {
            return this.m_Fog;
        }
		/// <summary>
		/// Copies values into this component's own Fog rather than sharing the other component's
		/// object.
		/// </summary>
		public void CopyFrom( FogComponent other )
		{
			m_Fog.SetColor( other.m_Fog.GetColor() );
			m_Fog.SetLinear( other.m_Fog.GetNearDistance(), other.m_Fog.GetFarDistance() );
		}

        /// <summary>
        /// Registers the component under "FogComponent" with Component as its parent type; Type and
        /// GetType both return this instance.
        /// </summary>
        private static ComponentType result = new ComponentType("FogComponent", Component.Type (), Create, Deserialize);
    }
}
