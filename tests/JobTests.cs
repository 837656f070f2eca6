// The game's jobs, each played through the example's scene with the commands a player types.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own prefs file, captured console
/// and freshly built scene. Engine, Input, PlayerPrefs and Console are all static, which is why
/// parallel runs are off.
/// </summary>
public class JobTests : IDisposable {
	readonly StringWriter output=new StringWriter();

	public JobTests() {
		// The path setter drops the cached prefs, so no value from an earlier test is seen. The
		// new temp file is empty, so it reads as no keys. Output is redirected before Start so
		// that the first frame's output is captured too.
		PlayerPrefs.path=Path.GetTempFileName();
		Console.SetOut(output);
		Start();
	}

	public void Dispose() {
		File.Delete(PlayerPrefs.path);
	}

	/// <summary>
	/// This does what Main does before its loop. Tests call it again to rebuild the scene after
	/// changing prefs.
	/// </summary>
	static void Start() {
		Program.Build();
		Engine.Frame();
	}

	// What the commands print.
	string Run(params string[] commands) {
		// The builder's length is taken before the commands run, so only what they print is
		// returned.
		int start=output.GetStringBuilder().Length;
		foreach(string command in commands) {
			Program.Command(command);
		}
		return output.ToString().Substring(start);
	}

	static GameObject Find(string name) { return GameObject.Find(name); }
	static string Text(string name) { return Find(name).GetComponent<TextMesh>().text; }
	static string Id(Transform t) { return "#"+t.gameObject.GetInstanceID(); }
	/// <summary>
	/// These helpers look objects up on every use, because Start builds new objects and the old
	/// ones are no longer reached.
	/// </summary>
	static GameManager Game { get { return Find("GameManager").GetComponent<GameManager>(); } }
	static Transform King { get { return Find("King").transform; } }
	static Rigidbody Body { get { return Find("King").GetComponent<Rigidbody>(); } }
	/// <summary>
	/// The last child of GameRoot: after PlayNewGame these are King and then "Level1(Clone)", so
	/// the last is taken as the newest level.
	/// </summary>
	static Transform Newest { get { Transform root=Find("GameRoot").transform; return root.GetChild(root.childCount-1); } }
	/// <summary>
	/// This uses the same formula as the up setter. Up (0, 1) gives 0, and a clockwise turn gives a
	/// negative angle.
	/// </summary>
	static float Angle(Transform t) { return MathF.Atan2(-t.up.x, t.up.y)*180/MathF.PI; }

	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True((expected-actual).magnitude<0.01f, expected+" != "+actual);
	}

	// Takes the coins of the wheel the King rides, jumps and leaves the wheel.
	string ScoreThirty() {
		// Every coin is named Coin, so each is entered by #id. The ids are collected before any
		// entry because CoinScript destroys a coin when the King enters it, which changes the
		// wheel's child list.
		Run("send GameManager PlayNewGame", "hit King Wheel");
		Transform wheel=King.parent;
		string[] coins=Enumerable.Range(0, wheel.childCount).Select(i => wheel.GetChild(i)).Where(c => c.gameObject.name=="Coin")
			.Select(c => "enter King "+Id(c)).ToArray();
		return Run(coins)+Run("tap 480 320", "exit King "+Id(wheel), "wait 0.3");
	}

	[Fact]
	public void MainMenuShowsTheHighScoreAndAsksForAnAdTwoSecondsLater() {
		// The value is set in memory before the rebuild, and the main menu is expected to show it.
		PlayerPrefs.SetInt("hiscore", 70);
		Start();
		Assert.Equal("70", Text("GameStartGui/Score"));
		// 1.9 s is 95 frames and still no ad; 0.2 s more makes 105 frames, and the ad is expected
		// by then.
		Assert.DoesNotContain("ad:", Run("wait 1.9"));
		Assert.Contains("interstitial ad", Run("wait 0.2"));
	}

	[Fact]
	public void PlayStartsANewGameOnAFreshFirstLevel() {
		// This is the copy Build made. PlayNewGame is expected to put a different, new copy under
		// GameRoot.
		GameObject sceneLevel=Game.prevLevel;
		Assert.Contains("plays once gameStart", Run("send GameManager PlayNewGame"));
		Assert.Null(Find("GameStartGui"));
		Assert.NotNull(Find("gameMenu"));
		Transform root=Find("GameRoot").transform;
		Assert.Equal(new[] { "King", "Level1(Clone)" }, Enumerable.Range(0, 2).Select(i => root.GetChild(i).gameObject.name));
		Assert.NotSame(sceneLevel, root.GetChild(1).gameObject);
		Assert.Equal("0", Text("HudScore"));
	}

	[Fact]
	public void TapJumpsFromTheWheelAndASecondTapJumpsAgainAtSixtyDegrees() {
		Run("send GameManager PlayNewGame", "hit King Wheel", "wait 0.5");
		Vector3 up=King.up;
		Assert.Contains("plays once jumpSound", Run("tap 480 320"));
		Assert.False(Body.isKinematic);
		// Near allows 0.01, so the velocity must be exactly as the tap's frame left it. One more
		// frame of gravity would add 9.81*0.02 = 0.196.
		Near(up*24, Body.velocity);
		Run("tap 480 320");
		// The second jump is 24 along 60 degrees: (24*cos 60, 24*sin 60) = (12, 20.78).
		Near(new Vector3(12, 24*MathF.Sin(MathF.PI/3), 0), Body.velocity);
	}

	[Fact]
	public void AWheelCatchesTheKingOnItsRimAndGivesHimItsForce() {
		Run("send GameManager PlayNewGame");
		Transform wheel=Find("Wheel").transform;
		wheel.GetComponent<WheelCatchScript>().force=600;
		Run("hit King Wheel", "wait 1");
		Assert.Same(wheel, King.parent);
		Assert.True(Body.isKinematic);
		// The contact is 1 from the wheel's centre because the wheel's scale is 2, and the King is
		// expected to stay on that rim.
		Assert.InRange((King.position-wheel.position).magnitude, 0.99f, 1.01f);
		Assert.InRange(Angle(King), -55f, -45f);
		Near(new Vector3(-8, -15, -10), Camera.main.transform.position);
		Run("tap 480 320");
		Assert.InRange(Body.velocity.magnitude, 11.99f, 12.01f);
	}

	[Fact]
	public void AWheelRootTurnsItsWheelClockwiseEachStepAndNotAtZero() {
		Run("send GameManager PlayNewGame");
		Transform wheel=Find("Wheel").transform;
		float before=Angle(wheel);
		Run("wait 1");
		// One second is 50 frames, and the turn is expected to be about -50 degrees, that is
		// clockwise. An increment of 0 must leave the angle exactly the same.
		Assert.InRange(Angle(wheel)-before, -50.5f, -49.5f);
		wheel.parent.GetComponent<WheelRotationScript>().wheelRotationIncrement=0;
		before=Angle(wheel);
		Run("wait 1");
		Assert.Equal(before, Angle(wheel));
	}

	[Fact]
	public void ACannonCatchesTheKingAnimatesAndFiresHimAlongItsBarrel() {
		// Pointing level1 at the cannon template makes the first level of the game a cannon level.
		Game.level1=Game.level2;
		Run("send GameManager PlayNewGame");
		Transform cannon=Find("Cannon").transform;
		Assert.Contains("plays once jumpSound", Run("enter King Cannon"));
		Assert.True(Body.isKinematic);
		Near(cannon.position, King.position);
		Assert.DoesNotContain("cannonSound", Run("wait 0.4"));
		// The 0.5 s clip ends at frame ceil(0.5/0.02 - 0.001) = 25. So it falls after "wait 0.4",
		// which is 20 frames, and within the 10 that follow.
		Assert.Contains("plays once cannonSound", Run("wait 0.2"));
		Assert.False(Body.isKinematic);
		Assert.True((Body.velocity.normalized-cannon.up).magnitude<0.05f);
		Assert.InRange(Body.velocity.magnitude, 98f, 101f);
	}

	[Fact]
	public void RidingTheNewestLevelsWheelAddsALevelAtItsStartPointAndKeepsThree() {
		Run("send GameManager PlayNewGame");
		Transform first=Newest;
		// Each hit lands on the wheel of the newest level. A new level is expected at that level's
		// start point.
		for(int i=0; i<3; i++) {
			Transform newest=Newest;
			Run("hit King "+Id(newest.FindChild("WheelRoot").GetChild(0)));
			Assert.NotSame(newest, Newest);
			Near(newest.FindChild("NextLevelStartPoint").position, Newest.position);
		}
		Assert.Equal(3, Find("GameRoot").transform.childCount);
		// After three additions GameRoot holds three children, and the first level has been taken
		// off it.
		Assert.Null(first.parent);
	}

	[Fact]
	public void TakingAllCoinsOfAWheelAndLeavingItPaysCombosAndPointsAndLeavingCoinsEndsTheStreak() {
		string said=ScoreThirty();
		// Splitting on a text found n times gives n + 1 pieces, hence the - 1.
		Assert.Equal(3, said.Split("plays once coinSound").Length-1);
		Assert.Equal("30", Text("HudScore"));
		Assert.Equal("3", Text("HudCombo"));
		Assert.Equal("+30", Text("ScoreIncrement"));
		TextMesh combo=Find("ComboIncrement").GetComponent<TextMesh>();
		Assert.Equal("3 COMBO", combo.text);
		// At 0.3 s the combo text is expected to be partly faded in. It should be fully shown one
		// second later and gone after 3.5 s more.
		Assert.InRange(combo.color.a, 0.01f, 0.5f);
		Run("wait 1");
		Assert.True(combo.color.a>=1);
		Run("wait 3.5");
		Assert.True(combo.color.a<=0);
		string wheel=Id(Newest.FindChild("WheelRoot").GetChild(0));
		// Landing on a wheel and leaving it without taking any coin is expected to reset the combo
		// and keep the score.
		Run("hit King "+wheel, "tap 480 320", "exit King "+wheel, "wait 0.3");
		Assert.Equal("0", Text("HudCombo"));
		Assert.Equal("30", Text("HudScore"));
	}

	[Fact]
	public void TheDeathZoneEndsTheGameWithTotalsAndOnlyAHigherTotalIsSaved() {
		ScoreThirty();
		Assert.Equal(Camera.main.transform.position.x, Find("DeathZone").transform.position.x);
		string said=Run("hit King DeathZone");
		Assert.Single(said.Split('\n'), line => line.Contains("interstitial ad"));
		// The all-score total is the score plus the combo bonus: 30 + 30 = 60.
		Assert.Equal(new[] { "30", "3", "30", "60" }, new[] { "TotalScore", "TotalCombo", "ComboBonus", "AllScoreTotal" }.Select(t => Text("GameOverMenu/"+t)));
		// Assigning the same path drops the cache, so GetInt reads what Save wrote to the file,
		// not the value held in memory.
		PlayerPrefs.path=PlayerPrefs.path;
		Assert.Equal(60, PlayerPrefs.GetInt("hiscore", 0));
		// The second game ends with a lower total, so the main menu should still show 60.
		Run("send GameManager RestartGame", "hit King DeathZone", "send GameManager MainMenu");
		Assert.Equal("60", Text("GameStartGui/Score"));
	}

	[Fact]
	public void EscapePausesAndResumesWithTheKingHiddenAndTheWheelsStopped() {
		Run("send GameManager PlayNewGame", "hit King Wheel", "key Escape");
		Transform wheel=Find("Wheel").transform;
		Assert.NotNull(Find("PauseMenu"));
		// Find skips inactive objects, so null here means the King is hidden. The wheel's angle
		// must not change over the 25 frames that follow.
		Assert.Null(Find("King"));
		float angle=Angle(wheel);
		Run("wait 0.5");
		Assert.Equal(angle, Angle(wheel));
		Run("key Escape", "wait 0.5");
		Assert.Null(Find("PauseMenu"));
		Assert.NotNull(Find("King"));
		Assert.NotEqual(angle, Angle(wheel));
	}

	[Fact]
	public void HelpOpensAndClosesInThePauseMenuAndOnTheMainScreen() {
		Run("send GameManager HelpShowMainScreen");
		Assert.NotNull(Find("HelpSpriteMainScreen"));
		Assert.Null(Find("Play"));
		Run("send GameManager HelpClose2");
		Assert.Null(Find("HelpSpriteMainScreen"));
		Assert.NotNull(Find("Play"));
		Run("send GameManager PlayNewGame", "send GameManager PauseGame", "send GameManager HelpShow");
		Assert.NotNull(Find("HelpSprite"));
		Assert.Null(Find("PauseMenu/Retry"));
		Run("key Escape");
		Assert.Null(Find("HelpSprite"));
		Assert.NotNull(Find("PauseMenu/Retry"));
	}

	[Fact]
	public void MainMenuComesBackFromPauseAndFromGameOver() {
		Run("send GameManager PlayNewGame", "hit King Wheel", "wait 1", "send GameManager PauseGame", "send GameManager MainMenu");
		Assert.NotNull(Find("GameStartGui"));
		Assert.Null(Find("gameMenu"));
		Assert.Null(Find("GameRoot"));
		// The camera is expected back where Build put it.
		Near(new Vector3(0, 0, -10), Camera.main.transform.position);
		Run("send GameManager PlayNewGame", "hit King DeathZone", "key Escape");
		Assert.NotNull(Find("GameStartGui"));
		Assert.Null(Find("GameOverMenu"));
	}

	[Fact]
	public void RetryStartsOverFromPauseAndFromGameOver() {
		ScoreThirty();
		Run("key Escape", "send GameManager RestartGame");
		Assert.Null(Find("PauseMenu"));
		Assert.InRange((King.position-new Vector3(0, 4, 0)).magnitude, 0f, 1f);
		Assert.Equal("0", Text("HudScore"));
		// A tap before he lands on the new first wheel is no jump, from the old wheel or none.
		Assert.DoesNotContain("Exception", Run("tap 480 320"));
		Assert.Same(Find("GameRoot").transform, King.parent);
		Run("hit King DeathZone", "send GameManager RestartGame");
		Assert.Null(Find("GameOverMenu"));
		Assert.NotNull(Find("King"));
		// After a retry from game over, GameRoot should hold the King and one fresh first level.
		Assert.Equal(2, Find("GameRoot").transform.childCount);
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksToQuit() {
		Run("key Escape");
		Assert.NotNull(Find("ConfirmationPanel"));
		Run("send GameManager hideConfirmationWindow");
		Assert.Null(Find("ConfirmationPanel"));
		Run("key Escape", "send GameManager onOkButtonClick");
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void MusicAndSoundTogglesAreSavedAgreeAndSilenceTheGame() {
		SoundManager sound=Camera.main.GetComponent<SoundManager>();
		Assert.Contains("stops bgMusic", Run("send Camera MusicOnOff"));
		Assert.False(sound.music1.GetComponent<tk2dUIToggleButton>().IsOn || sound.music2.GetComponent<tk2dUIToggleButton>().IsOn);
		Assert.Contains("plays bgMusic (loop)", Run("send Camera MusicOnOff"));
		Run("send Camera SoundOnOff");
		Assert.False(sound.sound1.GetComponent<tk2dUIToggleButton>().IsOn || sound.sound2.GetComponent<tk2dUIToggleButton>().IsOn);
		Assert.DoesNotContain("plays once", ScoreThirty());
		// The prefs are reread from the file and the scene is rebuilt, so both toggles show what
		// was saved: sound off, and music back on.
		PlayerPrefs.path=PlayerPrefs.path;
		Start();
		Assert.False(Find("Sound1").GetComponent<tk2dUIToggleButton>().IsOn);
		Assert.True(Find("Music1").GetComponent<tk2dUIToggleButton>().IsOn);
	}

	[Fact]
	public void TheCameraFollowsTheKingOffScreenAndTheSkyFollowsHim() {
		Run("send GameManager PlayNewGame", "hit King Wheel", "wait 1");
		Vector3 camera=Camera.main.transform.position;
		Run("tap 480 320", "wait 0.5");
		Assert.True(Camera.main.transform.position.y>camera.y+1);
		Assert.True(King.position.x>1);
		Assert.Equal(King.position.x, Find("Sky").transform.position.x);
	}

	[Fact]
	public void ASwingingWheelMovesOnXWithinItsRange() {
		Game.level1=Game.level3;
		Run("send GameManager PlayNewGame");
		Transform wheelRoot=Find("WheelRoot").transform;
		// 100 single-frame steps, two seconds in all, are expected to reach near both ends of the
		// swing's range of 3.
		float[] seen=Enumerable.Range(0, 100).Select(i => { Run("wait 0.02"); return wheelRoot.position.x; }).ToArray();
		Assert.InRange(seen.Min(), -3.001f, -2.5f);
		Assert.InRange(seen.Max(), 2.5f, 3.001f);
	}

	[Fact]
	public void TheFpsCounterShowsFramesASecond() {
		// Time.deltaTime is fixed at 0.02, and 1/0.02 = 50 matches the text expected after the
		// constructor's frame.
		Assert.Equal("50.00", Find("Fps").GetComponent<GUIText>().text);
	}
}
