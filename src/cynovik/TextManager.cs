using System.Globalization;

namespace cynovik
{
	// The localized strings of the game, by id, in the culture of the chosen language.
	public class TextManager
	{
		private static TextManager s_Instance = new TextManager();

		public static CultureInfo Culture
		{
			get { return tallavo.SYDARO_Resource.Culture; }
			set { tallavo.SYDARO_Resource.Culture = value; }
		}

		public static TextManager GetInstance()
		{
			return s_Instance;
		}

		// The string of the id, or "" when there is none.
		public string GetString(string id)
		{
			string s = tallavo.SYDARO_Resource.ResourceManager.GetString(id, Culture);
			return s ?? "";
		}
	}
}
