using System.Collections.Generic;
using cynovik;
using cynovik.app;
using sydaro.event_.description;
using sydaro.event_.Rating;
using sydaro.gamedata;
using sydaro.gamedata.AchievementID;
using sydaro.gamedata.CareerType;
using sydaro.gamedata.ProgressionType;
using sydaro.GameEvent;
using sydaro.save;
using Xunit;

namespace Tests.Rules
{
    [Collection("Application")]
    public class CareerTests
    {
        private readonly Application app;
        private readonly ProgressionManager progression;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with no ratings, no
        /// points and no pending unlocks.
        /// </summary>
        public CareerTests(CareerGame game)
        {
            app = game.app;
            progression = app.GetProgressionManager();
            progression.ResetProgression();
            progression.ResetNewUnlocks();
        }

        // What the race component does when a career event ends with a rating.
        private int Finish(string eventID, Rating rating)
        {
            // The previous rating must be read before the new one is set, because the reward
            // depends on both.
            RaceDescriptionComponent race = app.GetGameDescription().GetRaceDescription(eventID);
            Rating previous = progression.GetEventRating(eventID);
            progression.SetEventRating(eventID, rating);
            int reward = race.GetReward(rating, previous);
            // Whatever event was run, the points are always added to the cop career.
            // UpdateProgression comes after this so the unlocks see the new total.
            progression.SetCareerPoints(progression.GetCareerPoints(CareerType.CareerType_Cop) + (uint)reward, CareerType.CareerType_Cop);
            progression.UpdateProgression();
            return reward;
        }

        private List<string> NewUnlocks(ProgressionType type)
        {
            List<UnlockInfo> unlocks = new List<UnlockInfo>();
            // Pending unlocks are cleared after they are read, so each call returns only what
            // unlocked since the one before.
            progression.GetNewUnlocks(ref unlocks, type);
            List<string> ids = new List<string>();
            foreach (UnlockInfo unlock in unlocks)
            {
                ids.Add(unlock.GetID());
            }
            progression.ResetNewUnlocks();
            return ids;
        }

        [Fact]
        public void WinningAnEventPaysItsRewardAndUnlocksWhatItsDescriptionSets()
        {
            Assert.True(progression.IsEventUnlocked("cop_e1"));
            Assert.False(progression.IsEventUnlocked("cop_e2"));

            Assert.Equal(20000, Finish("cop_e1", Rating.GOLD));
            Assert.Equal(20000u, progression.GetCareerPoints(CareerType.CareerType_Cop));
            Assert.Equal(Rating.GOLD, progression.GetEventRating("cop_e1"));
            Assert.True(progression.IsEventRatingAchieved("cop_e1", Rating.BRONZE));
            Assert.Equal(1, progression.GetNumberOfEventsCompletedInTier("cop_tier1"));
            // cop_e2 asks for one event won in its tier; cop_e3 also for the rank of 30000 points
            Assert.Equal(new[] { "cop_e2" }, NewUnlocks(ProgressionType.ProgressionType_ALL));
            Assert.False(progression.IsEventUnlocked("cop_e3"));
            Assert.False(progression.IsRankUnlocked("cop_rank2"));

            // Winning it again pays three quarters of the gold reward, which reaches the rank.
            Assert.Equal(15000, Finish("cop_e1", Rating.GOLD));
            // 20000 + 15000 = 35000 points, which passes the 30000 that cop_rank2 asks for.
            Assert.Equal(new[] { "cop_rank2" }, NewUnlocks(ProgressionType.ProgressionType_Rank));
            Assert.True(progression.IsEventUnlocked("cop_e3"));
        }

        [Fact]
        public void AWorseFinishKeepsTheBetterRatingAndPaysHalfItsReward()
        {
            Assert.Equal(10000, Finish("cop_e1", Rating.SILVER));
            Assert.False(progression.IsEventRatingAchieved("cop_e1", Rating.GOLD));

            // Bronze after silver pays half of 5000. Unrated pays nothing, and the rating stays
            // silver: 10000 + 2500 + 0 = 12500.
            Assert.Equal(2500, Finish("cop_e1", Rating.BRONZE));
            Assert.Equal(0, Finish("cop_e1", Rating.UNRATED));
            Assert.Equal(Rating.SILVER, progression.GetEventRating("cop_e1"));
            Assert.Equal(12500u, progression.GetCareerPoints(CareerType.CareerType_Cop));
            Assert.Equal(0u, progression.GetCareerPoints(CareerType.CareerType_Racer));
        }

        [Fact]
        public void ProgressionSavedAndLoadedKeepsWhatWasWon()
        {
            Finish("cop_e1", Rating.SILVER);
            app.GetSaveGame().Save();

            progression.ResetProgression();
            Assert.False(progression.IsEventUnlocked("cop_e2"));
            // Swaps in a new SaveGame's database, so what is loaded comes from that database and
            // not from the one used to save.
            app.GetSaveGame().SetDatabase(new SaveGame().GetDatabase());
            progression.LoadProgression();
            // Unlock state is checked only after InitProgression has run on the loaded data.
            progression.InitProgression();

            Assert.Equal(Rating.SILVER, progression.GetEventRating("cop_e1"));
            Assert.Equal(10000u, progression.GetCareerPoints(CareerType.CareerType_Cop));
            Assert.True(progression.IsEventUnlocked("cop_e2"));
            Assert.False(progression.IsEventUnlocked("cop_e3"));
            Assert.Equal(Rating.UNRATED, progression.GetEventRating("racer_e1"));
        }

        [Fact]
        public void AnAchievementUnlocksAtItsThresholdAndNotBefore()
        {
            // The racer career is selected before Initialize, so the achievement's points go to
            // the racer.
            progression.SetSelectedCareer(CareerType.CareerType_Racer);
            Achievements achievements = app.GetAchievements();
            achievements.Erase();
            achievements.Initialize();
            achievements.ClearAwardedAchievements();
            // 50 near misses make the racer's first (and only) level, worth 5000 points.
            AchievementLogic nearMiss = achievements.FindAchievement(AchievementID.NEARMISS, CareerType.CareerType_Racer);
            for (int i = 0; i < 49; i++)
            {
                // The count is kept on DRIVERACTION_Success. Forty-nine of them leave it one
                // short, and the GAMEPLAYEVENT_NEARMISS below does not add the fiftieth.
                nearMiss.OnEvent(new BaseEvent((int)GameEvent.DRIVERACTION_Success));
            }
            nearMiss.OnEvent(new BaseEvent((int)GameEvent.GAMEPLAYEVENT_NEARMISS));
            // Levels, awards and points are checked only after a Commit.
            achievements.Commit();

            Assert.Equal(0, nearMiss.GetLevel());
            Assert.Empty(achievements.GetAwardedAchievements());
            Assert.Equal(0u, progression.GetCareerPoints(CareerType.CareerType_Racer));

            nearMiss.OnEvent(new BaseEvent((int)GameEvent.DRIVERACTION_Success));
            achievements.Commit();

            Assert.Equal(1, nearMiss.GetLevel());
            Assert.Equal(new[] { AchievementID.NEARMISS }, achievements.GetAwardedAchievements());
            Assert.Equal(5000u, progression.GetCareerPoints(CareerType.CareerType_Racer));
            // Puts back the cop career that the other tests start from.
            progression.SetSelectedCareer(CareerType.CareerType_Cop);
        }
    }
}
