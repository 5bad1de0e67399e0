/*
 * Carries what a projectile delivers on arrival: a destination, up to nine combat results and up
 * to nine temporary talent grants, which applyCombatResult resolves in slot order. Both add
 * methods fill the first free slot, and applyCombatResult stops at the first empty one, so slots
 * are filled from the front.
 */
using UnityEngine;

public class ProjectileData
{
    Vector4 m_destination = new Vector4();

    class TalentApplication
    {
        public Unit m_unit;
        public int m_talentID;
        public int m_numTurns;

        public TalentApplication() {
            m_unit = null;
            m_talentID = 0;
            // One turn is the default when no count is given.
            m_numTurns = 1;
        }
    }

    TalentApplication[] m_talentApplicators = new TalentApplication[9];
    CombatResult[] m_combatResults = new CombatResult[9];

    public ProjectileData()
    {
        for (int i = 0; i < 9; i++)
        {
            m_combatResults[i] = null;
            m_talentApplicators[i] = new TalentApplication();
        }
    }

    public ProjectileData(Vector4 destination)
    {
        m_destination = destination;
        for (int i = 0; i < 9; i++)
        {
            m_combatResults[i] = null;
            m_talentApplicators[i] = new TalentApplication();
        }
    }

    public ProjectileData(Vector4 destination, CombatResult result)
    {
        m_destination = destination;
        for (int i = 0; i < 9; i++)
        {
            m_combatResults[i] = null;
            m_talentApplicators[i] = new TalentApplication();
            m_talentApplicators[i].m_unit = null;
            m_talentApplicators[i].m_talentID = 0;
        }

        m_combatResults[0] = result;
    }

    public virtual void Dispose()
    {

    }

    public Vector4 getDestination()
    {
        return m_destination;
    }

    /// <summary>
    /// Fills the first slot whose unit is null. When all nine slots hold a unit, the request is
    /// dropped, and a null targetUnit leaves its slot looking free.
    /// </summary>
    public void addTalentApplication(Unit targetUnit, int talentID, int talentNumHits = 1)
    {
        for (int i = 0; i < 9; i++)
        {
            if ( m_talentApplicators[i].m_unit == null )
            {
                m_talentApplicators[i].m_unit = targetUnit;
                m_talentApplicators[i].m_talentID = talentID;
                m_talentApplicators[i].m_numTurns = talentNumHits;
                break;
            }
        }
    }

    public void addCombatResult(CombatResult result)
    {
        for (int i = 0; i < 9; i++)
        {
            if (m_combatResults[i] == null)
            {
                m_combatResults[i] = result;
                break;
            }
        }
    }

    public void applyCombatResult()
    {
        for (int i = 0; i < 9; i++)
        {
            // Stops at the first empty slot; the add methods fill slots from the front, so no
            // later slot holds a result.
            if (m_combatResults[i] == null)
            {
                break;
            }
            CombatManager.it().applyAttack(ref m_combatResults[i]);
            
        }
        for (int i = 0; i < 9; i++)
        {
            if (m_talentApplicators[i].m_unit == null)
            {
                break;
            }

            // Each grant is added as a temporary talent that lasts m_numTurns turns of the
            // enemyturn state.
            GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(m_talentApplicators[i].m_unit, m_talentApplicators[i].m_talentID, "enemyturn", m_talentApplicators[i].m_numTurns);
        }
    }

    public ProjectileData CopyFrom(ProjectileData data)
    {
        m_destination = data.m_destination;
        for (int i = 0; i < 9; i++)
        {
            m_combatResults[i] = data.m_combatResults[i];
        }
        for (int i = 0; i < 9; i++)
        {
            // Copies references, so afterwards both objects share the same TalentApplication
            // instances and a change through one shows in the other.
            m_talentApplicators[i] = data.m_talentApplicators[i];
        }
        return this;
    }
}
