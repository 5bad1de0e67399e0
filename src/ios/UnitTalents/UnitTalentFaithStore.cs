/*
 * Keeps a unit's faith in its wind-power value and links two talents to it: a crisis talent added
 * at low faith and a confidence talent added at high faith. Settings arrive as a dictionary whose
 * keys come from the SQL converter below. The editor export describes the same twelve parameters,
 * and a static registrar receives both under the name "faith_store". Each faith change made here
 * goes through setFaith, which clamps the value, toggles the linked talents and shows floating
 * combat text. postLoadFixup resolves saved talent IDs to the owner's existing talents before
 * setFaith reuses them.
 */
using System;
using ExtensionMethods;
using Parse;
using UnityEngine;

using UIView = UnityEngine.GameObject;
using UIScreen = UnityEngine.Screen;

public class UnitTalentFaithStore : UnitTalentPowerStore
{
    /// <summary>
    /// Reads each setting with the key strings that convertSQLDictionaryToGameDictionary writes.
    /// Crisis thresholds and per-event amounts are signed; the confidence thresholds, maximum and
    /// talent IDs are unsigned.
    /// </summary>
    public UnitTalentFaithStore (NSMutableDictionary dictionary ) : base( dictionary )
    {
        // Linked talents start unset; setFaith creates them on first need, or postLoadFixup
        // resolves them from the saved IDs.
        m_crisisTalent = null;
        m_confidenceTalent = null;

        m_crisisStartFaith = dictionary.objectForKey("crisis_start").intValue();
        m_crisisEndFaith = dictionary.objectForKey("crisis_end").intValue();
        m_crisisTalentID = dictionary.objectForKey("crisis_talent").unsignedIntValue();
        m_confidenceStartFaith = dictionary.objectForKey("conf_start").unsignedIntValue();
        m_confidenceEndFaith = dictionary.objectForKey("conf_end").unsignedIntValue();
        // A confidence talent ID of zero turns the confidence checks in setFaith off completely.
        m_confidenceTalentID = dictionary.objectForKey("conf_talent").unsignedIntValue();
        // Caps faith in setFaith, and half of it becomes the starting value in fillWithPower.
        m_maximumFaith = dictionary.objectForKey("max_faith").unsignedIntValue();
        m_faithPerTurn = dictionary.objectForKey("faith_turn").intValue();
        m_faithPerDeathblow = dictionary.objectForKey("faith_deathblow").intValue();
        m_faithPerResurrect = dictionary.objectForKey("faith_resurrect").intValue();
        m_faithPerKnockdown = dictionary.objectForKey("faith_knockdown").intValue();
        m_faithPerStun = dictionary.objectForKey("faith_stun").intValue();

        setMagicType( WQMagicType.eWQMagicTypeFaith );

        //this talent doesn't show up during power phase
        setAppearsDuringPowerPhase( false );
    }

    /// <summary>
    /// A static field initializer hands the registrar the talent name plus the create, export and
    /// SQL-conversion methods. By language rules it runs when this class is first initialized.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = 
        new IUnitTalentRegistrar(getNameStatic(),
                                 create,
                                 getEditorExportDictionary,
                                 convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// These instances are kept after being removed from the unit, so a later threshold crossing
    /// re-adds the same object instead of building a new one.
    /// </summary>
    private IUnitTalent m_crisisTalent;
    private IUnitTalent m_confidenceTalent;
    /// <summary>
    /// Crisis uses two thresholds: the talent is added at or below the start value and removed at
    /// or above the end value. Values in between leave the current state alone.
    /// </summary>
    private int m_crisisStartFaith;
    private int m_crisisEndFaith;
    private uint m_crisisTalentID;
    /// <summary>
    /// Confidence works the other way round: the talent is added at or above the start value and
    /// removed at or below the end value.
    /// </summary>
    private uint m_confidenceStartFaith;
    private uint m_confidenceEndFaith;
    private uint m_confidenceTalentID;
    private uint m_maximumFaith;
    /// <summary>
    /// Signed amounts, so an event can lower faith as well as raise it; setFaith clamps the
    /// resulting sum.
    /// </summary>
    private int m_faithPerTurn;
    private int m_faithPerDeathblow;
    private int m_faithPerResurrect;
    private int m_faithPerKnockdown;
    private int m_faithPerStun;

    #region Factory methods
    /// <summary>
    /// Describes the twelve required parameters for an editor, in the same order the constructor
    /// reads them. Each entry holds a display name, tooltip, type code 0, zero-based pindex and an
    /// empty sql field, and is stored under its pindex as a string. The optional section stays
    /// empty.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary root = new NSMutableDictionary();
        
        root.setObjectforKey(getNameStatic(), "name");
        
        // currentIndex is both the pindex value and the key in required, so inserting or
        // reordering a block shifts every later index.
        int currentIndex = 0;
        NSMutableDictionary required = new NSMutableDictionary();
        
        //CRISIS START -- int
        NSMutableDictionary paramCrisisStart = new NSMutableDictionary();
        paramCrisisStart.setObjectforKey("Crisis start", "name");
        paramCrisisStart.setObjectforKey("When faith hits this or less, the crisis talent is awarded", "tooltip");
        paramCrisisStart.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramCrisisStart.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramCrisisStart.setObjectforKey("", "sql");
        required.setObjectforKey(paramCrisisStart, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //CRISIS END -- int
        NSMutableDictionary paramCrisisEnd = new NSMutableDictionary();
        paramCrisisEnd.setObjectforKey("Crisis end", "name");
        paramCrisisEnd.setObjectforKey("When faith hits this or more, the crisis talent is removed", "tooltip");
        paramCrisisEnd.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramCrisisEnd.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramCrisisEnd.setObjectforKey("", "sql");
        required.setObjectforKey(paramCrisisEnd, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //CRISIS TALENT ID -- uint
        NSMutableDictionary paramCrisisTalent = new NSMutableDictionary();
        paramCrisisTalent.setObjectforKey("Crisis talent ID", "name");
        paramCrisisTalent.setObjectforKey("", "tooltip");
        paramCrisisTalent.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramCrisisTalent.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramCrisisTalent.setObjectforKey("", "sql");
        required.setObjectforKey(paramCrisisTalent, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Confidence start -- uint
        NSMutableDictionary paramConfidenceStart = new NSMutableDictionary();
        paramConfidenceStart.setObjectforKey("Conf. start", "name");
        paramConfidenceStart.setObjectforKey("When faith hits this or more, the confidence talent is added", "tooltip");
        paramConfidenceStart.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramConfidenceStart.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramConfidenceStart.setObjectforKey("", "sql");
        required.setObjectforKey(paramConfidenceStart, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Confidence end - uint
        NSMutableDictionary paramConfidenceEnd = new NSMutableDictionary();
        paramConfidenceEnd.setObjectforKey("Conf. end", "name");
        paramConfidenceEnd.setObjectforKey("When faith hits this or less, the confidence talent is removed", "tooltip");
        paramConfidenceEnd.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramConfidenceEnd.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramConfidenceEnd.setObjectforKey("", "sql");
        required.setObjectforKey(paramConfidenceEnd, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Confidence talent id - uint
        NSMutableDictionary paramConfidenceTalent = new NSMutableDictionary();
        paramConfidenceTalent.setObjectforKey("Conf. talent ID", "name");
        paramConfidenceTalent.setObjectforKey("", "tooltip");
        paramConfidenceTalent.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramConfidenceTalent.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramConfidenceTalent.setObjectforKey("", "sql");
        required.setObjectforKey(paramConfidenceTalent, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Max faith - uint
        NSMutableDictionary paramMaxFaith = new NSMutableDictionary();
        paramMaxFaith.setObjectforKey("Max faith", "name");
        paramMaxFaith.setObjectforKey("", "tooltip");
        paramMaxFaith.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramMaxFaith.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramMaxFaith.setObjectforKey("", "sql");
        required.setObjectforKey(paramMaxFaith, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Faith per turn - int
        NSMutableDictionary paramFaithPerTurn = new NSMutableDictionary();
        paramFaithPerTurn.setObjectforKey("Faith / turn", "name");
        paramFaithPerTurn.setObjectforKey("", "tooltip");
        paramFaithPerTurn.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramFaithPerTurn.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramFaithPerTurn.setObjectforKey("", "sql");
        required.setObjectforKey(paramFaithPerTurn, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Faith per deathblow - int
        NSMutableDictionary paramFaithPerDeathblow = new NSMutableDictionary();
        paramFaithPerDeathblow.setObjectforKey("Faith / deathblow", "name");
        paramFaithPerDeathblow.setObjectforKey("", "tooltip");
        paramFaithPerDeathblow.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramFaithPerDeathblow.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramFaithPerDeathblow.setObjectforKey("", "sql");
        required.setObjectforKey(paramFaithPerDeathblow, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Faith per resurrect - int
        NSMutableDictionary paramFaithPerResurrect = new NSMutableDictionary();
        paramFaithPerResurrect.setObjectforKey("Faith / resurrect", "name");
        paramFaithPerResurrect.setObjectforKey("", "tooltip");
        paramFaithPerResurrect.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramFaithPerResurrect.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramFaithPerResurrect.setObjectforKey("", "sql");
        required.setObjectforKey(paramFaithPerResurrect, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Faith per knockdown - int
        NSMutableDictionary paramFaithPerKnockdown = new NSMutableDictionary();
        paramFaithPerKnockdown.setObjectforKey("Faith / knockdown", "name");
        paramFaithPerKnockdown.setObjectforKey("", "tooltip");
        paramFaithPerKnockdown.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramFaithPerKnockdown.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramFaithPerKnockdown.setObjectforKey("", "sql");
        required.setObjectforKey(paramFaithPerKnockdown, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;
        
        //Faith per stun - int
        NSMutableDictionary paramFaithPerStun = new NSMutableDictionary();
        paramFaithPerStun.setObjectforKey("Faith / stun", "name");
        paramFaithPerStun.setObjectforKey("", "tooltip");
        paramFaithPerStun.setObjectforKey(NSNumber.numberWithInt(0), "type");
        paramFaithPerStun.setObjectforKey(NSNumber.numberWithInt(currentIndex), "pindex");
        paramFaithPerStun.setObjectforKey("", "sql");
        required.setObjectforKey(paramFaithPerStun, NSNumber.numberWithInt(currentIndex).stringValue());
        currentIndex++;

        root.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();
        // The empty optional dictionary is still written, so the "optional" key is always present.
        root.setObjectforKey(optional, "optional");

        return root;
    }
    
    /// <summary>
    /// Builds the game dictionary from a SQL row. It copies "id", and the column named by
    /// typeIdentifier, into "id" and "type", then reads positional columns p1 to p16 in a fixed
    /// order. The first twelve are copied only when present, so absent ones stay missing from the
    /// result. The last four always get a value, with a default used when the column is absent or
    /// an empty string.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        
        object o1 = sql.objectForKey("id");
        if(o1 != null)
        {
            dict.setObjectforKey(o1, "id");
        }
        
        object o2 = sql.objectForKey(typeIdentifier);
        if(o2 != null)
        {
            dict.setObjectforKey(o2, "type");
        }
        
        // Columns start at p1, and each block advances currentIndex once, so the order of the
        // blocks decides which pN feeds which key. The first twelve follow the entry order of
        // getEditorExportDictionary.
        int currentIndex = 1;
        
        //crisis start
        NSObject o3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o3 != null)
        {
            dict.setObjectforKey(o3, "crisis_start");
        }
        currentIndex++;
        
        //crisis end
        NSObject o4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o4 != null)
        {
            dict.setObjectforKey(o4, "crisis_end");
        }
        currentIndex++;
        
        //crisis talent
        NSObject o5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o5 != null)
        {
            dict.setObjectforKey(o5, "crisis_talent");
        }
        currentIndex++;
        
        //confidence start
        NSObject o6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o6 != null)
        {
            dict.setObjectforKey(o6, "conf_start");
        }
        currentIndex++;
        
        //confidence end
        NSObject o7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o7 != null)
        {
            dict.setObjectforKey(o7, "conf_end");
        }
        currentIndex++;
        
        //confidence talent
        NSObject o8 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o8 != null)
        {
            dict.setObjectforKey(o8, "conf_talent");
        }
        currentIndex++;
        
        //max faith
        NSObject o9 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o9 != null)
        {
            dict.setObjectforKey(o9, "max_faith");
        }
        currentIndex++;
        
        //faith per turn
        NSObject o10 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o10 != null)
        {
            dict.setObjectforKey(o10, "faith_turn");
        }
        currentIndex++;
        
        //faith per deathblow
        NSObject o11 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o11 != null)
        {
            dict.setObjectforKey(o11, "faith_deathblow");
        }
        currentIndex++;
        
        //faith per resurrect
        NSObject o12 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o12 != null)
        {
            dict.setObjectforKey(o12, "faith_resurrect");
        }
        currentIndex++;
        
        //faith per knockdown
        NSObject o13 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o13 != null)
        {
            dict.setObjectforKey(o13, "faith_knockdown");
        }
        currentIndex++;
        
        //faith per stun
        NSObject o14 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o14 != null)
        {
            dict.setObjectforKey(o14, "faith_stun");
        }
        currentIndex++;
        
        //click rate limiter
        NSObject o15 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        // An empty string counts as missing here, so a blank p13 yields the float 1 rather than an
        // empty value.
        if(o15 == null || o15.GetObject() is string && ((string)o15.GetObject()).Equals(string.Empty))
        {
            o15 = new DictionaryValueItem(NSNumber.numberWithFloat((float)(1)));
        }

        dict.setObjectforKey(o15, "type5");
        currentIndex++;
        
        //wardsave percentage
        NSObject o16 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        // Same rule for p14, with a float 0 default.
        if(o16 == null || o16.GetObject() is string && ((string)o16.GetObject()).Equals(string.Empty))
        {
            o16 = new DictionaryValueItem(NSNumber.numberWithFloat((float)(0)));
        }

        dict.setObjectforKey(o16, "wardsaveid");
        currentIndex++;
        
        //max power
        NSObject o17 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o17 == null || o17.GetObject() is string && ((string)o17.GetObject()).Equals(string.Empty))
        {
            // Unlike the other defaults, this one wraps the string "0" in an NSObject rather than
            // a number.
            o17 = new NSObject("0");
        }
        dict.setObjectforKey(o17, "maxpower_1.1");
        currentIndex++;
        
        //roll mod
        NSObject o18 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", currentIndex));
        if(o18 == null || o18.GetObject() is string && ((string)o18.GetObject()).Equals(string.Empty))
        {
            o18 = new DictionaryValueItem(NSNumber.numberWithFloat((float)(0)));
        }

        dict.setObjectforKey(o18, "rollmod");
        currentIndex++;
        
        return dict;
    }
    
    /// <summary>
    /// The factory passed to the registrar simply wraps the constructor, so converted dictionaries
    /// become talents.
    /// </summary>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        UnitTalentFaithStore talent = new UnitTalentFaithStore(dict);
        return talent;
    }
    #endregion

    public static String getNameStatic()
    {
        return "faith_store";
    }

    public override String getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Returns true for its own name and otherwise defers to the base class, so any name the base
    /// accepts also matches.
    /// </summary>
    public override bool respondsToIUnitTalent(String typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }

        return base.respondsToIUnitTalent(typeName);
    }

    /// <summary>
    /// Detaches each linked talent from its unit if it still has an owner, then disposes it, all
    /// before the base cleanup. A talent that exists but is currently removed is disposed without a
    /// removal call.
    /// </summary>
    public override void Dispose()
    {
        if (m_crisisTalent != null)
        {
            if (m_crisisTalent.getOwner() != null)
            {
                m_crisisTalent.removeFromUnitPermanent();
            }
            if (m_crisisTalent != null)
            {
                m_crisisTalent.Dispose();
            }
        }
        if (m_confidenceTalent != null)
        {
            if (m_confidenceTalent.getOwner() != null)
            {
                m_confidenceTalent.removeFromUnitPermanent();
            }
            if (m_confidenceTalent != null)
            {
                m_confidenceTalent.Dispose();
            }
        }
        base.Dispose();
    }


    /// <summary>
    /// Combines the base display name with the current faith, which is stored as wind power.
    /// </summary>
    public override String getDisplayName()
    {
        String retVal = NSString.stringWithFormat("%: %i", getBaseDisplayName(), getWindPower());
        return retVal;
    }

    /// <summary>
    /// Saved state keeps only the talent IDs. After the base fixup, nonzero IDs are looked up on
    /// the owner, so the fields point at talents the unit already has. setFaith then re-adds or
    /// removes those instead of creating new ones. getOwner must be set when this runs.
    /// </summary>
    public override void postLoadFixup()
    {
        base.postLoadFixup();
        if (m_crisisTalentID != 0)
        {
            m_crisisTalent = getOwner().getTalentWithID((int)m_crisisTalentID);
        }
        if (m_confidenceTalentID != 0)
        {
            m_confidenceTalent = getOwner().getTalentWithID((int)m_confidenceTalentID);
        }
    }
    
    /// <summary>
    /// Each witnessed-event handler adds its configured amount to the current faith and shows the
    /// change. For example, faith 4 with a deathblow amount of -3 goes to 1 through setFaith.
    /// </summary>
    public void onDeathblowWitnessed()
    {
        int newFaith = getWindPower() + m_faithPerDeathblow;
        setFaith(newFaith, true);
    }

    public void onResurrectWitnessed()
    {
        int newFaith = getWindPower() + m_faithPerResurrect;
        setFaith(newFaith, true);
    }

    public void onKnockdownWitnessed()
    {
        int newFaith = getWindPower() + m_faithPerKnockdown;
        setFaith(newFaith, true);
    }

    public void onStunWitnessed()
    {
        int newFaith = getWindPower() + m_faithPerStun;
        setFaith(newFaith, true);
    }

    /// <summary>
    /// Subtracts the spent amount, clamps at zero and updates faith without change text; for
    /// example, faith 3 minus 5 gives 0. Talent text can still appear if a threshold is crossed.
    /// </summary>
    public override void spendPower(int power)
    {
        int currentPower = getWindPower();
		
		int newFaith = currentPower - power;
		if(newFaith < 0)
        {
			newFaith = 0;
		}

        setFaith(newFaith, false);
    }

    /// <summary>
    /// The rolled value is ignored except for zero, which skips this turn's gain. Any nonzero roll
    /// adds the fixed per-turn amount, so faith 6 with 2 per turn becomes 8.
    /// </summary>
    public override void setWindPowerRoll(int power)
    {
        if (power == 0)
        {
            return;
        }
		int newPowerAmount = getWindPower() + m_faithPerTurn;
		setFaith(newPowerAmount, true);
    }

    public override void fillWithPower()
    {
        base.fillWithPower();
        // After the base refill, faith starts at half the maximum without change text. The cast
        // happens before the division, so a maximum of 25 gives 12.
        setFaith((int)m_maximumFaith / 2, false);
    }

    /// <summary>
    /// Clamps to the range 0 to maximum and stores the result as wind power. It then checks the
    /// crisis talent and, when a confidence ID is set, the confidence talent. Last, it shows the
    /// signed change, unless a talent was just added or the caller turned the text off.
    /// </summary>
    private void setFaith(int newFaith, bool showIncreaseDecrease)
    {
        if (newFaith < 0)
        {
            newFaith = 0;
        }
        if (newFaith > m_maximumFaith)
        {
            newFaith = (int)m_maximumFaith;
        }

        // Read before storing, so the shown change reflects the clamped value: faith 9 with
        // maximum 10 and a gain of 4 shows +1.
        int previousFaith = getWindPower();
        setWindPower(newFaith);
        bool crisisOrConfidenceAdded = false;
        // An owned crisis talent can only be removed here, and an unowned one only added, so both
        // cannot happen in one call. With start 2 and end 5, falling to 2 adds it, 3 or 4 keeps
        // it, and reaching 5 removes it.
        if (m_crisisTalent != null && m_crisisTalent.getOwner() != null)//it has a value, and is owned
        {
            if (newFaith >= m_crisisEndFaith)
            {
                m_crisisTalent.removeFromUnitPermanent();
            }
        }
        else if (newFaith <= m_crisisStartFaith)
        {
            if (m_crisisTalent == null)
            {
                // The first crossing builds the talent from its ID and keeps the instance; later
                // crossings re-add that same instance.
                m_crisisTalent = GlobalMembersDungeonHelper.createAndAddTalentToUnit(getOwner(), (int)m_crisisTalentID);
            }
            else
            {
                m_crisisTalent.addToUnitPermanent(getOwner());
            }
            // Announces the added talent by its display name, which is why the plain faith-change
            // text is suppressed below.
            CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, m_crisisTalent.getDisplayName());
            crisisOrConfidenceAdded = true;
        }
        // Confidence checks run only with a nonzero talent ID and otherwise follow the same
        // add-or-remove pattern as crisis.
        if (m_confidenceTalentID != 0)
        {
            if (m_confidenceTalent != null && m_confidenceTalent.getOwner() != null)//it has a value, and is owned
            {
                // The comparison is done in long because faith is signed and the thresholds are
                // unsigned.
                if (newFaith <= (long)m_confidenceEndFaith)
                {
                    m_confidenceTalent.removeFromUnitPermanent();
                }
            }
            else if (newFaith >= (long)m_confidenceStartFaith)
            {
                if (m_confidenceTalent == null)
                {
                    m_confidenceTalent = GlobalMembersDungeonHelper.createAndAddTalentToUnit(getOwner(), (int)m_confidenceTalentID);
                }
                else
                {
                    m_confidenceTalent.addToUnitPermanent(getOwner());
                }

                CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, m_confidenceTalent.getDisplayName());
                crisisOrConfidenceAdded = true;
            }
        }

        // don't show both crisis/confidence text, and faith change text
        if (!crisisOrConfidenceAdded && showIncreaseDecrease)
        {
            // Removing a talent does not set the flag, so a removal still shows the change: faith
            // 4 to 6 shows +2 as the crisis ends.
            int changeFaith = newFaith - previousFaith;
            if (changeFaith > 0)
            {
                CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, NSString.stringWithFormat("+%i %", changeFaith, getBaseDisplayName()));
            }
            else if (changeFaith < 0)
            {
                CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, NSString.stringWithFormat("%i %", changeFaith, getBaseDisplayName()));
            }
        }
    }
}
