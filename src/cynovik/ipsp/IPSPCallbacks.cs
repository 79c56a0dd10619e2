/*
 * Declares the callback types through which the store code hands back item, category, restore,
 * ticker and banner lists, error codes, purchase results, downloads and exit notices, along with
 * the numeric codes of the store events that get logged.
 */
using System.Collections.Generic;

namespace cynovik.ipsp
{
	public delegate void ItemsCallback(List<Item> items);
	public delegate void CategoriesCallback(List<Category> categories);
	public delegate void ErrorCallback(int code);
	public delegate void PurchaseCallback(int sellID, bool granted);
	public delegate void RestoreCallback(List<Item> items);
	public delegate void DLCDownloadedCallback(int sellID);
	public delegate void StoreExitedCallback();
	public delegate void MoreGamesExitedCallback();
	public delegate void TickersCallback(List<Ticker> tickers);
	public delegate void BannersCallback(List<Banner> banners);

	// The events of the store that are logged to the server.
	public static class EAServerEvent
	{
		public const int EAEVENT_START_VISIT = 1100;
		public const int EAEVENT_START_VISIT_FROM_MAIN_MENU = 1101;
		public const int EAEVENT_START_BUY = 1102;
		public const int EAEVENT_CONFIRM_BUY = 1103;
		public const int EAEVENT_SWITCH_BUY = 1104;
		public const int EAEVENT_FINISH_BUY_SUCCESS_FROM_MAIN_MENU = 1105;
	}
}
