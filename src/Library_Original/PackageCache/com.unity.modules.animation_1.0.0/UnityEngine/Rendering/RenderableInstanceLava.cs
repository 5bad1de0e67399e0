/*
 * Adds a lava animation on top of a renderable instance that uses the lava material type.
 * updateAnimation advances a flow time and a glow value that ramps up and down by small random
 * steps drawn from a seeded dice. After the base submit, submit passes the reveal amount, glow,
 * time and alpha to the shader as one vector.
 */
using UnityEngine;

public class RenderableInstanceLava : RenderableInstance
{
    private float m_flowSpeed;
    private float m_time;
    private float m_glow;
    private float m_revealAmount;
    private bool m_glowUp;

    /// <summary>
    /// Seeded with a fixed value in the constructor; setFlickerSeed truncates its float argument to
    /// an int seed.
    /// </summary>
    private Dice m_flickerDice = new Dice();

    public RenderableInstanceLava() : base(MaterialType.eMaterialLava)
    {
        m_flowSpeed = 1; ;
        m_glowUp = true;
        m_glow = 0;
        m_revealAmount = 1.75f;
        m_time = 0;

        m_flickerDice.setSeed(3248763);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
	
    public void updateAnimation( float timeStep )
    {
        m_time = m_time + timeStep * m_flowSpeed;
        while (m_time <= -1.0)
        {
            m_time += 1;
        }

        while (m_time >= -1.0)
        {
            m_time -= 1;
        }

        // For a non-negative roll, flicker lies between -2 and 3, so each step moves glow by -0.02
        // to 0.03, leaning toward the current direction. Glow is clamped to the range 0 to 1, and
        // the direction flips at each end.
        int flicker = (int)(m_flickerDice.rand() % 6) - 2;
        float dt = flicker * 0.01f;
        if (m_glowUp == true)
        {
            m_glow += dt;
            if (m_glow >= 1)
            {
                m_glowUp = false;
                m_glow = 1;
            }
        }
        else
        {
            m_glow -= dt;
            if (m_glow <= 0)
            {
                m_glowUp = true;
                m_glow = 0;
            }
        }
    }

    public void setFlowSpeed(float flowSpeed)
    {
        m_flowSpeed = flowSpeed;
    }

    public float getFlowSpeed()
    {
        return m_flowSpeed;
    }

    public void setRevealAmount(float amount)
    {
        m_revealAmount = amount;
    }

    public float getRevealAmount()
    {
        return m_revealAmount;
    }

    public void setFlickerSeed(float seed)
    {
        m_flickerDice.setSeed((int)seed);
    }

    public float getFlickerAmount()
    {
        return m_glow;
    }

    public float getAnimationTime()
    {
        return m_time;
    }
    
    public override void submit(RenderableLayer renderableLayer, int drawOrder = 0, int depth = 0)
    {
        base.submit(renderableLayer, drawOrder, depth);

        // Packs reveal, glow, time and alpha into the x, y, z and w components of the
        // lavaParameters shader vector.
        Vector4 parameters = new Vector4( getRevealAmount(), getFlickerAmount(), getAnimationTime(), getAlpha() );
        unityGameObject.renderer.material.SetVector( "lavaParameters", parameters );
    }
}
