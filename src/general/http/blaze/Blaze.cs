using cynovik.serialization;

namespace general.http.blaze
{
	/// <summary>
	/// The client of the online persona service that mirrors the save game's persistent data.
	/// This build has no such service: there is no signed-in persona, so nothing is downloaded
	/// into the save game, uploaded from it or erased online.
	/// </summary>
	public class Blaze
	{
		private static Blaze s_Instance = null;

		/// <summary>
		/// Creates the one instance on the first call; every later call returns that same object.
		/// </summary>
		public static Blaze GetInstance()
		{
			if (s_Instance == null)
			{
				s_Instance = new Blaze();
			}
			return s_Instance;
		}

		public void LoadPersistentData(Database db)
		{
		}

		public void SavePersistentData(Database db)
		{
		}

		public void ErasePersistentData()
		{
		}
	}
}
