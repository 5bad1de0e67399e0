/*
 * Evaluates 2D curves from a fixed-size list of control points. Points are appended with
 * addControlPoint and cleared with reset. getCatmullrom walks segments of four consecutive points,
 * while getBezier and getBezierCubic use only the first three or four points. The getMaxT methods
 * give the count-based upper limits for t.
 */
using UnityEngine;

public class Spline
{
    private enum eSplineLimits
    {
        eMaxControlPoints = 24
    }

    private int m_controlPointCount;
    /// <summary>
    /// Storage for at most 24 points. addControlPoint writes at the current count without a bounds
    /// check, so more than 24 points between resets will not fit.
    /// </summary>
    private Vector2D[] m_controlPoints = Arrays.InitializeWithDefaultInstances<Vector2D>((int)eSplineLimits.eMaxControlPoints);

    public Spline()
    {
        m_controlPointCount = 0;
    }

    public virtual void Dispose()
    {}

    public void reset()
    {
        m_controlPointCount = 0;
    }

    public void addControlPoint(Vector2 point)
    {
        m_controlPoints[m_controlPointCount] = GlobalMembersMathsFunctions.Vector2DMake(point.x, point.y);
        m_controlPointCount++;
    }

    public void getCatmullrom(float t, out Vector2 point)
    {
        int lastControlPointIndex = 0;
        int lastIndex = m_controlPointCount - 3;
        
        // Takes off the integer part of t to choose the segment: with 8 points, t = 2.25 steps
        // twice to index 2 with local t 0.25, and the curve then uses points 2 to 5.
        for (; t >= 1.0f && lastControlPointIndex <= lastIndex; t--, lastControlPointIndex++)
        {

        }

        // Uniform Catmull-Rom form: at local t 0 the result is the second point of the segment and
        // at local t 1 it is the third, so the curve runs through the inner points.
        Vector2D result = (m_controlPoints[lastControlPointIndex + 1] * 2.0f + 
            (-m_controlPoints[lastControlPointIndex] + m_controlPoints[lastControlPointIndex + 2]) * t + 
            (m_controlPoints[lastControlPointIndex] * 2.0f - m_controlPoints[lastControlPointIndex + 1] * 5.0f + m_controlPoints[lastControlPointIndex + 2] * 4.0f - m_controlPoints[lastControlPointIndex + 3]) * (t * t) + 
            (-m_controlPoints[lastControlPointIndex] + m_controlPoints[lastControlPointIndex + 1] * 3.0f - m_controlPoints[lastControlPointIndex + 2] * 3.0f + m_controlPoints[lastControlPointIndex + 3]) * (t * t * t)) * 0.5f;

        point.x = result.x;
        point.y = result.y;
    }

    public void getBezier(float t, out Vector2 point)
    {
        Vector2D result = new Vector2D();
        // Quadratic Bezier built as a blend of two linear blends of points 0 to 2. It starts at
        // point 0 when t is 0 and ends at point 2 when t is 1.
        result.CopyFrom((m_controlPoints[0] * (1.0f - t) + m_controlPoints[1] * t) * (1.0f - t) + (m_controlPoints[1] * (1.0f - t) + m_controlPoints[2] * t) * t);
        point.x = result.x;
        point.y = result.y;
    }

    public void getBezierCubic(float t, out Vector2 point)
    {
        float i_t = 1.0f - t;
        float ii_t = i_t * i_t;
        float iii_t = i_t * i_t * i_t;
        Vector2D result = new Vector2D();
        // Cubic Bernstein weights over points 0 to 3: each weight at t = 0.5 is 0.125, 0.375,
        // 0.375 and 0.125.
        result.CopyFrom(m_controlPoints[0] * iii_t + 
            m_controlPoints[1] * (ii_t * 3.0f * t) + m_controlPoints[2] * (i_t * 3.0f * (t * t)) + m_controlPoints[3] * (t * t * t));
        point.x = result.x;
        point.y = result.y;
    }

    public int getMaxTCatmullrom()
    {
        // One less than the segment count for four-point windows, e.g. 1 for four points and 5 for
        // eight.
        return m_controlPointCount - 3;
    }

    public int getMaxTBezier()
    {
        return m_controlPointCount - 2;
    }
}
