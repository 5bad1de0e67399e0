/*
 * Wraps a Unity point light whose colour and name come from an effect that is triggered only
 * briefly. The constructor triggers the named effect, copies its colour and name into a new light,
 * places the light and then stops the effect. setTransform keeps only the translation unless the
 * light rotates, and it always sets the Unity light's depth to -1.5. isLighting checks the flag
 * mask first and then whether two spheres overlap.
 */
using System;
using System.Linq;
using UnityEngine;


namespace ELROREL
{
	public class Light
	{
		private float m_radius;
		private int m_flags;
		private EffectInstance m_effectInstance;	//EffectInstance*
		private bool m_rotates;
		private UnityEngine.Light unityLight;
		private Matrix4x4 m_transform = new Matrix4x4();	//CMatrix4x4
		private Vector4 m_colour = new Vector4();			//CVector4
		private Vector4 m_scale = new Vector4();			//CVector4
		
		public Light( string effectName, Matrix4x4 transform, Vector4 scale, bool isCircular, bool rotates, int flags )
		{
			m_transform = transform;
			m_colour = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
			m_scale = scale;
			// A circular light takes half the larger of its x and y scale as its radius, so scale
			// (4, 2) gives 2; any other light uses the length of the scale vector.
			m_radius = isCircular ? Mathf.Max( scale.x, scale.y ) / 2.0f : VectorMathHelpers.Vector4Length( scale );
			m_flags = flags;
			m_effectInstance = null;
			m_rotates = rotates;
			
			m_effectInstance = EffectManager.it().triggerEffect( effectName, transform );
			m_colour = m_effectInstance.getColour();
			
			unityLight = new GameObject().AddComponent<UnityEngine.Light>();
			unityLight.type = LightType.Point;
			unityLight.color = new Color( m_colour.x, m_colour.y, m_colour.z, m_colour.w );
			// The Unity range is 1.5 times the radius, so it reaches beyond the distance that
			// isLighting counts as lit.
			unityLight.range = m_radius * 1.5f;
			unityLight.intensity = 4.0f;
			unityLight.name = m_effectInstance.getEffect().getName();
			
			setTransform( transform );
			
			EffectManager.it().stopEffect( ref m_effectInstance );
			m_effectInstance = null;
		}
		
		//dealloc
		public virtual void Dispose()
		{
			if( m_effectInstance != null )
			{
				EffectManager.it().stopEffect( ref m_effectInstance );
			}
			
			if( unityLight != null )
			{
				UnityEngine.Object.Destroy( unityLight.gameObject );
				unityLight = null;
			}
		}
		
		public string getName() //NSString*
		{
			return unityLight.name;
		}
		
		public Matrix4x4 getTransform()
		{
			return m_transform;
		}
		
		public Vector4 getColour()
		{
			return m_colour;
		}
		
		public Vector4 getScale()
		{
			return m_scale;
		}
		
		public int getLightingFlags()
		{
			return m_flags;
		}
		
		public void setTransform( Matrix4x4 transform )
		{
			if( !m_rotates )
			{
				// A non-rotating light drops rotation and scale and keeps only the translation
				// column.
				m_transform = MathsUtils.Matrix4x4MakeTranslation( transform.m03, transform.m13, transform.m23 );
			}
			else
			{
				m_transform = transform;
			}
			
			unityLight.transform.position = new Vector3( m_transform.GetColumn(3).x, m_transform.GetColumn(3).y, -1.5f );
		}
		
		public void setColour( Vector4 colour )
		{
			m_colour = colour;
		}
		
		public void setScale( Vector4 scale )
		{
			m_scale = scale;
		}
		
		public float getRadius()
		{
			return m_radius;
		}
		
		public bool getRotates()
		{
			return m_rotates;
		}
		
		public void setRotates( bool rotates )
		{
			m_rotates = rotates;
		}
		
		public bool isLighting( Vector4 translation, float radius, eLightingFlags lightFlags ) //CVector4
		{
			// If the light has none of the requested flag bits set, it never lights anything,
			// whatever the distance.
			if( ( m_flags & (int)lightFlags ) == 0 )
			{
				return false;
			}
			
			float distance = VectorMathHelpers.Vector4Distance( m_transform.GetColumn(3), translation );
			// Lit when the distance between the centres is below the sum of the two radii; with
			// radii 2 and 1, a distance of 2.9 is lit and 3 is not.
			return distance < m_radius + radius;
		}
	}
}
