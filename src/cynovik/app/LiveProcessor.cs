/*
 * Tracks the game's online session with one static state machine. Init loads the font and
 * subscribes to sign-in, and sign-in starts an asynchronous achievement fetch. Public calls start
 * achievement awards, leaderboard writes and paged leaderboard reads. Each asynchronous step
 * reports back through a callback that writes the shared gamestate field, and Draw reads that
 * field to show a status message. Init must run before Draw or any sign-in. Once gamestate is
 * UpdateNeeded, every callback and public entry point returns without acting, and trial mode stops
 * sign-in progress, awards and leaderboard writes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using cynovik.app;
using tallavo;
using sydaro.gamedata.CareerType;
using sydaro.gamedata;

namespace cynovik.app
{
	using Color = Microsoft.Xna.Framework.Color;

	public class LiveProcessor
	{
		/// <summary>
		/// These states are written by the callbacks below and read by Draw. A WaitingFor state
		/// marks an asynchronous call in flight, and the matching Ready or Error state is set when
		/// that call ends.
		/// </summary>
		public enum GameState {
			
			/// <summary>
			/// Once set, every method below returns early, and Draw shows the update message.
			/// </summary>
			UpdateNeeded,
			WaitingForSignIn,
			WaitingForAchivements,
			Error,
			WaitingForLeaderboard,
			
			ReadyAchievements,
			ReadyLeaderboard,
			ErrorLeaderboard,         
			Idle
		}
		
		/// <summary>
		/// Shared by the game loop and the asynchronous callbacks. It starts at WaitingForSignIn so
		/// that only the first sign-in event begins the achievement fetch.
		/// </summary>
		public static GameState gamestate = GameState.WaitingForSignIn;

		/// <summary>
		/// Number of entries requested per leaderboard read and page move.
		/// </summary>
		private const int LeaderboardPageSize = 10;

		// Contains the content pipeline class
		static ContentManager Content;
		
		// Handles the graphics capabilities of the phone
		static GraphicsDevice graphicsDevice;
		
		// Class we use to draw images
		static SpriteBatch spriteBatch;
		
		// For drawing text
		static SpriteFont mainFont;
	

		/// <summary>
		/// Called to start initialising sprites and options
		/// </summary>
		/// <param name="Content"></param>
		/// <param name="graphicsDevice"></param>
		public static void Init(ContentManager Content_, GraphicsDevice graphicsDevice_)
		{
			// Normal
	    Content = Content_; 		
	    graphicsDevice = graphicsDevice_;	
			
			// Lets use the SpriteBatch
			spriteBatch = SYDARO.spriteBatch;

			mainFont = Content.Load<SpriteFont>("fonts/Font12");
      // Sign-in handling starts only once Init has attached this handler.
      SignedInGamer.SignedIn += GamerSignedInCallback;
		}

		/// <summary>
		/// Called every frame for updating the screen.
		/// </summary>
		public static void OnUpdate()
		{
			// Update here coordinates or anything else

		}
		
		/// <summary>
		/// Called only when drawing needed: ie no animations 
		/// </summary>
		public static void Draw(int page)
		{
			Vector2 pos = new Vector2(0,-10);

			// Begin is paired with the End in the ReadyAchievements case, which each message case
			// reaches through goto.
			spriteBatch.Begin();
			
			Rectangle screenrect = graphicsDevice.Viewport.Bounds;
			string str;
			switch(gamestate) 
			{
				// Both error states share one message, drawn in red like the update message; the
				// waiting messages use white.
				case GameState.Error:
				case GameState.ErrorLeaderboard:
				  str = TextManager.GetInstance().GetString("STR_LIVE_ERROR");
				  // Centres the text horizontally: on a 480-wide viewport a 200-pixel string
				  // starts at X = 140. Y is half the viewport height, so the text's top edge sits
				  // at the middle.
				  pos.X = (screenrect.Width - mainFont.MeasureString(str).X)/2;
	   		  pos.Y = screenrect.Height/2;
				  spriteBatch.DrawString(mainFont, str, pos, Color.Red, 0F, new Vector2(0F, 0F) ,1F, SpriteEffects.None, 0F);
				  goto case GameState.ReadyAchievements;
				case GameState.UpdateNeeded:
					str = TextManager.GetInstance().GetString("STR_UPDATE_GAME");
				  pos.X = (screenrect.Width - mainFont.MeasureString(str).X)/2;
	   		  pos.Y = screenrect.Height/2;
				  spriteBatch.DrawString(mainFont, str, pos, Color.Red, 0F, new Vector2(0F, 0F) ,1F, SpriteEffects.None, 0F);
				  goto case GameState.ReadyAchievements; // Draw nothing else
				case GameState.WaitingForSignIn:
				  str = TextManager.GetInstance().GetString("STR_WAITING_LOGIN");
				  pos.X = (screenrect.Width - mainFont.MeasureString(str).X)/2;
	   		  pos.Y = screenrect.Height/2;
				  spriteBatch.DrawString(mainFont, str, pos, Color.White, 0F, new Vector2(0F, 0F) ,1F, SpriteEffects.None, 0F);
				  goto case GameState.ReadyAchievements;
				case GameState.WaitingForAchivements:
					str = TextManager.GetInstance().GetString("STR_WAITING_ACHIEVEMENTS");
				  pos.X = (screenrect.Width - mainFont.MeasureString(str).X)/2;
	   		  pos.Y = screenrect.Height/2;
				  spriteBatch.DrawString(mainFont, str, pos, Color.White, 0F, new Vector2(0F, 0F) ,1F, SpriteEffects.None, 0F);
				  goto case GameState.ReadyAchievements; // Draw nothing else					
 			default:
				 break;
			case GameState.ReadyAchievements:
				 spriteBatch.End();
			   break;
			}
			
		}
 
	  /// <summary>
	  /// Guards m_Achievements, which GetAchievementsCallback replaces when an asynchronous fetch
	  /// completes while AwardAchievement may be iterating it.
	  /// </summary>
	  private static  object achievementsLockObject = new object();
    /// <summary>
    /// Stays null until the first achievement fetch completes, and AwardAchievement does nothing
    /// while it is null.
    /// </summary>
    public static AchievementCollection m_Achievements= null;

		/// <summary>
		///  Gets the number of entries
		/// </summary>
    public static int GetNumberOfEntries() 
    {  
 			// Needs a finished leaderboard read: leaderboardReader is null until
 			// LeaderboardReadCallback stores one, and the count then reflects that reader's
 			// current entries.
 			return leaderboardReader.Entries.Count;
    }

    /// <summary>
    /// Handles the SignedIn event. Only a gamer who signs in while the state is still
    /// WaitingForSignIn starts the flow, so later sign-ins are ignored.
    /// </summary>
    protected static void GamerSignedInCallback(object sender, SignedInEventArgs args)
    {
	    if(LiveProcessor.gamestate==LiveProcessor.GameState.UpdateNeeded)
	    {
		    return;
	    }
        SignedInGamer gamer = args.Gamer;
        if(gamer != null)
        {
        	
            // Check the state to ensure signing in initially only
            if(LiveProcessor.gamestate == LiveProcessor.GameState.WaitingForSignIn)
            {

				// Trial mode is sampled at the first sign-in and cached in SYDARO.TrialMode, which
				// AwardAchievement and the leaderboard writers check. In trial mode the state
				// becomes Error and no achievements are fetched.
				SYDARO.TrialMode = Guide.IsTrialMode;
				if (SYDARO.TrialMode)
				{
					LiveProcessor.gamestate = LiveProcessor.GameState.Error;
					return;
				}
            	
            	LiveProcessor.gamestate = LiveProcessor.GameState.WaitingForAchivements;
                // Passing the gamer as the async state lets GetAchievementsCallback recover it
                // from the IAsyncResult.
                gamer.BeginGetAchievements(GetAchievementsCallback, gamer);
            }
        }
    }

    /// <summary>
    /// Completion of BeginGetAchievements, reached both after the first sign-in and after each
    /// award.
    /// </summary>
    protected static void GetAchievementsCallback(IAsyncResult result)
    {
	    if(LiveProcessor.gamestate==LiveProcessor.GameState.UpdateNeeded)
	    {
		    return;
	    }
        SignedInGamer gamer = result.AsyncState as SignedInGamer;
        if(gamer == null)
        {
            return;
        }

		// Replaces the collection under the same lock AwardAchievement holds while iterating it.
		lock (achievementsLockObject)
		{
        	m_Achievements = gamer.EndGetAchievements(result);
            LiveProcessor.gamestate = LiveProcessor.GameState.ReadyAchievements;
		}
        

    }

    protected static void AwardAchievementCallback(IAsyncResult result)
    {
	    if(LiveProcessor.gamestate==LiveProcessor.GameState.UpdateNeeded)
	    {
		    return;
	    }
        SignedInGamer gamer = result.AsyncState as SignedInGamer;
        if(gamer != null)
        {
            // After the award finishes, the collection is fetched again so the cached IsEarned
            // flags catch up and the state returns to ReadyAchievements.
            gamer.EndAwardAchievement(result);
			gamer.BeginGetAchievements(GetAchievementsCallback, gamer);  
		} 
		
    }


    /// <summary>
    /// Awards for player one only. It looks the key up in the cached collection and starts an award
    /// only for an unearned match, so an unknown key, an already earned one or a not-yet-loaded
    /// collection does nothing.
    /// </summary>
    public static void AwardAchievement(string achievementKey)
    {
	   if(SYDARO.TrialMode)
		{
			return;
		}

	    if(LiveProcessor.gamestate==LiveProcessor.GameState.UpdateNeeded)
	    {
		    return;
	    }
	    
        SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
        if(gamer == null)
        {
            return;
        }		
      
	    // Ensures that access to the achievement container is mutually exclusive
		lock (achievementsLockObject)
		{
		    if(m_Achievements != null)
		    {
		        foreach(Achievement a in m_Achievements)
		        {
		            if(a.Key == achievementKey)
		            {
		                if(!a.IsEarned)
		                {
  	        		        gamer.BeginAwardAchievement(achievementKey, AwardAchievementCallback, gamer);  
		                }
		                return;
		            }
		        }
		    }
	    }
		
    }


	/// <summary>
	/// New leaderboard entry for points.
	/// </summary>
	public static void NewLeaderboardStars(Int64 stars, CareerType careertype)
	{
		if (SYDARO.TrialMode)
		{
			return;
		}

		if(gamestate==GameState.UpdateNeeded)
		{
			return;
		}
		
		// A zero score is never written.
		if(stars==0)
		{
			return;
		}
	    
		int key;
		// Stars go to leaderboard 1 for a cop career and to 3 for any other career.
		// NewLeaderboardMoney uses 0 and 2, matching the indices StartLeaderboard reads.
		if(careertype==CareerType.CareerType_Cop)
		{
			key = 1;
		}
		else
		{
			key = 3;
		}
		
		SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
		if(gamer==null)
		{
			return;
		}

		LeaderboardIdentity lbKey = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, key);
		LeaderboardEntry entry = gamer.LeaderboardWriter.GetLeaderboard(lbKey);
		// Sets the entry's rating for this leaderboard to the passed value, and the TimeStamp
		// column records the local time of the write.
		entry.Rating = stars;							
		entry.Columns.SetValue("TimeStamp", DateTime.Now);
	}


	/// <summary>
	/// New leaderboard entry for money
	/// </summary>
	public static void NewLeaderboardMoney(Int64 money, CareerType careertype)
	{
		if (SYDARO.TrialMode)
		{
			return;
		}

		if(gamestate==GameState.UpdateNeeded)
		{
			return;
		}
	    
		int key;
		// Money goes to leaderboard 0 for a cop career and to 2 otherwise.
		if(careertype==CareerType.CareerType_Cop)
		{
			key = 0;
		}
		else
		{
			key = 2;
		}
		
		SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
		if(gamer==null)
		{
			return;
		}

		LeaderboardIdentity lbKey = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, key);
		LeaderboardEntry entry = gamer.LeaderboardWriter.GetLeaderboard(lbKey);
		entry.Rating = money;
		entry.Columns.SetValue("TimeStamp", DateTime.Now);

		
	}

	
  public static LeaderboardReader leaderboardReader;
   /// <summary>
	/// Start the leaderboard process
	/// </summary>
  public static void StartLeaderboard(int LBScreenType)
   {
	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }
	  
	  int cop = 0;
	 	switch(LBScreenType)
	 	{
	 		// Cop 
	 		case 72: 
	 			cop = 0;
 	 		break;
	 		// Racer
	 		case 73: 
	 			cop = 1;
 	 		break;
	 		// Cop Time
	 		case 74: 
	 			cop = 2;
  	 		break;
	 		// Racer Time
	 		case 75: 
	 			cop = 3;
  	 		break;
	 	}			
	    
         SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
         if(gamer==null)
         {
	       gamestate = GameState.ErrorLeaderboard;
	       return;
         }
	    
         // Set before BeginRead so LeaderboardReadCallback can promote it to ReadyLeaderboard. A
         // throw from BeginRead itself is caught and turns the state into ErrorLeaderboard.
         gamestate = GameState.WaitingForLeaderboard;
	    
          try
          {
            
            LeaderboardIdentity lbKey = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, cop);
						LeaderboardReader.BeginRead(lbKey, gamer, LeaderboardPageSize, LeaderboardReadCallback, gamer);
			    }
			    catch(Exception)
			    {
			    	gamestate = GameState.ErrorLeaderboard;
			    }
   }


	protected static  void LeaderboardReadCallback(IAsyncResult result)
	{
	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }
	    
    SignedInGamer gamer = result.AsyncState as SignedInGamer;
    if(gamer != null)
    {
    	try
        {
            // EndRead yields a new reader that replaces the previous one, and later page moves
            // operate on it.
            leaderboardReader = LeaderboardReader.EndRead(result);
            // Promotes only if the state is still waiting, so a state that changed while the read
            // was in flight is left as it is.
            if(gamestate==GameState.WaitingForLeaderboard)
            { 
	            gamestate = GameState.ReadyLeaderboard;
            }
        }
        catch(Exception)
	    {
	    	gamestate = GameState.ErrorLeaderboard;
	    }
		} 
		else
		{
			gamestate = GameState.ErrorLeaderboard;
		}  

    
	}
	
	/// <summary>
	/// Mirrors LeaderboardReadCallback but finishes a page move on the existing reader in place.
	/// </summary>
	protected static void LeaderboardPageUpCallback(IAsyncResult result)
    {
	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }
	    
        SignedInGamer gamer = result.AsyncState as SignedInGamer;
        if(gamer != null)
        {
        	try
            {
                leaderboardReader.EndPageUp(result);
                if(gamestate==GameState.WaitingForLeaderboard)
                { 
  	            	gamestate = GameState.ReadyLeaderboard;
  	            }
            }
            catch(Exception)
		    {
		    	gamestate = GameState.ErrorLeaderboard;
		    }
		} 
		else
		{
			gamestate = GameState.ErrorLeaderboard;
		}      
    }

    /// <summary>
    /// Same as the page-up callback, for the next page.
    /// </summary>
    protected static void LeaderboardPageDownCallback(IAsyncResult result)
    {
	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }

	    
        SignedInGamer gamer = result.AsyncState as SignedInGamer;
        if(gamer != null)
        {
        	try
            {
                leaderboardReader.EndPageDown(result);
                if(gamestate==GameState.WaitingForLeaderboard)
                { 
  	            	gamestate = GameState.ReadyLeaderboard;
  	            }
            }
             catch(Exception)
		    {
		    	gamestate = GameState.ErrorLeaderboard;
		    }
		} 
		else
		{
			gamestate = GameState.ErrorLeaderboard;
		}      
    }

		/// <summary>
		/// Called when Up the page
		/// </summary>
    public static void LeaderboardPrevPage()
    {
	    	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }

    
	 	
        SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
        if(gamer == null)
        {
			return;
        }
		gamestate = GameState.WaitingForLeaderboard;
        leaderboardReader.BeginPageUp(LeaderboardPageUpCallback, gamer);
    }

		/// <summary>
		/// Called when Down the page
		/// </summary>
    public static void LeaderboardNextPage()
    {
	    if(gamestate==GameState.UpdateNeeded)
	    {
		    return;
	    }

		
        SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
        if(gamer == null)
        {
			return;
        }
		gamestate = GameState.WaitingForLeaderboard;
        leaderboardReader.BeginPageDown(LeaderboardPageDownCallback, gamer);
    }    

	}
}
