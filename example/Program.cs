// The host: does the engine's part for the scripts. It builds the scene in code, runs frames, and reads
// the player's commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {

	/// <summary>
	/// Build comes first, then one Frame before the prompt. That frame sets the engine running, so
	/// every script on an active object gets OnEnable and Start before the first command. The loop
	/// ends at the end of input or once a script has called Application.Quit.
	/// </summary>
	public static void Main() {
		Build();
		Engine.Frame();
		Console.WriteLine("commands: wait S, send OBJECT METHOD, key Escape, tap X Y, hit A B, part A B, enter A B, exit A B, show [OBJECT]");
		string line;
		while(!Application.hasQuit && (line=Console.ReadLine())!=null) {
			Command(line);
		}
	}

	/// <summary>
	/// The parent is set before localPosition because the parent setter keeps the world place. Set
	/// in the other order, the given x, y and z would be shifted by the parent's position. With no
	/// parent, the local position is the world position.
	/// </summary>
	static GameObject Make(string name, GameObject parent, float x=0, float y=0, float z=0) {
		GameObject made=new GameObject(name);
		if(parent!=null) {
			made.transform.parent=parent.transform;
		}
		made.transform.localPosition=new Vector3(x, y, z);
		return made;
	}

	/// <summary>
	/// z stays 0 here. The new component is returned, not the object, so callers reach the object
	/// through its gameObject.
	/// </summary>
	static T Make<T>(string name, GameObject parent, float x=0, float y=0) where T : Component, new() {
		return Make(name, parent, x, y).AddComponent<T>();
	}

	// The scene, with the names the scripts look up and the fields they read wired.
	public static void Build() {
		// Reset clears the objects and coroutines and stops the engine running. Because Sweep does
		// nothing until the next Frame, no script built below gets OnEnable while the scene is
		// half made.
		Engine.Reset();
		GameObject camera=Make("Camera", null, 0, 0, -10);
		// Camera.main finds its camera by this tag, and CoinScript sends Coin through it.
		camera.tag="MainCamera";
		// With the 960 by 640 screen, a size of 20 gives a view 40 high and 60 wide.
		// ScreenToWorldPoint of the centre tap (480, 320) gives x = (0.5-0.5)*40*1.5 = 0, so it
		// lands on the camera's own x and y.
		camera.AddComponent<Camera>().orthographicSize=20;
		camera.AddComponent<AudioSource>();
		SoundManager sound=camera.AddComponent<SoundManager>();
		sound.bgMusic=new AudioClip("bgMusic");
		sound.cannonSound=new AudioClip("cannonSound");
		sound.coinSound=new AudioClip("coinSound");
		sound.jumpSound=new AudioClip("jumpSound");
		sound.gameStart=new AudioClip("gameStart");
		// The camera is at z -10, so this box sits at world z -5 and is 60 by 40, covering the
		// whole view. Physics.Raycast keeps the nearest box that holds the ray's x and y. At
		// distance 5 it wins over the colliders at z 0, which are at distance 10.
		GameObject touchArea=Make("TouchArea", camera, 0, 0, 5);
		touchArea.tag="TouchArea";
		touchArea.AddComponent<Collider>();
		touchArea.transform.localScale=new Vector3(60, 40, 1);

		// The menus are children of the camera, so they move with it, and they start inactive.
		GameObject gameMenu=Make("gameMenu", camera, 0, 0, 1);
		gameMenu.SetActive(false);
		TextMesh hudScore=Make<TextMesh>("HudScore", gameMenu, -10, 15);
		TextMesh hudCombo=Make<TextMesh>("HudCombo", gameMenu, 10, 15);
		// An alpha of 0 keeps these texts unseen. ShowAll prints the alpha of any text below 1.
		Make<TextMesh>("ScoreIncrement", gameMenu, 0, 5).color=new Color(1, 1, 1, 0);
		Make<TextMesh>("ComboIncrement", gameMenu, 0, 3).color=new Color(1, 1, 1, 0);
		GameObject pauseMenu=Make("PauseMenu", gameMenu);
		pauseMenu.SetActive(false);
		// GameObject.Find sees only active objects and accepts paths, so "PauseMenu/Retry" and
		// "GameOverMenu/Retry" tell the two Retry sprites apart.
		foreach(string button in new[] { "Pause", "Retry", "Menu", "Help" }) {
			Make<tk2dSprite>(button, pauseMenu);
		}
		// The SoundManager holds both pairs of toggles: Music2 and Sound2 in the pause menu, and
		// Music1 and Sound1 below on the main screen.
		sound.music2=Make<tk2dUIToggleButton>("Music2", pauseMenu).gameObject;
		sound.sound2=Make<tk2dUIToggleButton>("Sound2", pauseMenu).gameObject;
		GameObject helpSprite=Make("HelpSprite", pauseMenu);
		helpSprite.SetActive(false);
		Make<tk2dSprite>("Close", helpSprite);
		GameObject gameOverMenu=Make("GameOverMenu", camera, 0, 0, 1);
		gameOverMenu.SetActive(false);
		foreach(string text in new[] { "TotalScore", "TotalCombo", "ComboBonus", "AllScoreTotal" }) {
			Make<TextMesh>(text, gameOverMenu);
		}
		Make<tk2dSprite>("Retry", gameOverMenu);
		Make<tk2dSprite>("Menu", gameOverMenu);

		GameObject gameStartGui=Make("GameStartGui", null);
		Make<TextMesh>("Score", gameStartGui);
		foreach(string button in new[] { "Play", "googleReviewMainButton", "KingDEMO" }) {
			Make<tk2dSprite>(button, gameStartGui);
		}
		sound.music1=Make<tk2dUIToggleButton>("Music1", gameStartGui).gameObject;
		sound.sound1=Make<tk2dUIToggleButton>("Sound1", gameStartGui).gameObject;
		GameObject helpSpriteMainScreen=Make("HelpSpriteMainScreen", gameStartGui);
		helpSpriteMainScreen.SetActive(false);
		GameObject confirmationPanel=Make("ConfirmationPanel", null);
		confirmationPanel.SetActive(false);

		// These three scripts share one object, so "send GameManager X" calls X on each of them
		// that has it.
		GameObject manager=Make("GameManager", null);
		GameManager game=manager.AddComponent<GameManager>();
		ScoreManager score=manager.AddComponent<ScoreManager>();
		score.score=hudScore;
		score.combos=hudCombo;
		manager.AddComponent<justForCheck>();

		// GameRoot starts inactive, so the King at (0, 4) under it runs no script until a game
		// makes it active.
		GameObject gameRoot=Make("GameRoot", null);
		gameRoot.SetActive(false);
		GameObject king=Make("King", gameRoot, 0, 4);
		king.tag="King";
		king.AddComponent<Rigidbody>();
		king.AddComponent<Collider>();
		GameObject sky=Make("Sky", null, 0, 0, 50);
		king.AddComponent<KingScript>().sky=sky;
		// Collisions only happen when the host types "hit King DeathZone". The size here only
		// matters to Raycast and to Touch's contact point.
		GameObject deathZone=Make("DeathZone", null, 0, -25);
		deathZone.tag="DeathZone";
		deathZone.transform.localScale=new Vector3(200, 2, 1);
		deathZone.AddComponent<Collider>();
		deathZone.AddComponent<DeathZoneScript>().gameManager=manager;
		Make<GUIText>("Fps", null, 0, 19).gameObject.AddComponent<Fps>();

		// The three templates are plain, with a cannon, and with a swinging wheel. Tests point
		// level1 at another template to start on it.
		game.level1=Level("Level1", false, false);
		game.level2=Level("Level2", true, false);
		game.level3=Level("Level3", false, true);
		// Instantiate returns Object, hence the cast. The copy is made active as "Level1(Clone)",
		// while the inactive templates stay out of Find and out of the frame loop.
		game.prevLevel=(GameObject)UnityEngine.Object.Instantiate(game.level1, Vector3.zero, Quaternion.identity);
		game.prevLevel.transform.parent=gameRoot.transform;
		game.king=king;
		game.GameRoot=gameRoot;
		game.GameStartGui=gameStartGui;
		game.confirmationPanel=confirmationPanel;
		game.pauseMenu=pauseMenu;
		game.gameOverMenu=gameOverMenu;
		game.helpSprite=helpSprite;
		game.helpSpriteMainScreen=helpSpriteMainScreen;
	}

	// A level template, kept out of play: a spinning wheel with three coins, and a cannon or a swing.
	static GameObject Level(string name, bool cannon, bool swing) {
		// Inactive, a template's scripts never run. Component.Clone clears started and enabled, so
		// each copy gets its own OnEnable and Start.
		GameObject level=Make(name, null);
		level.SetActive(false);
		// A test expects the next level to be placed at this point of the level before it.
		Make("NextLevelStartPoint", level, 20, 10);
		GameObject wheelRoot=Make("WheelRoot", level);
		wheelRoot.AddComponent<WheelRotationScript>();
		if(swing) {
			VmoveScript vmove=wheelRoot.AddComponent<VmoveScript>();
			vmove.upRange=3;
			vmove.downRange=3;
			vmove.speed=0.05f;
		}
		GameObject wheel=Make("Wheel", wheelRoot);
		wheel.tag="Wheel";
		// Touch puts a collision's contact at half of localScale.x from the centre. A scale of 2
		// puts it 1 from the wheel's centre: with the King at (0, 4), the contact is (0, 1, 0).
		wheel.transform.localScale=new Vector3(2, 2, 1);
		wheel.AddComponent<Collider>();
		wheel.AddComponent<WheelCatchScript>();
		wheel.AddComponent<ScoreScript>();
		// The coins sit 1.5 above, right of and left of the centre. As children of the wheel they
		// turn with it.
		foreach(Vector3 place in new[] { new Vector3(0, 1.5f, 0), new Vector3(1.5f, 0, 0), new Vector3(-1.5f, 0, 0) }) {
			GameObject coin=Make("Coin", wheel, place.x, place.y);
			coin.AddComponent<Collider>();
			coin.AddComponent<CoinScript>();
		}
		if(cannon) {
			// Rotating by -45 degrees about z turns up (0, 1) into (0.707, 0.707), so the barrel
			// points up and right. A test expects the King fired along this up.
			GameObject canon=Make("Cannon", level, 10, 5);
			canon.transform.Rotate(new Vector3(0, 0, -45));
			canon.AddComponent<Collider>();
			canon.AddComponent<CanonCatchScript>();
			// 0.5 s is 25 frames at the fixed 0.02 s step, so the animator's AnimationCompleted
			// comes 25 frames after Play.
			Make<tk2dSpriteAnimator>("CanonSprite", canon).DefaultClip=new tk2dSpriteAnimationClip { duration=0.5f };
		}
		return level;
	}

	// One command; each that acts runs one frame after it.
	public static void Command(string line) {
		// Empty entries are dropped, so a blank or all-space line does nothing and runs no frame.
		string[] word=line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(word.Length==0) {
			return;
		}
		switch(word[0]) {
		case "wait":
			// The number of frames is the seconds over 0.02, rounded. Rounding keeps "wait 0.3" at
			// 15 frames even when the division lands just under 15. This command returns early, so
			// no extra frame follows.
			for(int i=(int)Math.Round(Number(word[1])/Time.deltaTime); i>0; i--) {
				Engine.Frame();
			}
			return;
		case "show":
			if(word.Length>1) {
				Show(Find(word[1]));
			} else {
				ShowAll();
			}
			return;
		case "send":
			// Find prints and gives null for an object that is not active. The frame below still
			// runs.
			Find(word[1])?.SendMessage(word[2]);
			break;
		case "key":
			// Frame clears keyDown and mouseButtonDown at its end, so a key or a tap counts for
			// exactly one frame.
			Input.keyDown=Enum.Parse<KeyCode>(word[1]);
			break;
		case "tap":
			// The position is in screen pixels: (480, 320) is the centre of the 960 by 640 screen.
			Input.mousePosition=new Vector3(Number(word[1]), Number(word[2]), 0);
			Input.mouseButtonDown=0;
			break;
		case "hit":
			Touch(word[1], word[2], "OnCollisionEnter");
			break;
		case "part":
			Touch(word[1], word[2], "OnCollisionExit");
			break;
		case "enter":
			Touch(word[1], word[2], "OnTriggerEnter");
			break;
		case "exit":
			Touch(word[1], word[2], "OnTriggerExit");
			break;
		default:
			Console.WriteLine("unknown command: "+line);
			return;
		}
		Engine.Frame();
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// An active object by name or path, or by #ID as show prints it.
	static GameObject Find(string name) {
		// Instance ids count up from one static counter, so the "#id" that Show prints names one
		// object for the whole run. Only active objects are searched.
		GameObject found=name.StartsWith("#") ? Engine.Live().FirstOrDefault(g => "#"+g.GetInstanceID()==name) : GameObject.Find(name);
		if(found==null) {
			Console.WriteLine("no active object "+name);
		}
		return found;
	}

	// Tells each of the two of the other. A collision's contact is on B's rim toward A.
	static void Touch(string first, string second, string message) {
		// Both objects must be active. If A and B share a centre, normalized gives zero and the
		// contact point is B's centre.
		GameObject a=Find(first), b=Find(second);
		if(a==null || b==null) {
			return;
		}
		Vector3 point=b.transform.position+(a.transform.position-b.transform.position).normalized*(b.transform.localScale.x/2);
		// Each side gets the other. DontRequireReceiver keeps silent when an object has no handler
		// for the message.
		a.SendMessage(message, Contact(b, point, message), SendMessageOptions.DontRequireReceiver);
		b.SendMessage(message, Contact(a, point, message), SendMessageOptions.DontRequireReceiver);
	}

	static object Contact(GameObject other, Vector3 point, string message) {
		if(message.StartsWith("OnTrigger")) {
			// Trigger messages take the other's Collider, which is null if it has none. Collision
			// messages take a Collision with one contact.
			return other.GetComponent<Collider>();
		}
		return new Collision { gameObject=other, rigidbody=other.GetComponent<Rigidbody>(), transform=other.transform,
			contacts=new[] { new ContactPoint { point=point } } };
	}

	static string Path(GameObject g) {
		Transform parent=g.transform.parent;
		// The path is root first and joined by "/", the form both Find and GameObject.Find accept.
		return (parent==null ? "" : Path(parent.gameObject)+"/")+g.name;
	}

	// The texts, sprites and toggles of the active objects.
	static void ShowAll() {
		foreach(GameObject g in Engine.Live()) {
			TextMesh text=g.GetComponent<TextMesh>();
			GUIText guiText=g.GetComponent<GUIText>();
			tk2dSprite sprite=g.GetComponent<tk2dSprite>();
			tk2dUIToggleButton toggle=g.GetComponent<tk2dUIToggleButton>();
			// Objects are taken in creation order. One line per object, in this order of
			// precedence: text with any alpha below 1, GUI text, sprite name, toggle state.
			// Objects with none of these print nothing.
			string shown=text!=null ? "\""+text.text+"\""+(text.color.a<1 ? " alpha "+text.color.a.ToString("0.00") : "")
				: guiText!=null ? guiText.text : sprite!=null ? "sprite "+sprite.spriteName : toggle!=null ? (toggle.IsOn ? "on" : "off") : null;
			if(shown!=null) {
				Console.WriteLine(Path(g)+": "+shown);
			}
		}
	}

	static void Show(GameObject g) {
		if(g==null) {
			return;
		}
		Transform t=g.transform;
		// Direct children are listed with their ids, and inactive ones are marked because Find by
		// #id only reaches active objects.
		Console.WriteLine(Path(g)+" #"+g.GetInstanceID()+" at "+t.position+" up "+t.up);
		Rigidbody body=g.GetComponent<Rigidbody>();
		if(body!=null) {
			Console.WriteLine("  body: velocity "+body.velocity+(body.isKinematic ? ", kinematic" : ""));
		}
		for(int i=0; i<t.childCount; i++) {
			GameObject child=t.GetChild(i).gameObject;
			Console.WriteLine("  child "+child.name+" #"+child.GetInstanceID()+(child.activeSelf ? "" : " (inactive)"));
		}
	}
}
