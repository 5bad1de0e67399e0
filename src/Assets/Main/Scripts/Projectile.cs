/*
 * Moves one projectile in a straight line from a start point to the destination held in its
 * ProjectileData, carrying up to two effects along with it. initialise copies the data, builds a
 * matrix that faces the destination, looks up speed, effects and sounds by the projectile's name,
 * and marks it valid. Each update steps the projectile forward. Once it passes the destination,
 * update applies the combat result, plays the hit effect and sound, stops its effects and clears
 * the valid flag, which callers poll through isValid.
 */
using UnityEngine;
using System.Collections.Generic;
using ExtensionMethods;

public class Projectile
{
    private string m_name;
    private string[] m_effectNames = new string[2]; // Projectile can have up to two effects.
    private EffectInstance[] m_effectInstance = new EffectInstance[2]; // When we trigger the effect we keep the handle.
    
    /// <summary>
    /// Column 1 is the travel direction, column 2 the z axis, column 0 their cross product, and
    /// column 3 the current position.
    /// </summary>
    private Matrix4x4 m_transform;
    private Vector4 m_direction;
    private float m_speed;
    private ProjectileData m_data = new ProjectileData();
    private string m_hitEffectName;
    private string m_hitSoundEffectName;
    private bool m_isValid;

    public Projectile()
    {
        m_name = null;
        m_hitEffectName = null;
        m_hitSoundEffectName = null;
        m_speed = 2.0F;
        m_isValid = false;
        
        for (int i = 0; i < 2; ++i)
        {
            m_effectInstance[i] = null;
        }
    }
    /// <summary>
    /// Effects only need stopping while the projectile is still valid, because after a hit update
    /// has already stopped them. Slots fill from 0, so the first null ends the loop.
    /// </summary>
    virtual public void Dispose()
    {
        if (m_isValid)
        {
            for (int i = 0; i < 2; ++i)
            {
                if (m_effectInstance[i] == null)
                {
                    break;
                }
                EffectManager.it().stopEffect(ref m_effectInstance[i]);
            }
        }
        m_name.release();
    }
    public void initialise(string name, Vector4 start, ProjectileData data)
    {
        m_name = name;
        m_data.CopyFrom(data);
        Vector4 direction = m_data.getDestination() - start;
        // Zeroing w keeps the direction a pure vector, so normalising ignores any difference in w.
        direction.w = 0.0f;
        m_direction = direction.normalized;
        
        m_transform.SetColumn(2, new Vector4(0.0F, 0.0F, 1.0F, 0.0F));
        m_transform.SetColumn(0, VectorMathHelpers.Vector4CrossProduct(m_direction, m_transform.GetColumn(2)));
        m_transform.SetColumn(1, m_direction);
        
        m_transform.SetColumn(3, (Vector4)start);
        // Sets the position's w to 1, whatever start.w was.
        m_transform.m33 = 1.0F;
        
        m_speed = ProjectileManager.it().getProjectileSpeed(name);
        List<string> effectNames = ProjectileManager.it().getEffectList(name);
        int i = 0;
        // Slots fill from index 0 in list order, which the loops that stop at the first null rely
        // on; each array has two slots.
        foreach (string effectName in effectNames)
        {
            m_effectNames[i] = effectName;
            m_effectInstance[i] = EffectManager.it().triggerEffect(m_effectNames[i], m_transform);
            i++;
        }
        
        m_hitEffectName = ProjectileManager.it().getHitEffectName(name);
        m_hitSoundEffectName = ProjectileManager.it().getHitSoundEffectName(name);
        
        string soundEffect = ProjectileManager.it().getSoundEffectName(name);
        if (soundEffect != null && soundEffect.Length > 0)
        {
            // The launch sound plays at the destination, not at the start point.
            AudioManager.it().playSFXAtPosition(soundEffect, eAudioChannel.eAudioChannelCombat, m_data.getDestination(), false);
        }
        
        m_isValid = true;
    }
    virtual public void update(float timeStep)
    {
        // Moves the position by direction times speed times timeStep; for example, speed 2 over a
        // 0.5 step moves 1 unit.
        m_transform.SetColumn(3, (Vector4)VectorMathHelpers.Vector4Add(m_transform.GetColumn(3), VectorMathHelpers.Vector4MultiplyScalar(m_direction, m_speed * timeStep)));
        
        for (int i = 0; i < 2; ++i)
        {
            if (m_effectInstance[i] == null)
            {
                break;
            }
            m_effectInstance[i].setTransform(m_transform);
        }
        
        Vector4 dirTraveled = VectorMathHelpers.Vector4Subtract(m_data.getDestination(), m_transform.GetColumn(3));
        // The dot product of the remaining vector with the travel direction turns negative only
        // once the position is past the destination. For example, a destination 5 units along and
        // a position at 5.4 give -0.4.
        if (VectorMathHelpers.Vector4DotProduct(dirTraveled, m_transform.GetColumn(1)) < 0.0F)
        {
            // then the destination point has been passed
            // Apply the result at the destination.
            // apply the hit effect.
            m_data.applyCombatResult();
            if (m_hitEffectName != null)
            {
                Matrix4x4 effectTransform = m_transform;
                // The hit effect is placed at the exact destination, not at the overshoot
                // position.
                effectTransform.SetColumn(3, m_data.getDestination());
                
                EffectManager.it().triggerTemporaryEffect(m_hitEffectName, effectTransform);
            }
            if (m_hitSoundEffectName != null && m_hitSoundEffectName.Length > 0)
            {
                AudioManager.it().playSFXAtPosition(m_hitSoundEffectName, eAudioChannel.eAudioChannelCombat, m_data.getDestination(), false);
            }
            
            for (int i = 0; i < 2; ++i)
            {
                if (m_effectInstance[i] == null)
                {
                    break;
                }
                EffectManager.it().stopEffect(ref m_effectInstance[i]);
            }
            // Clearing the flag keeps Dispose from stopping the effects a second time.
            m_isValid = false;
        }
    }
    public bool isValid()
    {
        return m_isValid;
    }
}
