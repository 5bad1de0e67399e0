/*
 * Holds a monster group's csid, count and name; a new instance starts with a null name and zero
 * values.
 */
using ExtensionMethods;
public class MonsterGroupInstance
{
    public int m_csid;
    public int m_count;
    public string m_name;

    public MonsterGroupInstance()
    {
        m_name = null;
        m_csid = 0;
        m_count = 0;
    }
    
    public virtual void Dispose()
    {
        m_name.release();
    }
}
