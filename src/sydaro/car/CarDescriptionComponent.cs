/*
 * Holds the fixed description of one car: its names, asset file names, four stat ratings, cop
 * flag, required rank, default color and owning career. The static ComponentType ties the name
 * "CarDescriptionComponent" to Create and Deserialize. The scene loader uses these to build an
 * empty instance and then fill it from serialized data. The id, cop flag and parent career are not
 * read there and come in later through their setters.
 */
using System;
using Vectormath.Aos;
using cynovik;
using cynovik.componentsold;
using sydaro.gamedata;
using cynovik.serialization;
using Serialization = cynovik.serialization;

namespace sydaro.car
{

public class CarDescriptionComponent : Component
{
    /// <summary>
    /// Registration shared by every instance; Type and GetType both return it.
    /// </summary>
    private static ComponentType result
        =
            new ComponentType("CarDescriptionComponent", Component.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));

    private string               m_Manufacturer;
    private string               m_Model;
    private string               m_PrefabFilename;
    private string               m_SoundBaseName;
    private string               m_Id;
    private float                m_Speed;
    private float                m_Handling;
    private float                m_Acceleration;
    private float                m_Nitro;
    private bool                 m_IsCop;
    private string               m_RequiredRankID;
    private Color                m_DefaultColor;
    private CareerDescriptionComponent m_ParentCareer;

    public CarDescriptionComponent()
    {
        m_Manufacturer      = "";
        m_Model             = "";
        m_PrefabFilename    = "";
        m_SoundBaseName     = "";
        m_Id                = "";
        m_Acceleration      = 0.0f;
        m_Handling          = 0.0f;
        m_Nitro             = 0.0f;
        m_Speed             = 0.0f;
        m_IsCop             = false;
        m_RequiredRankID    = null;
    }   

    public static new ComponentType Type()
    {
        return result;
    }

    /// <summary>
    /// Returns the shared registration, so code holding a plain Component still gets this
    /// component's type.
    /// </summary>
    public override ComponentType GetType()
    {
        return Type();
    }

    public static Component Create()
    {
        Component result = new CarDescriptionComponent();
        return result;
    }

    /// <summary>
    /// The component passed in is expected to be one built by Create, and the serialized values are
    /// written straight into its fields.
    /// </summary>
    public static void Deserialize(Component component, Serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
        CarDescriptionComponent carDescriptionComponent = component as CarDescriptionComponent;
    
        carDescriptionComponent.m_Manufacturer      = object_.GetString("Manufacturer");
        carDescriptionComponent.m_Model             = object_.GetString("Model");
        carDescriptionComponent.m_PrefabFilename    = object_.GetString("PrefabFilename");
        carDescriptionComponent.m_SoundBaseName     = object_.GetString("SoundBaseName");

        carDescriptionComponent.m_Acceleration      = object_.GetFloat("Acceleration");
        carDescriptionComponent.m_Handling          = object_.GetFloat("Handling");
        carDescriptionComponent.m_Nitro             = object_.GetFloat("Nitro");
        carDescriptionComponent.m_Speed             = object_.GetFloat("Speed");
        // The rank id is read from the "RequiredRankPrefabFilename" key.
        carDescriptionComponent.m_RequiredRankID    = object_.GetString("RequiredRankPrefabFilename");

        // Without color fields the default stays at all four components 255. Flat Red, Green and
        // Blue fields on the car object are checked first, and a nested DefaultCarColor object
        // only when Red is absent. Once Red is found, Green and Blue are read as well.
        Color defaultColor = new Color(255, 255, 255, 255);
        if(object_.HasField("Red"))
        {
            byte r = (byte)object_.GetUnsignedChar("Red");
            byte g = (byte)object_.GetUnsignedChar("Green");
            byte b = (byte)object_.GetUnsignedChar("Blue");
            // Built with 255 as the first component, followed by the red, green and blue values
            // that were read.
            defaultColor = new Color((byte)255, r, g, b);
        }
        else if (object_.HasField("DefaultCarColor"))
        {
            Serialization.Object colorObj = object_.GetObject("DefaultCarColor");
            byte r = (byte)colorObj.GetUnsignedChar("Red");
            byte g = (byte)colorObj.GetUnsignedChar("Green");
            byte b = (byte)colorObj.GetUnsignedChar("Blue");
            defaultColor = new Color((byte)255, r, g, b);
        }
        carDescriptionComponent.m_DefaultColor = defaultColor;
    }

    public string       GetManufacturer()
    {
        return m_Manufacturer;
    }

    public string       GetModel()
    {
        return m_Model;
    }

    public string       GetPrefabFilename()
    {
        return m_PrefabFilename;
    }

    public string       GetSoundBaseName()
    {
        return m_SoundBaseName;
    }

    public string       GetID()
    {
        return m_Id;
    }

    public void         SetID(string id)
    {
        m_Id = id;
    }

    public float        GetAcceleration()
    {
        return m_Acceleration;
    }

    public float        GetHandling()
    {
        return m_Handling;
    }

    public float        GetNitro()
    {
        return m_Nitro;
    }

    public float        GetSpeed()
    {
        return m_Speed;
    }

    public bool         IsCop()
    {
        return m_IsCop;
    }

    public void         SetIsCop(bool isCop)
    {
        m_IsCop = isCop;
    }

    public string       GetRequiredRankID()
    {
        return m_RequiredRankID;
    }

    public Color        GetDefaultColor()
    {
        return m_DefaultColor;
    }

    public CareerDescriptionComponent GetParentCareer()
    {
        return m_ParentCareer;
    }

    public void SetParentCareer(CareerDescriptionComponent parent)
    {
        m_ParentCareer = parent;
    }

    /// <summary>
    /// Cars are ordered by Speed alone, so two cars of equal speed are neither less nor greater,
    /// and the other stats play no part.
    /// </summary>
    public static bool operator < (CarDescriptionComponent a, CarDescriptionComponent b)
    {
        return a.GetSpeed() < b.GetSpeed();
    }

    public static bool operator > (CarDescriptionComponent a, CarDescriptionComponent b)
    {
        return a.GetSpeed() > b.GetSpeed();
    }

}

}
