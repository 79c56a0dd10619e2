/*
 * Turns a race into the text IDs and display strings shown for its outcome. An event type is
 * derived either from an event file name by substring match or from the runtime class of the
 * RaceComponent. The selected career splits road races into road race or APB, and splits
 * interceptor into its cop and racer sides. GetEventDescription then fills an EventStrings record
 * from shared defaults and overrides them per type. It reads live values such as ranking,
 * takedowns, speed or remaining time only when the component has the matching class.
 * GetResultString localizes finishing places 1 to 4.
 */
using sydaro.gamedata;
using sydaro.ui;
using sydaro.layers;

namespace sydaro.event_
{
	public class EventStringDescription
	{
		/// <summary>
		/// The cop and racer sides of interceptor get different result wording, so they are
		/// separate values. EVENTTYPE_NONE is returned whenever no type can be matched.
		/// </summary>
		public enum EventType
		{
			EVENTTYPE_NONE = 0,
			EVENTTYPE_APB,
			EVENTTYPE_CRACKDOWN,
			EVENTTYPE_ELIMINATOR,
			EVENTTYPE_INTERCEPTOR_COP,
			EVENTTYPE_INTERCEPTOR_RACER,
			EVENTTYPE_ROADRACE,
			EVENTTYPE_SPEEDTRAP,
			EVENTTYPE_TIMEATTACK,
			EVENTTYPE_HOTPURSUIT,
			EVENTTYPE_COUNT
		}

		/// <summary>
		/// Fields ending in TextID hold keys for the text manager, while objectiveText and timeText
		/// hold already formatted values ready to display.
		/// </summary>
		public struct EventStrings
		{
			public EventType	eventType;
			public string		eventTextID;			// text ID of the name of the event
			public string		winResultTextID;		// text ID of the winning result
			public string		failResultTextID;		// text ID of the failure result
			public string		objectiveTitleTextID;	// text ID of the objective title of the event
			public string		timeTitleTextID;		// text ID of the time title of the event
			public string		objectiveText;			// text of the objective
			public string		timeText;				// text of the time
		}

		// determine the event type from the event file name
		public static EventStringDescription.EventType GetEventType(string eventTypeFilename, sydaro.gamedata.CareerType.CareerType careerType)
		{
			// Checks run in this order and the first substring found wins, so a name containing
			// both "crackdown" and "eliminator" yields crackdown. The search is case-sensitive.
			// Any career other than racer gets the cop interceptor variant.
			if (eventTypeFilename.IndexOf("crackdown") != -1)
				return EventType.EVENTTYPE_CRACKDOWN;
			else if (eventTypeFilename.IndexOf("eliminator") != -1)
				return EventType.EVENTTYPE_ELIMINATOR;
			else if (eventTypeFilename.IndexOf("roadrace") != -1)
				return EventType.EVENTTYPE_ROADRACE;
			else if (eventTypeFilename.IndexOf("apb") != -1)
				return EventType.EVENTTYPE_APB;
			else if (eventTypeFilename.IndexOf("speedtrap") != -1)
				return EventType.EVENTTYPE_SPEEDTRAP;
			else if (eventTypeFilename.IndexOf("timeattack") != -1)
				return EventType.EVENTTYPE_TIMEATTACK;
			else if (eventTypeFilename.IndexOf("interceptor") != -1)
				return ((careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer) ? EventType.EVENTTYPE_INTERCEPTOR_RACER : EventType.EVENTTYPE_INTERCEPTOR_COP);
			else if (eventTypeFilename.IndexOf("hotpursuit") != -1)
				return EventType.EVENTTYPE_HOTPURSUIT;

			// Reached when none of the keywords occur, including for an empty name.
			return EventType.EVENTTYPE_NONE;
		}
		
		// determine the event type from the current race component
		public static EventStringDescription.EventType GetEventType(RaceComponent raceComponent)
		{
			// The career only matters for road race and interceptor. For interceptor, a
			// multiplayer game where the local driver is not a cop also gives the racer variant,
			// even in a cop career.
			sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			
			// A null component fails every type test and gives EVENTTYPE_NONE. Road races become
			// APB for every career except racer.
			if (raceComponent is CrackdownComponent)
				return EventType.EVENTTYPE_CRACKDOWN;
			else if (raceComponent is EliminatorComponent)
				return EventType.EVENTTYPE_ELIMINATOR;
			else if (raceComponent is RoadRaceComponent)
				return ((careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer) ? EventType.EVENTTYPE_ROADRACE : EventType.EVENTTYPE_APB);
			else if (raceComponent is SpeedTrapComponent)
				return EventType.EVENTTYPE_SPEEDTRAP;
			else if (raceComponent is TimeAttackComponent)
				return EventType.EVENTTYPE_TIMEATTACK;
			else if (raceComponent is InterceptorComponent)
				return ((careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer || (raceComponent.IsMultiplayer() && (!raceComponent.GetLocalDriver().IsCop()))) ? EventType.EVENTTYPE_INTERCEPTOR_RACER : EventType.EVENTTYPE_INTERCEPTOR_COP);
			else if (raceComponent is HotPursuitComponent)
				return EventType.EVENTTYPE_HOTPURSUIT;

			return EventType.EVENTTYPE_NONE;
		}

		// get event type name based on the event type
		public static string GetEventTypeName(string eventTypeFilename, sydaro.gamedata.CareerType.CareerType careerType)
		{
			// default string
			string result = "";
			// These are text IDs, not localized text; the caller still has to look them up.
			string string_EventTypeName = "UI_APB";
			string string_EventTypeName0 = "UI_CRACKDOWN";
			string string_EventTypeName1 = "UI_ELIMINATOR";
			string string_EventTypeName2 = "UI_INTERCEPTOR";
			string string_EventTypeName3 = "UI_HOTPURSUIT";
			string string_EventTypeName4 = "UI_ROADRACE";
			string string_EventTypeName5 = "UI_SPEEDTRAP";
			string string_EventTypeName6 = "UI_TIMEATTACK";
			// Both interceptor variants map to the same name. EVENTTYPE_NONE matches no case, so
			// the empty default is returned.
			switch(GetEventType(eventTypeFilename, careerType))
			{
			case EventType.EVENTTYPE_APB:
				result = string_EventTypeName;
				break;
			case EventType.EVENTTYPE_CRACKDOWN:
				result = string_EventTypeName0;
				break;
			case EventType.EVENTTYPE_ELIMINATOR:
				result = string_EventTypeName1;
				break;
			case EventType.EVENTTYPE_INTERCEPTOR_COP:
				result = string_EventTypeName2;
				break;
			case EventType.EVENTTYPE_INTERCEPTOR_RACER:
				result = string_EventTypeName2;
				break;
			case EventType.EVENTTYPE_HOTPURSUIT:
				result = string_EventTypeName3;
				break;
			case EventType.EVENTTYPE_ROADRACE:
				result = string_EventTypeName4;
				break;
			case EventType.EVENTTYPE_SPEEDTRAP:
				result = string_EventTypeName5;
				break;
			case EventType.EVENTTYPE_TIMEATTACK:
				result = string_EventTypeName6;
				break;
			}

			return result;
		}

		// fill the all descriptions with strings prepared
		public static EventStrings GetEventDescription(RaceComponent raceComponent)
		{
			// Derives the type from the component and passes the same component on for its live
			// values.
			return GetEventDescription(GetEventType(raceComponent), raceComponent);
		}

        // fill the all descriptions with strings prepared
        public static EventStrings GetEventDescription(EventType eventType, RaceComponent raceComponent)
		{
			// new EventStrings() leaves every string null, so for EVENTTYPE_NONE the eventTextID,
			// winResultTextID and failResultTextID fields stay null while the common fields below
			// are filled.
			EventStrings result = new EventStrings();
			result.eventType = eventType;

			// get common strings
			result.objectiveTitleTextID = "";
			result.objectiveText = "";
			result.timeTitleTextID = "UI_TIME";
			result.timeText = "";
			// A null component is allowed: timeText stays empty and every per-type cast below
			// yields null, leaving only the fixed text IDs.
			if (raceComponent != null)
			{
				result.timeText = LocaleUtilities.GetTimeString(raceComponent.GetRacePlayingTime());
			}
			
			// Each case first sets its fixed text IDs, then fills values only if the component has
			// the class that case expects. A type and component that do not match still return the
			// IDs, without live numbers.
			switch(result.eventType)
			{
			case EventType.EVENTTYPE_APB:
				{
					result.eventTextID = "UI_APB";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_FAILED";
					result.objectiveTitleTextID = "UI_POSITION";
					// For APB the component is a road race, since GetEventType maps road races
					// outside the racer career to APB. The +1 turns the ranking into the place
					// number GetResultString switches on: ranking 0 gives 1 and UI_1ST.
					RoadRaceComponent roadRaceComponent = raceComponent as RoadRaceComponent;
					if (roadRaceComponent != null)
						result.objectiveText = GetResultString(roadRaceComponent.GetRanking(raceComponent.GetLocalDriver()) + 1);
					break;
				}
			case EventType.EVENTTYPE_INTERCEPTOR_COP:
				{
					result.eventTextID = "UI_INTERCEPTOR";
					result.winResultTextID = "UI_BUSTED";
					result.failResultTextID = "UI_FAILED";
					// On the cop side the time row shows the race timer in place of the playing
					// time set above.
					result.timeTitleTextID = "UI_TIMEREMAINING";

					InterceptorComponent component = raceComponent as InterceptorComponent;

					if (component != null)
					{
						result.timeText = LocaleUtilities.GetTimeString(component.GetRaceTimer().GetSeconds());
						
						// An opponent whose health has reached zero or below turns the win label
						// from busted into takedown.
						if (component.GetOpponentHealthPercent() <= 0.0f)
						{
							result.winResultTextID = "UI_TAKEDOWN";
						}
					}
					
					break;
				}
			case EventType.EVENTTYPE_CRACKDOWN:
				{
					result.eventTextID = "UI_CRACKDOWN";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_FAILED";
					result.objectiveTitleTextID = "UI_TAKEDOWNS";
					CrackdownComponent component = raceComponent as CrackdownComponent;
					if (component != null)
						result.objectiveText = cynovik.Format_.Format("{0}", component.GetNumTakedowns());
					break;
				}
			case EventType.EVENTTYPE_ELIMINATOR:
				{
					result.eventTextID = "UI_ELIMINATOR";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_POSTRACE_ELIMINATOR_FAIL";
					result.objectiveTitleTextID = "UI_TIME";
					// The playing time moves into the objective row and the time row is reused for
					// laps leading, so timeText is cleared until the component supplies that
					// count.
					result.objectiveText = result.timeText;
					result.timeTitleTextID = "UI_LAPSLEADING";
					result.timeText = "";
					EliminatorComponent component = raceComponent as EliminatorComponent;
					if (component != null)
					{
						// set LAP ELIMINATED if player failed the event
						if (raceComponent.GetEventResult(raceComponent.GetLocalDriver()).GetResult()== EventResultType.EventResultType.FAILURE)
						{
							result.objectiveTitleTextID = "UI_LAPELIMINATED";
							// The lap shown on failure is m_LapCount plus one, so an m_LapCount of
							// 2 displays "3".
							result.objectiveText = cynovik.Format_.Format("{0}", component.GetInfoForDriver(raceComponent.GetLocalDriver()).m_LapCount+1);
						}
						result.timeText = cynovik.Format_.Format("{0}", component.GetInfoForDriver(raceComponent.GetLocalDriver()).m_FirstInLap);
					}
					break;
				}
			case EventType.EVENTTYPE_INTERCEPTOR_RACER:
				{
					result.eventTextID = "UI_INTERCEPTOR";
					result.winResultTextID = "UI_ESCAPED";
					result.failResultTextID = "UI_FAILED";
					break;
				}
			case EventType.EVENTTYPE_HOTPURSUIT:
				{
					result.eventTextID = "UI_HOTPURSUIT";
					result.winResultTextID = "UI_ESCAPED";
					result.failResultTextID = "UI_FAILED";
					break;
				}
			case EventType.EVENTTYPE_ROADRACE:
				{
					result.eventTextID = "UI_ROADRACE";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_FAILED";
					result.objectiveTitleTextID = "UI_POSITION";
					RoadRaceComponent roadRaceComponent = raceComponent as RoadRaceComponent;
					if (roadRaceComponent != null)
						result.objectiveText = GetResultString(roadRaceComponent.GetRanking(raceComponent.GetLocalDriver()) + 1);
					break;
				}
			case EventType.EVENTTYPE_SPEEDTRAP:
				{
					result.eventTextID = "UI_SPEEDTRAP";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_FAILED";
					result.objectiveTitleTextID = "UI_SPEEDSCORE";
					// Speed trap has no time row, so both time fields are blanked.
					result.timeTitleTextID = "";
					result.timeText = "";
					SpeedTrapComponent component = raceComponent as SpeedTrapComponent;
					if (component != null)
					{
						// The speed is truncated to a whole number before
						// HUDLayer.MphToCurrentUnit converts it.
						int speed = (int)component.GetSpeedTrapValue(raceComponent.GetLocalDriver());
						result.objectiveText = cynovik.Format_.Format("{0:n}", HUDLayer.MphToCurrentUnit(speed));
					}
					break;
				}
			case EventType.EVENTTYPE_TIMEATTACK:
				{
					result.eventTextID = "UI_TIMEATTACK";
					result.winResultTextID = "UI_RESULTS";
					result.failResultTextID = "UI_POSTRACE_TIMEATTACK_FAIL";
					result.objectiveTitleTextID = "UI_TIMEREMAINING";
					TimeAttackComponent component = raceComponent as TimeAttackComponent;
					if (component != null)
					{
						// set CHECKPOINTS HIT if player failed the event
						if (raceComponent.GetEventResult(raceComponent.GetLocalDriver()).GetResult()== EventResultType.EventResultType.FAILURE)
						{
							result.objectiveTitleTextID = "UI_CHECKPOINTS_HIT";
							// On failure the objective shows checkpoint lines crossed out of the
							// total, such as "3/5"; otherwise it shows the time remaining.
							result.objectiveText = cynovik.Format_.Format("{0}/{1}", component.GetNumCheckLinesCrossed(), component.GetNumCheckpoints());
						}
						else
							result.objectiveText = LocaleUtilities.GetTimeString(component.GetTimeRemaining());
					}
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Places 1 to 4 map to localized ordinal strings; any other value, including 0 or 5,
		/// returns an empty string.
		/// </summary>
		public static string GetResultString(int result)
		{
			switch(result)
			{
			case 1:
				return cynovik.TextManager.GetInstance().GetString("UI_1ST");
			case 2:
				return cynovik.TextManager.GetInstance().GetString("UI_2ND");
			case 3:
				return cynovik.TextManager.GetInstance().GetString("UI_3RD");
			case 4:
				return cynovik.TextManager.GetInstance().GetString("UI_4TH");
			}
			return "";
		}


	}


}
