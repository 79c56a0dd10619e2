/*
 * Describes one dialog: its localised text, optional confirm, decline and per-frame update
 * callbacks, and two flags. Which callbacks are set decides the screen layout, and Confirm,
 * Decline and Update run their callback only when one is set.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace sydaro.ui
{
	public class DialogOptions
	{
		private string m_LocalisedString;
		private DialogCallback m_OnConfirmed;
		private DialogCallback m_OnDeclined;
		private DialogUpdateCallback m_OnUpdate;
		private bool m_ShowTickForNotification;
		private bool m_SuppressLowerLayers;

		public DialogOptions(string localisedString) : this(localisedString, false) { }

		public DialogOptions(string localisedString, bool suppressLowerLayers)
		{
			m_LocalisedString = localisedString;
			m_OnConfirmed = null;
			m_OnDeclined = null;
			m_ShowTickForNotification = false;
			m_OnUpdate = null;
			m_SuppressLowerLayers = suppressLowerLayers;
		}

		public void SetConfirmCallback(DialogCallback onConfirmed)
		{
			m_OnConfirmed = onConfirmed;
		}

		public void SetDeclineCallback(DialogCallback onDeclined)
		{
			m_OnDeclined = onDeclined;
		}

		public void SetUpdateCallback(DialogUpdateCallback onUpdate)
		{
			m_OnUpdate = onUpdate;
		}

		public void ShowTickForNotification()
		{
			m_ShowTickForNotification = true;
		}

		/// <summary>
		/// Confirm takes priority: with decline as well it is a confirmation, otherwise the tick
		/// flag picks the OK notification over the plain one. Decline alone gives cancel, update
		/// alone gives wait, and no callback gives -1; the update callback is ignored once confirm
		/// or decline is set.
		/// </summary>
		public int GetLayoutScreen()
		{
			if(m_OnConfirmed != null)
			{
				if(m_OnDeclined != null)
				{
					return (int)Screen.SCREEN_DIALOG_CONFIRMATION;
				}
				if(m_ShowTickForNotification)
				{
					return (int)Screen.SCREEN_DIALOG_NOTIFICATION_OK;
				}
				
				return (int)Screen.SCREEN_DIALOG_NOTIFICATION;
			}
			if(m_OnDeclined != null)
			{
				return (int)Screen.SCREEN_DIALOG_NOTIFICATION_CANCEL;				
			}
			if( m_OnUpdate != null )
			{
				return (int)Screen.SCREEN_DIALOG_NOTIFICATION_WAIT;
			}
			return -1;
		}

		public string GetLocalisedString() { return m_LocalisedString; }

		public void Confirm()
		{
			if(m_OnConfirmed != null)
			{
				m_OnConfirmed();
			}
		}

		public void Decline()
		{
			if(m_OnDeclined != null)
			{
				m_OnDeclined();
			}
		}

		/// <summary>
		/// False when no update callback is set; otherwise the callback's own result.
		/// </summary>
		public bool Update(cynovik.Timestep timestep)
		{
			if( m_OnUpdate != null )
			{
				return m_OnUpdate(timestep);
			}
			return false;
		}

		public bool LowerLayersSuppressed()
		{
			return m_SuppressLowerLayers;
		}
	}
}
