/// <summary>
/// Loads projectile definitions from the projectiles XML file into a table keyed by name and keeps
/// a fixed pool of sixteen Projectile objects that gameUpdate advances each step. triggerProjectile
/// starts a flight in the first idle pool slot, and the getters look up effect lists, hit and
/// travel sounds and speed by projectile name. A single shared instance is created by initialise,
/// fetched with it and disposed by destroy once its static reference count reaches zero or the call
/// is forced.
/// </summary>
public class ProjectileManager : RGSingleton
{
    public static int s_refCount = 0;

    int m_activeProjectileCount;

    class ProjectileInfo
    {
        public string m_soundEffect;
        public string m_hitEffect;
        public string m_hitSoundEffect;
        public float m_speed;

        /// <summary>
        /// Effect names from the entry's effects array, kept in file order.
        /// </summary>
        public System.Collections.Generic.List<string> m_effectNameList = new System.Collections.Generic.List<string>();

        public ProjectileInfo() {
            m_speed = 1.0f;
            m_soundEffect = null;
            m_hitEffect = null;
            m_hitSoundEffect = null;
        }
    }
    System.Collections.Generic.Dictionary<string, ProjectileInfo> m_projectileInfoMap = new System.Collections.Generic.Dictionary<string, ProjectileInfo>();

    enum ProjectileLimits
    {
        eMaxProjectiles = 16
    }
    Projectile[] m_projectiles = new Projectile[(int)ProjectileLimits.eMaxProjectiles];

    public ProjectileManager()
        : base(-75)
    {
        m_activeProjectileCount = 0;
        NSArray projectiles = (NSArray)NSArray<object>.arrayWithContentsOfFile(AssetManager.getFilePath("projectiles", "xml"));

        // Every slot is allocated up front, so each one holds a Projectile before
        // triggerProjectile or gameUpdate uses the pool.
        for (var i = 0; i < (int)ProjectileLimits.eMaxProjectiles; i++)
        {
            m_projectiles[i] = new Projectile();
        }

        foreach (NSDictionary projectileData in projectiles)
        {
            ProjectileInfo info = new ProjectileInfo();

            NSArray effectsArray = (NSArray)projectileData.objectForKey("effects");
            foreach (string effectName in effectsArray)
            {
                info.m_effectNameList.Add(effectName);
            }

            info.m_speed = projectileData.objectForKey("speed").floatValue();
            // A speed of zero falls back to 2.0, the same value getProjectileSpeed returns for an
            // unknown name.
            if (info.m_speed == 0.0f)
            {
                info.m_speed = 2.0f;
            }

            info.m_hitEffect = (string)projectileData.objectForKey("hiteffect");

            info.m_hitSoundEffect = (string)projectileData.objectForKey("hitsoundeffect");

            info.m_soundEffect = (string)projectileData.objectForKey("soundeffect");


            string name = (string)projectileData.objectForKey("name");
            // Entries are keyed by their name field, so a later entry with the same name replaces
            // the earlier one.
            m_projectileInfoMap[name] = info;
        }
        

    }
    static ProjectileManager s_singleton = null;

    public static ProjectileManager initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new ProjectileManager();
        }
        // Each initialise adds one reference even when the instance already exists, so every call
        // needs a matching destroy.
        s_singleton.addReference();
        return (s_singleton);
    }

    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference(1);
        // A non-zero forced value disposes the instance whatever the count is.
        if ((s_singleton.getReferenceCount() == 0) || forced != 0)
        {
            if (s_singleton != null)
            {
                s_singleton.Dispose();
            }
            s_singleton = null;
        }
    }

    public static ProjectileManager it()
    {
        return (s_singleton);
    }

    public static bool isActive()
    {
        return !(s_singleton == null);
    }

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

    public override void Dispose()
    {
        // Releases every effect and sound name held in the table before the base disposal.
        foreach (ProjectileInfo info in m_projectileInfoMap.Values)
        {
            foreach (string effectName in info.m_effectNameList)
            {
                ExtensionMethods.Extensions.release(effectName);
            }
            if (info.m_hitEffect != null)
            {
                ExtensionMethods.Extensions.release(info.m_hitEffect);
            }
            if (info.m_hitSoundEffect != null)
            {
                ExtensionMethods.Extensions.release(info.m_hitSoundEffect);
            }
            if (info.m_soundEffect != null)
            {
                ExtensionMethods.Extensions.release(info.m_soundEffect);
            }
        }

        base.Dispose();
    }

    public override void gameUpdate(float timeStep)
    {
        // The count is rebuilt on each step and includes only projectiles still valid after their
        // update, so one that finishes during this step is already left out.
        m_activeProjectileCount = 0;
        for (int i = 0; i < (int)ProjectileLimits.eMaxProjectiles; i++)
        {
            Projectile projectile = m_projectiles[i];
            if (projectile == null || !projectile.isValid())
            {
                continue;
            }
            projectile.update(timeStep);
            if (projectile.isValid())
            {
                m_activeProjectileCount++;
            }
        }
    }

    public System.Collections.Generic.List<string> getEffectList(string projectileName)
    {
        // An unknown name gives null here, and 2.0 from getProjectileSpeed.
        if (!m_projectileInfoMap.ContainsKey(projectileName))
        {
            return null;
        }

        return m_projectileInfoMap[projectileName].m_effectNameList;
    }

    public string getHitEffectName(string projectileName)
    {
        if (!m_projectileInfoMap.ContainsKey(projectileName))
        {
            return null;
        }

        return m_projectileInfoMap[projectileName].m_hitEffect;
    }

    public string getHitSoundEffectName(string projectileName)
    {
        if (!m_projectileInfoMap.ContainsKey(projectileName))
        {
            return null;
        }

        return m_projectileInfoMap[projectileName].m_hitSoundEffect;
    }

    public string getSoundEffectName(string projectileName)
    {
        if (!m_projectileInfoMap.ContainsKey(projectileName))
        {
            return null;
        }

        return m_projectileInfoMap[projectileName].m_soundEffect;
    }

    public float getProjectileSpeed(string projectileName)
    {
        if (!m_projectileInfoMap.ContainsKey(projectileName))
        {
            return 2.0f;
        }

        return m_projectileInfoMap[projectileName].m_speed;
    }

    public void triggerProjectile(string name, UnityEngine.Vector4 start, ProjectileData data)
    {
        for (int i = 0; i < (int)ProjectileLimits.eMaxProjectiles; i++)
        {
            Projectile projectile = m_projectiles[i];
            // Valid slots are in flight and skipped; if all sixteen are in flight, the request is
            // dropped without error.
            if (projectile.isValid())
            {
                continue;
            }
            projectile.initialise(name, start, data);
            break;
        }
    }

    public int getActiveProjectileCount()
    {
        // Reflects the last gameUpdate, so it does not include projectiles triggered since then.
        return m_activeProjectileCount;
    }
    
}
