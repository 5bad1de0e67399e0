/*
 * Adds a brightness value, defaulting to 1, to a renderable instance; this class only stores it
 * and returns it.
 */
using UnityEngine;

public class RenderableInstanceLight : RenderableInstance
{
    float m_brightness;

    public RenderableInstanceLight(MaterialType material) : base(material)
    {
        m_brightness = 1;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public float getBrightness()
    {
        return m_brightness;
    }

    public void setBrightness(float brightness)
    {
        m_brightness = brightness;
    }
}
