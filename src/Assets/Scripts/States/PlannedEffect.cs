
/// <summary>
/// Plain holder for an effect's name, transform matrix and special-effect flag.
/// </summary>
public class PlannedEffect
{
    public UnityEngine.Matrix4x4 m_transform = UnityEngine.Matrix4x4.identity;
    public string m_effectName = null;
    public bool m_isSpecialEffect = false;

    public virtual void Dispose()
    {
    }
}
