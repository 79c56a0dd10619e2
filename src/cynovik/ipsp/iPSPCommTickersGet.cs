/*
 * Holds the id, title, URL, message and type of one ticker entry, all fixed at construction and
 * read through getters.
 */
namespace cynovik.ipsp
{
	public class Ticker
	{
		public Ticker(
			int id,
			string title,
			string url,
			string message,
			string type)
		{
			m_TickerID = id;
			m_Title = title;
			m_URL = url;
			m_Message = message;
			m_Type = type;
		}

		public int GetTickerID()
		{
			return m_TickerID;
		}
		public string GetTitle()
		{
			return m_Title;
		}
		public string GetURL()
		{
			return m_URL;
		}
		public string GetMessage()
		{
			return m_Message;
		}
		/// <summary>
		/// This hides object.GetType: calls through a Ticker reference return the stored string,
		/// while calls through object return the runtime Type.
		/// </summary>
		public string GetType()
		{
			return m_Type;
		}

		private int m_TickerID;
		private string m_Title;
		private string m_URL;
		private string m_Message;
		private string m_Type;
	}
} /* namespace cynovik.ipsp */
