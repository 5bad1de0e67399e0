/*
 * Holds the game's runtime settings (shader names, level-of-detail quality values, volumes and
 * on/off features) in a reference-counted singleton reached through initialise, it and destroy.
 * The constructor fills hard-coded defaults, then overrides shaders, features and quality per
 * device platform. It writes a default dictionary and install dates to PlayerPrefs only when
 * absent, then calls loadSettings. Only features 0–4 and both volumes go through PlayerPrefs. The
 * other features, quality and shaders are rebuilt on every construction.
 */
using System;
using System.Globalization;

using UnityEngine;

using Parse;


public class GameSettings 
{
    /// <summary>
    /// Shared by every instance because it is static. initialise adds one per call and destroy
    /// removes one per call.
    /// </summary>
    public static int s_refCount = 0;
    
    /// <summary>
    /// Fixed sizes: accessors cast the enum to an index, so an enum value past 3, 7, 1 or 10 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private String[] m_shaders = new string[4];
    private float[] m_quality = new float[8];
    private float[] m_volume = new float[2];
    private bool[] m_features = new bool[11];
    
	public GameSettings()
    {
        // Paired with DeviceSettings.destroy in Dispose. It must run before getDevicePlatform
        // below.
        DeviceSettings.initialise();
        
        m_volume[0] = 0.500000f;
        m_volume[1] = 0.500000f;
        
        m_quality[0] = 0.000000f;
        m_quality[1] = 0.000000f;
        m_quality[2] = 1.000000f;
        m_quality[3] = 0.000000f;
        m_quality[4] = 2.000000f;
        m_quality[5] = 2.000000f;
        m_quality[6] = 1.000000f;
        m_quality[7] = 1.000000f;
        
        m_features[0] = true;
        m_features[1] = true;
        m_features[2] = true;
        m_features[3] = true;
        m_features[4] = true;
        m_features[9] = true;
        m_features[10] = true;
        
        DevicePlatform plat = DeviceSettings.it().getDevicePlatform();
        if (plat != DevicePlatform.LowEndMobile) {
            m_shaders[0] = "room";
            m_shaders[1] = "room_unexplored";
            m_shaders[2] = "mesh";
            m_shaders[3] = "mesh_skinned";
        } else {
            m_shaders[0] = "room_nospec";
            m_shaders[1] = "room_unexplored_nospec";
            m_shaders[2] = "mesh_nospec";
            m_shaders[3] = "mesh_skinned_nospec";
        }
        
        // Features not set here keep their earlier values. For LowEndMobile, features 0–4 and 9
        // are true and the rest are false. For Desktop or HighEndMobile, only feature 8 is false.
        // Any other platform leaves 5–8 false and keeps 9 and 10 true.
        switch (plat) {
            case DevicePlatform.LowEndMobile:
                m_features[10] = false;
                m_features[7] = false;
                m_features[5] = false;
                m_features[6] = false;
                m_features[8] = false;
                m_features[9] = true;
                break;
            case DevicePlatform.Desktop:
            case DevicePlatform.HighEndMobile:
                m_features[5] = true;
                m_features[6] = true;
                m_features[7] = true;
                m_features[8] = false;
                break;
        }
        
        // Resulting quality arrays: LowEndMobile gives [2,0,1,0,1,1,3,2]. Every other platform,
        // including the default branch, gives [0,0,1,0,2,2,2,2].
        switch (plat) {
            case DevicePlatform.LowEndMobile:
                m_quality[4] = 1.000000f;
                m_quality[5] = 1.000000f;
                m_quality[6] = 3.000000f;
                m_quality[7] = 2.000000f;
                m_quality[0] = 2.000000f;
                break;
            case DevicePlatform.Desktop:
            case DevicePlatform.HighEndMobile:
                m_quality[4] = 2.000000f;
                m_quality[5] = 2.000000f;
                m_quality[6] = 2.000000f;
                m_quality[7] = 2.000000f;
                break;
			default:
                m_quality[6] = 2.000000f;
                m_quality[7] = 2.000000f;
				break;
        }
        
        NSMutableDictionary defaultValues = new NSMutableDictionary();
        NSMutableDictionary status = new NSMutableDictionary();
        // Stores an encrypted serialization of an empty dictionary, under a key suffixed with the
        // hashed Steam ID.
        defaultValues.setObjectforKey(FileLoader.Encrypt(status.toXmlString(), "ENCRYPTION_KEY_PLACEHOLDER" + SteamInterface.SteamID), "app_status" + SteamInterface.SteamIDHashed);

        for (int i = 0; i < 5; i++) {
            defaultValues.setObjectforKey(NSNumber.numberWithBool(m_features[i]), NSString.stringWithFormat("Feature%i", new System.Object[] { i }));
        }
        for (int i = 0; i < 2; i++) {
            defaultValues.setObjectforKey(NSNumber.numberWithFloat(m_volume[i]), NSString.stringWithFormat("Volume%i", new System.Object[] { i }));
        }
        // The defaults entry is written only once, so a stored defaults string is kept even if
        // these constructor values differ.
        if (!PlayerPrefs.HasKey("defaults")) {
            PlayerPrefs.SetString("defaults", defaultValues.toXmlString());
        }
        // Records a first-seen date for keys 1 and 2, which getSecondsSinceVersionInstalled later
        // reads.
        for (int i = 1; i <= 2; i++) {
            if (!PlayerPrefs.HasKey(NSString.stringWithFormat("Date%u", new System.Object[] { i }))) {
                PlayerPrefs.SetString(NSString.stringWithFormat("Date%u", new System.Object[] { i }),NSDate.date().DateString());
            }
        }
        loadSettings();
    
    }// GameSettings::GameSettings

    private static GameSettings s_singleton = null;
    /// <summary>
    /// The first call constructs the instance. Every call, including the first, adds a reference,
    /// so each call needs a matching destroy.
    /// </summary>
    public static GameSettings initialise() {
        if (s_singleton == null) {
            s_singleton = new GameSettings();
        }
        s_singleton.addReference();
        return s_singleton;
    }
    
    /// <summary>
    /// Drops one reference and disposes when the count reaches zero. A nonzero forced value
    /// disposes regardless of the remaining count.
    /// </summary>
    public static void destroy(int forced = 0) {
        s_singleton.removeReference(1);
        if (s_singleton.getReferenceCount() == 0 || forced != 0) {
            if (s_singleton != null) {
                s_singleton.Dispose();
            }
            s_singleton = null; 
        }
    }
    
    public static GameSettings it () {
        return s_singleton;
    }
 
    
    public static bool isActive()
    {
        return s_singleton != null;
    }
    
        // Mark: SingletonBase
    protected void removeReference(int count = 1) {
        s_refCount -= count;
    }
    
    public void addReference() {
        s_refCount += 1;
    }
    
    public int getReferenceCount() {
        return s_refCount;
    }
 
        // GameSettings
    public void setShader(eShader shader, String shaderName) {
        m_shaders[(int)shader] = shaderName;
    }
    
    public String getShader(eShader shader) {
        return m_shaders[(int)shader];
    }
    
    public float getLODQuality(LODQuality parameter) {
        return m_quality[(int)parameter];
    }
    
    public bool getFeature(eFeature parameter) {
        return m_features[(int)parameter];
    }
    
    public void setVolume(eAudioType volType, float volume) {
        m_volume[(int)volType] = volume;
        saveSettings();
    }
    
    public float getVolume(eAudioType volType) {
        return m_volume[(int)volType];
    }
    
    public void setFeatureEnabled(eFeature parameter, bool on) {
        // SFX and Music change the AudioManager volume to 0.5 or 0 directly. They leave m_volume
        // untouched.
        if (parameter == eFeature.eFeatureSFX) {
            m_features[(int)parameter] = on;
            if (on) {
                AudioManager.it().setSFXVolume(0.500000f);
            }
            else {
                AudioManager.it().setSFXVolume(0.000000f);
            }
        } else if (parameter == eFeature.eFeatureMusic) {
            m_features[(int)parameter] = on;
            if (on) {
                AudioManager.it().setMusicVolume(0.500000f);
            }
            else {
                AudioManager.it().setMusicVolume(0.000000f);
            }
        } else if (parameter == eFeature.eFeatureCloud) {
            // enableCloud runs only on an off-to-on change. It sets feature 0 and saves before the
            // cloud flag itself is stored on the next line.
            if (on && !m_features[(int)parameter]) {
                enableCloud();
            }
            m_features[(int)parameter] = on;
        }
        else {
            m_features[(int)parameter] = on;
            // The EffectManager is notified only if it exists, so toggling blood before it starts
            // only stores the flag.
            if (parameter == eFeature.eFeatureBlood && EffectManager.isActive()) {
                if (!on) {
                    EffectManager.it().onBloodDisabled();
                } else {
                    EffectManager.it().onBloodEnabled();
                }
            }
        }
        // Every branch ends here, so every feature change persists features 0–4 and volumes,
        // whatever index was changed.
        saveSettings();
    }

    /// <summary>
    /// For each feature and volume, a stored PlayerPrefs value wins. Otherwise it falls back to the
    /// value in the defaults dictionary, which the constructor wrote before calling this.
    /// </summary>
    public void loadSettings() {
        NSMutableDictionary defaults = new NSMutableDictionary();
        defaults.loadFromXml(PlayerPrefs.GetString("defaults"));
        for (int i = 0; i < 5; i++) {
            string tempString = NSString.stringWithFormat("Feature%i", new System.Object[]{i});
            // The stored int maps to a bool: any nonzero value is true, matching the 1/0 that
            // saveSettings writes.
            m_features[i] = (PlayerPrefs.GetInt(tempString, ((NSNumber)defaults.objectForKey(tempString)).intValue()) != 0);
        }
        for (int i = 0; i < 2; i++) {
            string tempString = NSString.stringWithFormat("Volume%i", new System.Object[]{i});
            m_volume[i] = PlayerPrefs.GetFloat(tempString, ((NSNumber)defaults.objectForKey(tempString)).floatValue());
        }
    }
    
    public void saveSettings() {
        for (int i = 0; i < 5; i++) {
            PlayerPrefs.SetInt(NSString.stringWithFormat("Feature%i", new System.Object[]{i}), m_features[i] ? 1 : 0);
        }
        for (int i = 0; i < 2; i++) {
            PlayerPrefs.SetFloat(NSString.stringWithFormat("Volume%i", new System.Object[]{i}), m_volume[i]);
        }
    }
    
    /// <summary>
    /// Returns -1 when no date key exists for this version or its string fails to parse. Otherwise
    /// it returns whole seconds from install to now, e.g. an install at interval 1000 read at 1600
    /// gives 600.
    /// </summary>
    public int getSecondsSinceVersionInstalled(uint version) {
        if (!PlayerPrefs.HasKey(NSString.stringWithFormat("Date%u", new System.Object[]{version}))) {
            return -1;
        }
        NSDate installDate = new NSDate();
        try {
            // Parsed with the invariant culture, so the result does not depend on the device
            // locale.
            installDate = new NSDate(DateTime.Parse(PlayerPrefs.GetString(NSString.stringWithFormat("Date%u", new System.Object[] { version })), CultureInfo.InvariantCulture));
        } catch {
            return -1;
        }
        int installDateTimeInterval = installDate.timeIntervalSinceReferenceDate();
        int currentDateTimeInterval = NSDate.date().timeIntervalSinceReferenceDate();
		int dif = currentDateTimeInterval - installDateTimeInterval;
		return dif;
    }
    
    private void enableCloud() {
        m_features[0] = true;
        saveSettings();
        CloudManager.manager().RefreshCloudSaves();
    }

    /// <summary>
    /// Releases only the DeviceSettings acquired in the constructor. Settings are saved by the
    /// setters, not here.
    /// </summary>
    public virtual void Dispose() {
        DeviceSettings.destroy ();
    }
    
} // GameSettings class
