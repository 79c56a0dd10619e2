/*
 * Holds the multiplayer connection tunables and tracks whether they have changed since they were
 * last marked as applied. Every setter goes through SetBackendSetting, which stores the value and
 * raises the dirty flag. The flag stays raised until ClearBackendDirty is called. AddToDebugMenu
 * registers the tunables as debug menu entries under the Multiplayer/Settings path, which is the
 * path RemoveFromDebugMenu passes.
 */
using cynovik.debug;

namespace multiplayer
{
	public class Settings
	{
		public const int GAME_ID_MAX_LENGTH = 8;

		public Settings()
		{
			// Starts dirty, so freshly built settings report that they have not been applied to
			// the backend.
			m_BackendDirty = true;

			m_GameIdentifier = "IMGame";
			m_BluetoothConnectionTimeout = 10f;
			m_RenewBrowseInterval = 5000;
			m_PingInterval = 200;
			m_ResendReliableInterval = 200;
			m_LostPeerTimeout = 2000;
			m_DesyncThreshold = 2000;

			m_DebugSendingEnabled = true;
			m_DebugReceivingEnabled = true;
		}

		/// <summary>
		/// Copies every field, including the dirty flag, so the copy reports the same applied state
		/// as s.
		/// </summary>
		public Settings(Settings s)
		{
			m_BackendDirty = s.m_BackendDirty;

			m_GameIdentifier = s.m_GameIdentifier;
			m_BluetoothConnectionTimeout = s.m_BluetoothConnectionTimeout;
			m_RenewBrowseInterval = s.m_RenewBrowseInterval;
			m_PingInterval = s.m_PingInterval;
			m_ResendReliableInterval = s.m_ResendReliableInterval;
			m_LostPeerTimeout = s.m_LostPeerTimeout;
			m_DesyncThreshold = s.m_DesyncThreshold;

			m_DebugSendingEnabled = s.m_DebugSendingEnabled;
			m_DebugReceivingEnabled = s.m_DebugReceivingEnabled;
		}

		/// <summary>
		/// Performs the same copy as the copy constructor, but into an existing instance; returning
		/// this allows chaining.
		/// </summary>
		public Settings CopyFrom(Settings s)
		{
			m_BackendDirty = s.m_BackendDirty;

			m_GameIdentifier = s.m_GameIdentifier;
			m_BluetoothConnectionTimeout = s.m_BluetoothConnectionTimeout;
			m_RenewBrowseInterval = s.m_RenewBrowseInterval;
			m_PingInterval = s.m_PingInterval;
			m_ResendReliableInterval = s.m_ResendReliableInterval;
			m_LostPeerTimeout = s.m_LostPeerTimeout;
			m_DesyncThreshold = s.m_DesyncThreshold;

			m_DebugSendingEnabled = s.m_DebugSendingEnabled;
			m_DebugReceivingEnabled = s.m_DebugReceivingEnabled;

			return this;
		}

		public void AddToDebugMenu()
		{
			// The Apply entry binds to the ConnectionManager instance returned when this method
			// runs, because a delegate captures its target when it is created.
			DebugMenu.Add("Multiplayer/Settings/Applied to backend", new BoolGetterFunction(AppliedToBackend), new BoolSetterFunction(SetAppliedToBackend));
			DebugMenu.Add("Multiplayer/Settings/Apply", new VoidCallerFunction(ConnectionManager.GetConnectionManager().ApplySettings));

			DebugMenu.Add("Multiplayer/Settings/Tweaks/Bluetooth/Connection timeout", new FloatGetterFunction(GetBluetoothConnectionTimeout), new FloatSetterFunction(SetBluetoothConnectionTimeout), 1f, 30f);
			DebugMenu.Add("Multiplayer/Settings/Tweaks/Ping interval", new IntGetterFunction(GetPingInterval), new IntSetterFunction(SetPingInterval), 1, 1000);
			DebugMenu.Add("Multiplayer/Settings/Tweaks/Renew browse interval", new IntGetterFunction(GetRenewBrowseInterval), new IntSetterFunction(SetRenewBrowseInterval), 1, 10000);
			DebugMenu.Add("Multiplayer/Settings/Tweaks/Resend reliable interval", new IntGetterFunction(GetResendReliableInterval), new IntSetterFunction(SetResendReliableInterval), 1, 1000);
			DebugMenu.Add("Multiplayer/Settings/Tweaks/Lost peer timeout", new IntGetterFunction(GetLostPeerTimeout), new IntSetterFunction(SetLostPeerTimeout), 1, 5000);
			DebugMenu.Add("Multiplayer/Settings/Tweaks/Desync threshold", new IntGetterFunction(GetDesyncThreshold), new IntSetterFunction(SetDesyncThreshold), 1, 5000);

			DebugMenu.Add("Multiplayer/Settings/Debug/Sending enabled", new BoolGetterFunction(DebugIsSendingEnabled), new BoolSetterFunction(DebugSetSendingEnabled));
			DebugMenu.Add("Multiplayer/Settings/Debug/Receiving enabled", new BoolGetterFunction(DebugIsReceivingEnabled), new BoolSetterFunction(DebugSetReceivingEnabled));
		}

		public void RemoveFromDebugMenu()
		{
			// Passes the path prefix shared by every entry that AddToDebugMenu registers.
			cynovik.debug.DebugMenu.Remove("Multiplayer/Settings");
		}

		public bool IsBackendDirty()
		{
			return m_BackendDirty;
		}

		public void ClearBackendDirty()
		{
			m_BackendDirty = false;
		}

		public string GetGameIdentifier()
		{
			return m_GameIdentifier;
		}
		public void SetGameIdentifier(string value)
		{
			// Keeps at most GAME_ID_MAX_LENGTH (8) characters, so "MultiplayerGame" is stored as
			// "Multipla". value must not be null, because its Length is read.
			SetBackendSetting(ref m_GameIdentifier, value.Substring(0, System.Math.Min(value.Length, GAME_ID_MAX_LENGTH)));
		}

		public float GetBluetoothConnectionTimeout()
		{
			return m_BluetoothConnectionTimeout;
		}
		public void SetBluetoothConnectionTimeout(float value)
		{
			SetBackendSetting(ref m_BluetoothConnectionTimeout, value);
		}

		public int GetRenewBrowseInterval()
		{
			return m_RenewBrowseInterval;
		}
		public void SetRenewBrowseInterval(int value)
		{
			SetBackendSetting(ref m_RenewBrowseInterval, value);
		}

		public int GetPingInterval()
		{
			return m_PingInterval;
		}
		public void SetPingInterval(int value)
		{
			SetBackendSetting(ref m_PingInterval, value);
		}

		public int GetResendReliableInterval()
		{
			return m_ResendReliableInterval;
		}
		public void SetResendReliableInterval(int value)
		{
			SetBackendSetting(ref m_ResendReliableInterval, value);
		}

		public int GetLostPeerTimeout()
		{
			return m_LostPeerTimeout;
		}
		public void SetLostPeerTimeout(int value)
		{
			SetBackendSetting(ref m_LostPeerTimeout, value);
		}

		public int GetDesyncThreshold()
		{
			return m_DesyncThreshold;
		}
		public void SetDesyncThreshold(int value)
		{
			SetBackendSetting(ref m_DesyncThreshold, value);
		}

		public bool DebugIsSendingEnabled()
		{
			return m_DebugSendingEnabled;
		}
		public void DebugSetSendingEnabled(bool value)
		{
			SetBackendSetting(ref m_DebugSendingEnabled, value);
		}

		public bool DebugIsReceivingEnabled()
		{
			return m_DebugReceivingEnabled;
		}
		public void DebugSetReceivingEnabled(bool value)
		{
			SetBackendSetting(ref m_DebugReceivingEnabled, value);
		}


		/// <summary>
		/// Marks the settings dirty on every call, even when value equals the stored one.
		/// </summary>
		private void SetBackendSetting<T>(ref T setting, T value)
		{
			setting = value;
			m_BackendDirty = true;
		}

		/// <summary>
		/// Shows the inverse of the dirty flag; the menu cannot change it because the paired setter
		/// ignores its input.
		/// </summary>
		private bool AppliedToBackend()
		{
			return !m_BackendDirty;
		}
		private void SetAppliedToBackend(bool value)
		{
			// Do nothing - makes for a better menu that this is disabled
		}

		/// <summary>
		/// True from construction or after any set, until ClearBackendDirty is called; both copy
		/// paths copy it.
		/// </summary>
		private bool m_BackendDirty;

		private string m_GameIdentifier;
		private float m_BluetoothConnectionTimeout;
		private int m_RenewBrowseInterval;
		private int m_PingInterval;
		private int m_ResendReliableInterval;
		private int m_LostPeerTimeout;
		private int m_DesyncThreshold;

		private bool m_DebugSendingEnabled;
		private bool m_DebugReceivingEnabled;
	}
}
