/*
 * Lets a unit roll a die to ignore wounds, with an optional separate threshold for the roll that
 * first switches the effect on. rollToIgnoreWounds picks the threshold based on the active flag,
 * rolls a D6 and stores the outcome as the new active flag. getActive, setActive and the next roll
 * all share that flag. The thresholds come from "rollrequired" and "initialrollrequired", which
 * the SQL converter fills; -1 means there is no separate initial threshold. The class itself only
 * stores the audio name and returns it from getAudioName.
 */
using System;
using ExtensionMethods;

public class UnitTalentIgnoreWounds : IUnitTalent
{
    public UnitTalentIgnoreWounds(NSMutableDictionary dict) : base(dict)
    {
        m_audioName = (string)dict.objectForKey("audioname");
        m_ignoreRollRequired = dict.objectForKey("rollrequired").intValue();
        m_initialRollRequired = dict.objectForKey("initialrollrequired").intValue();
        // Starts inactive, so the first roll uses the initial threshold when one is configured.
        m_isActive = false;
    }

    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    /// <summary>
    /// Describes one required int, the roll threshold at pindex 0. It also describes two optional
    /// parameters: the audio name string at pindex 1 and the initial threshold int at pindex 2.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        int optionCount = 0;
        
        NSMutableDictionary required = new NSMutableDictionary();
        
        NSMutableDictionary unitName = new NSMutableDictionary();
        unitName.setObjectforKey("Roll required", "name");
        unitName.setObjectforKey("From 1D6", "tooltip");
        unitName.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        unitName.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        unitName.setObjectforKey("", "sql");
        required.setObjectforKey(unitName, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        dictionary.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();
        
        NSMutableDictionary audioName = new NSMutableDictionary();
        audioName.setObjectforKey("Audio name", "name");
        audioName.setObjectforKey("", "tooltip");
        audioName.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.STRING), "type");
        audioName.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        audioName.setObjectforKey("", "sql");
        optional.setObjectforKey(audioName, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        NSMutableDictionary initialRoll = new NSMutableDictionary();
        initialRoll.setObjectforKey("Initial required", "name");
        initialRoll.setObjectforKey("From 1D6", "tooltip");
        initialRoll.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        initialRoll.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        initialRoll.setObjectforKey("", "sql");
        optional.setObjectforKey(initialRoll, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;
        
        dictionary.setObjectforKey(optional, "optional");
        
        return dictionary;
    }
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        object objID = sql.objectForKey("id");
        if(objID != null)
        {
            dict.setObjectforKey(objID, "id");
        }

        object objType = sql.objectForKey(typeIdentifier);
        if(objType != null)
        {
            dict.setObjectforKey(objType, "type");
        }

        int oi = 1;
        // Column p1 becomes "rollrequired" and has no default.
        NSObject objWoundsIgnored = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        if(objWoundsIgnored != null)
        {
            dict.setObjectforKey(objWoundsIgnored, "rollrequired");
        }
        ++oi;

        NSObject objAudioname = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        // A missing or blank audio name becomes an empty string, so the constructor's string cast
        // gets a string.
        if ((objAudioname == null) || (objAudioname.GetObject() is string && ((string)objAudioname.GetObject()).Equals("")))
        {
            objAudioname = new NSObject("");
        }
        dict.setObjectforKey(objAudioname, "audioname");
        ++oi;

        NSObject objInitialRoll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        // Defaults to -1, which rollToIgnoreWounds treats as no initial threshold because it only
        // uses values of 0 or more.
        if ((objInitialRoll == null) || ((objInitialRoll.GetObject() is string) && ((string)objInitialRoll.GetObject()).Equals("")))
        {
            objInitialRoll = NSNumber.numberWithFloat(-1.0f);
        }
        dict.setObjectforKey(objInitialRoll, "initialrollrequired");
        ++oi;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentIgnoreWounds(dict);
    }
    public static string getNameStatic()
    {
        return "ignore_wounds";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if(typeName.Equals(getNameStatic()))
            return true;
        
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
         
    }

    /// <summary>
    /// The first roll uses the initial threshold, later rolls use the normal one. For example, with
    /// an initial threshold of 4 and a normal one of 2, the first roll needs 5 or more; once
    /// active, the next roll needs 3 or more.
    /// </summary>
    public bool rollToIgnoreWounds()
    {
        int wantedToRollToIgnore = m_ignoreRollRequired;
        if ( !m_isActive && m_initialRollRequired >= 0)
        {
            wantedToRollToIgnore = m_initialRollRequired;
        }

        int d6 = Dungeon.it().rollD6();
        // Success requires a roll strictly above the threshold. A failure clears the active flag,
        // so the next roll goes back to the initial threshold.
        m_isActive = d6 > wantedToRollToIgnore;
        return m_isActive;
    }

    public string getAudioName()
    {
        return m_audioName;
    }

    public bool getActive()
    {
        return m_isActive;
    }

    /// <summary>
    /// Changing the flag here also changes which threshold the next rollToIgnoreWounds uses.
    /// </summary>
    public void setActive(bool on)
    {
        m_isActive = on;
    }

    private string m_audioName;
    private int m_ignoreRollRequired;
    private int m_initialRollRequired;
    private bool m_isActive;
}
