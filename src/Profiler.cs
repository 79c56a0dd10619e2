/*
 * Keeps named timers in one shared Profiler instance. StartTimer restarts the timer that has the
 * same name, or creates and registers a new one. The caller then calls End and GetTime on the
 * returned ProfilingTimer to record one interval. ResetAll zeroes every timer's maximum and total
 * and restarts it.
 */
using System.Collections.Generic;
using cynovik;

internal class ProfilingTimer {
    public ProfilingTimer(string itemName) {
        m_Name = itemName;

        Start();
    }

    public void Start() {
        m_StartTime = Platform.GetPlatform().GetTime();
    }

    public void End() {
        m_EndTime = Platform.GetPlatform().GetTime();
    }

    public string GetName() {
        return m_Name;
    }

    /// <summary>
    /// Each call adds the interval to the total and may raise the maximum, so call it once per End.
    /// Example: start 100 and end 130 give 30.
    /// </summary>
    public int GetTime() {
        int execTime = (int)(m_EndTime - m_StartTime);

        if (m_MaxTime < execTime) {
            m_MaxTime = execTime;
        }
        m_TotalTime += execTime;

        return execTime;
    }

    public int GetMaxTime() {
        return m_MaxTime;
    }

    public int GetTotalTime() {
        return m_TotalTime;
    }

    public void Reset() {
        m_MaxTime = 0;
        m_TotalTime = 0;

        Start();
    }

    private string m_Name;
    private long m_StartTime;
    private long m_EndTime = -1;
    private int m_MaxTime;
    private int m_TotalTime;
}


internal class Profiler {
    public static Profiler GetProfiler() {
        return profiler;
    }

    public ProfilingTimer StartTimer(string itemName) {
        // Names are matched by linear search with string equality, so each distinct name keeps a
        // single timer.
        foreach (ProfilingTimer item in m_Items) {
            if (item.GetName() == itemName) {
                item.Start();
                return item;
            }
        }

        ProfilingTimer newItem = new ProfilingTimer(itemName);
        m_Items.Add(newItem);
        return newItem;
    }

    public List<ProfilingTimer> GetTimers() {
        return m_Items;
    }

    public void Clear() {
        m_Items.Clear();
    }

    public void ResetAll() {
        foreach (ProfilingTimer item in m_Items) {
            item.Reset();
        }
    }

    private static Profiler profiler = new Profiler();
    private List<ProfilingTimer> m_Items = new List<ProfilingTimer>();
}
