using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;
using SimpleJSON;

namespace LorreNex.FinalSpike
{
	public class GameManager : MonoBehaviour
	{
		// tracks the current scorer on the ball's hitbox
		public static int CurrentTeamToScoreFor = -1;

		// game manager object
		public static GameManager Instance;

		// current match type
		public static GameType CurrentGameType;

		// score for player 1 
		public static int P1TeamScore;

		// score for player 2
		public static int P2TeamScore;

		// the score at which a winner is declared
		public static int ScoreLimit;

		// number of faults a player will be allowed
		public static int NumFaults;

		// game time limit
		private float startingGameTime;

		// the remaining game time
		private float currentGameTime;

		// the time before ball respawns
		public static float BallRespawnTime;

		// flag for whether or not cam shake happens
		public static bool AllowCamShake;

		// flag for whether or not the two point rule will be used
		public static bool TwoPointsRule;

		// flag for whether P1 confirmed that they are ready to play
		public bool p1Confirm;

		// flag for whether P2 confirmed that they are ready to play
		public bool p2Confirm;

		// flag for if the game should check for half-time
		private bool halfTimeReached;

		// flag for if the game should check for one quarter-time
		private bool quarterTimeReached;

		// ten second alert flag
		private bool tenSecondAlert;

		// team id of the match winner
		private int winningTeam = -1;

		// speed that the ball will be pushed upon spawn
		private float ballSpawnYVel = 46.5f;

		// flag for game clock
		private bool clockStopped = true;

		// where the score message spawns at
		private Vector3 scoreMessageSpawnPos = Vector3.down * 10.0f;

		// side walls for ball
		private GameObject[] ballWalls = new GameObject[2];

		// rematch menus for player
		protected RematchManager[] rematchMenus = new RematchManager[2];



		// get for current game time
		public float CurrentGameTime { get { return currentGameTime; } }

		// p1 starting position
		public GameObject P1SpawnPoint { get { return p1SpawnPoint; } }

		// p2 starting position
		public GameObject P2SpawnPoint { get { return p2SpawnPoint; } }

		// p1 game object
		public GameObject P1 { get { return p1; } }

		// p2 game object
		public GameObject P2 { get { return p2; } }

		// ball game object
		public GameObject Ball { get { return ball; } }

		// get for the current game state
		public GameStates CurrentGameState { get { return Instance.currentGameState; } }

		// get for ball script
		public BallScript BallScript { get { return ballScript; } }



		// p1 spawn point
		private GameObject p1SpawnPoint;

		// p2 spawn point
		private GameObject p2SpawnPoint;

		// player 1 game object
		private GameObject p1;

		// player 2 game object
		private GameObject p2;

		// player 1 confirmation object
		private GameObject p1Conf;

		// player 2 confirmation object
		private GameObject p2Conf;

		// ball prefab
		private GameObject ballPrefab;
		
		// ball prefab instantiated
		private GameObject ball;

		// dynamic text template
		private GameObject dynamicTextPrefab;

		// crowd container game object
		private GameObject crowdContainer;
		
		// the game hud
		private GameObject gameHud;

		// game end menu object
		private GameObject gameEndMenu;

		// screen fader object
		private GameObject fader;

		// ball tracker game object
		private GameObject ballTracker;

		// ball serving alert object
		private GameObject ballServeAlert;

		// ball contact marker object
		private GameObject contactMarker;

		// match instructions object
		private GameObject instructions;

		// game over text
		private GameObject gameOver;

		// the current game state
		private GameStates currentGameState;

		// the previous game state
		private GameStates previousGameState;

		// the current state
		protected StateUpdate stateUpdate;

		// ball script
		protected BallScript ballScript;

		// scoreboards in-game
		protected List<ScoreboardScript> scoreboards;

		// json location for chardata
		private JSONNode charaDataJSONNode;

		// sequential tween for end screen
		private Sequence endSequence;



		/// <summary>
		/// The instance is set before anything else so that static helpers such as MakeText can
		/// reach it. PREGAME is entered last, after every reference it uses has been found.
		/// </summary>
		void Awake()
		{
			// init dotween library
			DOTween.Init();

			// ctor instance
			Instance = this;

			// read chara json file
			charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

			// LEGACY
			// default to singles in case game type is undefined
			if(CurrentGameType == GameType.NONE)
			{
				// A missing game type is treated as singles.
				CurrentGameType = GameType.VS_SINGLES;
			}

			// use match settings json to supply setting info to this match
			JSONNode matchSettingsJsonNode = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "MatchSettings.json");
			ScoreLimit = matchSettingsJsonNode["ScoreLimit"].AsInt;
			// -1 marks a match with no time limit, used for practice. The other checks rely on
			// this: != -1 for the alerts, < 0 for the infinity sign, > 0 for timer text and serve
			// alerts.
			startingGameTime = CurrentGameType != GameType.PRACTICE ? matchSettingsJsonNode["TimeLimit"].AsInt : -1;
			BallRespawnTime = 3.0f;
			TwoPointsRule = matchSettingsJsonNode["TwoPointsRule"].AsBool;
			AllowCamShake = matchSettingsJsonNode["CamShakeEnabled"].AsBool;
			// An unlimited match keeps the clock at 0. A TimeLimit of 90 starts it at 90.
			currentGameTime = startingGameTime != -1f ? startingGameTime : 0.0f;
			
			// find player spawn points
			p1SpawnPoint = GameObject.Find("P1Spawn");
			p2SpawnPoint = GameObject.Find("P2Spawn");

			// find ball walls
			ballWalls[0] = GameObject.Find("LeftSide_Ball");
			ballWalls[1] = GameObject.Find("RightSide_Ball");

			// spawn characters upon selected character and skin
			if(SelectScreenManager.ChosenCharas != null)
			{
				// Index 0 belongs to P1 and index 1 to P2. The fixed pair below is used when no
				// selection was made.
				p1 = GeneratePlayer.MakePlayer(SelectScreenManager.ChosenCharas[0],0,SelectScreenManager.CharaColors[0],p1SpawnPoint.transform.position,p1SpawnPoint.transform.rotation);
				p2 = GeneratePlayer.MakePlayer(SelectScreenManager.ChosenCharas[1],1,SelectScreenManager.CharaColors[1],p2SpawnPoint.transform.position,p2SpawnPoint.transform.rotation);
			}
			else
			{
				p1 = GeneratePlayer.MakePlayer("Rosa",0,"Color1",p1SpawnPoint.transform.position,p1SpawnPoint.transform.rotation);
				p2 = GeneratePlayer.MakePlayer("Marc",1,"Color1",p2SpawnPoint.transform.position,p2SpawnPoint.transform.rotation);
			}
			p1.name = "P1";
			p2.name = "P2";

			// init player ids
			p1.GetComponent<PlayerMovement>().InitId(0);
			p2.GetComponent<PlayerMovement>().InitId(1);

			// init states
			p1.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.IDLE);
			p2.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.IDLE);

			// disable UI control
			for(int i = 0; i < ReInput.players.PlayerCount; i++)
			{
				// UI maps stay off during play and are turned back on when the match ends.
				ReInput.players.Players[i].controllers.maps.SetMapsEnabled(false,"UI");
			}

			// find confirmation objs
			p1Conf = GameObject.Find("P1Conf");
			p2Conf = GameObject.Find("P2Conf");

			// load ball prefab
			ballPrefab = Resources.Load("Prefabs/Game Objects/Volleyball_Raycast") as GameObject;
			dynamicTextPrefab = Resources.Load("Prefabs/UIElements/DynamicText") as GameObject;

			// find crowd container
			crowdContainer = GameObject.Find("Spectators");

			// find game hud
			gameHud = GameObject.Find("GameHUD");
			gameEndMenu = gameHud.transform.Find("GameEndMenu").gameObject;

			RematchManager[] rms = FindObjectsOfType<RematchManager>();
			foreach(RematchManager rm in rms)
			{
				// Menus are indexed by their playerID, so the IDs must be 0 and 1; a duplicate ID
				// replaces the earlier menu and any other value throws IndexOutOfRangeException.
				rematchMenus[rm.playerID] = rm;
			}
			// Hidden only after FindObjectsOfType has collected the rematch menus, because that
			// call skips inactive objects.
			gameEndMenu.SetActive(false);

			// get fader
			fader = GameObject.Find("Fader");

			// get ball tracker indicator
			ballTracker = GameObject.Find("BallTracker");
			// Hidden only after GameObject.Find has returned it; Find ignores inactive objects, so
			// the kept reference is the only way back to it.
			ballTracker.SetActive(false);

			// find ball serve alert
			ballServeAlert = GameObject.Find("BallServeAlert");
			ballServeAlert.GetComponent<CanvasGroup>().alpha = 0.0f;

			// find contact marker
			contactMarker = gameHud.transform.Find("ContactMarker").gameObject;

			// find instructions
			instructions = GameObject.Find("Instructions");

			// zero scores
			P1TeamScore = 0;
			P2TeamScore = 0;

			// zero previous state
			previousGameState = GameStates.NONE;

			// toggle off confirmations
			p1Conf.SetActive(false);
			p2Conf.SetActive(false);

			// find scoreboards
			scoreboards = new List<ScoreboardScript>(FindObjectsOfType<ScoreboardScript>());

			// toggle on instructions text
			GameObject.Find("Instructions").GetComponent<CanvasGroup>().alpha = 1.0f;

			// toggle on confirmations text
			GameObject.Find("Confirmations").GetComponent<CanvasGroup>().alpha = 1.0f;
			
			// show infinity when there is no time limit
			if(startingGameTime < 0.0f)
			{
				// This is written once. FixedUpdate leaves the timer text alone when there is no
				// time limit.
				GameObject.Find("Timer").GetComponent<Text>().text = "∞";
			}

			// set the initial state 
			SetGameState(GameStates.PREGAME);
		}

		void FixedUpdate()
		{
			// update timer text when there is a time limit
			if(startingGameTime > 0.0f)
			{
				// Seconds are floored, e.g. 9.7 shows 9. Unlimited matches skip this and keep the
				// infinity sign set in Awake.
				GameObject.Find("Timer").GetComponent<Text>().text = Mathf.FloorToInt(currentGameTime).ToString();	
			}

			// call current state's update
			if(!PauseManager.IsPaused && stateUpdate != null)
			{
				// While paused no state update runs, so the clock, confirmations and menu choices
				// all freeze.
				stateUpdate();
			}
		}

		// ensure that both players confirm that they want to play this game
		void PreGameConfirmation()
		{
			switch(CurrentGameType)
			{
			case GameType.VS_SINGLES:
				if(ControllerManager.player1.GetButtonDown("Start"))
				{
					// Start toggles the flag, so a second press withdraws the confirmation.
					p1Confirm = !p1Confirm;
					
					p1Conf.SetActive(p1Confirm);
				}
				if(ControllerManager.player2.GetButtonDown("Start"))
				{
					p2Confirm = !p2Confirm;
					
					p2Conf.SetActive(p2Confirm);
				}

				// update ui state and main gam state once both players confirm
				if(p1Confirm && p2Confirm)
				{
					instructions.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f);
					GameObject.Find("Confirmations").GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f);
					// The state changes only in the OnComplete callback, one second after both
					// players confirm. Until then this block keeps running each step while both
					// flags stay set.
					gameHud.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f).OnComplete(() =>
					{
						SetGameState(GameStates.PLAY);
					});
				}
				break;

			case GameType.PRACTICE:
				if(ControllerManager.player1.GetButtonDown("Start"))
				{
					p1Confirm = !p1Confirm;
					
					p1Conf.SetActive(p1Confirm);
				}

				// update ui state and main gam state once the player confirms
				if(p1Confirm)
				{
					instructions.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f);
					GameObject.Find("Confirmations").GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f);
					gameHud.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f).OnComplete(() =>
					{
						SetGameState(GameStates.PLAY);
					});
				}
				break;
			}
		}

		void PlayUpdates()
		{
			// game ends when ball is scored after the game clock ends
			// OR when either player reaches the score limit
			switch(CurrentGameType)
			{
			case GameType.VS_SINGLES:
				// constantly check for score limit
				GameObject.Find("TgtScore").GetComponent<Text>().text = "Winner at: " + ScoreLimit + " points";

				// use two point rule
				// LEGACY
				if(currentGameTime <= 0.0f && ballScript.HasScored)
				{
					switch(TwoPointsRule)
					{
					// going with default score limit 
					case false:
						if(P1TeamScore >= P2TeamScore || P2TeamScore >= P1TeamScore)
						{
							SetGameState(GameStates.GAMEEND);
						}
						break;

					// going with the two point rule
					case true:
						// Both the score limit and a lead of at least two are needed. With a
						// limit of 11, 13 to 11 ends the match and 12 to 11 does not.
						if((P1TeamScore - 2 >= P2TeamScore && P1TeamScore >= ScoreLimit) || (P2TeamScore - 2 >= P1TeamScore && P2TeamScore >= ScoreLimit))
						{
							SetGameState(GameStates.GAMEEND);
						}
						break;
					}
				}
				
				// uniform game end if the given team's score reaches the score limit
				else if(P1TeamScore >= ScoreLimit || P2TeamScore >= ScoreLimit)
				{
					SetGameState(GameStates.GAMEEND);
				}

				// update game clock is possible
				if(!clockStopped)
				{
					// This runs from FixedUpdate, so Time.deltaTime is the fixed step. The clock
					// can go slightly below zero until the block below clamps it to 0 and stops
					// it. The half- and quarter-time alerts compare floored seconds: with a 90 s
					// limit they fire once the clock reads 45 and 22.
					currentGameTime -= Time.deltaTime;
				}
				
				// check if startingGameTime has been overriden to remove time limit
				if(startingGameTime != -1.0f)
				{
					// flash timer when visual half-time has been met
					if(!halfTimeReached && Mathf.FloorToInt(currentGameTime) <= (startingGameTime / 2.0f))
					{
						// mark half time as reached
						halfTimeReached = true;

						// visual alert for reaching half-time
						GameObject.Find("Timer").transform.DOScale(1.5f,0.25f).SetLoops(6,LoopType.Yoyo);

						// play sfx for half-time alert
						AudioManager.instance.PlaySFX("HalfTimeAlert");
					}
					
					// flash timer red when visual quarter-time has been met
					if(!quarterTimeReached & Mathf.FloorToInt(currentGameTime) <= (startingGameTime / 4.0f))
					{
						// switch flag for quarter-time
						quarterTimeReached = true;

						// turn timer color to red
						GameObject.Find("Timer").GetComponent<Text>().DOColor(Color.red,0.25f);

						// visual alert for reaching quarter-time
						GameObject.Find("Timer").transform.DOScale(1.5f,0.25f).SetLoops(6,LoopType.Yoyo);

						// play sfx for quarter-time alert
						AudioManager.instance.PlaySFX("QuarterTimeAlert");
					}

					// start playing audio countdown
					if(!tenSecondAlert && Mathf.FloorToInt(currentGameTime) <= 10)
					{
						// stop checking
						tenSecondAlert = true;

						// play sfx blip every second until the end of the game
						InvokeRepeating("TenSecondCount",0.0f,1.0f);
					}

					// stop the countdown
					if(tenSecondAlert && IsInvoking("TenSecondCount") && currentGameTime <= 1)
					{
						// The countdown starts when the floored clock reaches 10, so blips begin
						// with just under 11 s left. They stop once 1 s or less remains.
						CancelInvoke("TenSecondCount");
					}

					// stop the clock after countdown hits 0
					if(currentGameTime < 0.0f && !Instance.clockStopped)
					{
						// clamp game clock
						currentGameTime = 0.0f;

						// stop game clock
						StopGameClock(true);
					}
				}
				break;

			case GameType.PRACTICE:
				GameObject.Find("TgtScore").GetComponent<Text>().text = "Practice Mode!";
				break;
			}
			
			// activate ball tracker object
			if(ball != null)
			{
				// calculate ball tracking icon's position
				if(Camera.main.WorldToViewportPoint(ball.transform.position).y >= 1.0f)
				{
					// The tracker shows only while the ball is above the top of the view. It
					// follows the ball's x and keeps its own y and z.
					if(!ballTracker.activeSelf)
					{
						ballTracker.SetActive(true);
					}
					ballTracker.transform.position = new Vector3(ball.transform.position.x, ballTracker.transform.position.y, ballTracker.transform.position.z); 
					ballTracker.GetComponent<Image>().color = LevelManager.instance.ballColor;
					ballTracker.transform.Find("BallImg").GetComponent<Image>().color = LevelManager.instance.ballColor;
				}
				
				// turn off ball tracking icon
				else
				{
					ballTracker.SetActive(false);
				}

				// enable ball wall colliders while ball is in play
				if(ball.GetComponent<BallScript>().InPlay)
				{
					for(int i = 0; i < ballWalls.Length; i++)
					{
						ballWalls[i].GetComponent<Collider2D>().enabled = true;
					}
				}
			}

			// disable ball wall colliders when ball is out of play
			if(ball == null || !ball.GetComponent<BallScript>().InPlay || ball.GetComponent<BallScript>().HasScored)
			{
				// This runs after the enable step above, so in a step where the ball has just
				// scored, the walls end up disabled. A null ball is checked first to avoid reading
				// a destroyed object.
				for(int i = 0; i < ballWalls.Length; i++)
				{
					ballWalls[i].GetComponent<Collider2D>().enabled = false;
				}
			}
		}

		// play a beep every second
		void TenSecondCount()
		{
			AudioManager.instance.PlaySFX("TenSecBlip");
		}

		// restarts the current match
		public void RestartGame()
		{
			// disable player inputs
			for(int i = 0; i < ReInput.players.PlayerCount; i++)
			{
				// All maps are off for the whole fade, so no input reaches the game or menus
				// before the scene changes. The sequence takes 1.25 s with the banner fade, or
				// 0.75 s without it.
				ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
			}

			// stop pause
			PauseManager.instance.StopPause();

			// fade out audio
			AudioManager.FadeMusicOut(0.2f);

			// play tween animations before leaving the game
			endSequence = DOTween.Sequence();

			// pass in target scene to fader
			LoadScreenManager.sceneToLoad = SceneManager.GetActiveScene().name;
			
			// if game is ended, fade banner out
			if(currentGameState == GameStates.GAMEEND)
			{
				// The banner is faded only in GAMEEND, the only state in which it is shown.
				endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f));
			}
			
			// fade to black
			endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f));

			// short interval delay
			endSequence.AppendInterval(0.25f);

			// load loading screen
			endSequence.AppendCallback(() => 
			{
				SceneManager.LoadScene("LoadingScreen");
			});
		}

		// return back to chara select with current settings
		public void ReturnToCharaSelect()
		{
			// disable player inputs
			for(int i = 0; i < ReInput.players.PlayerCount; i++)
			{
				ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
			}

			// stop pause
			PauseManager.instance.StopPause();

			// fade out audio
			AudioManager.FadeMusicOut(0.2f);
			
			// pass in target scene to fader
			LoadScreenManager.sceneToLoad = "SelectScreen";

			// play tween animations before leaving the game
			endSequence = DOTween.Sequence();
			
			// if game is ended, fade banner out
			if(currentGameState == GameStates.GAMEEND)
			{
				endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f));
			}
			
			// fade to black
			endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f));

			// short interval delay
			endSequence.AppendInterval(0.25f);

			// load loading screen
			endSequence.AppendCallback(() => 
			{
				SceneManager.LoadScene("LoadingScreen");
			});
		}

		// return to title
		public void ReturnToTitle()
		{
			// disable player inputs
			for(int i = 0; i < ReInput.players.PlayerCount; i++)
			{
				ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
			}

			// stop pause
			PauseManager.instance.StopPause();

			// fade out audio
			AudioManager.FadeMusicOut(0.2f);
			
			// pass in target scene to fader
			LoadScreenManager.sceneToLoad = "Title";

			// play tween animations before leaving the game
			endSequence = DOTween.Sequence();
			
			// if game is ended, fade banner out
			if(currentGameState == GameStates.GAMEEND)
			{
				endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f));
			}
			
			// fade to black
			endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f));

			// short interval delay
			endSequence.AppendInterval(0.25f);

			// load loading screen
			endSequence.AppendCallback(() => 
			{
				SceneManager.LoadScene("LoadingScreen");
			});
		}

		// quit out of the game
		public void QuitGame()
		{
			// disable player inputs
			for(int i = 0; i < ReInput.players.PlayerCount; i++)
			{
				ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
			}

			// stop pause
			PauseManager.instance.StopPause();

			// fade out audio
			AudioManager.FadeMusicOut(0.2f);
			
			// pass in target scene to fader
			LoadScreenManager.sceneToLoad = "Title";

			// play tween animations before leaving the game
			endSequence = DOTween.Sequence();
			
			// if game is ended, fade banner out
			if(currentGameState == GameStates.GAMEEND)
			{
				endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f));
			}
			
			// fade to black
			endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f));

			// short interval delay
			endSequence.AppendInterval(0.25f);

			// quit the application
			endSequence.AppendCallback(() => 
			{
				Application.Quit();
			});
		}

		// methods
		// state function pointer
		protected delegate void StateUpdate();

		// updates the current game state
		public void SetGameState(GameStates newState)
		{
			// A repeat of the current state is ignored. The PLAY setup therefore runs once, even
			// if several fade tweens finish and call back.
			if(newState != currentGameState)
			{
				// update states
				previousGameState = currentGameState;
				currentGameState = newState;

				// set up the new state
				switch(currentGameState)
				{
				// PRE GAME -- before actual gameplay
				case GameStates.PREGAME:
					// set update 
					stateUpdate = new StateUpdate(PreGameConfirmation);
					break;
				
				// PLAY CONDITION
				case GameStates.PLAY:
					// enable serve alert
					ballServeAlert.GetComponent<BallServeAlertScript>().StartAlert(0);

					// play battle music
					AudioManager.PlayMusic(true, true, 1.0f);

					// set update 
					stateUpdate = new StateUpdate(PlayUpdates);
					break;

				// GAME END SEQUENCE
				case GameStates.GAMEEND:
					// cancel ten second alert
					if(IsInvoking("TenSecondCount"))
					{
						CancelInvoke("TenSecondCount");
					}

					// switch control over to ui
					foreach(Player p in ReInput.players.Players)
					{
						// Gameplay maps are turned off and UI maps on, reversing what Awake set,
						// so players can drive the rematch menus.
						p.controllers.maps.SetMapsEnabled(false,"Player");
						p.controllers.maps.SetMapsEnabled(true,"UI");
					}

					// turn off ball UI indicator
					Instance.ballTracker.SetActive(false);
					ballServeAlert.SetActive(false);

					// zero fatige level to nothing
					Instance.ResetPlayerFatigue();
					
					// set update 
					stateUpdate = new StateUpdate(DecideNextScreen);

					// fade music out
					AudioManager.FadeMusicOut(0.5f);

					// destroy ball
					if(ball != null)
					{
						// The ball is destroyed here, and SpawnBall refuses to make a new one
						// while in GAMEEND.
						Destroy(ball);
					}

					// destroy score texts
					Destroy(GameObject.Find("TgtScore"));

					// find which player wins
					if(P1TeamScore != P2TeamScore)
					{
						if(P1TeamScore == ScoreLimit || P1TeamScore > P2TeamScore)
						{
							winningTeam = 0;
							p1.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.WIN);
							p2.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.LOSE);
						}
						else if(P2TeamScore == ScoreLimit || P1TeamScore < P2TeamScore)
						{
							winningTeam = 1;
							p2.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.WIN);
							p1.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.LOSE);
						}
					}

					// draw game
					else
					{
						// In a draw both players get LOSE. With -1, the portrait and banner colour
						// steps are skipped and the draw text is used.
						winningTeam = -1;
						p1.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.LOSE);
						p2.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.LOSE);
					}

					// pop winner icon
					Image winnerImg = gameEndMenu.transform.Find("WinnerImage").GetComponent<Image>();
					BannerScript bannerScript = FindObjectOfType<BannerScript>();
					if(winningTeam != -1)
					{
						// hide it first
						winnerImg.transform.DOScale(5.0f, 0.0f);

						// load sprite
						Sprite victoryImg = Resources.Load<Sprite>("Images/Victory Portraits/" + ((winningTeam == 0 ? p1.GetComponent<PlayerInput_State>().PlayerName : p2.GetComponent<PlayerInput_State>().PlayerName) + "_Victory"));
						winnerImg.sprite = victoryImg;
						winnerImg.color = winningTeam == 0 ? p1.GetComponent<PlayerInput_State>().DefaultColor : p2.GetComponent<PlayerInput_State>().DefaultColor;
						bannerScript.GetComponent<Image>().color = winnerImg.color;
					}

					// move rematch panels off screen first
					rematchMenus[0].transform.DOLocalMoveX(rematchMenus[0].transform.localPosition.x - 650, 0.0f);
					rematchMenus[1].transform.DOLocalMoveX(rematchMenus[1].transform.localPosition.x + 650, 0.0f);
					bannerScript.transform.DOLocalMoveY(bannerScript.transform.localPosition.y + 200, 0.0f);

					// play sequenced animations
					Sequence seq = DOTween.Sequence();
					// Timeline relative to the whistle: the menu, portrait and banner colour
					// appear at 2.0 s, the slam sound at 2.1 s, and the sting music and panel
					// slides at 2.5 s.
					float insertSecs = 2.5f;

					// play whistle
					AudioManager.instance.PlaySFX("MatchEndWhistle");

					// GAME SET!
					seq.AppendCallback(() => 
					{
						MakeText("GAME SET!", 1.0f, Vector3.zero);
					});

					// banner pops up
					seq.InsertCallback(insertSecs-0.5f, () => 
					{
						gameEndMenu.SetActive(true);
					});
					if(winningTeam != -1)
					{
						// The portrait was set to scale 5 above, so this shrinks it to normal size
						// in 0.1 s and then shakes it.
						seq.Insert(insertSecs-0.5f, winnerImg.transform.DOScale(1.0f, 0.1f).OnComplete(() =>
						{
							winnerImg.transform.DOShakePosition(0.1f,15.0f,10,90,false);
						}));

						seq.InsertCallback(insertSecs-0.4f, () =>
						{
							AudioManager.instance.PlaySFX("SelectSlam");
						});
					}

					// win music pops in
					seq.InsertCallback(insertSecs, () => 
					{
						AudioManager.instance.PlayMusicOneShot("MatchEndSting");
					});
					seq.Insert(insertSecs, bannerScript.transform.DOLocalMoveY(bannerScript.transform.localPosition.y - 50, 0.25f));

					// options pop in
					seq.Insert(insertSecs, rematchMenus[0].transform.DOLocalMoveX(rematchMenus[0].transform.localPosition.x + 25, 0.25f));
					seq.Insert(insertSecs, rematchMenus[1].transform.DOLocalMoveX(rematchMenus[1].transform.localPosition.x - 25, 0.25f));

					// fade in rematch menus
					seq.Insert(insertSecs, rematchMenus[0].GetComponent<CanvasGroup>().DOFade(1.0f, 0.25f));
					seq.Insert(insertSecs, rematchMenus[1].GetComponent<CanvasGroup>().DOFade(1.0f, 0.25f));

					// fade in match end results
					gameEndMenu.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f);
					bannerScript.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f);

					// init options
					foreach(RematchManager menu in rematchMenus)
					{
						menu.Init();
					}

					// generate banners right away
					string[] endMatchBanner = new string[2];
					if(winningTeam != -1)
					{
						endMatchBanner[0] = "THIS GAME'S WINNER";
						// The full name is looked up in CharaData.json under the winner's
						// PlayerName.
						endMatchBanner[1] = winningTeam == 0 ? charaDataJSONNode[p1.GetComponent<PlayerInput_State>().PlayerName]["FullName"].Value : charaDataJSONNode[p2.GetComponent<PlayerInput_State>().PlayerName]["FullName"].Value;
					}
					else
					{
						endMatchBanner[0] = "TOO BAD!";
						endMatchBanner[1] = "IT'S A DRAW GAME!";
					}
					// The banner is reinitialised before starting so that text from an earlier
					// banner does not carry over.
					bannerScript.ReInitialize();
					bannerScript.StartBanner(endMatchBanner);
					break;
				}
			}
		}

		// change score limit upon control
		// LEGACY
		public void SetScoreLimit(int newScoreLimit)
		{
			ScoreLimit = newScoreLimit;
		}

		// change game time limit upon control
		// LEGACY
		public void SetGameTime(float newValue)
		{
			// Only the remaining time changes. Alert thresholds still use the starting time.
			Instance.currentGameTime = newValue;
		}

		// runs when the ball is out of bounds
		public void BallOutOfBounds()
		{
			// zero fatige level to nothing
			Instance.ResetPlayerFatigue();

			// visuals
			LevelManager.instance.ScoreEffects();

			// generate message
			int teamToServe = Instance.ballScript.LastHitID == 0 ? 1 : 0;
			// The serve goes to the side opposite the last hitter. Any LastHitID other than 0
			// gives the serve to P1 (0), and only 0 or 1 shows a message.
			if(Instance.ballScript.LastHitID == 0)
			{
				MakeText("P1 Out of Bounds!", BallRespawnTime, scoreMessageSpawnPos);
			}
			else if(Instance.ballScript.LastHitID == 1)
			{
				MakeText("P2 Out of Bounds!", BallRespawnTime, scoreMessageSpawnPos);
			}
			
			// call serve alert if time remains or time is set to infinite
			if((startingGameTime > 0.0f && CurrentGameTime > 0.0f) || startingGameTime < 0.0f)
			{
				// When a timed clock has run out, no serve alert starts, so no new ball follows.
				BallServeAlertScript.instance.StartAlert(teamToServe);
			}
		}

		// used to score the ball
		// LEGACY
		public void ScoreBall()
		{
			// zero fatige level to nothing
			Instance.ResetPlayerFatigue();

			// visuals
			LevelManager.instance.ScoreEffects();

			// generate contact marker
			contactMarker.transform.position = ball.transform.position + Vector3.up * 1.5f;
			contactMarker.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f);
			// The side is judged by the ball's screen position: right of centre scores for P1 (0),
			// left of centre for P2 (1). At exactly 0.5 neither branch runs, CurrentTeamToScoreFor
			// keeps its earlier value (-1 after a spawn), and the switch below adds no point.
			if(Camera.main.WorldToViewportPoint(Instance.ball.transform.position).x > 0.5f)
			{
				CurrentTeamToScoreFor = 0;
				contactMarker.GetComponent<Image>().color = P1.GetComponentInChildren<SpriteRenderer>().color;
				contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Main Game/" + P1.GetComponent<PlayerInput_State>().PlayerName + "Head");
			}
			else if(Camera.main.WorldToViewportPoint(Instance.ball.transform.position).x < 0.5f)
			{
				CurrentTeamToScoreFor = 1;
				contactMarker.GetComponent<Image>().color = P2.GetComponentInChildren<SpriteRenderer>().color;
				contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Main Game/" + P2.GetComponent<PlayerInput_State>().PlayerName + "Head");
			}
			contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().color = contactMarker.GetComponent<Image>().color;

			// rotate referee hand toward scorer
			RefScript.StartRotHand(CurrentTeamToScoreFor);
			
			// scoreboard corresponding to scorer starts blinking
			// LEGACY
			for(int i = 0; i < scoreboards.Count; i++)
			{
				if(scoreboards[i].TeamID == CurrentTeamToScoreFor)
				{
					scoreboards[i].BlinkScore();
				}
			}

			switch(CurrentTeamToScoreFor)
			{
				// score for p1
				case 0:
					P1TeamScore++;
					// The fault message is not shown on the point that reaches the score limit. A
					// fault by P2 awards this point to P1, and the reverse below.
					if(P1TeamScore != ScoreLimit)
					{
						if(Instance.ballScript.BallFault)
						{
							MakeText("P2 FAULT!!!", BallRespawnTime, scoreMessageSpawnPos);
						}
					}
					break;
				
				// score for p2
				case 1:
					P2TeamScore++;
					if(P2TeamScore != ScoreLimit)
					{
						if(Instance.ballScript.BallFault)
						{
							MakeText("P1 FAULT!!!", BallRespawnTime, scoreMessageSpawnPos);
						}
					}
					break;
			}

			// stop spawning new ball once scorelimit has been met
			// LEGACY
			if(P1TeamScore < ScoreLimit && P2TeamScore < ScoreLimit)
			{
				// only start the serve alert if the current time is more than 0, or time is set to infinite
				if((startingGameTime > 0.0f && CurrentGameTime > 0.0f) || startingGameTime < 0.0f)
				{
					// The team that just scored serves next. No serve follows a point that reaches
					// the limit or one scored after time has expired.
					BallServeAlertScript.instance.StartAlert(CurrentTeamToScoreFor);
				}
			}
		}

		// spawn ball
		// LEGACY
		public void SpawnBall(int side)
		{
			// activate corresponding side's serve line object
			foreach(ServeLineScript server in FindObjectsOfType<ServeLineScript>())
			{
				if(server.ID == side)
				{
					server.Activate();
				}
			}

			// fade off contact marker
			contactMarker.GetComponent<CanvasGroup>().DOFade(0.0f, 1.0f);

			// No ball is created once the match has ended; any existing ball is still destroyed.
			if(currentGameState != GameStates.GAMEEND)
			{
				// zero team to score for
				CurrentTeamToScoreFor = -1;
				
				// destroy existing ball object
				if(Instance.ball != null)
				{
					Destroy(Instance.ball);
				}

				switch(side)
				{
				// assuming character one serves
				case 0:
					// The ball appears 7.5 units above the serving player's spawn point.
					Instance.ball = Instantiate(Instance.ballPrefab, p1SpawnPoint.transform.position + Vector3.up * 7.5f, Quaternion.identity);
					Instance.ballScript = Instance.ball.GetComponent<BallScript>();
					break;
				// assuming character two serves
				case 1:
					Instance.ball = Instantiate(Instance.ballPrefab, p2SpawnPoint.transform.position + Vector3.up * 7.5f, Quaternion.identity);
					Instance.ballScript = Instance.ball.GetComponent<BallScript>();
					break;
				}
				Instance.ball.name = "Ball";
				// Stored on the ball class as a static, so it outlasts the ball object.
				BallScript.LastServedSide = side;
			}
			else
			{
				// destroy existing ball object
				if(Instance.ball != null)
				{
					Destroy(Instance.ball);
				}
				return;
			}
		}

		// generate text
		public static void MakeText(string textToMake, float textLifetime, Vector3 pos)
		{
			// This is static but needs Instance, so it only works after Awake has run.
			GameObject temp = Instantiate(Instance.dynamicTextPrefab, Vector3.zero, Quaternion.identity);
			// The text is parented without keeping world position, then placed at a world
			// position. The default message point is (0, -10, 0).
			temp.GetComponent<RectTransform>().SetParent(Instance.gameHud.GetComponentInParent<Canvas>().transform, false);
			temp.GetComponent<RectTransform>().position = pos;
			temp.GetComponent<DynamicTextScript>().Config(textToMake, textLifetime);
		}

		// stop game clock
		public void StopGameClock(bool newValue)
		{
			// The clock starts stopped and counts down only after a call with false.
			Instance.clockStopped = newValue;
		}

		// zero player fatigue level
		public void ResetPlayerFatigue()
		{
			// Called on every point, every out-of-bounds and at match end.
			p1.GetComponent<PlayerInput_State>().ResetFatigue();
			p2.GetComponent<PlayerInput_State>().ResetFatigue();
		}

		// methods
		private void DecideNextScreen()
		{
			// Nothing happens until both players have locked in. Title (2) from either player wins
			// over character select (1), and a rematch needs both on 0. For example, P1 on 0 and
			// P2 on 1 goes to character select.
			if(rematchMenus[0].isSelected && rematchMenus[1].isSelected)
			{
				if(rematchMenus[0].CurrentOption == 2 || rematchMenus[1].CurrentOption == 2)
				{
					ReturnToTitle();
				}
				else if(rematchMenus[0].CurrentOption == 1 || rematchMenus[1].CurrentOption == 1)
				{
					ReturnToCharaSelect();
				}
				else if(rematchMenus[0].CurrentOption == 0 && rematchMenus[1].CurrentOption == 0)
				{
					RestartGame();
				}
				// The exit methods above run while the state is still GAMEEND, so each of them
				// includes the banner fade in its sequence.
				SetGameState(GameStates.NONE);
				stateUpdate = null;
			}
		}
	}
}
