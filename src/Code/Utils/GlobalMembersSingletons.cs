/*
 * Runs registered singletons from one manager in priority order. Constructing an RGSingleton
 * initialises the manager, which adds a reference, and puts the singleton in the list. Dispose
 * removes it and drops that reference, so the manager lives while any singleton or other holder
 * still has a reference. The manager's update, draw and notification methods walk the list from
 * highest to lowest priority. Only gameUpdate keeps one singleton's exception from stopping the
 * rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RGSingleton
{
    private int m_priority;

    public RGSingleton(int priority = 0)
    {
        m_priority = priority;

        // Must come before registerSingleton, because it() is null until the manager exists.
        SingletonManager.initialise();

        SingletonManager.it().registerSingleton(this);
    }

    public virtual void Dispose()
    {
        // Unregisters before releasing the reference, since destroy may drop the manager and leave
        // it() null.
        SingletonManager.it().unregisterSingleton(this);

        SingletonManager.destroy(0);
    }

    public virtual void systemUpdate(float timeStep)
    {}

    public virtual void gameUpdate(float timeStep)
    {}

    public virtual void draw()
    {}

    public virtual void onOrientationChanged(GameOrientation orientation)
    { }

    public virtual void onReceivedLowMemoryWarning() { }

    public virtual void onApplicationBecameActive() { }

    public int getPriority()
    {
        return m_priority;
    }

    protected void setPriority(int priority)
    {
        m_priority = priority;
        // The list is sorted again at once, so the new priority applies from the next loop.
        SingletonManager.it().onPriorityChanged(this);
    }
}

public class SingletonManager
{
    /// <summary>
    /// Static count shared by every manager instance. destroy sets the instance to null when the
    /// count reaches zero.
    /// </summary>
    public static int s_refCount;

    private static SingletonManager s_singleton = null;

    private List<RGSingleton> m_singletonList = new List<RGSingleton>();
    private float m_timeStepMultiplier;

    public SingletonManager()
    {
        m_timeStepMultiplier = 1.0f;
    }

    // Create singleton & increase reference count if already exist
    public static SingletonManager initialise()
    {
        if(s_singleton==null)
        {
            s_singleton = new SingletonManager();
        }

        s_singleton.addReference();

        return s_singleton;
    }

    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference();

        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            s_singleton = null;
        }
    }

    // Return singleton
    public static SingletonManager it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return !(s_singleton == null);
    }

    // Remove reference from count
    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    // Add reference to count
    public void addReference()
    {
        s_refCount++;
    }

    // Return reference count
    public int getReferenceCount()
    {
        return s_refCount;
    }

    /*** Data Access ***/
    public void registerSingleton(RGSingleton singleton)
    {
        m_singletonList.Add(singleton);

        // Sorts on every insert, so the list stays highest priority first: priorities 5, 0 and 10
        // run in the order 10, 5, 0. List.Sort is not stable, so singletons with equal priority
        // have no fixed order.
        m_singletonList.Sort(SingletonPrioritySort.Compare);
    }

    public void unregisterSingleton(RGSingleton singleton)
    {
        m_singletonList.Remove(singleton);
    }

    public void onPriorityChanged(RGSingleton singleton)
    {
        m_singletonList.Sort(SingletonPrioritySort.Compare);
    }

    public void systemUpdate(float timeStep)
    {
        // No try block here, so an exception from one singleton ends the loop for every singleton
        // after it.
        foreach (RGSingleton s in m_singletonList)
        {
            s.systemUpdate(timeStep);
        }
    }

    public void gameUpdate(float timeStep)
    {
        foreach (RGSingleton s in m_singletonList)
        {
            // Each call is wrapped, so a failing singleton is logged and the rest still update
            // this step.
            try
            {
                s.gameUpdate(timeStep);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
        }
    }

    public void draw()
    {
        foreach (RGSingleton s in m_singletonList)
        {
            s.draw();
        }
    }

    public void onGameOrientationChanged(GameOrientation orientation)
    {
        foreach (RGSingleton s in m_singletonList)
        {
            s.onOrientationChanged(orientation);
        }
    }

    public void onReceivedLowMemoryWarning()
    {
        foreach (RGSingleton s in m_singletonList)
        {
            s.onReceivedLowMemoryWarning();
        }

        // The asset manager is told after all singletons have been.
        AssetManager.it().onReceivedLowMemoryWarning();
    }

    /// <summary>
    /// Stored for callers to read. The update methods here pass timeStep on unchanged.
    /// </summary>
    public void setTimeStepMultiplier(float multiplier)
    {
        m_timeStepMultiplier = multiplier;
    }

    public float getTimeStepMultiplier()
    {
        return m_timeStepMultiplier;
    }
}

public class SingletonPrioritySort 
{
    public static int Compare(RGSingleton a, RGSingleton b)
    {
        // Swaps a and b so that a higher priority sorts first.
        return b.getPriority().CompareTo(a.getPriority());
    }
}
