/*
 * Builds the on-screen text and color for one achievement at a given level and career, cop or
 * racer. GetAchievementInfo reads the level's requirement from the application-wide Achievements
 * object and picks a color. It then chooses string-table keys by achievement ID and career,
 * switching to a singular key when the requirement is 1. Each handled case fills the progress text
 * from a key and the finished text from that key plus "_FINISHED", formatting in the requirement
 * where the text takes a number. Distance and speed values follow the user's KPH option and are
 * rounded to a multiple of five, and the reward and points lookups pass straight through to
 * Achievements.
 */
using System;
using cynovik;
using sydaro.ui;

namespace sydaro.gamedata.achievements
{
	public class AchievementStringDescription
	{
		/// <summary>
		/// Miles per kilometre, applied to distance displays when the KPH option is off; for
		/// example 50 km times this factor gives about 31.07 miles before rounding.
		/// </summary>
		public const float KMS_TO_MILES = 0.6213712f;

		/// <summary>
		/// Result of GetAchievementInfo. titleID holds a string-table key rather than resolved
		/// text, while both descriptions hold text that has already been looked up and formatted.
		/// Fields the switch never reaches stay at their default of null.
		/// </summary>
		public struct AchievementInfo
		{
			public string titleID;
			public string currentLevelDescription;
			public string finishedDescription;
			/// <summary>
			/// Set from GetAchievementColor before the switch runs, so it is filled even for
			/// achievement IDs that the switch does not handle.
			/// </summary>
			public Color achievementColor;
		}

		/// <summary>
		/// Shared by the count-based cases: it resolves the key through the TextManager singleton,
		/// then formats that text with the single integer.
		/// </summary>
		private static string Format(string id, int i)
		{
			return Format_.Format(TextManager.GetInstance().GetString(id), i);
		}

		/// <summary>
		/// Only forwards to the application's Achievements object; note that the callee takes level
		/// before career, the reverse of this method's parameter order.
		/// </summary>
		public static int GetAchievementReward(AchievementID.AchievementID achievementID, CareerType.CareerType career, int level)
		{
			Achievements achievements = cynovik.app.Application.GetApplication().GetAchievements();
			return achievements.GetAchievementReward(achievementID, level, career);
		}

		/// <summary>
		/// Thin pass-through like GetAchievementReward, with the same swap of the level and career
		/// arguments.
		/// </summary>
		public static int GetWP7_AvievementPoints(AchievementID.AchievementID achievementID, CareerType.CareerType career, int level)
		{
			Achievements achievements = cynovik.app.Application.GetApplication().GetAchievements();
			return achievements.GetWP7_AvievementPoints(achievementID, level, career);
		}

		/// <summary>
		/// The level affects only the color and the requirement value. The switch then uses the
		/// achievement ID and career to choose the title key and the description keys.
		/// </summary>
		public static AchievementInfo GetAchievementInfo(AchievementID.AchievementID achievementID, CareerType.CareerType career, int level)
		{
			AchievementInfo result = default(AchievementInfo);
			Achievements achievements = cynovik.app.Application.GetApplication().GetAchievements();
			result.achievementColor = GetAchievementColor(achievementID, career, level);
			// The (int) cast truncates any fractional part of the returned requirement. The
			// integer result chooses between singular and plural keys and is the number shown in
			// most descriptions.
			int requirement = (int)achievements.GetAchievementRequirement(achievementID, level, career);
			switch (achievementID)
			{
			// In the tier cases the description depends on the star goal of the career's
			// StarAchievement, not on the requirement. A goal of 1 gives
			// "ACHIEVEMENT_DESCRIPTION_1_STAR_TIER1" and a goal of 3 gives
			// "ACHIEVEMENT_DESCRIPTION_3_STARS_TIER1". Both texts are plain lookups with nothing
			// formatted in.
			case AchievementID.AchievementID.TIER1_RATING:
				if (career == CareerType.CareerType.CareerType_Cop)
	            {
					result.titleID = "ACHIEVEMENT_COP_1STAR";
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
	                result.titleID = "ACHIEVEMENT_RACER_1STAR";
				}
				StarAchievement tier1Achievement = cynovik.app.Application.GetApplication().GetAchievements().FindAchievement(achievementID, career) as StarAchievement;
				string tier1Id;
				if (tier1Achievement.GeNumStarsToAchieve() == 1)
				{
					tier1Id = "ACHIEVEMENT_DESCRIPTION_1_STAR_TIER1";
				}
				else
				{
					tier1Id = "ACHIEVEMENT_DESCRIPTION_" + tier1Achievement.GeNumStarsToAchieve() + "_STARS_TIER1";
				}
				result.currentLevelDescription = TextManager.GetInstance().GetString(tier1Id);
				result.finishedDescription = TextManager.GetInstance().GetString(tier1Id + "_FINISHED");
				break;
			// Same key scheme as tier 1 with the TIER2 suffix; only the title keys change.
			case AchievementID.AchievementID.TIER2_RATING:
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_2STAR";
	            }
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
	                result.titleID = "ACHIEVEMENT_RACER_2STAR";
				}
				StarAchievement tier2Achievement = cynovik.app.Application.GetApplication().GetAchievements().FindAchievement(achievementID, career) as StarAchievement;
				string tier2Id;
				if (tier2Achievement.GeNumStarsToAchieve() == 1)
				{
					tier2Id = "ACHIEVEMENT_DESCRIPTION_1_STAR_TIER2";
				}
				else
				{
					tier2Id = "ACHIEVEMENT_DESCRIPTION_" + tier2Achievement.GeNumStarsToAchieve() + "_STARS_TIER2";
				}
				result.currentLevelDescription = TextManager.GetInstance().GetString(tier2Id);
				result.finishedDescription = TextManager.GetInstance().GetString(tier2Id + "_FINISHED");
				break;
			// Same key scheme with the TIER3 suffix.
			case AchievementID.AchievementID.TIER3_RATING:
				if (career == CareerType.CareerType.CareerType_Cop)
				{
	                result.titleID = "ACHIEVEMENT_COP_3STAR";
	            }
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
	                result.titleID = "ACHIEVEMENT_RACER_3STAR";
				}
				StarAchievement tier3Achievement = cynovik.app.Application.GetApplication().GetAchievements().FindAchievement(achievementID, career) as StarAchievement;
				string tier3Id;
				if (tier3Achievement.GeNumStarsToAchieve() == 1)
				{
					tier3Id = "ACHIEVEMENT_DESCRIPTION_1_STAR_TIER3";
				}
				else
				{
					tier3Id = "ACHIEVEMENT_DESCRIPTION_" + tier3Achievement.GeNumStarsToAchieve() + "_STARS_TIER3";
				}
				result.currentLevelDescription = TextManager.GetInstance().GetString(tier3Id);
				result.finishedDescription = TextManager.GetInstance().GetString(tier3Id + "_FINISHED");
				break;
			// Same description scheme with the TIER4 suffix, but here the title keys use "TIER4"
			// instead of a star count.
			case AchievementID.AchievementID.TIER4_RATING:
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_TIER4";
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_TIER4";
				}
				StarAchievement tier4Achievement = cynovik.app.Application.GetApplication().GetAchievements().FindAchievement(achievementID, career) as StarAchievement;
				string tier4Id;
				if (tier4Achievement.GeNumStarsToAchieve() == 1)
				{
					tier4Id = "ACHIEVEMENT_DESCRIPTION_1_STAR_TIER4";
				}
				else
				{
					tier4Id = "ACHIEVEMENT_DESCRIPTION_" + tier4Achievement.GeNumStarsToAchieve() + "_STARS_TIER4";
				}
				result.currentLevelDescription = TextManager.GetInstance().GetString(tier4Id);
				result.finishedDescription = TextManager.GetInstance().GetString(tier4Id + "_FINISHED");
				break;
			// The requirement first goes through LocaleUtilities.GetBountyString, so the text
			// receives a locale-formatted string rather than the raw integer. Only the plural key
			// exists for this case, and career does not change it.
			case AchievementID.AchievementID.BOUNTY:
				result.titleID = "ACHIEVEMENT_HIGHROLLER";
				result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_BOUNTY_PLURAL"), LocaleUtilities.GetBountyString(requirement));
				result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_BOUNTY_PLURAL_FINISHED"), LocaleUtilities.GetBountyString(requirement));
				break;
			// Career-independent, and always uses the plural key even when the requirement is 1.
			case AchievementID.AchievementID.NITROUS:
				result.titleID = "ACHIEVEMENT_NITROUSFIEND";
				result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_NITRO_PLURAL"), requirement);
				result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_NITRO_PLURAL_FINISHED"), requirement);
				break;
			// One ID covers a different item per career. The career picks the plural key, and a
			// requirement of 1 swaps in the "_1" key. For example, a cop at requirement 1 gets
			// "ACHIEVEMENT_DESCRIPTION_SPIKE_STRIP_1" and
			// "ACHIEVEMENT_DESCRIPTION_SPIKE_STRIP_1_FINISHED".
			case AchievementID.AchievementID.SPIKESTRIP_OILSLICK:
			{
				// Stays null if the career is neither cop nor racer. The braces around this case
				// let later cases declare their own local id.
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_PORCUPINE";
					id = "ACHIEVEMENT_DESCRIPTION_SPIKE_STRIP_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_SPIKE_STRIP_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_OILTYCOON";
					id = "ACHIEVEMENT_DESCRIPTION_OIL_SLICK_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_OIL_SLICK_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Same per-career plural/singular scheme as the spike strip case, here for the EMP and
			// jammer texts.
			case AchievementID.AchievementID.EMP_JAMMER:
			{
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_EMPWNAGE";
					id = "ACHIEVEMENT_DESCRIPTION_EMP_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_EMP_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_JAMJAR";
					id = "ACHIEVEMENT_DESCRIPTION_JAMMER_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_JAMMER_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Same per-career scheme, here for the roadblock and overdrive texts.
			case AchievementID.AchievementID.ROADBLOCK_OVERDRIVE:
			{
				string id = null;
	            if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_BLOCKADE";
					id = "ACHIEVEMENT_DESCRIPTION_ROADBLOCK_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_ROADBLOCK_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_OVERDRIVEOVERKILL";
					id = "ACHIEVEMENT_DESCRIPTION_OVERDRIVE_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_OVERDRIVE_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// The two careers differ here: a cop gets fixed tutorial text with no number, while a
			// racer gets a takedown count. The racer's singular key ends in "_DESC_SINGLE" rather
			// than "_1".
			case AchievementID.AchievementID.TUTORIAL:
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COPTUTORIAL";
					result.currentLevelDescription = TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_TUTORIAL");
					result.finishedDescription = TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_TUTORIAL_FINISHED");
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "RACER_ACHIEVEMENT_TAKEDOWN";
					string takedownId = "RACER_ACHIEVEMENT_TAKEDOWN_DESC_PLURAL";
					if (requirement == 1)
					{
						takedownId = "RACER_ACHIEVEMENT_TAKEDOWN_DESC_SINGLE";
					}
					result.currentLevelDescription = Format(takedownId, requirement);
					result.finishedDescription = Format(takedownId + "_FINISHED", requirement);
				}
				break;
			// Per-career scheme as above, except that the racer's singular key ends in "_1STAR"
			// instead of "_1".
			case AchievementID.AchievementID.EVENT_INTERCEPTOR:
			{
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_INTERCEPTOR";
					id = "ACHIEVEMENT_DESCRIPTION_INTERCEPTOR_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_INTERCEPTOR_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_HOTPURSUIT";
					id = "ACHIEVEMENT_DESCRIPTION_HOTPURSUIT_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_HOTPURSUIT_1STAR";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Per-career scheme for the APB and road race texts.
			case AchievementID.AchievementID.EVENT_APB_ROADRACE:
			{
				string id = null;
	            if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_APB";
					id = "ACHIEVEMENT_DESCRIPTION_APB_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_APB_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_ROADRACE";
					id = "ACHIEVEMENT_DESCRIPTION_ROAD_RACE_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_ROAD_RACE_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Per-career scheme for the crackdown and eliminator texts.
			case AchievementID.AchievementID.EVENT_CRACKDOWN_ELIMINATOR:
			{
				string id = null;
	            if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_COP_CRACKDOWN";
					id = "ACHIEVEMENT_DESCRIPTION_CRACKDOWN_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_CRACKDOWN_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_ELIMINATOR";
					id = "ACHIEVEMENT_DESCRIPTION_ELIMINATOR_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_ELIMINATOR_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Per-career scheme for the time attack and speed trap texts.
			case AchievementID.AchievementID.EVENT_TIMEATTACK_SPEEDTRAP:
			{
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
	                result.titleID = "ACHIEVEMENT_COP_TIMEATTACK";
					id = "ACHIEVEMENT_DESCRIPTION_TIME_ATTACK_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_TIME_ATTACK_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_RACER_SPEEDTRAP";
					id = "ACHIEVEMENT_DESCRIPTION_SPEED_TRAP_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_SPEED_TRAP_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Career-independent and plural-only; the requirement is shown unconverted.
			case AchievementID.AchievementID.DRIFT:
				result.titleID = "ACHIEVEMENT_SIDEWINDER";
				result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DRIFT_PLURAL"), requirement);
				result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DRIFT_PLURAL_FINISHED"), requirement);
				break;
			// The nudge, near miss, handbrake and collidable cases share one shape: a single title
			// for both careers, with the "_1" key used only when the requirement is exactly 1.
			case AchievementID.AchievementID.NUDGE:
			{
				result.titleID = "ACHIEVEMENT_COMINGTHROUGH";
				string id = "ACHIEVEMENT_DESCRIPTION_NUDGE_PLURAL";
				if (requirement == 1)
				{
					id = "ACHIEVEMENT_DESCRIPTION_NUDGE_1";
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			case AchievementID.AchievementID.NEARMISS:
			{
				result.titleID = "ACHIEVEMENT_CLOSECALL";
				string id = "ACHIEVEMENT_DESCRIPTION_NEAR_MISS_PLURAL";
				if (requirement == 1)
				{
					id = "ACHIEVEMENT_DESCRIPTION_NEAR_MISS_1";
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// The requirement is scaled by 83/1000 before display. For example, a requirement of
			// 1000 gives 83; in kilometres 83/5 = 16.6 rounds to 17, which shows as 85. In miles
			// 83 × 0.6213712 ≈ 51.57, 51.57/5 ≈ 10.3 rounds to 10, which shows as 50.
			case AchievementID.AchievementID.CLEANDRIVING:
			{
				result.titleID = "ACHIEVEMENT_NICEANDTIDY";
				float cleanDistance = (float)requirement * 83f / 1000f;
				string unitId;
				// The KPH option chooses both the unit key and whether the miles factor is
				// applied. The same format key receives the rounded number first and the unit text
				// second.
				if (cynovik.app.Application.GetApplication().GetOptions().useKPH.GetValue())
				{
					unitId = "UI_KILOMETRE";
					// Math.Round on a double rounds midpoints to even, so a quotient of exactly
					// 12.5 becomes 12 and the display reads 60, not 65.
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_CLEAN_DRIVING_PLURAL"), (int)(Math.Round(cleanDistance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_CLEAN_DRIVING_PLURAL_FINISHED"), (int)(Math.Round(cleanDistance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
				}
				else
				{
					// The conversion is applied before rounding, so the miles figure is rounded to
					// its own multiple of five rather than derived from the rounded kilometre
					// figure.
					cleanDistance *= KMS_TO_MILES;
					unitId = "UI_MILES";
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_CLEAN_DRIVING_PLURAL"), (int)(Math.Round(cleanDistance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_CLEAN_DRIVING_PLURAL_FINISHED"), (int)(Math.Round(cleanDistance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
				}
				break;
			}
			case AchievementID.AchievementID.HANDBRAKE:
			{
				result.titleID = "ACHIEVEMENT_STUNTDRIVER";
				string id = "ACHIEVEMENT_DESCRIPTION_180_PLURAL";
				if (requirement == 1)
				{
					id = "ACHIEVEMENT_DESCRIPTION_180_1";
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			case AchievementID.AchievementID.DISTANCE:
			{
				result.titleID = "ACHIEVEMENT_GLOBETROTTER";
				// Treats the requirement as metres. For example, 50000 gives 50 km, shown as 50.
				// In miles 50 km ≈ 31.07, 31.07/5 ≈ 6.2 rounds to 6, which shows as 30.
				float distance = (float)requirement / 1000f;
				string unitId;
				if (cynovik.app.Application.GetApplication().GetOptions().useKPH.GetValue())
				{
					unitId = "UI_KILOMETRE";
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DISTANCE_PLURAL"), (int)(Math.Round(distance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DISTANCE_PLURAL_FINISHED"), (int)(Math.Round(distance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
				}
				else
				{
					distance *= KMS_TO_MILES;
					unitId = "UI_MILES";
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DISTANCE_PLURAL"), (int)(Math.Round(distance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_DISTANCE_PLURAL_FINISHED"), (int)(Math.Round(distance / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
				}
				break;
			}
			// With KPH on, the requirement is shown exactly as stored, without rounding. With it
			// off, the value goes through metres per second into MPH and is rounded to a multiple
			// of five; for example, a converted 124.3 gives 24.86, which rounds to 25 and shows as
			// 125.
			case AchievementID.AchievementID.SPEED:
				result.titleID = "ACHIEVEMENT_GFORCE";
				if (cynovik.app.Application.GetApplication().GetOptions().useKPH.GetValue())
				{
					string unitId = "UI_KPH";
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_SPEED_PLURAL"), requirement, TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_SPEED_PLURAL_FINISHED"), requirement, TextManager.GetInstance().GetString(unitId));
				}
				else
				{
					float value = general.math.MathUtilities.KMHtoMS(requirement);
					value = general.math.MathUtilities.MStoMPH(value);
					string unitId = "UI_MPH";
					result.currentLevelDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_SPEED_PLURAL"), (int)(Math.Round(value / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
					result.finishedDescription = Format_.Format(TextManager.GetInstance().GetString("ACHIEVEMENT_DESCRIPTION_SPEED_PLURAL_FINISHED"), (int)(Math.Round(value / 5f) * 5.0), TextManager.GetInstance().GetString(unitId));
				}
				break;
			case AchievementID.AchievementID.COLLIDABLES:
			{
				result.titleID = "ACHIEVEMENT_TROUBLINGSIGNS";
				string id = "ACHIEVEMENT_DESCRIPTION_COLLIDEABLE_PLURAL";
				if (requirement == 1)
				{
					id = "ACHIEVEMENT_DESCRIPTION_COLLIDEABLE_1";
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Both careers share one title key; only the description keys carry the career.
			case AchievementID.AchievementID.MULTIPLAYER_PLAYED:
			{
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_INITTOWINIT";
					id = "ACHIEVEMENT_DESCRIPTION_MP_PARTICIPATE_COP_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_MP_PARTICIPATE_COP_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
					result.titleID = "ACHIEVEMENT_INITTOWINIT";
					id = "ACHIEVEMENT_DESCRIPTION_MP_PARTICIPATE_RACER_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_MP_PARTICIPATE_RACER_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			// Same as the participation case: a shared title, with career-specific win
			// descriptions and a singular key when the requirement is 1.
			case AchievementID.AchievementID.MULTIPLAYER_WON:
			{
				string id = null;
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					result.titleID = "ACHIEVEMENT_VICTORYLAPS";
					id = "ACHIEVEMENT_DESCRIPTION_MP_WIN_COP_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_MP_WIN_COP_1";
					}
				}
				else if (career == CareerType.CareerType.CareerType_Racer)
				{
	                result.titleID = "ACHIEVEMENT_VICTORYLAPS";
					id = "ACHIEVEMENT_DESCRIPTION_MP_WIN_RACER_PLURAL";
					if (requirement == 1)
					{
						id = "ACHIEVEMENT_DESCRIPTION_MP_WIN_RACER_1";
					}
				}
				result.currentLevelDescription = Format(id, requirement);
				result.finishedDescription = Format(id + "_FINISHED", requirement);
				break;
			}
			}
			// For an ID the switch does not list, only achievementColor is set and the other
			// fields remain null.
			return result;
		}

		/// <summary>
		/// Maps a level to a fixed color. Level 0 has its own value and levels 1 to 5 each have
		/// one. Any other level, or level 5 with a career other than cop or racer, falls back to
		/// Color.WHITE.
		/// </summary>
		public static Color GetAchievementColor(AchievementID.AchievementID achievementID, CareerType.CareerType career, int level)
		{
			// Checked before the switch so that level 0 never reaches the fallback to white.
			if (level == 0)
			{
				return new Color(byte.MaxValue, (byte)77, (byte)77, (byte)77);
			}
			switch (level)
			{
			case 5:
				// Both career branches return the same value; for any other career the break leads
				// on to the white fallback.
				if (career == CareerType.CareerType.CareerType_Cop)
				{
					return new Color(byte.MaxValue, byte.MaxValue, (byte)0, (byte)0);
				}
				if (career == CareerType.CareerType.CareerType_Racer)
				{
					return new Color(byte.MaxValue, byte.MaxValue, (byte)0, (byte)0);
				}
				break;
			case 4:
				return new Color(byte.MaxValue, byte.MaxValue, (byte)108, (byte)0);
			case 3:
				return new Color(byte.MaxValue, byte.MaxValue, (byte)180, (byte)0);
			case 2:
				return new Color(byte.MaxValue, byte.MaxValue, (byte)250, (byte)114);
			case 1:
				return new Color(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			}
			// Reached for negative levels, for levels above 5, and for level 5 when the career is
			// neither cop nor racer.
			return Color.WHITE;
		}
	}
}
