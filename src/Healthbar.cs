/*
 * Draws a unit's health as an arc of vertices written into an effect's vertex sheet, fading and
 * animating it each frame. The constructor reads the layout and colours from a dictionary. Each
 * update picks a target alpha from the owner's state and calls updateTargetHealth, which creates
 * the effect when needed and eases the displayed health toward the unit's wounds. When something
 * visible has changed, update then rewrites the arc geometry: a fill, a change band and a white
 * outline. Dispose stops the effect.
 */
using System;
using ExtensionMethods;
using UnityEngine;
public class Healthbar
{
    public enum AnonymousEnum26
    {
        eOuter,
        eInner,
        eVertexDistanceLast
    }
    private readonly Unit m_owner;
    private UnitTalentGetHit m_getHitTalent;
    private EffectInstance m_effectInstance;
    /// <summary>
    /// Fields prefixed mc_ are set only in the constructor from the dictionary; the m_ fields
    /// change during update.
    /// </summary>
    private string mc_effectName;
    private float m_healthTimer;
    /// <summary>
    /// Both health values are in wounds, not fractions; the arc angles divide them by the owner's
    /// eMaxWounds.
    /// </summary>
    private float m_health;
    private float m_targetHealth;
    private float mc_barChangeSpeed;
    private float m_healthChangeSpeed;
    private float mc_innerDistance;
    private float mc_outerDistance;
    /// <summary>
    /// Not measured in seconds: updateTargetHealth counts it down at bar_speed per second.
    /// </summary>
    private float mc_pauseLength;
    /// <summary>
    /// Full arc span in degrees, centred on the owner's local +y axis.
    /// </summary>
    private float mc_angle;
    private float m_alpha;
    private float m_targetAlpha;
    /// <summary>
    /// Frame 0 UV rectangle of the effect, read as x,y minimum and z,w maximum.
    /// </summary>
    private Vector4 mc_uv = new Vector4();
    private Vector4 mc_baseColour = new Vector4();
    private Vector4 mc_increaseColour = new Vector4();
    private Vector4 mc_decreaseColour = new Vector4();
    // mini render data comparison
    private float lastRenderedAlpha;
    /// <summary>
    /// Snapshot of what was last written to the sheet, so frames that look the same can skip
    /// rebuilding the vertices.
    /// </summary>
    private float lastRenderedHealth;
    private float lastRenderedTargetHealth;
    private Vector4 lastOwnerForward = Vector4.zero;
    private Vector4 lastOwnerPosition = Vector4.zero;
    public Healthbar(Unit owner, NSDictionary dictionary)
    {
        m_owner = owner;
        m_getHitTalent = null;
        m_effectInstance = null;
        mc_effectName = (string)dictionary.objectForKey("effect_template");
        m_healthTimer = 0f;
        // The bar starts opaque when the unit is alive and out of the void, or when it is placed,
        // so an already visible bar does not fade in.
        m_alpha = (owner.isAlive() && !owner.isInVoid() || owner.isPlaced()) ? 1f : 0f;
        m_targetAlpha = (owner.isAlive() || owner.isPlaced()) ? 1f : 0f;
        m_getHitTalent = owner.getGetHitTalent();
        // Without a get-hit talent, health is fixed at 1 wound.
        m_targetHealth = ((m_getHitTalent != null) ? m_getHitTalent.getWounds() : 1f);
        m_health = m_targetHealth;
        GlobalMembersKitAsset.setFromString(out mc_baseColour, (string)dictionary.objectForKey("colour"));
        GlobalMembersKitAsset.setFromString(out mc_increaseColour, (string)dictionary.objectForKey("increase_colour"));
        GlobalMembersKitAsset.setFromString(out mc_decreaseColour, (string)dictionary.objectForKey("decrease_colour"));
        Effect effectByName = EffectManager.it().getEffectByName(mc_effectName);
        if (effectByName != null)
        {
            mc_uv = effectByName.getUVAtFrame(0);
        }
        mc_barChangeSpeed = dictionary.objectForKey("bar_speed").floatValue();
        float distance = dictionary.objectForKey("distance").floatValue();
        float halfThickness = dictionary.objectForKey("thickness").floatValue() / 2f;
        // For example, distance 1.0 and thickness 0.2 give an inner radius of 0.9 and an outer
        // radius of 1.1.
        mc_innerDistance = distance - halfThickness;
        mc_outerDistance = distance + halfThickness;
        mc_pauseLength = dictionary.objectForKey("pause_length").floatValue();
        mc_angle = dictionary.objectForKey("angle").floatValue();
    }
    public virtual void Dispose()
    {
        mc_effectName.release();
        deleteEffectInstance();
    }
    public virtual void update(float timeStep)
    {
        float distanceScale = 1f;
        float angleScale = 1f;
        float fadeSpeed = 1f;
        if (m_owner.isPlaced())
        {
            if (m_owner.getPlayerType() != ePlayerType.ePlayerAI)
            {
                if (m_owner.getWounds() == 0)
                {
                    if (m_alpha == m_targetAlpha)
                    {
                        // Toggles the target between 1 and 0.5 each time the fade reaches it. With
                        // a target of 1, (1-1+1)/2 gives 0.5; with 0.5 or 0, the result is 1.
                        m_targetAlpha = (1f - Mathf.FloorToInt(m_targetAlpha) + 1f) / 2f;
                    }
                    // With no wounds left, the arc pulses: at alpha 1 it is 30% farther out and
                    // 10% wider, and it fades at half speed.
                    distanceScale = 1f + m_alpha * 0.3f;
                    angleScale = 1f + m_alpha / 10f;
                    fadeSpeed = 0.5f;
                }
                else
                {
                    m_targetAlpha = 1f;
                }
            }
            else
            {
                m_targetAlpha = 1f;
            }
        }
        else
        {
            m_targetAlpha = 0f;
        }
        // Must run before drawing because it may create the effect instance. That creation calls
        // update(0) once more, and the nested call draws with the instance already set.
        updateTargetHealth(timeStep);
        int segmentCount = 19;
        float[] radii = new float[2]
        {
            mc_outerDistance * distanceScale,
            mc_innerDistance * distanceScale
        };
        // In degrees. For example, with mc_angle 90 and no pulse, the arc runs from -45 to +45 in
        // 19 steps of about 4.74 degrees.
        float startAngle = -(mc_angle * angleScale / 2f);
        float angleStep = mc_angle * angleScale / (float)segmentCount;
        // The fill and change band use the left half of the UV width and the outline uses the
        // right half; v advances one step per segment.
        float uvHalfWidth = (mc_uv.z - mc_uv.x) / 2f;
        float uvStep = (mc_uv.w - mc_uv.y) / (float)segmentCount;
        // Linear fade clamped to land exactly on the target, which the equality test that toggles
        // the pulse target depends on.
        if (m_alpha > m_targetAlpha)
        {
            m_alpha -= fadeSpeed * timeStep;
            if (m_alpha < m_targetAlpha)
            {
                m_alpha = m_targetAlpha;
            }
        }
        else if (m_alpha < m_targetAlpha)
        {
            m_alpha += fadeSpeed * timeStep;
            if (m_alpha > m_targetAlpha)
            {
                m_alpha = m_targetAlpha;
            }
        }
        if (m_effectInstance == null)
        {
            return;
        }
        // Columns 2 and 3 of the transform are its forward axis and its position, so a unit that
        // moves or turns forces a redraw.
        if (m_alpha == lastRenderedAlpha && m_health == lastRenderedHealth && m_targetHealth == lastRenderedTargetHealth && (m_owner.getTransform().GetColumn(2) - lastOwnerForward).sqrMagnitude < float.Epsilon && (m_owner.getTransform().GetColumn(3) - lastOwnerPosition).sqrMagnitude < float.Epsilon)
        {
            return;
        }
        lastRenderedAlpha = m_alpha;
        lastRenderedHealth = m_health;
        lastRenderedTargetHealth = m_targetHealth;
        lastOwnerForward = m_owner.getTransform().GetColumn(2);
        lastOwnerPosition = m_owner.getTransform().GetColumn(3);
        int vertexOffset = m_effectInstance.getVertexOffset();
        // The fill and change band always emit 80 vertices together and the outline emits 76, so
        // clearing 160 removes leftovers from the previous frame.
        for (int i = 0; i < 160; i++)
        {
            m_effectInstance.m_sheet.getVertexPositions()[vertexOffset + i] = Vector3.zero;
            m_effectInstance.m_sheet.getVertexTexcoords()[vertexOffset + i] = Vector2.zero;
            m_effectInstance.m_sheet.getVertexColours()[vertexOffset + i] = Color.black;
            m_effectInstance.m_sheet.getVertexTangents()[vertexOffset + i] = Vector4.zero;
        }
        m_effectInstance.m_sheet.dirtyPositions = true;
        m_effectInstance.m_sheet.dirtyTexcoords = true;
        m_effectInstance.m_sheet.dirtyColours = true;
        int vertexCount = 0;
        float maxWounds = m_owner.getProperty(eCharacterProperty.eMaxWounds);
        // For example, with mc_angle 90, eMaxWounds 4 and 2 wounds, this gives 2*90/4 - 45 = 0
        // degrees, the top of the arc.
        float targetAngle = (m_targetHealth * mc_angle / maxWounds + startAngle) / 180f * (float)Math.PI;
        float healthAngle = (m_health * mc_angle / maxWounds + startAngle) / 180f * (float)Math.PI;
        float minAngle = Mathf.Min(targetAngle, healthAngle);
        float maxAngle = Mathf.Max(targetAngle, healthAngle);
        int j = 0;
        int vertexIndex = vertexOffset;
        // The fill runs from the start of the arc up to the lower of displayed and target health,
        // in the base colour.
        for (; j <= segmentCount; j++)
        {
            float angle = (startAngle + (float)j * angleStep) / 180f * (float)Math.PI;
            bool isLast = j == segmentCount;
            // The first segment to pass minAngle is pulled back onto it and ends the fill, so the
            // fill stops exactly at the lower health.
            if (angle > minAngle)
            {
                isLast = true;
                angle = minAngle;
            }
            // Each interior angle emits its outer/inner pair twice, once to end one segment and
            // once to start the next. The first and last angles emit it once, giving 76 vertices
            // for a full arc.
            int repeatCount = ((j == 0) ? 1 : (isLast ? 1 : 2));
            for (int k = 0; k < repeatCount; k++)
            {
                for (int l = 0; l < 2; l++)
                {
                    // Index 0 is the outer radius and index 1 is the inner. x is sin and y is cos,
                    // so angle 0 points along local +y. z is dropped after the transform.
                    Vector3 position = new Vector3(radii[l] * Mathf.Sin(angle), radii[l] * Mathf.Cos(angle), 0f);
                    position = VectorMathHelpers.Matrix4x4MultiplyVector3WithTranslation(m_owner.getTransform(), position);
                    m_effectInstance.m_sheet.getVertexPositions()[vertexIndex] = new Vector3(position.x, position.y, 0f);
                    m_effectInstance.m_sheet.getVertexColours()[vertexIndex] = new Color(mc_baseColour.x, mc_baseColour.y, mc_baseColour.z, m_alpha);
                    m_effectInstance.m_sheet.getVertexTexcoords()[vertexIndex] = new Vector2(mc_uv.x + (float)l * uvHalfWidth, mc_uv.y + (float)j * uvStep);
                    vertexIndex++;
                    vertexCount++;
                }
            }
            if (isLast)
            {
                break;
            }
        }
        if (m_health != m_targetHealth)
        {
            // Healing (target above displayed health) uses increase_colour; losing wounds uses
            // decrease_colour.
            Vector4 changeColour = ((targetAngle > healthAngle) ? mc_increaseColour : mc_decreaseColour);
            // Restarts at the segment where the fill stopped, so the band begins at minAngle with
            // no gap. Later segments are clamped to maxAngle and collapse there.
            j--;
            int firstSegment = j;
            for (; j <= segmentCount; j++)
            {
                float changeAngle = (startAngle + (float)j * angleStep) / 180f * (float)Math.PI;
                bool isLastChange = j == segmentCount;
                if (changeAngle < minAngle)
                {
                    changeAngle = minAngle;
                }
                else if (changeAngle > maxAngle)
                {
                    changeAngle = maxAngle;
                }
                int changeRepeatCount = ((j == firstSegment) ? 1 : (isLastChange ? 1 : 2));
                for (int m = 0; m < changeRepeatCount; m++)
                {
                    for (int n = 0; n < 2; n++)
                    {
                        Vector3 changePosition = new Vector3(radii[n] * Mathf.Sin(changeAngle), radii[n] * Mathf.Cos(changeAngle), 0f);
                        changePosition = VectorMathHelpers.Matrix4x4MultiplyVector3WithTranslation(m_owner.getTransform(), changePosition);
                        m_effectInstance.m_sheet.getVertexPositions()[vertexIndex] = new Vector3(changePosition.x, changePosition.y, 0f);
                        m_effectInstance.m_sheet.getVertexColours()[vertexIndex] = new Color(changeColour.x, changeColour.y, changeColour.z, m_alpha);
                        m_effectInstance.m_sheet.getVertexTexcoords()[vertexIndex] = new Vector2(mc_uv.x + (float)n * uvHalfWidth, mc_uv.y + (float)j * uvStep);
                        vertexIndex++;
                        vertexCount++;
                    }
                }
            }
        }
        // The outline always covers the full arc, whatever the health, in opaque white scaled by
        // the fade alpha.
        for (int outlineSegment = 0; outlineSegment <= segmentCount; outlineSegment++)
        {
            float outlineAngle = (startAngle + (float)outlineSegment * angleStep) / 180f * (float)Math.PI;
            int outlineRepeatCount = ((outlineSegment == 0) ? 1 : ((outlineSegment == segmentCount) ? 1 : 2));
            for (int repeat = 0; repeat < outlineRepeatCount; repeat++)
            {
                for (int side = 0; side < 2; side++)
                {
                    Vector3 outlinePosition = new Vector3(radii[side] * Mathf.Sin(outlineAngle), radii[side] * Mathf.Cos(outlineAngle), 0f);
                    outlinePosition = VectorMathHelpers.Matrix4x4MultiplyVector3WithTranslation(m_owner.getTransform(), outlinePosition);
                    m_effectInstance.m_sheet.getVertexPositions()[vertexIndex] = new Vector3(outlinePosition.x, outlinePosition.y, 0f);
                    m_effectInstance.m_sheet.getVertexColours()[vertexIndex] = new Color(1f, 1f, 1f, m_alpha);
                    m_effectInstance.m_sheet.getVertexTexcoords()[vertexIndex] = new Vector2(mc_uv.x + (float)(side + 1) * uvHalfWidth, mc_uv.y + (float)outlineSegment * uvStep);
                    vertexIndex++;
                    vertexCount++;
                }
            }
        }
    }
    private void deleteEffectInstance()
    {
        if (m_effectInstance != null)
        {
            EffectManager.it().stopEffect(ref m_effectInstance);
        }
    }
    private void updateTargetHealth(float timeStep)
    {
        // The effect is created once the owner has a mini. If triggering fails, the health update
        // is skipped and the attempt is repeated on the next call.
        if (m_effectInstance == null && m_owner.hasMini())
        {
            m_effectInstance = EffectManager.it().triggerEffect(mc_effectName, m_owner.getTransform());
            if (m_effectInstance == null)
            {
                return;
            }
            update(0f);
        }
        float wounds = ((m_getHitTalent != null) ? m_getHitTalent.getWounds() : 1f);
        if (wounds != m_targetHealth)
        {
            // A new wound value restarts the pause and sets the speed from the gap, so any change
            // takes 1/bar_speed seconds. For example, going from 3 to 1 with bar_speed 2 gives
            // speed 4, which covers the 2-wound gap in 0.5 s.
            m_healthTimer = mc_pauseLength;
            m_targetHealth = wounds;
            m_healthChangeSpeed = Mathf.Abs(m_targetHealth - m_health) * mc_barChangeSpeed;
        }
        else if (m_healthTimer <= 0f)
        {
            if (m_health < m_targetHealth)
            {
                m_health += timeStep * m_healthChangeSpeed;
                if (m_health > m_targetHealth)
                {
                    m_health = m_targetHealth;
                }
            }
            else if (m_health > m_targetHealth)
            {
                m_health -= timeStep * m_healthChangeSpeed;
                if (m_health < m_targetHealth)
                {
                    m_health = m_targetHealth;
                }
            }
        }
        else
        {
            // For example, pause_length 0.5 with bar_speed 2 holds the bar for 0.25 s before it
            // moves.
            m_healthTimer -= mc_barChangeSpeed * timeStep;
            if (m_healthTimer < 0f)
            {
                m_healthTimer = 0f;
            }
        }
    }
}
