/*
 * Keeps a single reference-counted instance that owns three lists of lights: static lights,
 * dynamic lights, and lights flagged for characters. The add methods build a Light and put it in
 * the list for its kind. They also put it in the character list when the eLightingFlag_Char bit is
 * set, and destroyLight removes it from the same lists. The query methods test one list against a
 * sphere. Two static helpers turn a light or an effect instance into a dictionary of numbers keyed
 * by strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ELROREL;


public class LightManager
{
	//-----------------------
	// singleton boilerplate
	//-----------------------
	public static int s_refCount = 0;
	
	private static LightManager s_singleton = null;
	
	public static LightManager initialise()
	{
		// Only the first call creates the instance, but every call adds a reference, so each
		// initialise needs a matching destroy.
		if (s_singleton == null)
		{
			s_singleton = new LightManager();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		// Requires an earlier initialise. A reference is dropped before the check, and a non-zero
		// forced argument disposes the instance even while other references remain.
		s_singleton.removeReference(1);
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if (s_singleton != null)
				s_singleton.Dispose();
			s_singleton = null;
		}
	}

	public static LightManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return (s_singleton != null);
	}
	
	
	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	//dealloc
	public virtual void Dispose()
	{
	}

	//-----------------------
	// CLASS
	//-----------------------
	private LightList m_staticLightList = new LightList();       //NSMutableArray*
	private LightList m_dynamicLightList = new LightList();      //NSMutableArray*
	private LightList m_characterLightList = new LightList();    //NSMutableArray*
	
	//init
	public LightManager()
	{
	}
	
	public void addReference()
	{
		s_refCount++;
	}

	//PUBLIC:
	public int getReferenceCount()
	{
		return s_refCount;
	}

	public static NSMutableDictionary getDictionaryForLight( ELROREL.Light light )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		
		Vector4 scale = light.getScale();
		
		// Gives back the circular flag by comparing the radius with the scale: a circular light
		// with scale (4, 2) has radius 2, which is within 4, so the flag reads true.
		bool isCircular = ( (light.getRadius() <= scale.x) || (light.getRadius() <= scale.y) );
		dictionary.setObjectforKey( NSNumber.numberWithBool(isCircular), "circular" );
		dictionary.setObjectforKey( NSNumber.numberWithBool( light.getRotates() ), "rotates" );
		// The stored effect name is the Unity light's name, which the Light constructor copied
		// from the effect.
		dictionary.setObjectforKey( light.getName(), "effect" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( light.getTransform().m03 ), "x" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( light.getTransform().m13 ), "y" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( scale.x ), "xs" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( scale.y ), "ys" );
		
		Vector4 colour = light.getColour();
		dictionary.setObjectforKey( NSNumber.numberWithFloat( colour.x ), "r" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( colour.y ), "g" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( colour.z ), "b" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( colour.w ), "a" );
		
		return dictionary;
	}

	public static NSMutableDictionary getDictionaryForEffectInstance( EffectInstance instance )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		
		dictionary.setObjectforKey( instance.getEffect().getName(), "effect" );

		Matrix4x4 instanceTransform = instance.getTransform();

		// Only the upper-left 2x2 block and the x and y translation are written, under keys "30"
		// and "31" for m03 and m13.
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m00 ), "00" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m01 ), "01" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m10 ), "10" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m11 ), "11" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m03 ), "30" );
		dictionary.setObjectforKey( NSNumber.numberWithFloat( instanceTransform.m13 ), "31" );
		
		return dictionary;
	}

	//PUBLIC:
	public ELROREL.Light addDynamicLight( string effectName, Matrix4x4 transform, Vector4 scale, //NSString*, CMatrix4x4, CVector4, 
		bool isCircular, bool rotates, int lightFlags )
	{
		ELROREL.Light light = new ELROREL.Light( effectName, transform, scale, isCircular, rotates, lightFlags ); //Light*
		m_dynamicLightList.Add( light );
		
		// A light flagged for characters sits in two lists at once, so every removal has to clear
		// both.
		if( ( lightFlags & (int)eLightingFlags.eLightingFlag_Char ) != 0 )
			m_characterLightList.Add( light );
		
		return light;
	}

	//PUBLIC:
	public ELROREL.Light addStaticLight( string effectName, Matrix4x4 transform, Vector4 scale,    //NSString*, CMatrix4x4, CVector4, 
		bool isCircular, bool rotates, int lightFlags )
	{
		ELROREL.Light light = new ELROREL.Light( effectName, transform, scale, isCircular, rotates, lightFlags ); //Light*
		m_staticLightList.Add( light );
		
		if( ( lightFlags & (int)eLightingFlags.eLightingFlag_Char ) != 0 )
			m_characterLightList.Add( light );
		
		return light;
	}
	
	public void destroyLight( ELROREL.Light light ) //Light*
	{
		// Any light not found in the dynamic list is handled as static, and either branch then
		// disposes it, which destroys its Unity light object.
		if (!m_dynamicLightList.Contains ( light ) )
		{
			m_staticLightList.Remove( light );
			if( ( light.getLightingFlags() & (int)eLightingFlags.eLightingFlag_Char ) != 0 )
				m_characterLightList.Remove( light );
		}
		else
		{
			m_dynamicLightList.Remove( light );
			if( ( light.getLightingFlags() & (int)eLightingFlags.eLightingFlag_Char ) != 0 )
				m_characterLightList.Remove( light );
		}	
		
		if (light != null)
			light.Dispose();
	}

	public bool isStaticLit( Vector4 translation, float radius, eLightingFlags lightFlags ) //CVector4
	{
		foreach( ELROREL.Light light in m_staticLightList )
		{
			// Returns at the first light that reaches the sphere.
			if( light.isLighting( translation, radius, lightFlags ) )
			{
				return true;
			}
		}
		return false;
	}

	public bool isDynamicLit( Vector4 translation, float radius, eLightingFlags lightFlags ) //CVector4
	{
		foreach( ELROREL.Light light in  m_dynamicLightList )
		{
			if( light.isLighting( translation, radius, lightFlags ) )
			{
				return  true;
			}
		}
		return false;
	}
	
	public bool isStaticLitList( Vector4 translation, float radius, eLightingFlags lightFlags, LightList lights ) //CVector4, NSMutableArray**
	{
		foreach( ELROREL.Light light in m_staticLightList )
		{
			if( light.isLighting( translation, radius, lightFlags ) )
			{
				// Hits are appended to the caller's list, which is not cleared first, so the
				// result is true if that list already held entries.
				lights.Add( light ); //addObject
			}
		}
		return lights.size() > 0;
	}
	
	public bool isDynamicLitList( Vector4 translation, float radius, eLightingFlags lightFlags, LightList lights ) //CVector4, NSMutableArray**
	{
		foreach( ELROREL.Light light in  m_dynamicLightList )
		{
			if( light.isLighting( translation, radius, lightFlags ) )
			{
				lights.Add( light ); //addObject
			}
		}
		return lights.size() > 0;
	}

	/// <summary>
	/// Returns the live list itself, so later add and destroy calls change what the caller sees.
	/// </summary>
	public LightList getCharacterLightList() //NSMutableArray*, --readonly
	{
		return m_characterLightList;
	}
}
