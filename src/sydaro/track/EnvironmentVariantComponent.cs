/*
 * Describes one environment variant of a track, loaded from scene data. It holds a visibility tag,
 * a time-of-day id, switches for car and chopper lights, texture name substitutions, environment
 * maps for cop and racer cars, an optional replacement fog component and the ambient light colour.
 * LoadData fills all of these. FilterTextureFilename rewrites texture names through the
 * substitution table, and GetEnvironmentMap picks a map by side. Destructor tears down both maps
 * and the fog component and clears the fields before the base teardown.
 */
using System;
using System.Collections.Generic;

namespace sydaro
{
namespace track
{
public class EnvironmentVariantComponent : cynovik.componentsold.Component
{
    public EnvironmentVariantComponent()
    	: base()
    {
    	m_EnableRaycastCarLights = false;
    	m_EnableTrafficCarLights = false;
    	m_EnableChopperSpotlights = false;
    	m_TextureReplacements = new Dictionary<string, string>();
    	m_CopEnvironmentMap = null;
    	m_RacerEnvironmentMap = null;
    	m_FogReplacement = null;
    }
    
    /// <summary>
    /// Each owned object is torn down only if present, and its field is then cleared, so a second
    /// call skips it.
    /// </summary>
    public override void Destructor()
    {
    	if (m_CopEnvironmentMap != null)
    	{
    		m_CopEnvironmentMap.Destructor();
    	}
    	m_CopEnvironmentMap = null;
    	
    	if (m_RacerEnvironmentMap != null)
    	{
    		m_RacerEnvironmentMap.Destructor();
    	}
    	m_RacerEnvironmentMap = null;
    	
    	if (m_FogReplacement != null)
    	{
    		m_FogReplacement.Destructor();
    	}
    	m_FogReplacement = null;
    	
    	base.Destructor();
    }
    
    private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType(
    	"EnvironmentVariantComponent",
    	cynovik.componentsold.Component.Type(),
    	new cynovik.componentsold.ComponentType.CreateCallback(EnvironmentVariantComponent.Create),
    	new cynovik.componentsold.ComponentType.DeserializeCallback(EnvironmentVariantComponent.Deserialize));
    static public cynovik.componentsold.ComponentType Type() 
    {
        return result;
    }

    static public cynovik.componentsold.Component Create()
    {
        return new EnvironmentVariantComponent();
    }

    static public void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
    {
        EnvironmentVariantComponent fixedTrackPositionComponent = component as EnvironmentVariantComponent;
        fixedTrackPositionComponent.LoadData(sceneDeserializer, object_);
    }
    
    public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
    {
        m_VisibilityTag = object_.GetString("VisibilityTag");
        m_TimeOfDayStringID = object_.GetString("TimeOfDay");
        // Each light switch is off when its key is absent.
        m_EnableRaycastCarLights = (object_.Get("EnableRaycastCarLights", false));
        m_EnableTrafficCarLights = (object_.Get("EnableTrafficCarLights", false));
        m_EnableChopperSpotlights = (object_.Get("EnableChopperSpotlights", false));
        
        cynovik.serialization.Array textureReplacements = object_.GetArray("TextureReplacements");
        // Dictionary.Add throws on a duplicate key, so each OriginalTextureName may appear only
        // once across the array and any earlier load.
        for (int i = 0; i < textureReplacements.Size(); ++i)
        {
        	cynovik.serialization.Object textureReplacement = textureReplacements.GetObject(i);
        	string originalTexture = textureReplacement.GetString("OriginalTextureName");
        	string replacementTexture = textureReplacement.GetString("ReplacementTextureName");
        	m_TextureReplacements.Add(originalTexture, replacementTexture);
        }
        
        // An empty or absent filename leaves that map null.
        m_CopEnvironmentMap = LoadEnvironmentMap(lookup, object_.GetString("CopEnvMapFilename", ""));
        m_RacerEnvironmentMap = LoadEnvironmentMap(lookup, object_.GetString("RacerEnvMapFilename", ""));
        
        // The fog reference is resolved through the scene lookup from its serialized reference
        // object.
        m_FogReplacement = lookup.FindComponent<FogComponent>(object_.GetObject("FogReplacement"));
        
        cynovik.serialization.Object ambientLightColour = object_.GetObject("AmbientLightColour");
        // Each channel is read as an unsigned byte (0–255). The first Color argument is fixed at
        // 255.
        byte r = ambientLightColour.GetUnsignedChar("Red");
        byte g = ambientLightColour.GetUnsignedChar("Green");
        byte b = ambientLightColour.GetUnsignedChar("Blue");
        m_AmbientLightColour = new cynovik.Color((byte)255, r, g, b);
    }
    
    public static microedition.m3g.Texture2D LoadEnvironmentMap(cynovik.componentsold.ISceneLookup lookup, string filename)
    {
    	microedition.m3g.Texture2D environmentMap = null;
    	if (filename.Length > 0)
        {
            string m3gFilename;
            // A leading slash is added when missing; for example, "env" becomes "/env".
            if (filename[0] != '/')
            {
                m3gFilename = "/" + filename;
            }
            else
            {
                m3gFilename = filename;
            }

            // Only the first object in the file is used, and it must be an Image2D. An empty file
            // leaves the map null.
            List<microedition.m3g.Object3D> objects = lookup.GetAssetCollection().GetM3GFile(m3gFilename);
            if (objects.Count > 0)
            {
                microedition.m3g.Image2D image = objects[0] as microedition.m3g.Image2D;
                image.LoadTexture();
                environmentMap = new microedition.m3g.Texture2D(image);
            }
            if (environmentMap != null)
            {
                // Environment maps are blended additively and clamped on both axes. Nearest
                // filtering is used between mipmap levels and linear filtering within the image.
                environmentMap.SetBlending(microedition.m3g.Texture2D.FUNC_ADD);
                environmentMap.SetWrapping(microedition.m3g.Texture2D.WRAP_CLAMP, microedition.m3g.Texture2D.WRAP_CLAMP);
                environmentMap.SetFiltering(microedition.m3g.Texture2D.FILTER_NEAREST, microedition.m3g.Texture2D.FILTER_LINEAR);
            }
        }
    	return environmentMap;
    }
    
    public override cynovik.componentsold.ComponentType GetType() { return Type(); }
	
	public string GetVisibilityTag() { return m_VisibilityTag; }
	
	public string GetTimeOfDayStringID() { return m_TimeOfDayStringID; }
	
	public bool AreRaycastCarLightsEnabled() { return m_EnableRaycastCarLights; }
	public bool AreTrafficCarLightsEnabled() { return m_EnableTrafficCarLights; }
	public bool AreChopperSpotlightsEnabled() { return m_EnableChopperSpotlights; }
	
	public void FilterTextureFilename(ref string textureFilename)
	{
		// Only the first matching key is applied, and only at its first occurrence. For example,
		// key "day" with value "night" turns "road_day_01" into "road_night_01". When several keys
		// match, the winner depends on the dictionary's enumeration order.
		foreach (KeyValuePair<string, string> pair in m_TextureReplacements)
		{
			int pos = textureFilename.IndexOf(pair.Key);
			if (pos >= 0)
			{
				textureFilename = textureFilename.Substring(0, pos) + pair.Value + textureFilename.Substring(pos + pair.Key.Length);
				return;
			}
		}
	}
    
    /// <summary>
    /// True returns the cop map and false the racer map; either one may be null.
    /// </summary>
    public microedition.m3g.Texture2D GetEnvironmentMap(bool cop)
    {
    	if (cop)
    	{
    		return m_CopEnvironmentMap;
    	}
    	else
    	{
    		return m_RacerEnvironmentMap;
    	}
    }
    
    public FogComponent GetFogReplacement() { return m_FogReplacement; }
    
    public cynovik.Color GetAmbientLightColour() { return m_AmbientLightColour; }
    
    /// <summary>
    /// Both strings start empty, so their getters return "" until LoadData runs.
    /// </summary>
    private string m_VisibilityTag = "";
	private string m_TimeOfDayStringID = "";
    private bool m_EnableRaycastCarLights;
    private bool m_EnableTrafficCarLights;
    private bool m_EnableChopperSpotlights;
    private Dictionary<string, string> m_TextureReplacements;
    private microedition.m3g.Texture2D m_CopEnvironmentMap;
    private microedition.m3g.Texture2D m_RacerEnvironmentMap;
    private FogComponent m_FogReplacement;
    private cynovik.Color m_AmbientLightColour;
}
}
}
