/*
 * Holds the multiplayer network tuning values in one singleton. The values cover the raycast car's
 * send rate, interpolation fraction, future-packet response and desync limits, plus time skipping,
 * the host send rate and sync window, and an AI-driver switch. The constructor is private and the
 * single instance comes from a static field initializer, so callers go through the static getters,
 * each of which reads via GetInstance. Several values are stored as float but returned cast to
 * int, which drops any fractional part. The debug-menu hooks are empty, and no member of the class
 * changes a value after construction.
 */
using cynovik;

namespace sydaro.multiplayer
{
  public class Settings
  {
    public enum FuturePacketResponse
    {
      FUTURE_PACKET_IGNORE,
      FUTURE_PACKET_APPLY,
      FUTURE_PACKET_QUEUE,
      FUTURE_PACKET_SIMULATE,
      FUTURE_PACKET_SIMULATE_AND_QUEUE,
    }

    private Settings()
    {
      m_RaycastCarSendFrequency = 50.0f;
      m_RaycastCarInterpolationFraction = 0.50f;
      m_RaycastCarFuturePacketResponse = FuturePacketResponse.FUTURE_PACKET_QUEUE;
      m_RaycastCarDesyncThreshold = 300.0f;
      m_RaycastCarDesyncCount = 20.0f;
      m_RaycastCarAverageFraction = 0.75f;
      m_TimeSkipThreshold = 150.0f;
      m_TimeSkipValue = 0.95f;
      m_TimeSkipTime = 1.0f;
      m_TimeSkipEnabled = true;
      m_HostSendFrequency = 100.0f;
      m_HostSynchroniseAllowTime = 3000.0f;
      m_UseAIDriver = false;
    }

    public static Settings GetInstance()
    { 
      return ptr; 
    }

    public void AddToDebugMenu()
    {
    }

    public void RemoveFromDebugMenu()
    {
    }

    /// <summary>
    /// Static helpers
    /// </summary>
    // Raycast car settings
    public static int GetRaycastCarSendFrequency() { return (int)GetInstance().m_RaycastCarSendFrequency; }
    public static float GetRaycastCarInterpolationFraction() { return GetInstance().m_RaycastCarInterpolationFraction; }
    public static FuturePacketResponse GetRaycastCarFuturePacketResponse() { return GetInstance().m_RaycastCarFuturePacketResponse; }
    public static int GetRaycastCarDesyncThreshold() { return (int)GetInstance().m_RaycastCarDesyncThreshold; }
    public static int GetRaycastCarDesyncCount() { return (int)GetInstance().m_RaycastCarDesyncCount; }
    public static float GetRaycastAverageFraction() { return GetInstance().m_RaycastCarAverageFraction; }

    // Time skipping
    public static float GetTimeSkipThreshold() { return GetInstance().m_TimeSkipThreshold; }
    /// <summary>
    /// This returns the stored fraction times the threshold, not the stored value itself. With the
    /// defaults it gives 0.95 × 150 = 142.5.
    /// </summary>
    public static float GetTimeSkipValue() { return GetInstance().m_TimeSkipValue * GetTimeSkipThreshold(); }
    public static float GetTimeSkipTime() { return GetInstance().m_TimeSkipTime; }
    public static bool UseTimeSkip() { return GetInstance().m_TimeSkipEnabled; }

    // Host settings
    public static int GetHostSendFrequency() { return (int)GetInstance().m_HostSendFrequency; }
    public static int GetHostSynchroniseAllowTime() { return (int)GetInstance().m_HostSynchroniseAllowTime; }

    // Misc
    public static bool UseAIDriver() { return GetInstance().m_UseAIDriver; }

    /// <summary>
    /// The instance is created during type initialisation, before any static getter can read it.
    /// </summary>
    private static Settings ptr = new Settings();

    /// <summary>
    /// Exposed member variables
    /// </summary>
    float m_RaycastCarSendFrequency;
    float m_RaycastCarInterpolationFraction;
    FuturePacketResponse m_RaycastCarFuturePacketResponse;
    float m_RaycastCarDesyncThreshold;
    float m_RaycastCarDesyncCount;
    float m_RaycastCarAverageFraction;

    float m_TimeSkipValue;
    float m_TimeSkipThreshold;
    float m_TimeSkipTime;
    bool m_TimeSkipEnabled;

    float m_HostSendFrequency;
    float m_HostSynchroniseAllowTime;

    bool m_UseAIDriver;
  }
}
