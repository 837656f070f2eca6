/*
 * Runs the game's menus and level flow. Start records the starting poses of the King, first level
 * and camera; RestartGame returns to them, rebuilding one level and zeroing scores. FixedUpdate
 * spawns a random next level once the King reaches a wheel in the newest level, keeping at most
 * three live. Escape, pause, help and game-over handlers toggle menu objects, and pausing halts
 * every wheel and hides the King. GameOver adds a 10-per-combo bonus to the score and saves any
 * new high score.
 */
using UnityEngine;
using AdmobAdLib;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Live level segments, oldest first; the last entry is always prevLevel.
	/// </summary>
	internal List<GameObject> levels;
	public GameObject level1;
	public GameObject level2;
	public GameObject level3;
	public GameObject prevLevel;	
	public GameObject king;
	internal Vector3 kingStartPosition;
	internal Vector3 levelStartPosition;
	internal Vector3 cameraStartPosition;
	internal Quaternion kingStartRotation;
	internal Quaternion levelStartRotation;
	internal Quaternion cameraStartRotation;
	public GameObject GameRoot;
	public GameObject GameStartGui;
	public GameObject confirmationPanel;
	public GameObject pauseMenu;
	public GameObject gameOverMenu;
	public GameObject helpSprite;

	/// <summary>
	/// Cached by HelpShow and reused by HelpClose, so HelpClose needs a prior HelpShow.
	/// </summary>
	private GameObject retry;
	private GameObject pause;
	private GameObject menu;
	private GameObject help;
	private GameObject mainKing;

	public GameObject helpSpriteMainScreen;
	private GameObject playButton;
	private GameObject rateButton;
	private GameObject kingDemo;

	// Use this for initialization
	void Start () {
		kingStartPosition=king.transform.position;
		levelStartPosition=prevLevel.transform.position;
		cameraStartPosition=Camera.main.transform.position;
		kingStartRotation=king.transform.rotation;
		levelStartRotation=prevLevel.transform.rotation;
		cameraStartRotation=Camera.main.transform.rotation;
		levels=new List<GameObject>();
		levels.Add(prevLevel);

	}

	void OnEnable() {
		Invoke("loadAD",2f);
		// The score label shows the stored high score, defaulting to 0 when none is saved.
		GameStartGui.transform.FindChild("Score").GetComponent<TextMesh>().text=PlayerPrefs.GetInt("hiscore",0).ToString();
	}

	void loadAD() {
		AdmobAd.Instance().LoadInterstitialAd(false);
	}


	void FixedUpdate() {
		// prevLevel changes inside GenerateNextObject, so this holds again only once the King
		// reaches a wheel in the newly added level, giving one spawn per level reached.
		if(king.transform.parent.CompareTag("Wheel") && king.transform.parent.parent.parent.Equals(prevLevel.transform)) {
			GenerateNextObject();
		}
	}

	// Update is called once per frame
	void Update () {
		// Escape acts on the front-most screen in this order: the start screen asks to quit, help
		// closes, an open pause menu resumes, game-over returns to the menu, and live play pauses.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(GameStartGui.activeSelf) {
				showConfirmationWindow();
			} else if(helpSprite.activeSelf) {
				HelpClose();				
			}else if(pauseMenu.activeSelf) {
				PauseGame();
			} else if(gameOverMenu.activeSelf) {
				MainMenu();
			} else if(GameRoot.activeSelf){
				PauseGame();
			}
		}

	}

	public void showConfirmationWindow() {

		confirmationPanel.SetActive(true);
	}

	public void hideConfirmationWindow() {
		confirmationPanel.SetActive(false);	
	}


	public void onOkButtonClick() {
		Application.Quit();
	}

	void GenerateNextObject() {
		
		Transform levelPoint=prevLevel.transform.FindChild("NextLevelStartPoint");
		// Range's integer upper bound is exclusive, so r is 1, 2 or 3.
		int r=UnityEngine.Random.Range(1,4);
		GameObject currentLevel;
		switch(r) {
		case 1:
			currentLevel=level1;
			break;
		case 2:
			currentLevel=level2;
			break;
		case 3:
			currentLevel=level3;
			break;
		default:
			currentLevel=level1;
			break;
		}
		// The new segment starts at the previous one's NextLevelStartPoint pose and shares its
		// parent.
		GameObject go= (GameObject)Instantiate(currentLevel,levelPoint.position,levelPoint.rotation);
		go.transform.parent=prevLevel.transform.parent;
		levels.Add(go);
		prevLevel=go;

		// Example: with [A, B, C], adding D gives four, so A is destroyed and [B, C, D] remain.
		if(levels.Count>3) {
			Destroy(levels[0]);
			levels.RemoveAt(0);
		}

	}

	void PlayNewGame() {
		Camera.main.SendMessage("gameStartFn",SendMessageOptions.RequireReceiver);

		// GameRoot is activated before RestartGame, whose GameObject.Find calls see only active
		// objects.
		GameRoot.SetActive(true);
		GameStartGui.SetActive(false);
		Transform stp=GameStartGui.transform.FindChild("Play");
		stp.GetComponent<tk2dSprite>().SetSprite("play_nor");
		RestartGame();
	}

	void HelpShow() {
		Transform gameMenu=Camera.main.transform.FindChild("gameMenu");
		Transform pauseMenu=gameMenu.FindChild("PauseMenu");
		Transform helpButton=pauseMenu.FindChild("Help");
		helpButton.GetComponent<tk2dSprite>().SetSprite("help_nor");

		Transform helpSprite=pauseMenu.FindChild("HelpSprite");
		helpSprite.gameObject.SetActive(true);		
		Transform close =helpSprite.FindChild("Close");
		close.GetComponent<tk2dSprite>().SetSprite("close_def");

		// GameObject.Find returns only active objects, so these are looked up while the buttons
		// are still shown, then hidden.
		retry = GameObject.Find("Retry");
		pause = GameObject.Find("PauseMenu/Pause");
		menu = GameObject.Find("Menu");
		help = GameObject.Find("Help");

		retry.SetActive (false);
		pause.SetActive (false);
		menu.SetActive (false);
		help.SetActive (false);

	}

	void HelpShowMainScreen() {
		helpSpriteMainScreen.SetActive(true);
		playButton = GameObject.Find("Play");
		playButton.SetActive (false);
		rateButton=GameObject.Find("googleReviewMainButton");
		rateButton.SetActive(false);
		kingDemo=GameObject.Find("KingDEMO");
		kingDemo.SetActive(false);
	}

	

	void HelpClose() {
		Transform gameMenu=Camera.main.transform.FindChild("gameMenu");
		Transform pauseMenu=gameMenu.FindChild("PauseMenu");
		Transform helpButton=pauseMenu.FindChild("Help");
		helpButton.GetComponent<tk2dSprite>().SetSprite("help_nor");
		
		Transform helpSprite=pauseMenu.FindChild("HelpSprite");
		helpSprite.gameObject.SetActive(false);		


		retry.SetActive (true);
		pause.SetActive (true);
		menu.SetActive (true);
		help.SetActive (true);
	}


	void HelpClose2() {
		helpSpriteMainScreen.SetActive(false);
		playButton.SetActive (true);
		rateButton.SetActive (true);
		kingDemo.SetActive (true);
	}

	void MainMenu() {
		// Leaves the current run: the King and levels stay as they are until the next PlayNewGame
		// calls RestartGame.
		Object.FindObjectOfType<justForCheck>().count=0;
		Transform gameMenu=GameObject.Find("gameMenu").transform;
		Transform gameOverMenu=Camera.main.transform.FindChild("GameOverMenu");		
		gameOverMenu.gameObject.SetActive(false);
		Transform pauseMenu=gameMenu.FindChild("PauseMenu");
		Transform menuButton=pauseMenu.FindChild("Menu");		
		menuButton.GetComponent<tk2dSprite>().SetSprite("menu_nor");
		menuButton=gameOverMenu.FindChild("Menu");
		menuButton.GetComponent<tk2dSprite>().SetSprite("menu_nor");
		pauseMenu.gameObject.SetActive(false);
		GameRoot.SetActive(false);
		GameStartGui.SetActive(true);
		Transform game=Camera.main.transform.FindChild("gameMenu");		
		game.gameObject.SetActive(false);
		Camera.main.transform.position=cameraStartPosition;
		GameStartGui.transform.FindChild("Score").GetComponent<TextMesh>().text=PlayerPrefs.GetInt("hiscore",0).ToString();

	}

	void PauseGame() {
		Transform gameMenu=GameObject.Find("gameMenu").transform;
		Transform pauseMenu=gameMenu.FindChild("PauseMenu");
		Transform pause=pauseMenu.FindChild("Pause");
		pause.GetComponent<tk2dSprite>().SetSprite("resume_nor");
		// One method both pauses and resumes, chosen by whether the pause panel is currently
		// shown.
		if(pauseMenu.gameObject.activeSelf) {
			pauseMenu.gameObject.SetActive(false);
			king.GetComponent<KingScript>().isPause=false;
			StartAllWheel();				
		}  else {
			pauseMenu.gameObject.SetActive(true);
			king.GetComponent<KingScript>().isPause=true;
			StopAllWheel();		
		}
	}

	void StopAllWheel() {
		 // Find sees only an active King, so mainKing is null when the King is already
		 // deactivated, as KingScript does on hitting the DeathZone.
		 mainKing=GameObject.Find("King");
		if(mainKing!=null) {
			mainKing.SetActive(false);
		}
		GameObject[] wheels=GameObject.FindGameObjectsWithTag("Wheel");
		foreach(GameObject wheel in wheels) {						
			// Each Wheel-tagged object's parent carries the rotation script; an increment of 0
			// freezes it and StartAllWheel sets 1.
			wheel.transform.parent.GetComponent<WheelRotationScript>().wheelRotationIncrement=0f;
		}
	}

	void StartAllWheel() {
		GameObject[] wheels=GameObject.FindGameObjectsWithTag("Wheel");
		foreach(GameObject wheel in wheels) {		
			wheel.transform.parent.GetComponent<WheelRotationScript>().wheelRotationIncrement=1f;
		}
		if(mainKing!=null) {
			mainKing.SetActive(true);
		} else {
			// A null mainKing means the King was already inactive when play stopped, so resuming
			// ends the run.
			GameOver();
		}
	}


	public void GameOver() {
		StopAllWheel();
		Transform gameOverGroup=Camera.main.transform.FindChild("GameOverMenu");
		gameOverGroup.gameObject.SetActive(true);
		TextMesh totalScore=gameOverGroup.FindChild("TotalScore").GetComponent<TextMesh>();
		TextMesh totalCombo=gameOverGroup.FindChild("TotalCombo").GetComponent<TextMesh>();
		TextMesh comboBonus=gameOverGroup.FindChild("ComboBonus").GetComponent<TextMesh>();
		TextMesh allScoreTotal=gameOverGroup.FindChild("AllScoreTotal").GetComponent<TextMesh>();
	
		// Example: score 120 and 3 combos give a bonus of 30 and a total of 150; the total is
		// parsed back from the label texts.
		totalScore.text=gameObject.GetComponent<ScoreManager>().totalScore.ToString();
		totalCombo.text=gameObject.GetComponent<ScoreManager>().totalCombos.ToString();
		comboBonus.text=(gameObject.GetComponent<ScoreManager>().totalCombos*10).ToString();
		allScoreTotal.text=(int.Parse(totalScore.text)+int.Parse(comboBonus.text)).ToString();

		// The stored high score is replaced only when strictly beaten, and Save writes it out at
		// once.
		if(PlayerPrefs.GetInt("hiscore",0)<int.Parse(allScoreTotal.text)) {
			PlayerPrefs.SetInt("hiscore",int.Parse(allScoreTotal.text));
			PlayerPrefs.Save();
		}
	}


	void RestartGame() {
		Object.FindObjectOfType<justForCheck>().count=0;
		Transform DeathZone=GameObject.Find("DeathZone").transform;
		// Clearing isDead lets the death zone report GameOver again in the new run.
		DeathZone.GetComponent<DeathZoneScript>().isDead=false;
		Transform gameMenu=Camera.main.transform.FindChild("gameMenu");

		Transform GameOverGroup=Camera.main.transform.FindChild("GameOverMenu");
		GameOverGroup.gameObject.SetActive(false);
		Transform PauseGroup=gameMenu.FindChild("PauseMenu");
		Transform retry=PauseGroup.FindChild("Retry");
		retry.GetComponent<tk2dSprite>().SetSprite("replay_nor");

		retry=GameOverGroup.FindChild("Retry");
		retry.GetComponent<tk2dSprite>().SetSprite("replay_nor");


		gameMenu.gameObject.SetActive(true);
		king.SetActive(true);
		king.GetComponent<KingScript>().isPause=false;
		// No joint means taps do nothing until the King lands on a wheel.
		king.GetComponent<KingScript>().jointObject=null;
		king.GetComponent<KingScript>().isClicked=false;
		king.GetComponent<KingScript>().isSecondClicked=false;
		// Reparenting to GameRoot detaches the King from any level object before those are
		// destroyed.
		king.transform.parent=GameRoot.transform;
		if(levels.Count>0) {
			for(int i=0;i<levels.Count;i++) {
				Destroy(levels[i]);
			}
			levels.Clear();
		}

		// The fresh run always starts from level1 at the first level's recorded pose.
		GameObject go= (GameObject)Instantiate(level1,levelStartPosition,levelStartRotation);
		go.transform.parent=GameRoot.transform;
		prevLevel=go;
		levels.Add(go);

		gameObject.GetComponent<ScoreManager>().totalCombos=0;
		gameObject.GetComponent<ScoreManager>().totalScore=0;
		gameObject.GetComponent<ScoreManager>().totalCombosAtaTime=0;
		Camera.main.transform.rotation=cameraStartRotation;
		Camera.main.transform.position=cameraStartPosition;
		king.transform.position=kingStartPosition;
		king.transform.rotation=kingStartRotation;
		// A cannon catch leaves the body kinematic, so physics is switched back on here.
		king.GetComponent<Rigidbody>().isKinematic=false;
		PauseGroup.gameObject.SetActive(false);



	} 

}
