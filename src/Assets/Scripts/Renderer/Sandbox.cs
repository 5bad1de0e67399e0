/*
 * Reference-counted singleton holding render tuning values: tile and GBuffer draw toggles, light
 * brightness, specular amount and power, reflective amount, room rotation, variation, item ID, and
 * a tint colour with an override flag. The constructor sets the defaults, each setter stores its
 * argument as given, and nothing in the class itself reads the values.
 */
using UnityEngine;

public class Sandbox
{
    /// <summary>
    /// Static, so the count belongs to the class: each initialise call adds one and each destroy
    /// call removes one.
    /// </summary>
    public static int s_refCount;

	private bool m_drawTile;
	private bool m_drawGBuffer;
	private float m_lightBrightness;

	private float m_specularAmount;
	private float m_specularPower;

	private float m_reflectiveAmount;

    private float m_roomRotation;

	private int m_variation;
	private int m_itemID;

    private bool   m_tintOverride;
    private Vector4 m_tintColour;

    public Sandbox()
	{
		m_drawTile = false;
		m_drawGBuffer = false;
		m_lightBrightness = 1;
        m_specularAmount = 0.5f;
        m_reflectiveAmount = 0.5f;
		m_specularPower = 5;
		m_variation = 10000;
        m_roomRotation = 0;

		m_itemID = 0 ;

        m_tintOverride = false;
        // The tint starts as (1,0,0,1) with the override flag off; the two values are set
        // independently.
        m_tintColour = new Vector4(1, 0, 0, 1);

    }

    //
    // STATIC Singleton Methods.
    //

    // m_singleton ...

    private static Sandbox s_singleton = null;

    /// <summary>
    /// The instance is created only on the first call, but every call adds to the count, so each
    /// call needs a matching destroy.
    /// </summary>
    public static Sandbox initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new Sandbox();
        }

        s_singleton.addReference();

        return s_singleton;
    }

    /// <summary>
    /// s_singleton is used before any null test, so a prior initialise is required. The instance is
    /// disposed when the count reaches 0 or forced is nonzero.
    /// </summary>
    public static new void destroy(int forced = 0)
    {
        s_singleton.removeReference();

        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            if (s_singleton != null)
                s_singleton.Dispose();
            s_singleton = null;
        }
    }

    public static Sandbox it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }

    // Instanced Reference Counting ...

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

   /// <summary>
   /// No setter clamps or checks its value: setLightBrightness(-2), for example, is kept as -2.
   /// </summary>
   public void setDrawTile(bool on)
    {
        m_drawTile = on;
    }

    public bool getDrawTile()
    {
        return m_drawTile;
    }

    public void setDrawGBuffer(bool on)
    {
        m_drawGBuffer = on;
    }

    public bool getDrawGBuffer()
    {
        return m_drawGBuffer;
    }

    public  void setLightBrightness(float value)
    {
	        m_lightBrightness = value;
    }

    public float getLightBrightness()
    {
        return m_lightBrightness;
    }

	public  void setVariation(int variation)
	 {
	        m_variation = variation;
	 }

    public int getVariation()
    {
        return m_variation;
    }

    public void setSpecularAmount(float amount)
    {
        m_specularAmount = amount;
    }

    public float getSpecularAmount()
    {
        return m_specularAmount;
    }

	public  void setSpecularPower(float amount)
     {
         m_specularPower = amount;
     }

     public float getSpecularPower()
     {
         return m_specularPower;
     }

    public void setReflectiveAmount(float amount)
    {
        m_reflectiveAmount = amount;
    }

    public float getReflectiveAmount()
    {
        return m_reflectiveAmount;
    }

    public  void setRoomRotation(float amount)
	 {
	        m_roomRotation = amount;
	 }
 
     public float getRoomRotation()
     {
         return m_roomRotation;
     }

    public  void setItemID(int itemID)
	 {
	        m_itemID = itemID;
	 }

    public int getItemID()
    {
        return m_itemID;
    }

    public void setTintOverride(bool overrideVar)
    {
        m_tintOverride = overrideVar;
    }

    public bool getTintOverride()
    {
        return m_tintOverride;
    }

    public void setTintColour(Vector4 tint)
    {
        m_tintColour = tint;
    }

    public Vector4 getTintColour()
    {
        return m_tintColour;
    }
    public virtual void Dispose()
    {
    }


};
