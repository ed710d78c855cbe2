// Plays the host's part: builds a level scene with the objects the scripts look up, then feeds the
// engine stand-in the commands read from standard input, one a line (see the README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program {
	/// <summary>
	/// Runs before Main or the first Do call, so Engine.Load finds Build installed even when tests
	/// call Do without Main.
	/// </summary>
	static Program() {
		Engine.buildScene = Build;
	}

	public static void Main() {
		Console.OutputEncoding = Encoding.UTF8;
		// Makes Show's Time.time:F2 and int.Parse use the invariant culture, so the output reads
		// the same on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var input = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8);
		string line;
		// Each line runs on its own: an exception, such as the IndexOutOfRangeException from
		// "wait" without a number, is printed and the next line is read.
		while ((line = input.ReadLine()) != null) {
			try {
				Do(line);
			} catch (Exception e) {
				Console.WriteLine("can't run \"" + line + "\": " + e.Message);
			}
		}
	}

	/// <summary>Builds the scene of that name: a small level for any "sceneN", nothing for the others.</summary>
	public static void Build(string name) {
		// Engine.Load has already emptied the scene and calls this for every name, including ones
		// that scripts load such as "Menu" or "End"; a name not starting with "scene" stays empty.
		Console.WriteLine("loaded " + name);
		if (!name.StartsWith("scene")) return;

		// Scripts and Show find these objects by exact name or tag, and only while they are
		// active.
		var player = new GameObject("Player");
		player.transform.position = new Vector3(0, 1, 0);
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		var walker = player.AddComponent<MouseImpulse>();
		walker.moveSpeed = 3f;
		walker.dieSound = new AudioClip();
		walker.stepsSound = new AudioClip();
		new GameObject("basicLPguy").AddComponent<Animator>();
		new GameObject("PlayerMesh").tag = "PlayerMesh";
		new GameObject("P").AddComponent<joy>();
		new GameObject("C");

		// CharacterController.Move sends OnTriggerEnter to the Gate's behaviours, FinishLevel
		// among them, once the player comes within 1 unit of (-3, 1, 3), about 4.24 units from the
		// start.
		var gate = new GameObject("Gate");
		gate.transform.position = new Vector3(-3, 1, 3);
		var finish = gate.AddComponent<FinishLevel>();
		finish.skin = new GUISkin();
		finish.skin2 = new GUISkin();
		var trigger = gate.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1f;
		gate.AddComponent<AudioSource>();
		new GameObject("merda").AddComponent<AudioSource>();
		new GameObject("GateParticles").AddComponent<ParticleSystem>();
		new GameObject("finishText").AddComponent<GUIText>();

		var camera = new GameObject("Main Camera");
		// Camera.main looks this tag up; without it, Camera.main would call GetComponent on null.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<FollowPlayerFromAir>();
		foreach (var corner in new[] { new Vector3(-8, 0, -8), new Vector3(12, 0, -8), new Vector3(-8, 0, 12), new Vector3(12, 0, 12) }) {
			var wall = new GameObject("Wall");
			wall.tag = "Wall";
			wall.transform.position = corner;
		}

		var lamp = new GameObject("Light");
		var fluctuate = lamp.AddComponent<LinghIntensityFluctuate>();
		fluctuate.l = lamp.AddComponent<Light>();
		fluctuate.amplitut = 0.3f;
		fluctuate.mig = 1f;
		var box = new GameObject("Box");
		box.transform.position = new Vector3(5, 0.5f, -5);
		box.AddComponent<MoveTest>();
	}

	/// <summary>Runs one command line.</summary>
	public static void Do(string line) {
		// Extra spaces are dropped, and rest rejoins the words after the command, so "click NEXT
		// LEVEL" gives "NEXT LEVEL"; a blank line falls into case null.
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = string.Join(" ", w.Skip(1));
		switch (w.FirstOrDefault()) {
		case "screen":
			Screen.width = int.Parse(w[1]);
			Screen.height = int.Parse(w[2]);
			break;
		case "touchscreen":
			Application.isEditor = false;
			Application.platform = RuntimePlatform.Android;
			break;
		case "load":
			Engine.Load(rest);
			break;
		case "wait":
			// Rounds to whole 0.02 s frames: "wait 2.2" runs 110 frames, and "wait 0.01" gives
			// 0.5, which Math.Round takes to 0. Frames still run while timeScale is 0, but time
			// doesn't advance.
			for (int i = (int)Math.Round(F(w[1]) / 0.02f); i > 0; i--) Engine.Frame(0.02f);
			break;
		case "key":
			var key = Enum.Parse<KeyCode>(w[1]);
			if (w[2] == "down") Input.keys.Add(key); else Input.keys.Remove(key);
			break;
		case "mouse":
			// "mouse up" releases the button and sets mouseUp, which Engine.Frame clears after one
			// frame; any other first word is read as x, and a release keeps the last position.
			Input.mouseHeld = w[1] != "up";
			Input.mouseUp = !Input.mouseHeld;
			if (Input.mouseHeld) Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
			break;
		case "touch":
			int id = int.Parse(w[1]);
			// A new finger id starts as Began and a known one becomes Moved; Engine.Frame later
			// drops Ended touches and makes the rest Stationary. "up" for an id that isn't held
			// leaves touch null, and the line throws.
			var touch = Input.touches.Find(t => t.fingerId == id);
			if (w[2] == "up") {
				touch.phase = TouchPhase.Ended;
			} else {
				if (touch == null) Input.touches.Add(touch = new Touch { fingerId = id, phase = TouchPhase.Began });
				else touch.phase = TouchPhase.Moved;
				touch.position = new Vector2 { x = F(w[2]), y = F(w[3]) };
			}
			break;
		case "click":
			// Only a label drawn in the last OnGUI can be clicked; in the one frame run here
			// GUI.Button returns true for it, and a load it asks for happens at the end of that
			// frame.
			if (!GUI.drawn.Any(b => b.text == rest)) {
				Console.WriteLine("no button " + rest);
				break;
			}
			GUI.click = rest;
			Engine.Frame(0.02f);
			break;
		case "send":
			// Only an active object is found; each of its MonoBehaviours then gets the call
			// without an argument.
			var target = GameObject.Find(w[1]);
			if (target == null) Console.WriteLine("no object " + w[1]);
			else target.SendMessage(w[2]);
			break;
		case "show":
			Show();
			break;
		case null:
			break;
		default:
			Console.WriteLine("not a command: " + line);
			break;
		}
	}

	static float F(string number) => float.Parse(number, CultureInfo.InvariantCulture);

	/// <summary>The direction the transform faces, in degrees about Y from +z, to a tenth.</summary>
	public static float Yaw(Transform t) => MathF.Round(MathF.Atan2(t.forward.x, t.forward.z) * 180f / MathF.PI, 1);

	/// <summary>
	/// After a scene without a Player, such as "Menu", only the first line is printed.
	/// </summary>
	static void Show() {
		string level = Application.loadedLevelName;
		Console.WriteLine($"level {level}  time {Time.time:F2}  timeScale {Time.timeScale}");
		var player = GameObject.Find("Player");
		if (player == null) return;
		var anim = GameObject.Find("basicLPguy").GetComponent<Animator>();
		Console.WriteLine($"player {player.transform.position} yaw {Yaw(player.transform)} walking {anim.GetBool("walking")} dead {anim.GetBool("dead")}");
		var pad = GameObject.Find("P");
		Console.WriteLine(pad == null ? "joystick hidden" : $"joy {pad.GetComponent<joy>().position} knob {GameObject.Find("C").transform.localPosition}");
		Console.WriteLine($"camera {Camera.main.transform.position} fieldOfView {Camera.main.fieldOfView}");
		Console.WriteLine($"ambient {RenderSettings.ambientLight}  light {GameObject.Find("Light").GetComponent<Light>().intensity}");
		var box = GameObject.Find("Box").transform;
		Console.WriteLine($"box {box.position} yaw {Yaw(box)}");
		var text = GameObject.Find("finishText");
		if (text != null) Console.WriteLine("finishText:\n  " + text.guiText.text?.Replace("\n", "\n  "));
		foreach (var b in GUI.drawn) Console.WriteLine($"button {b.text} {b.rect}");
		// Records are keyed as key plus level name, such as "finishedscene1". Floats are read with
		// GetFloat because GetInt on a stored float gives 0.
		foreach (string key in new[] { "finished", "chest" }.Where(k => PlayerPrefs.HasKey(k + level))) Console.WriteLine($"{key}{level} {PlayerPrefs.GetInt(key + level)}");
		foreach (string key in new[] { "time", "timechest" }.Where(k => PlayerPrefs.HasKey(k + level))) Console.WriteLine($"{key}{level} {PlayerPrefs.GetFloat(key + level)}");
		Console.WriteLine("number_of_chests " + PlayerPrefs.GetInt("number_of_chests"));
	}
}
