/*
 * Runs one timed level. Elapsed time starts counting when the cannon launches, each collision is
 * routed through EntityHit, and lives, balloons, power-ups and five star conditions are tracked.
 * Update also drives the crowd, countdown and hazard sounds. The level ends in WinGame, when the
 * goalpost is hit, or in LoseGame, when MinusLife runs out of lives. Both work out the final
 * flags, fill the clear screen, write progress through UpdateXML, update achievements, save and
 * stop the warning sounds. Each sound cue handle holds 0 when nothing is playing, and a playing
 * cue is stopped before its handle is cleared.
 */
using System;

namespace BRABEDOR.Gameplay
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	
	using FarseerGames.FarseerPhysics;
	using FarseerGames.FarseerPhysics.Collisions;
	using FarseerGames.FarseerPhysics.Dynamics;
	
	using BRABEDOR.Tricksystem;
	using BRABEDOR.Tricksystem.Tricks;
	using BRABEDOR.Interface;
	using BRABEDOR.Framework;
	using BRABEDOR.Screens;
	using BRABEDOR.Particles;
	
	/************************************************************************/
	/// <summary>
	/// Playspace for game mode
	/// </summary>
	public class ShowTimeMode : GameMode
	{
		#region Variables
		/// <summary>
		/// Lives the level starts with and returns to on ResetGame.
		/// </summary>
		private const uint		mDefaultLives			= 3;
		
		/// <summary>
		/// Screen that owns this mode. ResetGame calls its Reset only when it is non-null.
		/// </summary>
		private GameScreen		mGameScreen				= null;
		
		/// <summary>
		/// Selects between the CustomInfo and StoryInfo progress tables, and also gates the
		/// story-only abilities and achievements.
		/// </summary>
		private bool			mCustomLevel;
		
		private int				mLevel;
		/// <summary>
		/// Time limit in the same unit as mTimeElapsed, which the code treats as milliseconds: it
		/// scales by 0.001 for seconds and compares against millisecond constants.
		/// </summary>
		private float			mTargetTime				= 0.0f;
		/// <summary>
		/// Grows by dt only after the cannon has launched. Each balloon takes 500 off it, clamped
		/// at zero.
		/// </summary>
		private float			mTimeElapsed			= 0.0f;
		/// <summary>
		/// Ranges from 0 to 9. EntityHit caps pickups at 9, and MinusLife floors it at 0 before
		/// ending the game.
		/// </summary>
		private uint			mLives					= mDefaultLives;
		/// <summary>
		/// Counts only lives lost while at least one remains. The final, game-ending loss is not
		/// added here.
		/// </summary>
		private uint			mLivesLost				= 0;
		/// <summary>
		/// Total balloons in the level, set from outside. If it is left at 0, the collected count
		/// is always at least it, so "collected all" comes out true.
		/// </summary>
		private uint			mCollectableCount		= 0;
		private uint			mCollected				= 0;
		/// <summary>
		/// Counts health pickups, including those taken at the 9-life cap. It is kept as a
		/// best-per-level value in story progress.
		/// </summary>
		private uint			mPowerUpCollected		= 0;
		private bool			mLevelCompleted;
		private bool			mSpecialStar			= false;
		private bool			mCollectedAll			= false;
		private bool			mOnTime					= false;
		/// <summary>
		/// Starts true and is cleared by any call to MinusLife, whether from a hazard or from a pit
		/// fall.
		/// </summary>
		private bool			mCleanFinish			= true;
		
		/// <summary>
		/// Subtracted from elapsed time for each balloon popped, so balloons buy back half a second
		/// each.
		/// </summary>
		private const float		mTimerReduction			= 500.0f;		// in milisecond
		
		// This is not the centre of the world, it's off to one side just in case
		Vector2					mOutOfTheWorld			= new Vector2(-10000.0f, -10000.0f);
		
		// Audio cues
		private uint			mChatterCue				= 0;
		/// <summary>
		/// Sound categories are fetched when their cue first starts, and Update adjusts their
		/// volume every frame while the cue plays.
		/// </summary>
		private AudioCategory	mChatterCategory;
		private uint			mBooCue					= 0;
		private AudioCategory	mBooCatergory;
		/// <summary>
		/// Update keeps one positional cue alive per hazard kind. It moves the cue to the average
		/// of the visible hazards, or to mOutOfTheWorld when none are visible, instead of stopping
		/// it.
		/// </summary>
		private uint			mElectricHazardAudioCue	= 0;
		private Vector2			mAvgElectricHazardPosition
															= Vector2.Zero;
		private int				mActiveElectricHazardCount
															= 0;
		private uint			mFireHazardAudioCue		= 0;
		private Vector2			mAvgFireHazardPosition	= Vector2.Zero;
		private int				mActiveFireHazardCount	= 0;
		/// <summary>
		/// Countdown cues, each owned by one time band in Update. Starting one band's cue stops the
		/// other two. Note that mWarningRingingCue plays "timer_tick" and mWarningTickerCue plays
		/// "timer_ring".
		/// </summary>
		private uint			mWarningTickerCue		= 0;
		private uint			mWarningRingingCue		= 0;
		private uint			mWarningFinalCue		= 0;

		/// <summary>
		/// Must be assigned before the first Update while playing, because Update reads Launched
		/// from it without a null check.
		/// </summary>
		public Cannon					Cannon;
		
		private bool			mMapTestMode;
		#endregion
		
		#region Get / Sets
		public GameScreen GameScreen
		{
			set
			{
				this.mGameScreen = value;
			}
			get
			{
				return(this.mGameScreen);
			}
		}
		
		
		/// <summary>
		/// Set before play. It decides which progress table UpdateXML writes and whether
		/// level-specific abilities and achievements apply.
		/// </summary>
		public bool CustomLevel
		{
			set
			{
				this.mCustomLevel = value;
			}
			get
			{
				return(this.mCustomLevel);
			}
		}
		
		public int Level
		{
			set
			{
				this.mLevel = value;
			}
			get
			{
				return(this.mLevel);
			}
		}
		
		
		/// <summary>
		/// Read by WinGame and LoseGame to decide "collected all", and by Update to decide when the
		/// crowd boos.
		/// </summary>
		public uint CollectableCount
		{
			set
			{
				this.mCollectableCount = value;
			}
			get
			{
				return(this.mCollectableCount);
			}
		}
		
		
		/// <summary>
		/// Overwritten by WinGame and LoseGame at the end of every level. A value set here only
		/// matters until then.
		/// </summary>
		public bool CollectedAll
		{
			set
			{
				this.mCollectedAll = value;
			}
			get
			{
				return(this.mCollectedAll);
			}
		}
		
		/// <summary>
		/// Reads and writes the same counter that EntityHit increments for each balloon.
		/// TotalBalloon is a read-only view of CollectableCount.
		/// </summary>
		public uint BalloonsCollected
		{
			set
			{
				this.mCollected = value;
			}
			get
			{
				return(this.mCollected);
			}
		}
		
		public uint TotalBalloon
		{
			get
			{
				return(this.mCollectableCount);
			}
		}
		
		/// <summary>
		/// Like CollectedAll, this is recomputed when the level ends.
		/// </summary>
		public bool OnTime
		{
			set
			{
				this.mOnTime = value;
			}
			get
			{
				return(this.mOnTime);
			}
		}
		
		/// <summary>
		/// Stored in milliseconds, while the HUD gets seconds. For example, 90000 shows as 90.
		/// </summary>
		public float TargetTime
		{
			set
			{
				this.mTargetTime = value;

				BRABEDOR.Interface.HUD.Instance.TimeTarget = this.mTargetTime * 0.001f;
			}
			get
			{
				return(this.mTargetTime);
			}
		}
		
		public float ElapsedTime
		{
			get
			{
				return(this.mTimeElapsed);
			}
		}
		
		/// <summary>
		/// Set by picking up the star collectable. It counts as one of the five stars.
		/// </summary>
		public bool SecretStar
		{
			set
			{
				this.mSpecialStar = value;
			}
			get
			{
				return(this.mSpecialStar);
			}
		}
		
		/// <summary>
		/// Any lost life clears this, so a clean finish means no life was lost.
		/// </summary>
		public bool CleanFinish
		{
			set
			{
				this.mCleanFinish = value;
			}
			get
			{
				return(this.mCleanFinish);
			}
		}
		#endregion 
		
		#region Constructor / Destructor
		/********************************************************************/
		/// <summary>
		/// Default constructor
		/// </summary>
		/********************************************************************/
		public ShowTimeMode(float targetTime, bool mapTest)
		{
			this.mGameScreen		= null;
			this.mTimeElapsed		= 0.0f;
			this.mMapTestMode		= mapTest;
			
			// Goes through the property rather than the field so the HUD target display is updated
			// at construction.
			this.TargetTime			= targetTime;
			
			this.mCollectableCount	= 0;
			this.mCollected			= 0;
			this.mLives				= mDefaultLives;
			
			this.mGameCondition		= GameCondition.PLAYING;
			this.mSpecialStar		= false;
			this.mCleanFinish		= true;
			
			this.mChatterCue		= 0;
			this.mBooCue			= 0;
			
			this.mElectricHazardAudioCue
									= 0;
			this.mAvgElectricHazardPosition = Vector2.Zero;
			this.mActiveElectricHazardCount = 0;
			this.mFireHazardAudioCue
									= 0;
			this.mAvgFireHazardPosition	= Vector2.Zero;
			this.mActiveFireHazardCount	= 0;
			
			this.mWarningTickerCue	= 0;
			this.mWarningRingingCue	= 0;
			this.mWarningFinalCue	= 0;
			
			this.mPowerUpCollected = 0;
		}
		#endregion
		
		#region Public Methods
		/********************************************************************/
		/// <summary>
		/// Lose by crashing
		/// </summary>
		/********************************************************************/
		public override void LoseGame()
		{
			// The player is marked dead first so the character stops taking part before the clear
			// screen appears.
			EntitiesManager.CharacterList[0].Dead = true;
			this.mLevelCompleted = false;

			// Uses the same rule as WinGame, so collecting every balloon still counts on a loss.
			if (this.mCollected >= this.mCollectableCount)
			{
				this.mCollectedAll = true;
			}
			else
			{
				this.mCollectedAll = false;
			}
			
			// A strict comparison here, while WinGame uses <=, so a loss landing exactly on the
			// target time is not on time.
			if (mTimeElapsed < mTargetTime)
			{
				this.mOnTime = true;
			}
			else
			{
				this.mOnTime = false;
			}
			Sound.Instance.PlayCue("game", "lose_cheers");
			
			BrickAcceleratorHard.StopSound();
			
			// The clear screen is filled before progress is written. It shows this run's stats,
			// not the saved bests.
			UpdateClearScreen();
			
			// Both calls return at once because mLevelCompleted is false. Save still runs, which
			// keeps counters such as TRICKSTER or LIVING_DANGEROUSLY that changed during play.
			UpdateXML();
			UpdateAchievements();
			ProgressTracker.Instance.Save();
			
			StopMisc();
			
			base.LoseGame();
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Win by completing the objective
		/// </summary>
		/********************************************************************/
		public override void WinGame()
		{
			// Set before anything else, because UnlockAbilities, UpdateXML, UpdateAchievements and
			// CountStars all read it.
			this.mLevelCompleted = true;
			
			if (this.mCollected >= this.mCollectableCount)
			{
				this.mCollectedAll = true;
			}
			else
			{
				this.mCollectedAll = false;
			}
			
			// Finishing exactly at the target time still counts as on time.
			if (this.mTimeElapsed <= this.mTargetTime)
			{
				this.mOnTime = true;
			}
			else
			{
				this.mOnTime = false;
			}
			Sound.Instance.PlayCue("game", "victory_cheers");
			
			BrickAcceleratorHard.StopSound();
			
			// Runs before the XML update so any ability earned on this level is stored in the
			// progress tracker before the save.
			UnlockAbilities();
			
			UpdateClearScreen();
			
			// The order matters. UpdateXML writes star and power-up data that UpdateAchievements
			// then counts through CountArena1Stars, CountArena2Stars and
			// CountTotalPowerUpCollected, and only after both does Save run.
			UpdateXML();
			UpdateAchievements();
			ProgressTracker.Instance.Save();
			
			StopMisc();
			
			base.WinGame();
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Reset the timer and collected balloon
		/// </summary>
		/********************************************************************/
		public override void ResetGame()
		{
			// The target time, balloon total, level number and end-of-level flags are not reset.
			// Those flags are recomputed when the next run ends.
			this.mGameCondition = GameCondition.PLAYING;
			this.mTimeElapsed = 0.0f;
			
			this.mCollected = 0;
			this.mLives = mDefaultLives;
			
			this.mSpecialStar = false;
			this.mCleanFinish = true;
			this.mLivesLost = 0;
			
			// Clearing the handles to 0 makes Update start the crowd chatter again on the next
			// frame and lets the boo cue restart when its conditions hold.
			Sound.Instance.StopCue(this.mChatterCue, AudioStopOptions.Immediate);
			this.mChatterCue = 0;
			Sound.Instance.StopCue(this.mBooCue, AudioStopOptions.Immediate);
			this.mBooCue = 0;
			BrickAcceleratorHard.StopSound();
			
			// HUD, score, entities and the trick system are reset alongside the local counters so
			// that a retry starts from the same state as a fresh level.
			Interface.HUD.Instance.Reset();
			EntitiesManager.CharacterList[0].ResetScore();
			
			EntitiesManager.ResetEntities();
			
			this.mPowerUpCollected = 0;
			
			Sound.Instance.StopCue(this.mElectricHazardAudioCue, AudioStopOptions.Immediate);
			this.mElectricHazardAudioCue = 0;
			Sound.Instance.StopCue(this.mFireHazardAudioCue, AudioStopOptions.Immediate);
			this.mFireHazardAudioCue = 0;
			
			if (this.mGameScreen != null)
			{
				this.mGameScreen.Reset();
			}

			TrickSystem.Instance.ResetAllTrick();
				
			StopMisc();
		}
		
		
		/********************************************************************/
		/// <summary>
		/// When an entity is hit
		/// </summary>
		/// <param name="character">The character that hit the entity</param>
		/// <param name="propType">The entity type that hit by the character</param>
		/// <param name="score">The score given by the entity</param>
		/// <param name="contactPosition">The position of this entity which is relative to the character</param>
		/// <param name="speed">The speed of the impact</param>
		/********************************************************************/
		public override void EntityHit(EntityType propType, Character character, uint score, Vector2 contactPosition, float speed)
		{
			// Contacts after a win or loss are ignored, so the goalpost or a hazard cannot award
			// score or end the game twice.
			if (this.mGameCondition != GameCondition.PLAYING)
			{
				return;
			}
			
			// Every counted contact adds its score and triggers the scream before the per-type
			// handling. This includes pickups and the goalpost.
			character.AddMainScore(score);
			
			character.ScreamingHit();
			
			// Most solid contacts reset TricksHighFlyer. Balloons, the star, health pickups, the
			// goalpost and the types that fall through to default do not.
			switch (propType)
			{
				case EntityType.BRICK_STRAIGHT_RESPAWN:
				case EntityType.BRICK_CURVE_RESPAWN:
				{
					TricksHighFlyer.Instance.Reset();
					
					// Above an impact speed of 1000, a heavier sound plays, and a crowd laugh
					// follows when the random value is at least 0.25.
					if (speed > 1000.0f)
					{
						Sound.Instance.PlayCue("game", "brick_impact");
						
						float chance = Utility.RandomNormalised();
						if (chance >= 0.25f)
						{
							Sound.Instance.PlayCue("game", "crowd_laugh");
						}
					}
					else
					{
						Sound.Instance.PlayCue("game", "brickHit");
					}
					
					break;
				}
				case EntityType.BRICK_HARD:
				case EntityType.BRICK_HARD_STRAIGHT:
				{
					TricksHighFlyer.Instance.Reset();
					
					Sound.Instance.PlayCue("game", "brickHardHit");
					
					break;
				}
				case EntityType.BRICK_WALL_JUMP:
				{
					TricksHighFlyer.Instance.Reset();
					
					break;
				}
				case EntityType.WALL0:
				case EntityType.WALL3:
				case EntityType.WALL1:
				case EntityType.WALL2:
				case EntityType.WALL4:
				case EntityType.WALL_BRIDGE:
				{
					TricksHighFlyer.Instance.Reset();
					
					Sound.Instance.PlayCue("game", "wallHit");
					
					ParticleManager.SpawnParticle(ParticleType.SMOKE_FOG, contactPosition, 0.0f);
					
					break;
				}
				case EntityType.BUMPER:
				{
					TricksHighFlyer.Instance.Reset();
					
					Sound.Instance.PlayCue("game", "bumperHit");
					
					// 75% chance to play crowd laugh sound
					float chance = Utility.RandomNormalised();
					if (chance >= 0.25f)
					{
						Sound.Instance.PlayCue("game", "crowd_laugh");
					}
					break;
				}
				// Hitting the goalpost is the only win path in this class.
				case EntityType.GOALPOST:
				{
					// Both rockets spawn at fixed offsets from the first goalpost. Their angles
					// are -TwoPi/6 and -2*TwoPi/6, which is -60 and -120 degrees.
					ParticleManager.SpawnParticle(ParticleType.ROCKETS, EntitiesManager.GetFirstGoalPost().Position + new Vector2(-224.0f, 109.0f), -MathHelper.TwoPi * 1.0f / 6);
					ParticleManager.SpawnParticle(ParticleType.ROCKETS, EntitiesManager.GetFirstGoalPost().Position + new Vector2(215.0f, 105.0f), -MathHelper.TwoPi * 2.0f / 6);
					
					EntitiesManager.CharacterList[0].Dead = true;
					
					WinGame();
					
					break;
				}
				case EntityType.COLLECTABLES:
				{
					// Each balloon reduces elapsed time by 500, clamped at 0. For example, 300
					// becomes -200 and then 0, so the timer can never go negative.
					this.mCollected++;
					
					this.mTimeElapsed -= mTimerReduction;
					this.mTimeElapsed = Math.Max(this.mTimeElapsed, 0);
					
					TricksBalloonBasher.Instance.BalloonPoped();
					
					Sound.Instance.PlayCue("game", "balloonHit");
					
					ParticleManager.SpawnParticle(ParticleType.CONFETTI, contactPosition, 0.0f);
					ParticleManager.SpawnParticle(ParticleType.CONFETTI, contactPosition, 0.0f);
					
					break;
				}
				// The pickup is always counted, but above the cap nothing else happens. At 9 lives
				// a pickup adds no life and plays no sound.
				case EntityType.COLLECTABLEHEALTH:
				{
					this.mPowerUpCollected++;
					
					if (this.mLives < 9)
					{
						this.mLives++;
						
						Sound.Instance.PlayCue("game", "life_up");
					}
					
					break;
				}
				// No life or timer change here. The star only sets the flag, plays effects and
				// activates the SECRETSTAR trick.
				case EntityType.COLLECTABLESTAR:
				{
					// This is to play an audio queue and activate the secret star trick
					this.mSpecialStar = true;
					
					Sound.Instance.PlayCue("game", "crowd_bewildered");
					
					ParticleManager.SpawnParticle(ParticleType.SPARKBURST, contactPosition, 0.0f);
					ParticleManager.SpawnParticle(ParticleType.SPARKBURST, contactPosition, 0.0f);
					
					TrickSystem.Instance.ActivateNewTrick(TrickTypes.SECRETSTAR);
					break;
				}
				case EntityType.FIREHAZARD:
				case EntityType.FIREHAZARDANTI:
				{
					TricksHighFlyer.Instance.Reset();
					
					// Damage is applied only when the character is not already invincible.
					// HitHazard, MinusLife and SetInvincible then run together, so one contact
					// costs at most one life. The ghost effect casts the ragdoll to RagdollSlinky,
					// so the current ragdoll must be of that type.
					if (character.IsInvincible == false)
					{
						this.HitHazard();
						
						this.MinusLife(1);
						
						character.SetInvincible();
						
						((RagdollSlinky)(EntitiesManager.CharacterList[0].CurrentRagdoll)).BeginShowGhost();
					}
					
					break;
				}
				case EntityType.ELECTRICHAZARD:
				{
					TricksHighFlyer.Instance.Reset();
					
					ParticleManager.SpawnParticle(ParticleType.SPARK, contactPosition, 0.0f);
					
					if (character.IsInvincible == false)
					{
						this.HitHazard();
						
						this.MinusLife(1);
						
						character.SetInvincible();
						
						// 75% chance to play crowd aww sound
						if (Utility.RandomNormalised() >= 0.25f)
						{
							Sound.Instance.PlayCue("game", "crowd_aww");
						}
						
						((RagdollSlinky)(EntitiesManager.CharacterList[0].CurrentRagdoll)).BeginShowGhost();
					}
					break;
				}
				// This contact also resets TricksTerminalVelocity, not only TricksHighFlyer.
				case EntityType.BRICK_ACCELERATOR_HARD:
				{
					TricksHighFlyer.Instance.Reset();
					TricksTerminalVelocity.Instance.Reset();
					
					break;
				}
				case EntityType.BULLET:
				{
					TricksHighFlyer.Instance.Reset();
					
					break;
				}
				case EntityType.WALL_INVIS:
				{
					TricksHighFlyer.Instance.Reset();
					
					break;
				}
				// These types have no effect beyond the score and scream added above.
				case EntityType.GRABBER:
				case EntityType.GOLDEN_INDICATOR:
				case EntityType.INDICATOR:
				case EntityType.ZOOM_CAMERA_IN:
				case EntityType.ZOOM_CAMERA_OUT:
				case EntityType.MISSILE_LAUNCHER:
				case EntityType.NONE:
				case EntityType.CANNON:
				default:
				{
					break;
				}
			}
		}
		
		/********************************************************************/
		/// <summary>
		/// Perform trick
		/// </summary>
		/// <param name="trick">What trick to do</param>
		/********************************************************************/
		public override void PerformTrick(TrickTypes trick)
		{
			// The counter is raised by one only while it stays within the target, so the stored
			// value stops at the target. For example, with a target of 50 and a stored 50,
			// newValue is 51, nothing is written, and the flag is set again by the >= test.
			int newValue = ProgressTracker.Instance.GetAchievementValue(Achievements.TRICKSTER) + 1;
						
			if (newValue <= ProgressTracker.Instance.GetAchievementTarget(Achievements.TRICKSTER))
			{
				ProgressTracker.Instance.SetAchievementValue(Achievements.TRICKSTER, newValue);
			}
			
			if (newValue >= ProgressTracker.Instance.GetAchievementTarget(Achievements.TRICKSTER))
			{
				ProgressTracker.Instance.SetAchievement(Achievements.TRICKSTER, true);
			}
						
			base.PerformTrick(trick);
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Update method
		/// </summary>
		/// <param name="dt">Time elapsed since last updated</param>
		/********************************************************************/
		public override void Update(float dt)
		{
			// Nothing runs after the level ends. The timer, sounds and achievement checks all
			// freeze with the final state.
			if (this.mGameCondition != GameCondition.PLAYING)
			{
				return;
			}
			
			// Time before the cannon fires does not count toward the target.
			if (this.Cannon.Launched)
			{
				this.mTimeElapsed += dt;
			}
			
			if (!EntitiesManager.CharacterList[0].Dead)
			{
				Camera.Instance.SetLagWrapPosition(EntitiesManager.CharacterList[0].Position);
				
				// Falling more than 300 units past MapHeight on Y counts as the pit. The camera
				// zooms out, the character is reset and marked dead, one life is removed, and the
				// CLUMSY_CLOWN counter rises. MinusLife may call LoseGame from inside this Update.
				if (EntitiesManager.CharacterList[0].Position.Y > ThemeManager.Instance.MapHeight + 300.0f)
				{
					Camera.Instance.SetTargetScale(Camera.Instance.ScaleGameLowerLimit);
					Camera.Instance.SetQuadraticEase(2000.0f, Camera.CameraEaseMode.EASE_MODE_POSITION_SCALE);
					
					EntitiesManager.CharacterList[0].Reset();
					EntitiesManager.CharacterList[0].Dead = true;
					
					MinusLife(1);
					
					FallIntoPit();
				}
			}
			
			// Chatter starts on the first playing frame, or again after ResetGame clears the
			// handle, at half volume.
			if (this.mChatterCue == 0)
			{
				this.mChatterCue = Sound.Instance.PlayCue("game", "crowd_chatter");
				this.mChatterCategory = Sound.Instance.GetCategory("game", "Crowd");
				this.mChatterCategory.SetVolume(0.5f);
			}
			// The crowd reacts only inside the last 60000 of the target, or after it.
			if (this.mTimeElapsed >= this.mTargetTime - 60000)
			{
				// Volume rises linearly from 0.5 to 1.0 over that minute. At 30000 remaining it is
				// 0.5 + 30000/120000 = 0.75, and past the target it keeps growing.
				this.mChatterCategory.SetVolume(0.5f + (60000 - (this.mTargetTime - this.mTimeElapsed)) / 120000);
				// The crowd boos in the last 20000 while fewer than half the balloons are
				// collected. For example, with 7 balloons the threshold is 3.5, so 3 collected
				// boos and 4 does not.
				if (this.mTimeElapsed >= this.mTargetTime - 20000 && this.mCollected < this.mCollectableCount * 0.5f)
				{
					if (this.mBooCue == 0)
					{
						this.mBooCue = Sound.Instance.PlayCue("game", "crowd_boo");
						this.mBooCatergory = Sound.Instance.GetCategory("game", "CrowdBooing");
					}
					if (this.mTimeElapsed < this.mTargetTime)
					{
						// The boo fades in from 0 at 20000 remaining to 0.5 at the target.
						this.mBooCatergory.SetVolume((20000 - (this.mTargetTime - this.mTimeElapsed)) / 40000);
					}
					else
					{
						// Past the target, the boo fades from 0.5 back to 0 over the next 20000,
						// and Math.Max keeps the volume from going negative.
						this.mBooCatergory.SetVolume(Math.Max(20000 - (this.mTimeElapsed - this.mTargetTime), 0) / 40000);
					}
				}
				else if (this.mBooCue != 0)
				{
					// The boo stops as soon as its condition fails, for example when enough
					// balloons are collected or a balloon pushes time back out of the window. A
					// bewildered crowd cue replaces it.
					Sound.Instance.StopCue(this.mBooCue, AudioStopOptions.Immediate);
					this.mBooCue = 0;
					Sound.Instance.PlayCue("game", "crowd_bewildered");
				}
				
				// Countdown bands by time remaining: 20000 to 10000 plays "timer_tick", 10000 to
				// 5000 plays "timer_ring", and the last 5000 plays "timer_ring2". Each cue starts
				// once when its band is entered and stops the other two.
				if (this.mTimeElapsed >= this.mTargetTime - 20000)
				{
					if (this.mTimeElapsed < this.mTargetTime)
					{
						if (this.mTimeElapsed >= this.mTargetTime - 5000)
						{
							// Use FINAL 5 SEC
							if (this.mWarningFinalCue == 0)
							{
								// This branch is checked first, so the narrowest band wins when
								// several thresholds are met.
								this.mWarningFinalCue = Sound.Instance.PlayCue("game", "timer_ring2");
								if (this.mWarningRingingCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningRingingCue, AudioStopOptions.Immediate);
									this.mWarningRingingCue = 0;
								}
								if (this.mWarningTickerCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningTickerCue, AudioStopOptions.Immediate);
									this.mWarningTickerCue = 0;
								}
							}
						}
						else if (this.mTimeElapsed >= this.mTargetTime - 10000)
						{
							// Use ELAPSING CLOCK
							if (this.mWarningTickerCue == 0)
							{
								// Also reached when a balloon moves time back from the final band.
								// That is why the final cue is stopped here as well.
								this.mWarningTickerCue = Sound.Instance.PlayCue("game", "timer_ring");
								if (this.mWarningRingingCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningRingingCue, AudioStopOptions.Immediate);
									this.mWarningRingingCue = 0;
								}
								if (this.mWarningFinalCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningFinalCue, AudioStopOptions.Immediate);
									this.mWarningFinalCue = 0;
								}
							}
						}
						else if (this.mTimeElapsed >= this.mTargetTime - 20000)
						{
							// Use ELAPSING CLOCK
							if (this.mWarningRingingCue == 0)
							{
								// Reached both on the way down from 20000 and when balloons push
								// time back out of a later band.
								this.mWarningRingingCue = Sound.Instance.PlayCue("game", "timer_tick");
								if (this.mWarningTickerCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningTickerCue, AudioStopOptions.Immediate);
									this.mWarningTickerCue = 0;
								}
								if (this.mWarningFinalCue != 0)
								{
									Sound.Instance.StopCue(this.mWarningFinalCue, AudioStopOptions.Immediate);
									this.mWarningFinalCue = 0;
								}
							}
						}
					}
					else
					{
						// Past the target, all three countdown cues are silenced.
						if (this.mWarningTickerCue != 0)
						{
							Sound.Instance.StopCue(this.mWarningTickerCue, AudioStopOptions.Immediate);
							this.mWarningTickerCue = 0;
						}
						if (this.mWarningRingingCue != 0)
						{
							Sound.Instance.StopCue(this.mWarningRingingCue, AudioStopOptions.Immediate);
							this.mWarningRingingCue = 0;
						}
						if (this.mWarningFinalCue != 0)
						{
							Sound.Instance.StopCue(this.mWarningFinalCue, AudioStopOptions.Immediate);
							this.mWarningFinalCue = 0;
						}
					}
				}
				else
				{
					// A balloon can move time back above 20000 remaining, so the tick and ring
					// cues are stopped here.
					if (this.mWarningTickerCue != 0)
					{
						Sound.Instance.StopCue(this.mWarningTickerCue, AudioStopOptions.Immediate);
						this.mWarningTickerCue = 0;
					}
					if (this.mWarningRingingCue != 0)
					{
						Sound.Instance.StopCue(this.mWarningRingingCue, AudioStopOptions.Immediate);
						this.mWarningRingingCue = 0;
					}
				}
			}
			
			// We need to update avg pos for:
			// 1: Electric Hazard
			// 2: Fire Hazard (normal & anti)
			// Other stuff wouldn't need to update their position
			this.mAvgElectricHazardPosition = Vector2.Zero;
			// Averages are rebuilt from zero each frame. Only entities in the drawn tile range of
			// the hazard layer that have IsDrawn set contribute.
			this.mActiveElectricHazardCount = 0;
			this.mAvgFireHazardPosition = Vector2.Zero;
			this.mActiveFireHazardCount = 0;
			for (int tileX = (int) SpatialGrid.Instance.DrawnLowerTile.X; tileX <= (int) SpatialGrid.Instance.DrawnUpperTile.X; tileX++)
			{
				for (int tileY = (int) SpatialGrid.Instance.DrawnLowerTile.Y; tileY <= (int) SpatialGrid.Instance.DrawnUpperTile.Y; tileY++)
				{
					foreach (Entity propData in SpatialGrid.Instance.GetSpatialGrid[tileX, tileY, (int) DrawType.HAZARD])
					{
						if (propData.IsDrawn == true)
						{
							if (propData.Type == EntityType.ELECTRICHAZARD)
							{
								this.mAvgElectricHazardPosition += propData.Position;
								this.mActiveElectricHazardCount++;
							}
							else if (propData.Type == EntityType.FIREHAZARD || propData.Type == EntityType.FIREHAZARDANTI)
							{
								this.mAvgFireHazardPosition += propData.Position;
								this.mActiveFireHazardCount++;
							}
						}
					}
				}
			}
			// Two visible electric hazards at (100,0) and (300,200) sum to (400,200), which
			// divides to (200,100). Dividing only when the count is above 0 avoids a division by
			// zero.
			if (this.mActiveElectricHazardCount > 0)
			{
				this.mAvgElectricHazardPosition /= this.mActiveElectricHazardCount;
				if (this.mElectricHazardAudioCue == 0)
				{
					this.mElectricHazardAudioCue = Sound.Instance.PlayPositionalCue("game", "electric_sound",
																					this.mAvgElectricHazardPosition);
				}
				Sound.Instance.UpdateCuePosition(this.mElectricHazardAudioCue, this.mAvgElectricHazardPosition);
			}
			else
			{
				// With no visible hazard, the cue is parked far away rather than stopped, so it
				// can be moved back without restarting.
				Sound.Instance.UpdateCuePosition(this.mElectricHazardAudioCue, this.mOutOfTheWorld);
			}
			if (this.mActiveFireHazardCount > 0)
			{
				this.mAvgFireHazardPosition /= this.mActiveFireHazardCount;
				if (this.mFireHazardAudioCue == 0)
				{
					this.mFireHazardAudioCue = Sound.Instance.PlayPositionalCue("game", "fire_hazard",
																				this.mAvgFireHazardPosition);
				}
				Sound.Instance.UpdateCuePosition(this.mFireHazardAudioCue, this.mAvgFireHazardPosition);
			}
			else
			{
				Sound.Instance.UpdateCuePosition(this.mFireHazardAudioCue, this.mOutOfTheWorld);
			}
			
			BrickAcceleratorHard.UpdateTraveling(dt);
			
			// Convert.ToInt32 rounds to the nearest whole second, with halves going to the even
			// number. For example, 12400 becomes 12.4, which shows as 12.
			HUD.Instance.Timer = Convert.ToInt32(this.mTimeElapsed * 0.001f);
			HUD.Instance.Lives = mLives;
			// Integer division of the score by 100. A score of 1250 shows as 12 fans.
			HUD.Instance.Fans = EntitiesManager.CharacterList[0].Score / 100;

			// Checked every frame, so BEST_NEW_TALENT is set as soon as the score on story level 0
			// passes its target, without waiting for the level to end.
			if (!this.mCustomLevel && this.mLevel == 0 && EntitiesManager.CharacterList[0].Score > ProgressTracker.Instance.GetAchievementTarget(Achievements.BEST_NEW_TALENT))
			{
				ProgressTracker.Instance.SetAchievement(Achievements.BEST_NEW_TALENT, true);
			}
			
			// Tracks the best score seen, capped at the target. With a target of 5000 and a score
			// of 6000, the value becomes 5000 and the achievement is set.
			if (EntitiesManager.CharacterList[0].Score > ProgressTracker.Instance.GetAchievementValue(Achievements.CLASSIC_ACT))
			{
				ProgressTracker.Instance.SetAchievementValue(Achievements.CLASSIC_ACT, (int) Math.Min(EntitiesManager.CharacterList[0].Score, ProgressTracker.Instance.GetAchievementTarget(Achievements.CLASSIC_ACT)));
				if (EntitiesManager.CharacterList[0].Score >= ProgressTracker.Instance.GetAchievementTarget(Achievements.CLASSIC_ACT))
				{
					ProgressTracker.Instance.SetAchievement(Achievements.CLASSIC_ACT, true);
				}
			}
		}
		
		/********************************************************************/
		/// <summary>
		/// Unlock abilities specific to story mode
		/// </summary>
		/********************************************************************/
		public void UnlockAbilities()
		{
			// The character first gets the saved abilities. The level-specific bit below is added
			// for this run, but it is written back to ProgressTracker only when the level was
			// completed.
			int gainedAbilities = ProgressTracker.Instance.Abilities;
			EntitiesManager.CharacterList[0].SetAbility(gainedAbilities);
			
			// Story levels 6, 15, and 18 or 19 each grant one ability. Custom levels grant none.
			if (this.mCustomLevel == false)
			{
				if (this.mLevel == 6)
				{
					gainedAbilities |= (int)Abilities.AbilityType.DASH;
					EntitiesManager.CharacterList[0].SetAbility(gainedAbilities);
					
					if (this.mLevelCompleted == true)
					{
						ProgressTracker.Instance.Abilities = gainedAbilities;
					}
				}
				else if (this.mLevel == 15)
				{
					gainedAbilities |= (int)Abilities.AbilityType.DASH_UP;
					EntitiesManager.CharacterList[0].SetAbility(gainedAbilities);
					
					if (this.mLevelCompleted == true)
					{
						ProgressTracker.Instance.Abilities = gainedAbilities;
					}
				}
				else if (this.mLevel == 18 || this.mLevel == 19)
				{
					gainedAbilities |= (int)Abilities.AbilityType.WALL_RUN;
					EntitiesManager.CharacterList[0].SetAbility(gainedAbilities);
					
					if (this.mLevelCompleted == true)
					{
						ProgressTracker.Instance.Abilities = gainedAbilities;
					}
				}
			}
		}
		#endregion
		
		#region Private Methods
		/********************************************************************/
		/// <summary>
		/// This is a clean method to count the number of extra stars
		/// the player has obtained
		/// </summary>
		/// <returns>How many extra stars</returns>
		/********************************************************************/
		private int CountStars()
		{
			// Five independent conditions give a result from 0 to 5. A loss can still score for
			// collected-all, on-time, special-star and clean-finish.
			int count = 0;
			
			if (this.mLevelCompleted)
			{
				count++;
			}
			
			if (this.mSpecialStar)
			{
				count++;
			}
			
			if (this.mCollectedAll)
			{
				count++;
			}
			
			if (this.mOnTime)
			{
				count++;
			}
			
			if (this.mCleanFinish)
			{
				count++;
			}
			
			return(count);
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Update the stats on the clear screen
		/// </summary>
		/********************************************************************/
		private void UpdateClearScreen()
		{
			ClearScreen.Instance.Completed = this.mLevelCompleted;
			
			ClearScreen.Instance.SpecialStar = this.mSpecialStar;
			
			ClearScreen.Instance.CollectedAll = this.mCollectedAll;
			ClearScreen.Instance.Collected = this.mCollected;
			ClearScreen.Instance.CollectableCount = this.mCollectableCount;
			
			ClearScreen.Instance.FinishOnTime = this.mOnTime;
			ClearScreen.Instance.TargetTime = this.mTargetTime * 0.001f;
			ClearScreen.Instance.TimeElapsed = this.mTimeElapsed * 0.001f;
			
			ClearScreen.Instance.CleanFinish = this.mCleanFinish;
			
			ClearScreen.Instance.LivesLost = this.mLivesLost;
			
			ClearScreen.Instance.Score = EntitiesManager.CharacterList[0].Score;
			
			// The star count is computed from this run's flags, not from saved progress.
			ClearScreen.Instance.StarsAwarded = this.CountStars();
			
			ClearScreen.Instance.BeginShowClearScreen();
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Update the stats in the XML file
		/// </summary>
		/********************************************************************/
		private void UpdateXML()
		{
			// Losses write no progress. Everything below applies only to a completed level.
			if (!this.mLevelCompleted) return;
			
			// Custom-level records only move in the player's favour. Flags are only ever set to
			// true, and counts and times are replaced only by better values.
			if (this.mCustomLevel)
			{
				if (ProgressTracker.Instance.GetAchievementValue(Achievements.FAN_FAVOURITE) >= ProgressTracker.Instance.GetAchievementTarget(Achievements.FAN_FAVOURITE))
				{
					ProgressTracker.Instance.SetAchievement(Achievements.FAN_FAVOURITE, true);
				}
				
				if (this.mLevelCompleted)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].Completed = true;
				}
				
				if (this.mSpecialStar)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].SpecialStar = this.mSpecialStar;
				}
				
				if (this.mCollectedAll)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].CollectedAll = this.mCollectedAll;
				}
				
				if (this.mCollected >= ProgressTracker.Instance.CustomInfo[this.mLevel].Collected)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].Collected = this.mCollected;
				}
				
				if (this.mOnTime)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].FinishOnTime = this.mOnTime;
				}
				
				// The time is rounded to whole seconds before being compared and stored. For
				// example, 12400 becomes 12 and then 12000, and it replaces the saved time only
				// when lower.
				float time = (float) Math.Round(this.mTimeElapsed * 0.001f) * 1000;
				if (time < ProgressTracker.Instance.CustomInfo[this.mLevel].TimeElapsed)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].TimeElapsed = (int) time;
				}
				
				if (this.mCleanFinish)
				{
					ProgressTracker.Instance.CustomInfo[this.mLevel].CleanFinish = this.mCleanFinish;
				}
			}
			else
			{
				// FAN_FAVOURITE holds the sum of best scores across story levels. Replacing a
				// level's best swaps its old score for the new one. For example, with a value of
				// 10000, an old best of 2000 and a new score of 3000, the result is 11000.
				uint originalScore = ProgressTracker.Instance.StoryInfo[this.mLevel].Score;
				uint cumulativeScore = (uint) ProgressTracker.Instance.GetAchievementValue(Achievements.FAN_FAVOURITE) - originalScore + EntitiesManager.CharacterList[0].Score;
				if (EntitiesManager.CharacterList[0].Score > ProgressTracker.Instance.StoryInfo[this.mLevel].Score)
				{
					ProgressTracker.Instance.StoryInfo[this.mLevel].Score = EntitiesManager.CharacterList[0].Score;
					ProgressTracker.Instance.SetAchievementValue(Achievements.FAN_FAVOURITE, (int) cumulativeScore);
				}
				if (ProgressTracker.Instance.GetAchievementValue(Achievements.FAN_FAVOURITE) >= ProgressTracker.Instance.GetAchievementTarget(Achievements.FAN_FAVOURITE))
				{
					ProgressTracker.Instance.SetAchievement(Achievements.FAN_FAVOURITE, true);
				}
				
				if (this.mLevelCompleted)
				{
					// Each star earned for the first time on a level increments
					// CaravanRankupScreen.pmStarToAdd and tells the menu which star it is. The
					// indices are 0 for completed, 1 for collected all, 2 for on time, 3 for the
					// special star and 4 for a clean finish.
					if (ProgressTracker.Instance.StoryInfo[this.mLevel].Completed == false)
					{
						CaravanRankupScreen.pmStarToAdd++;
						MainMenuScreen.StoryNewStar(0);
					}
					ProgressTracker.Instance.StoryInfo[this.mLevel].Completed = true;
				}
				
				if (this.mCollectedAll)
				{
					if (ProgressTracker.Instance.StoryInfo[this.mLevel].CollectedAll == false)
					{
						CaravanRankupScreen.pmStarToAdd++;
						MainMenuScreen.StoryNewStar(1);
					}
					ProgressTracker.Instance.StoryInfo[this.mLevel].CollectedAll = this.mCollectedAll;
				}
				
				if (this.mCollected >= ProgressTracker.Instance.StoryInfo[this.mLevel].Collected)
				{
					ProgressTracker.Instance.StoryInfo[this.mLevel].Collected = this.mCollected;
				}
				
				// Keeps the best power-up count per level. UpdateAchievements later totals these
				// values for SAFETY_NET.
				if (this.mPowerUpCollected >= ProgressTracker.Instance.StoryInfo[this.mLevel].PowerUpCollected)
				{
					ProgressTracker.Instance.StoryInfo[this.mLevel].PowerUpCollected = this.mPowerUpCollected;
				}
				
				if (this.mOnTime)
				{
					if (ProgressTracker.Instance.StoryInfo[this.mLevel].FinishOnTime == false)
					{
						CaravanRankupScreen.pmStarToAdd++;
						MainMenuScreen.StoryNewStar(2);
					}
					ProgressTracker.Instance.StoryInfo[this.mLevel].FinishOnTime = this.mOnTime;
				}
				
				if (this.mSpecialStar)
				{
					if (ProgressTracker.Instance.StoryInfo[this.mLevel].SpecialStar == false)
					{
						CaravanRankupScreen.pmStarToAdd++;
						MainMenuScreen.StoryNewStar(3);
					}
					ProgressTracker.Instance.StoryInfo[this.mLevel].SpecialStar = this.mSpecialStar;
				}
				
				float time = (float) Math.Round(this.mTimeElapsed * 0.001f) * 1000;
				if (time < ProgressTracker.Instance.StoryInfo[this.mLevel].TimeElapsed)
				{
					ProgressTracker.Instance.StoryInfo[this.mLevel].TimeElapsed = (int) time;
				}
				
				if (this.mCleanFinish)
				{
					if (ProgressTracker.Instance.StoryInfo[this.mLevel].CleanFinish == false)
					{
						CaravanRankupScreen.pmStarToAdd++;
						MainMenuScreen.StoryNewStar(4);
					}
					ProgressTracker.Instance.StoryInfo[this.mLevel].CleanFinish = this.mCleanFinish;
				}
				
				// The next level is unlocked only if it exists in StoryInfo and its index is below
				// TotalLevels - 1. With 20 levels, finishing level 17 unlocks 18, but finishing 18
				// does not unlock 19. Levels 18 and 19 are opened by rank in UpdateAchievements
				// instead.
				if (this.mLevelCompleted)
				{
					if (this.mLevel + 1 < ProgressTracker.Instance.StoryInfo.Count)
					{
						if (this.mLevel + 1 < ProgressTracker.Instance.TotalLevels - 1)
						{
							// The menu selection advances only when this win actually unlocked the
							// level.
							if (ProgressTracker.Instance.StoryInfo[this.mLevel + 1].Locked)
							{
								ProgressTracker.Instance.StoryInfo[this.mLevel + 1].Locked = false;
								
								MainMenuScreen.StoryMenuNextSelect();
							}
						}
					}
				}
			}
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Update achieveement stats
		/// </summary>
		/********************************************************************/
		private void UpdateAchievements()
		{
			// Runs after UpdateXML, so the star and power-up totals below already include this
			// run.
			if (!this.mLevelCompleted) return;
			
			// RISE_TO_FAME requires completing the last level of arena 2 in story mode.
			if (!this.mCustomLevel && this.mLevel == ProgressTracker.Instance.Arena2Levels - 1 && this.mLevelCompleted)
			{
				ProgressTracker.Instance.SetAchievement(Achievements.RISE_TO_FAME, true);
			}
						
			int arena1Stars = ProgressTracker.Instance.CountArena1Stars();
			// Each level can give 5 stars, matching CountStars. Arena 1 is the first Arena1Levels
			// entries, and arena 2 holds the levels from Arena1Levels up to Arena2Levels.
			int arena1MaxStars = ProgressTracker.Instance.Arena1Levels * 5;
			if (arena1Stars == arena1MaxStars)
			{
				ProgressTracker.Instance.SetAchievement(Achievements.LOWTOWN_LEGEND, true);
			}
			
			int arena2Stars = ProgressTracker.Instance.CountArena2Stars();
			int arena2MaxStars = (ProgressTracker.Instance.Arena2Levels - ProgressTracker.Instance.Arena1Levels) * 5;
			if (arena2Stars == arena2MaxStars)
			{
				ProgressTracker.Instance.SetAchievement(Achievements.HIGH_ROLLER, true);
			}
			
			// The rank is compared before and after the refresh. A smaller enum value means a
			// higher rank, so originalRank > Rank means the player moved up, and only then is a
			// notification added.
			Rank originalRank = ProgressTracker.Instance.Rank;
			ProgressTracker.Instance.RefreshRank();
			if (originalRank > ProgressTracker.Instance.Rank)
			{
				if (ProgressTracker.Instance.Rank == Rank.NEWBIE)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're a NEWBIE!");
				}
				else if (ProgressTracker.Instance.Rank == Rank.MAGNIFICENT)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're MAGNIFICENT!");
				}
				else if (ProgressTracker.Instance.Rank == Rank.LEGEND)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're a LEGEND!");
				}
				else if (ProgressTracker.Instance.Rank == Rank.GREAT)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're GREAT!");
				}
				else if (ProgressTracker.Instance.Rank == Rank.AWESOME)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're AWESOME!");
				}
				else if (ProgressTracker.Instance.Rank == Rank.ACROBAT)
				{
					NotificationSystem.Instance.AddNotification("Rank Upgraded!", "You're an ACROBAT!");
				}
			}
			// MAGNIFICENT or any better rank opens story levels 18 and 19, the same levels that
			// grant WALL_RUN in UnlockAbilities.
			if (ProgressTracker.Instance.Rank <= Rank.MAGNIFICENT)
			{
				ProgressTracker.Instance.StoryInfo[18].Locked = false;
				ProgressTracker.Instance.StoryInfo[19].Locked = false;
			}
			
			// Unlike the capped counters, this stores the full total whenever it grows.
			int totalPowerUp = (int) ProgressTracker.Instance.CountTotalPowerUpCollected();
			int powerUpTarget = ProgressTracker.Instance.GetAchievementTarget(Achievements.SAFETY_NET);
			if (totalPowerUp > ProgressTracker.Instance.GetAchievementValue(Achievements.SAFETY_NET))
			{
				ProgressTracker.Instance.SetAchievementValue(Achievements.SAFETY_NET, totalPowerUp);
			}
			// A total that jumps past the target in one win sets the flag too.
			if (totalPowerUp >= powerUpTarget)
			{
				ProgressTracker.Instance.SetAchievement(Achievements.SAFETY_NET, true);
			}
			
			// SUPERSTAR is tied to reaching LEGEND, checked after the rank refresh above.
			if (ProgressTracker.Instance.Rank == Rank.LEGEND)
			{
				ProgressTracker.Instance.SetAchievement(Achievements.SUPERSTAR, true);
			}
		}
		
		
		/********************************************************************/
		/// <summary>
		/// When the player hit a hazard
		/// </summary>
		/********************************************************************/
		private void HitHazard()
		{
			// The stored count stops at the target. The flag is set only on the hit that makes the
			// count equal the target, and later hits compute target + 1 and write nothing.
			int newValue = ProgressTracker.Instance.GetAchievementValue(Achievements.LIVING_DANGEROUSLY) + 1;
						
			if (newValue <= ProgressTracker.Instance.GetAchievementTarget(Achievements.LIVING_DANGEROUSLY))
			{
				ProgressTracker.Instance.SetAchievementValue(Achievements.LIVING_DANGEROUSLY, newValue);
			}
			
			if (newValue == ProgressTracker.Instance.GetAchievementTarget(Achievements.LIVING_DANGEROUSLY))
			{
				ProgressTracker.Instance.SetAchievement(Achievements.LIVING_DANGEROUSLY, true);
			}
		}
		
		
		/********************************************************************/
		/// <summary>
		/// When the player fell into the pit
		/// </summary>
		/********************************************************************/
		private void FallIntoPit()
		{
			// Same capped counting as HitHazard, applied to pit falls from Update.
			int newValue = ProgressTracker.Instance.GetAchievementValue(Achievements.CLUMSY_CLOWN) + 1;
						
			if (newValue <= ProgressTracker.Instance.GetAchievementTarget(Achievements.CLUMSY_CLOWN))
			{
				ProgressTracker.Instance.SetAchievementValue(Achievements.CLUMSY_CLOWN, newValue);
			}
			
			if (newValue == ProgressTracker.Instance.GetAchievementTarget(Achievements.CLUMSY_CLOWN))
			{
				ProgressTracker.Instance.SetAchievement(Achievements.CLUMSY_CLOWN, true);
			}
		}
		
		/// <summary>
		/// Sets lives directly, without the 9 cap, the lost-life count or the clean-finish flag.
		/// The HUD shows the new value on the next Update.
		/// </summary>
		public void SetLife(uint x){
			mLives = x;
		}
		
		/********************************************************************/
		/// <summary>
		/// Minus lives
		/// </summary>
		/// <param name="x">How many lives to minus</param>
		/********************************************************************/
		private void MinusLife(uint x)
		{
			// Any call clears the clean finish, including the one that ends the game.
			this.mCleanFinish = false;
			
			// With x = 1, one life left gives 0, which is not above 0, so the game is lost.
			if (this.mLives - x > 0)
			{
				// The chance of the crowd cue uses the lives before subtracting. At 3 lives, 3/3.0
				// = 1.0 and the cue always plays. At 2 lives the chance is about 0.67.
				float chance = this.mLives / 3.0f;
				float randomFloat = Utility.RandomNormalised();
				if (randomFloat < chance)
				{
					Sound.Instance.PlayCue("game", "crowd_aww");
				}
				
				this.mLives -= x;
				this.mLivesLost += x;
				
				RumbleManager.Instance.SetRumble(0.5f, 1000.0f);
			}
			else
			{
				// The final loss sets lives to 0 and ends the game through LoseGame. The rumble
				// and the lost-life count apply only to the branch above.
				this.mLives = 0;
				
				LoseGame();
			}
			
			// Plays in both branches, after LoseGame when that branch ended the game.
			Sound.Instance.PlayCue("game", "life_down");
		}
		
		
		/********************************************************************/
		/// <summary>
		/// Stop all sound effects that should be stopped when trans 
		/// </summary>
		/********************************************************************/
		private void StopMisc()
		{
			// Only the three countdown cues are stopped here. The chatter and boo cues are left
			// playing until ResetGame stops them.
			if (this.mWarningTickerCue != 0)
			{
				Sound.Instance.StopCue(this.mWarningTickerCue, AudioStopOptions.Immediate);
				this.mWarningTickerCue = 0;
			}
			if (this.mWarningRingingCue != 0)
			{
				Sound.Instance.StopCue(this.mWarningRingingCue, AudioStopOptions.Immediate);
				this.mWarningRingingCue = 0;
			}
			if (this.mWarningFinalCue != 0)
			{
				Sound.Instance.StopCue(this.mWarningFinalCue, AudioStopOptions.Immediate);
				this.mWarningFinalCue = 0;
			}
		}
		#endregion
	}
}
