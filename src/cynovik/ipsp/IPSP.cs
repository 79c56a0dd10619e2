/*
 * Provides a do-nothing default for a service layer covering event logging, tickers, banners, a
 * store with purchases and downloads, device token registration and network checks. Callers reach
 * it through the static GetIPSP, which hands back the installed instance when one is set and
 * otherwise a shared default. In this class the virtual members are hooks that do nothing, report
 * false, or answer with empty data. Shutdown calls CleanUp on an installed instance and clears it,
 * and the LogEAServer and QuaveBex methods all route into the overridable LogDalleNix overloads.
 */
using System;
using cynovik;

namespace cynovik.ipsp
{
	/// <summary>
	/// Empty class passed as the user data argument of the request and error hooks; it carries no
	/// state.
	/// </summary>
	public class MyClassVoidZvezda
	{
		public MyClassVoidZvezda()
		{
		}
	}

	public class IPSP
	{
		/// <summary>
		/// Created once when the class is first used, and never reassigned, so GetIPSP never
		/// returns null.
		/// </summary>
		private static IPSP s_DefaultIPSP = new IPSP();
		/// <summary>
		/// Installed instance; null means the shared default is in use, and Shutdown sets it back
		/// to null after CleanUp.
		/// </summary>
		private static IPSP s_IPSP = null;
		
		public static void Init()
		{
			// Init queries the platform's free device space only when no instance is installed;
			// the result is discarded and nothing is assigned here.
			if (s_IPSP == null) {
			    Platform.GetPlatform().GetDeviceFreeSpace();
			}
		}
		
		public static void Shutdown()
		{
			if (s_IPSP != null) {
				s_IPSP.CleanUp();
				s_IPSP = null;
			}
		}
		
		public static IPSP GetIPSP()
		{
			if (s_IPSP != null) {
				return s_IPSP;
			} else {
				return s_DefaultIPSP;
			}
		}

public void OpenURL(string url)
		{
		}

		public IPSP()
		{
		}
		
		protected virtual void CheckVersion()
		{
		}
		
		protected virtual void CleanUp()
		{
		}
		
		public virtual void Update()
		{
		}
		
		public virtual void Pause()
		{
		}
		
		public virtual void Resume()
		{
		}
		
		public virtual void EnterBackground()
		{
		}
		
		public virtual void EnterForeground()
		{
		}
		
		public virtual void SetLoggingDisabled(bool disable)
		{
		}
		
		public virtual bool GetLoggingDisabled()
		{
			// The default reports logging as disabled, matching its empty LogDalleNix overloads.
			return true;
		}
		
		public virtual void LogDalleNix(int eventType)
		{
		}
		
		public virtual void LogDalleNix(int eventType,int eventKeyType01, String eventValue01)
		{
		}
		
		public virtual void LogDalleNix(int eventType, int eventKeyType01, String eventValue01, int eventKeyType02, String eventValue02)
		{
		}
		
		/// <summary>
		/// Forwards with the same arguments, so overriding LogDalleNix also changes what these
		/// non-virtual entry points do.
		/// </summary>
		public void LogEAServer(int eventType)
		{
			LogDalleNix(eventType);
		}

		public void LogEAServer(int eventType, int eventKeyType01, String eventValue01)
		{
			LogDalleNix(eventType, eventKeyType01, eventValue01);
		}

		public void LogEAServer(int eventType, int eventKeyType01, String eventValue01, int eventKeyType02, String eventValue02)
		{
			LogDalleNix(eventType, eventKeyType01, eventValue01, eventKeyType02, eventValue02);
		}

		/// <summary>
		/// Same forwarding as the three-argument LogEAServer.
		/// </summary>
		public void QuaveBex(int eventType, int eventKeyType01, String eventValue01)
		{
			LogDalleNix(eventType, eventKeyType01, eventValue01);
		}

		public virtual void PostEventsData()
		{
		}
		
		public virtual void PauseLogging()
		{
		}
		
		public virtual void ResumeLogging()
		{
		}

		/// <summary>
		/// The default reports 0 and ignores its arguments.
		/// </summary>
		virtual protected int EventError(String eventName, MyClassVoidZvezda userData)
		{
			return 0;
		}
		
		/// <summary>
		/// The default reports false and never calls the callback.
		/// </summary>
		public virtual bool ShowMoreGames(String langCode, MoreGamesExitedCallback callback)
		{
			return false;
		}
		
		public virtual void MoreGamesExit()
		{
		}
		
		/// <summary>
		/// Nothing in this class adds to this list, so GetTickers passes callers an empty list.
		/// </summary>
		private System.Collections.Generic.List<Ticker> m_Tickers = new System.Collections.Generic.List<Ticker>();
		public virtual void GetTickers(String langCode, int tickerType, int maxTickers, TickersCallback callback)
		{
			// Answers synchronously, so the callback runs before GetTickers returns; a null
			// callback makes the call a no-op, and the language, type and count arguments are
			// ignored.
			if (callback != null) {
				callback(m_Tickers);
			}
		}
		
		public virtual void GetTickersDone(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void GetTickersError(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void ClearTickersCallback()
		{
		}
		
		private System.Collections.Generic.List<Banner> m_Banners = new System.Collections.Generic.List<Banner>();
		public virtual void GetBanners(String langCode, int bannerType, BannersCallback callback)
		{
			// Same synchronous reply as GetTickers, with the banner list instead.
			if (callback != null) {
				callback(m_Banners);
			}
		}
		
		public virtual void GetBannersDone(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void GetBannersError(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void ClearBannersCallback()
		{
		}
		
		public virtual bool GetMessage(String langCode)
		{
			return false;
		}

		public virtual bool IsStoreAvailable()
		{
			return false;
		}

		public virtual bool ShowStore(String langCode, DLCDownloadedCallback dlcCallback, StoreExitedCallback storeCallback)
		{
			// Forwards with an empty context, so overriding the four-argument form covers both
			// calls unless this one is overridden too.
			return ShowStore(langCode, dlcCallback, storeCallback, "");
		}

		public virtual bool ShowStore(String langCode, DLCDownloadedCallback dlcCallback, StoreExitedCallback storeCallback, String context)
		{
			return false;
		}

		public virtual void DownloadItemDone(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void UnlockItem(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void StoreExit()
		{
		}

		public virtual void StoreExitError(int requestID, MyClassVoidZvezda userData)
		{
		}

		/// <summary>
		/// Neither callback is invoked by the default, here or in the other item, category,
		/// restore, purchase and download requests.
		/// </summary>
		public virtual void GetAllItems(String langCode, ItemsCallback itemsCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void GetCategories(String langCode, CategoriesCallback categoriesCallback, ErrorCallback errorCallback)
		{
		}
		public virtual void GetCategoryItems(String langCode, int categoryID, ItemsCallback itemsCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void CancelRequest()
		{
		}

		public virtual bool IsItemAllowed(int sellID)
		{
			return false;
		}

		public virtual void RestoreItems(RestoreCallback restoreCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void PurchaseItem(int sellID, PurchaseCallback purchaseCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void DownloadItem(String langCode, int sellID, DLCDownloadedCallback dlcCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void SetPurchaseItemCallbacks(PurchaseCallback purchaseCallback, ErrorCallback errorCallback)
		{
		}

		public virtual void UnknownError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void ServerError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void GetItemsDone(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void GetItemsError(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void GetCategoriesDone(int requestID, MyClassVoidZvezda userData)
		{
		}
		
		public virtual void GetCategoriesError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void RestoreItemsDone(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void RestoreItemsError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void PurchaseItemDone(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void PurchaseItemError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual void DownloadItemError(int requestID, MyClassVoidZvezda userData)
		{
		}


		public virtual void RegisterDeviceToken(MyClassVoidZvezda deviceToken, String langCode)
		{
		}
		
		public virtual void RegisterDeviceToken(byte[] b, String langCode)
		{
		}

		public virtual void RegisterDeviceTokenError(int requestID, MyClassVoidZvezda userData)
		{
		}

		public virtual bool ConnectedToNetwork()
		{
			return false;
		}
	}
}
