/*
 * Drives the example's commands through Program.Do against the static engine classes, one test at
 * a time, and checks the state the level scripts leave behind: positions, yaws, animator flags,
 * the finish text, drawn buttons and saved records. xUnit makes a new instance for each test, and
 * its constructor resets the shared statics. Time.time is never reset and keeps growing across
 * tests, so the checks read it back or compare differences.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads levels through the example's scene and drives them with its commands.</summary>
public class Tests {
	/// <summary>
	/// The player's start, as Program.Build places it.
	/// </summary>
	static readonly Vector3 Spawn = new Vector3(0, 1, 0);
	// After the intro, the stick pushed straight up walks the player into the gate.
	static readonly string[] WalkToGate = { "wait 2.2", "mouse 896 400", "key Space down", "wait 1.5", "key Space up" };

	public Tests() {
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Input.keys.Clear();
		Input.mouseHeld = false;
		Input.touches.Clear();
		Screen.width = 1024;
		Screen.height = 768;
		Application.isEditor = true;
		Application.platform = RuntimePlatform.LinuxEditor;
	}

	/// <summary>
	/// Calls Do directly, so a command that throws fails the test, while messages such as "no
	/// button" are only printed.
	/// </summary>
	static void Play(params string[] lines) {
		foreach (string line in lines) Program.Do(line);
	}

	/// <summary>
	/// Each helper looks its object up again by name; once the object is inactive, Find returns
	/// null and the helper throws.
	/// </summary>
	static Vector3 PlayerAt => GameObject.Find("Player").transform.position;
	static Animator PlayerAnimator => GameObject.Find("basicLPguy").GetComponent<Animator>();
	static string FinishText => GameObject.Find("finishText").guiText.text;
	static bool Drawn(string label) => GUI.drawn.Any(b => b.text == label);

	static float Yaw(string name) => Program.Yaw(GameObject.Find(name).transform);
	static Vector2 Stick => GameObject.Find("P").GetComponent<joy>().position;

	[Fact]
	public void IntroNamesTheLevelWaitsThenHidesTheText() {
		Play("load scene5", "wait 0.02");
		// scene5 is the seventh entry of AllLevels.levels, hence 7/30.
		Assert.Equal("Level 7/30\nHorde", FinishText);
		Assert.Equal(new Vector3(8, 9, -4), GameObject.Find("Main Camera").transform.position);
		// Space held for 2 s leaves the player at Spawn and 0.2 s more moves it, so walking starts
		// between 2 and 2.2 s after the load.
		Play("key Space down", "wait 2");
		Assert.Equal(Spawn, PlayerAt);
		Play("wait 0.2", "key Space up");
		Assert.NotEqual(Spawn, PlayerAt);
		Play("wait 6");
		Assert.Null(GameObject.Find("finishText"));
		Assert.True(Drawn("¡!"));
	}

	[Fact]
	public void MouseSteersAndSpaceWalks() {
		Play("load scene1", "wait 2.2", "mouse 896 400", "wait 0.04");
		// A mouse held at (896, 400) on the 1024×768 screen turns the player to -45°; at (1000,
		// 153.6) it turns to 45°.
		Assert.Equal(-45, Yaw("Player"));
		Play("mouse 1000 153.6", "wait 0.04");
		Assert.Equal(45, Yaw("Player"));
		Play("key Space down", "wait 0.5");
		var audio = GameObject.Find("Player").GetComponent<AudioSource>();
		// At yaw 45 the walk raises x and z together, so they stay equal.
		Assert.True(PlayerAt.x > 1 && Math.Abs(PlayerAt.x - PlayerAt.z) < 0.01f);
		Assert.True(PlayerAnimator.GetBool("walking"));
		Assert.True(audio.isPlaying);
		Assert.Same(GameObject.Find("Player").GetComponent<MouseImpulse>().stepsSound, audio.clip);
		Play("key Space up", "wait 0.02");
		Assert.False(PlayerAnimator.GetBool("walking"));
		Assert.False(audio.isPlaying);
		Play("mouse up", "wait 0.04");
		Assert.Equal(Vector2.zero, Stick);
		Assert.Equal(45, Yaw("Player"));
	}

	[Fact]
	public void TouchesSteerOnTheRightAndWalkOnTheLeftBelowTheTopStrip() {
		Play("touchscreen", "load scene1", "wait 2.2", "touch 1 896 400", "wait 0.04");
		Assert.Equal(-45, Yaw("Player"));
		// A left-side touch at y 700 leaves the player at Spawn, while one at y 300 walks it
		// forward.
		Play("touch 2 200 700", "wait 0.5");
		Assert.Equal(Spawn, PlayerAt);
		Play("touch 2 up", "touch 3 200 300", "wait 0.5");
		Assert.True(PlayerAt.z > 1);
		Assert.True(PlayerAnimator.GetBool("walking"));
		Play("touch 1 up", "wait 0.04");
		Assert.Equal(Vector2.zero, Stick);
	}

	[Fact]
	public void PauseFreezesTimeAndThePlayerUntilPlay() {
		Play("load scene1", "wait 8.1", "click ¡!", "key Space down", "wait 1");
		float frozen = Time.time;
		Play("wait 1");
		// While paused, Time.time stays put and the held Space moves nobody.
		Assert.Equal(frozen, Time.time);
		Assert.Equal(Spawn, PlayerAt);
		Play("click PLAY", "wait 0.5", "key Space up");
		Assert.True(Time.time > frozen);
		Assert.NotEqual(Spawn, PlayerAt);
		Play("click ¡!", "wait 0.02", "click MENU");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void WalkingIntoTheGateSavesTheRecordsAndLeadsOn() {
		Play("load scene1");
		// WalkToGate turns the player to yaw -45, which points along (-x, +z), straight at the
		// Gate at (-3, 1, 3), and Space then walks it into the trigger.
		Play(WalkToGate);
		Assert.Equal(1, PlayerPrefs.GetInt("finishedscene1"));
		Assert.InRange(PlayerPrefs.GetFloat("timescene1"), 3f, 3.5f);
		Assert.StartsWith("Level 1/30\n--------------\n03 secs\n\nYou didn't pick up the Chest", FinishText);
		Assert.Contains("-+- Best time -+-\n03 secs", FinishText);
		Play("click NEXT LEVEL");
		// scene3 follows scene1 in AllLevels.levels, and scene47, its last entry, leads to "End".
		Assert.Equal("scene3", Application.loadedLevelName);
		Play("load scene47");
		Play(WalkToGate);
		Play("click NEXT LEVEL");
		Assert.Equal("End", Application.loadedLevelName);
	}

	[Fact]
	public void ChestsAreCountedOncePerLevelAndOpenTheChestLevels() {
		for (int run = 0; run < 2; run++) {
			Play("load scene1", "send Gate chestPicked");
			Play(WalkToGate);
		}
		// Two chest runs on scene1 still count only one chest.
		Assert.Equal(1, PlayerPrefs.GetInt("chestscene1"));
		Assert.Equal(PlayerPrefs.GetFloat("timescene1"), PlayerPrefs.GetFloat("timechestscene1"));
		Assert.Equal(1, PlayerPrefs.GetInt("number_of_chests"));
		Assert.Contains("YEAH, you picked up the chest", FinishText);
		Play("load scene29");
		Play(WalkToGate);
		Assert.False(Drawn("NEXT LEVEL"));
		Assert.Contains("you need more chests to continue", FinishText);
		// 12 chests are enough to open scene29 in this test.
		PlayerPrefs.SetInt("number_of_chests", 12);
		Play("load scene29");
		Play(WalkToGate);
		Assert.True(Drawn("NEXT LEVEL"));
	}

	[Fact]
	public void DeathStopsThePlayerAndOffersToPlayAgain() {
		Play("load scene1", "wait 0.1", "send Gate die", "wait 1");
		Assert.True(PlayerAnimator.GetBool("dead"));
		// After death "P" is no longer found, and the ambient red exceeds green by more than 0.1.
		Assert.Null(GameObject.Find("P"));
		Assert.True(RenderSettings.ambientLight.r > RenderSettings.ambientLight.g + 0.1f);
		Play("click PLAY AGAIN");
		Assert.Equal("scene1", Application.loadedLevelName);
		// PLAY AGAIN rebuilds scene1 through Build, so the animator starts with no flags set.
		Assert.False(PlayerAnimator.GetBool("dead"));
		Play("load scene15", "wait 0.1", "send Gate die", "wait 0.02");
		Assert.Contains("Remember...", FinishText);
		Play("load scene47", "wait 0.1", "send Player dontWalk", "send Gate die", "wait 0.02");
		Assert.Equal("End", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(500, 22, 1)]
	[InlineData(1024, 32, 1)]
	[InlineData(1600, 60, 2)]
	public void ButtonsGrowWithTheScreenWidth(int width, int fontSize, int ratio) {
		Play($"screen {width} 768", "load scene1", "wait 0.1", "send Gate die", "wait 0.02");
		Assert.Equal(fontSize, GameObject.Find("Gate").GetComponent<FinishLevel>().skin.button.fontSize);
		// With a width of 1600 and ratio 2 the rect is (1368, 8, 224, 128); with 1024 it is (908,
		// 4, 112, 64).
		Assert.Equal(new Rect(width - 116 * ratio, 4 * ratio, 112 * ratio, 64 * ratio), GUI.drawn.First(b => b.text == "PLAY AGAIN").rect);
	}

	[Fact]
	public void ArrowKeysMoveAndTurnTheBox() {
		Play("load scene1", "key UpArrow down", "wait 1", "key UpArrow up");
		// One second of UpArrow moves the box from z -5 to -1, a distance of 4 units.
		Assert.Equal(-1f, GameObject.Find("Box").transform.position.z, 2);
		Play("key RightArrow down", "wait 1", "key RightArrow up", "key LeftArrow down", "wait 0.4", "key LeftArrow up");
		// 1 s right and then 0.4 s left leaves 0.6 s of net turning, giving 30° if both keys turn
		// at the same rate.
		Assert.Equal(30, Yaw("Box"));
		Play("key DownArrow down", "wait 1", "key DownArrow up");
		// x falls by 2, which is 4 × sin 30°, the x part of a 4-unit move backwards along the 30°
		// heading.
		Assert.Equal(3f, GameObject.Find("Box").transform.position.x, 2);
	}

	[Fact]
	public void LightFollowsItsSine() {
		Play("load scene1", "wait 1");
		// The expected value reads Time.time back, because it isn't reset between tests.
		Assert.Equal(1f + 0.3f * MathF.Sin(Time.time), GameObject.Find("Light").GetComponent<Light>().intensity, 4);
	}

	[Fact]
	public void ASlowerFinishKeepsTheBestTimeAndNoChestTimeReadsNA() {
		PlayerPrefs.SetFloat("timescene1", 1f);
		Play("load scene1");
		Play(WalkToGate);
		// The seeded best time of 1 s beats this run of over 3 s, so it is kept; with no chest
		// record the text reads N/A.
		Assert.Equal(1f, PlayerPrefs.GetFloat("timescene1"));
		Assert.EndsWith("-+- Best time -+-\n01 secs\n-+- Best chest time -+-\nN/A", FinishText);
	}
}
