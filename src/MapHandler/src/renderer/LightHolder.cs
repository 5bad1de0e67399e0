/*
 * Tracks one light and blends its reported position and colour when the light is swapped.
 * switchLight saves the current blended values and starts a 0.5-second timer. update then
 * interpolates from the saved values toward the new light until the timer runs out, and at that
 * point copies the light's values directly. setLight switches without any blend.
 */
using UnityEngine;


public class LightHolder
{
	private ELROREL.Light m_light;                   //Light*
	private float m_moveTimer;
	private float m_unitDistance;
	
	private Vector4 m_previousPosition = new Vector4(); //CVector4
	private Vector4 m_previousColour = new Vector4();   //CVector4
	private Vector4 m_lightPosition = new Vector4();
	private Vector4 m_lightColour = new Vector4();
	
	//initWithNothing
	public LightHolder()
	{
		m_previousPosition = new Vector4();
		m_previousColour = new Vector4();
		m_lightPosition = new Vector4();
		m_lightColour = new Vector4();
		m_light = null;
		m_moveTimer = 0.0f;
		m_unitDistance = 0.0f;
	}
	
	//dealloc
	public virtual void Dispose()
	{
	}

	//update:
	public virtual void update( float timeStep )
	{
		// Once the blend has finished, the stored position and colour are not refreshed again
		// until the next switch.
		if( ( m_light == null ) || ( m_moveTimer <= 0.0f ) )
		{
			return;
		}
		
		m_moveTimer -= timeStep;
		
		
		if( m_moveTimer > 0.0f )
		{
			Vector4 currentPosition = VectorMathHelpers.Vector4Subtract( m_light.getTransform().GetColumn(3), m_previousPosition );
			// The factor (0.5 - timer) / 0.5 rises from 0 to 1 as the timer drops, so a timer of
			// 0.2 gives 0.6, which is 60% of the way from the previous value.
			m_lightPosition = VectorMathHelpers.Vector4Add( VectorMathHelpers.Vector4MultiplyScalar( currentPosition,
				( 0.5f - m_moveTimer ) / 0.5f ), m_previousPosition );
			
			
			Vector4 currentColour = VectorMathHelpers.Vector4Subtract( m_light.getColour(), m_previousColour );
			m_lightColour = VectorMathHelpers.Vector4Add( VectorMathHelpers.Vector4MultiplyScalar( currentColour,
				( 0.5f - m_moveTimer ) / 0.5f ), m_previousColour );
		}
		else
		{
			m_lightPosition = m_light.getTransform().GetColumn(3);
			m_lightColour = m_light.getColour();
		}
	}

	public void setUnitDistance( float distance )
	{
		m_unitDistance = distance;
	}
	
	public float getUnitDistance()
	{
		return m_unitDistance;
	}

	//getStrength
	public float getStrength()
	{
		if( m_light == null )
		{
			return 0.0f;
		}
		
		// With alpha 0.8 and unit distance 0.25 the result is 0.6, and a unit distance above 1
		// makes it negative.
		float strength = 1.0f * m_light.getColour().w * ( 1.0f - m_unitDistance );
		
		return strength;
	}
	
	//getDrawStrength
	public float getDrawStrength()
	{
		// This variant has no null check, so a light must already be set.
		float strength = 1.0f * m_light.getColour().w * ( 1.0f - m_unitDistance );
		
		return strength;
	}
	
	//getStrengthAtDistance:
	public float getStrengthAtDistance( float distance )
	{
		// Strength falls linearly to zero at the light's radius: alpha 1, radius 4 and distance 1
		// give 0.75.
		float strength = 1.0f * m_light.getColour().w * ( 1.0f - distance / m_light.getRadius() );
		return strength;
	}

	
	//initialiseWithLight:
	public void setLight( ELROREL.Light light )
	{
		m_light = light;
		if( light != null )
		{
			m_lightPosition = light.getTransform().GetColumn(3);
			m_lightColour = light.getColour();
			m_moveTimer = 0.0f;
		}
	}
	
	public void switchLight( ELROREL.Light light )
	{
		if( m_light != null )
		{
			m_previousPosition = m_lightPosition;
			m_previousColour = m_lightColour;
			m_moveTimer = 0.5f;
		}
		else
		{
			// When no light was held, no blend starts and the stored position and colour keep
			// their old values.
			m_moveTimer = 0.0f;
		}
		
		m_light = light;
	}
	
	public ELROREL.Light getLight()
	{
		return m_light;
	}
	
	public Vector4 getLightPosition()
	{
		return m_lightPosition;
	}
	
	public Vector4 getLightColour()
	{
		return m_lightColour;
	}
}
