/*
 * Tracks which cars are unlocked and keeps each car's saved selection and paint settings in the
 * save-game database. LoadProgression builds an in-memory CarInfo per car from the game
 * description, keyed by car ID. InitProgression and UpdateProgression then set each car's unlocked
 * flag from whether its required rank is unlocked, and UpdateProgression also records cars that
 * have just become unlocked. Per-car colour data lives in a database array of objects, which
 * GetCarObject searches by car ID and extends when a car has no entry yet. The selected racer and
 * cop cars are stored as separate root keys. Every lookup by car ID goes through the same
 * dictionary, so LoadProgression must run first.
 */
using System;
using System.Collections.Generic;

using cynovik;
using cynovik.debug;
using cynovik.app;
using cynovik.serialization;
using cynovik.serialization.serialization;

using sydaro.car;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using sydaro.gamedata.ProgressionType;

using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;


namespace sydaro.gamedata
{

	public class CarProgression : Progression
	{
		public CarProgression()
			: this(ProgressionType.ProgressionType.ProgressionType_Car)
		{
			
		}
		public CarProgression(ProgressionType.ProgressionType type)
			: base (type)
		{
			m_CarInfos = new Dictionary<string, CarInfo>();
		}
		
		override public void LoadProgression()
		{
			// Cars from every career are loaded. A repeated car ID overwrites the earlier entry,
			// because the dictionary is assigned by key rather than added to.
			List<CarDescriptionComponent> descriptionComponents = Application.GetApplication().GetGameDescription().GetCarDescriptions(CareerType.CareerType.CareerType_ALL);
			foreach (CarDescriptionComponent component in descriptionComponents)
			{
				string carID = component.GetID();
				string careerID = component.GetParentCareer().GetCareerID();
				string requiredRankID = component.GetRequiredRankID();
				bool isCop = component.IsCop();
				Color defaultColor = component.GetDefaultColor();
				
				CarInfo carInfo = new CarInfo(carID, careerID, isCop, requiredRankID, defaultColor);
				m_CarInfos[carID] = carInfo;
			}
		}

		override public void InitProgression()
		{
			Dictionary<string, CarInfo>.ValueCollection carInfos = m_CarInfos.Values;
			// Each car's flag is set straight from its rank check without calling AddNewUnlock, so
			// cars that are already unlocked at start are not reported as new unlocks.
			foreach(CarInfo carInfo in carInfos)
			{
				carInfo.SetUnlocked(CheckUnlocked(carInfo));
			}
		}
		
		override public void UpdateProgression()
		{
			Dictionary<string, CarInfo>.ValueCollection carInfos = m_CarInfos.Values;
			foreach (CarInfo carInfo in carInfos)
			{
				bool currUnlockedValue = carInfo.IsUnlocked();
				bool calculatedUnlockValue = CheckUnlocked(carInfo);

				
				// Check if car has been unlocked since last time we updated progression
				if (!currUnlockedValue)
				{
					if (calculatedUnlockValue)
					{
						SetUnlocked(carInfo, calculatedUnlockValue);
						
						// Fire event
						UnlockInfo unlockInfo = new UnlockInfo(carInfo.GetCarID(), ProgressionType.ProgressionType.ProgressionType_Car);
						this.AddNewUnlock(unlockInfo);
					}
				}				
			}
		}
		
		override public void ResetProgression()
		{
			// Unset all car objects
			Database database = Application.GetApplication().GetSaveGame().GetDatabase();
			Object rootObj = database.GetRoot();

			// Removing the car array and both selection keys from the database root drops every
			// saved colour and selection. Afterwards GetCarObject rebuilds default objects, and
			// GetSelectedCar falls back to the starting car.
			rootObj.Unset(DATABASE_CAR_ARRAY_ID);
			rootObj.Unset(DATABASE_CAR_SELECTED_RACER);
			rootObj.Unset(DATABASE_CAR_SELECTED_COP);

			Dictionary<string, CarInfo>.ValueCollection carInfos = m_CarInfos.Values;
			foreach (CarInfo carInfo in carInfos)
			{
				carInfo.Reset();
			}
		}
		
		public bool IsCarUnlocked(string carID)
		{
			// GetCarInfo indexes the dictionary directly, so an ID that LoadProgression did not
			// load throws KeyNotFoundException here and in every method that looks a car up.
			CarInfo carInfo = GetCarInfo(carID);
			return carInfo.IsUnlocked();
		}

		public void SetCarUnlocked(string carID, bool unlocked)
		{
			CarInfo carInfo = GetCarInfo(carID);
			SetUnlocked(carInfo, unlocked);
		}

		public string GetSelectedCar(CareerType.CareerType careerType)
		{
			// The cop key is the default, and only the racer career type switches to the racer
			// key, so any other career type reads the cop selection. The first starting car ID for
			// the career is passed as the fallback, and it is looked up even when a selection is
			// already stored.
			string carIDKey = DATABASE_CAR_SELECTED_COP;
			string defaultCarID = Application.GetApplication().GetGameDescription().GetStartingCarIDs(careerType)[0];
			if (careerType == CareerType.CareerType.CareerType_Racer)
			{
				carIDKey = DATABASE_CAR_SELECTED_RACER;
			}

			Database database = Application.GetApplication().GetSaveGame().GetDatabase();
			Object rootObj = database.GetRoot();
			return rootObj.Get(carIDKey, defaultCarID);
		}
		
		public void SetSelectedCar(string carID)
		{
			CarInfo carInfo = GetCarInfo(carID);
			// The key is chosen from the car's own cop flag, not from a career type. Selecting a
			// cop car therefore never changes the saved racer selection, and selecting a racer
			// never changes the cop selection.
			string carIDKey = DATABASE_CAR_SELECTED_COP;
			if (!carInfo.IsCop())
			{
				carIDKey = DATABASE_CAR_SELECTED_RACER;
			}

			Database database = Application.GetApplication().GetSaveGame().GetDatabase();
			Object rootObj = database.GetRoot();
			rootObj.Set(carIDKey, carID);
		}
		
		// Car Colors
		public Color GetCarColor(string carID)
		{
			Object carObj = this.GetCarObject(carID);
			CarInfo carInfo = GetCarInfo(carID);
			
			Color carColor = new Color(carObj.Get<UInt32>(DATABASE_CAR_COLOR_ID));
			Color defaultColor = carInfo.GetDefaultColor();
			bool hasChangedColor = carObj.GetB(DATABASE_CAR_HAS_CHANGED_COLOR_ID); 
			// When the player has not changed the colour and the stored colour differs from the
			// description's default, the default is written back. SetCarColor also sets the
			// changed flag, so this rewrite happens once per car object. Example: the flag is
			// false and the stored ARGB differs, so SetCarColor(default) runs; the next call reads
			// the flag as true and skips the rewrite.
			if (!hasChangedColor && carColor.GetARGB() != defaultColor.GetARGB())
			{
				// This car's color has changed since the last time we pulled down data
				// from server. Set this to be the override color now.
				SetCarColor(carID, defaultColor);
			}
			
			return carColor;	
		}
		
		public void GetCarColorHSV(string carID, int[] hsvArray)
		{
			Object carObj = this.GetCarObject(carID);
			CarInfo carInfo = GetCarInfo(carID);
			
			// The HSV components are stored separately from the ARGB colour and are set only at
			// creation or by SetCarColorHSV, so SetCarColor leaves them unchanged. The caller must
			// pass an array of at least three elements.
			hsvArray[0] = carObj.Get<int>(DATABASE_CAR_COLOR_HUE_ID);
			hsvArray[1] = carObj.Get<int>(DATABASE_CAR_COLOR_SAT_ID);
			hsvArray[2] = carObj.Get<int>(DATABASE_CAR_COLOR_VALUE_ID);
		}
		
		public void SetCarColor(string carID, Color color)
		{
			Object carObj = this.GetCarObject(carID);
			carObj.Set<int>(DATABASE_CAR_COLOR_ID, color.GetARGB());
			carObj.Set<bool>(DATABASE_CAR_HAS_CHANGED_COLOR_ID, true);
		}
		
		public void SetCarColorHSV(string carID, int hue, int sat, int value)
		{
			Object carObj = this.GetCarObject(carID);
			carObj.Set<int>(DATABASE_CAR_COLOR_HUE_ID, hue);
			carObj.Set<int>(DATABASE_CAR_COLOR_SAT_ID, sat);
			carObj.Set<int>(DATABASE_CAR_COLOR_VALUE_ID, value);
		}
		
		private bool HasChangedColor(string carID)
		{
			Object carObj = this.GetCarObject(carID);
			bool hasChagnedColor = carObj.GetB(DATABASE_CAR_HAS_CHANGED_COLOR_ID);
			return hasChagnedColor;
		}
		
		private bool CheckUnlocked(CarInfo carInfo)
		{		
			// A car counts as unlocked exactly when its required rank is unlocked in the
			// progression manager.
			bool isRankUnlocked = Application.GetApplication().GetProgressionManager().IsRankUnlocked(carInfo.GetRequiredRankID());
			
			return isRankUnlocked;
		}
		
		private void SetUnlocked(CarInfo carInfo, bool unlocked)
		{
			carInfo.SetUnlocked(unlocked);
		}
			
		private CarInfo GetCarInfo(string carID)
		{
			CarInfo carInfo = m_CarInfos[carID];
			return carInfo;
		}
		
		private Object GetCarObject(string carID)
		{			
			Database database = Application.GetApplication().GetSaveGame().GetDatabase();
			Object rootObj = database.GetRoot();
			Array carArray = rootObj.GetArray(DATABASE_CAR_ARRAY_ID);

			// Create array if first time
			if(!carArray.IsValid())
			{
				// On first use the array is created holding only the requested car's object and is
				// stored on the root, so the search below is skipped.
				carArray = database.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference),0);
				Object carObj = CreateNewCarObject(carID);
				carArray.Resize(1);
				carArray.Set(0, carObj);
				rootObj.Set(DATABASE_CAR_ARRAY_ID, carArray);
				return carObj;
			}
			
			// This is a linear search by the stored car ID, and the first match is returned.
			for (int index = 0; index < carArray.Size(); index++)
			{
				Object carObj = carArray.GetObject(index);
				
				string testCarID = carObj.GetString(DATABASE_CAR_ID);
				if (testCarID == carID)
				{
					return carObj;
				}
			}
			
			// If reached here, car obj has not been created yet.
			Object newCarObj = CreateNewCarObject(carID);
			// A car that has no object yet gets a new one appended at the end of the array.
			carArray.Resize(carArray.Size() + 1);
			carArray.Set(carArray.Size() - 1, newCarObj);
			
			return newCarObj;
		}
		
		private Object CreateNewCarObject(string carID)
		{			
			CarInfo carInfo = GetCarInfo(carID);
		
			Database database = Application.GetApplication().GetSaveGame().GetDatabase();
			Object newCarObj = database.CreateObject();
			
			// A new object starts with the description's default colour and the changed flag
			// cleared. Its HSV values are converted once from that colour's red, green and blue.
			newCarObj.Set(DATABASE_CAR_ID, carInfo.GetCarID());
			newCarObj.Set(DATABASE_CAR_COLOR_ID, carInfo.GetDefaultColor().GetARGB());
			newCarObj.Set(DATABASE_CAR_HAS_CHANGED_COLOR_ID, false);
			
			int[] colorArray = new int[3];
			general.math.MathUtilities.ConvertRGBtoHSV(colorArray, carInfo.GetDefaultColor().GetRed(), carInfo.GetDefaultColor().GetGreen(), carInfo.GetDefaultColor().GetBlue());
			newCarObj.Set(DATABASE_CAR_COLOR_HUE_ID, colorArray[0]);
			newCarObj.Set(DATABASE_CAR_COLOR_SAT_ID, colorArray[1]);
			newCarObj.Set(DATABASE_CAR_COLOR_VALUE_ID, colorArray[2]);
			
			return newCarObj;
		}

		
		private Dictionary<string, CarInfo> m_CarInfos = new Dictionary<string, CarInfo>();
		
		private string DATABASE_CAR_ARRAY_ID = "Cars";
		private string DATABASE_CAR_ID = "CarID";
		private string DATABASE_CAR_COLOR_ID = "CarColor";
		private string DATABASE_CAR_COLOR_HUE_ID = "CarColorHue";
		private string DATABASE_CAR_COLOR_SAT_ID = "CarColorSat";
		private string DATABASE_CAR_COLOR_VALUE_ID = "CarColorValue";
		private string DATABASE_CAR_HAS_CHANGED_COLOR_ID = "CarHasChangedColor";

		private string DATABASE_CAR_SELECTED_COP = "CarSelectedCop";
		private string DATABASE_CAR_SELECTED_RACER = "CarSelectedRacer";
	}
}
