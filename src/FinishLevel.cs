/*
 * Runs a level's exit gate and its on-screen GUI. Awake reads the saved best times and chest count
 * from PlayerPrefs, and Start shows a level label that hides again between seconds 7 and 8. While
 * the level is being played, a button opens a pause menu. When the player enters the trigger, the
 * level's completion, best time and chest data are saved and results are shown with next-level and
 * menu buttons. The die method instead shows replay and menu buttons, and Update tints the ambient
 * light red. The flags won, died and pause choose what OnGUI draws, and the player object is
 * driven through the canMove and stopMove messages.
 */
using UnityEngine;

public class FinishLevel : MonoBehaviour {
	public GUISkin skin;
	public GUISkin skin2;
	private bool died;
	private bool won;
	private bool pause;
	private GameObject merda;
	private GameObject gateparticles;
	private int fraction;
	private float starttime;
	private float timecount;
	private string timeString;
	private string timeString_best;
	private string timeStringc;
	private string timeString_bestc;
	private bool gotChest;
	private string chestString = "You didn't pick up the Chest";
	public GameObject p;
	/// <summary>
	/// Starts at float.MaxValue so that the first finish time is always lower and gets saved.
	/// </summary>
	private float bestTime = float.MaxValue;
	private float bestChestTime = float.MaxValue;
	private int currentLevelNumber;
	private GameObject finishText;
	private GUIStyle g = new GUIStyle();
	private int ratio = 1;
	private float ratioforpause = 1f;
	private int number_of_chests;
	private string pause_text;

	private bool pre1;
	private bool pre2;
	private bool isEnd;

	string levelString;

	void chestPicked(){
		gotChest = true;
	}

	void Awake(){
		// Screens under 600 px wide get size-22 buttons and screens 1600 px or wider get size 60.
		// Wide screens also get doubled button rects (ratio 2) and a pause button scaled by 1.5.
		// Every other width gets size 32.
		if(Screen.width < 600){
			skin.button.fontSize = 22;
		}else if(Screen.width >= 1600){
			ratio = 2;
			ratioforpause = 1.5f;
			skin.button.fontSize = 60;
		}else{
			skin.button.fontSize = 32;
		}

		if(Application.loadedLevelName.Equals("scene47")){
			isEnd = true;
		}

		// These two scenes are gated by chests: scene29 needs 12 and scene23 needs 25 before NEXT
		// LEVEL is offered.
		pre1 = Application.loadedLevelName.Equals("scene29");
		pre2 = Application.loadedLevelName.Equals("scene23");

		p = GameObject.Find("Player");
		if(PlayerPrefs.HasKey("time"+Application.loadedLevelName)){
			bestTime = PlayerPrefs.GetFloat("time"+Application.loadedLevelName);
		}
		if(PlayerPrefs.HasKey("timechest"+Application.loadedLevelName)){
			bestChestTime = PlayerPrefs.GetFloat("timechest"+Application.loadedLevelName);
		}else{
			// -1 marks that no chest time has been saved for this scene. doAllSaveStuff then
			// counts the next chest as new and shows N/A.
			bestChestTime = -1;
		}

		number_of_chests = PlayerPrefs.GetInt("number_of_chests");

		g.alignment = TextAnchor.MiddleRight;
		finishText = GameObject.Find("finishText");
		merda = GameObject.Find("merda");
		gateparticles = GameObject.Find("GateParticles");
	}

	void Start () {
		starttime = Time.time;

		//find level number in ALL LEVELS ARRAY

		for(int i = 0 ; i < AllLevels.levels.Length ; i++){
			// The level number is the one-based position of the loaded scene's number in
			// AllLevels.levels. If levels[4] held 23 and scene23 were loaded, currentLevelNumber
			// would be 5 and the label would read Level 5/30.
			if(Application.loadedLevelName.Equals("scene"+AllLevels.levels[i])){
				currentLevelNumber = i+1;
			}
		}

		levelString = "Level "+currentLevelNumber+"/30";

		// currentLevelNumber-1 turns the position back into the scene number, which selects an
		// extra subtitle line for a few scenes.
		if(AllLevels.levels[currentLevelNumber-1] == 32 || AllLevels.levels[currentLevelNumber-1] == 40 || AllLevels.levels[currentLevelNumber-1] == 5){
			levelString += "\nHorde";
		}else if(AllLevels.levels[currentLevelNumber-1] == 46){
			levelString += "\nentrance";
		}else if(AllLevels.levels[currentLevelNumber-1] == 47){
			levelString += "\nescape";
		}else if(AllLevels.levels[currentLevelNumber-1] == 23){
			levelString += "\nnightmare";
		}

		finishText.guiText.text = levelString;

		pause_text = "Level "+currentLevelNumber+"/30\n--------------\n\n\nwalk through the exit door\n\nand remember...\n\n"+
					 "- zombies walk to the last place\nthey saw you\n\n"+
					 "- only the bravest\npick up the chest";
	}



	void Update () {
		if(died){
			// Each frame the ambient light moves a fraction 0.5*deltaTime of the way toward red,
			// so it approaches red gradually rather than jumping.
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight,Color.red, 0.5f*Time.deltaTime);
		}
	}

	void OnGUI() {
		if(!won && !died){
			if(!pause){
				// The pause button only appears once finishText is hidden. Setting timeScale to 0
				// freezes scaled time and the timer as well as the player.
				if(!finishText.activeSelf){
					GUI.skin = skin2;
					if (GUI.Button(new Rect(0, 0, 60*ratioforpause, 40*ratioforpause), "¡!")){
						pause = true;
						p.SendMessage("canMove",false);
						Time.timeScale = 0;
					}
				}
			}else{
				GUI.skin = skin;
				finishText.guiText.text = pause_text;
				finishText.SetActive(true);
				// timeScale is global and stays at 0 across scene loads, so both exits from the
				// pause menu set it back to 1.
				if (GUI.Button(new Rect(Screen.width-(116*ratio), 4*ratio, 112*ratio, 64*ratio), "MENU")){
					Time.timeScale = 1;
					Application.LoadLevel("Menu");
				}
				if (GUI.Button(new Rect(4*ratio, 4*ratio, 112*ratio, 64*ratio), "PLAY")){
					pause = false;
					p.SendMessage("canMove",true);
					finishText.SetActive(false);
					Time.timeScale = 1;
				}
			}
		}
		if(won){
			GUI.skin = skin;
			if(pre1){
				if(number_of_chests>=12){
					// The last entry in AllLevels.levels leads to End. Otherwise
					// levels[currentLevelNumber] is the next entry, because currentLevelNumber is
					// one-based.
					if (GUI.Button(new Rect(Screen.width-(116*ratio), 4*ratio, 112*ratio, 64*ratio), "NEXT LEVEL")){
						if(Application.loadedLevelName.Equals("scene"+AllLevels.levels[AllLevels.levels.Length-1])){
							Application.LoadLevel("End");
						}else{
							Application.LoadLevel("scene"+AllLevels.levels[currentLevelNumber]);
						}
					}
				}
			}else if(pre2){
				if(number_of_chests>=25){
					if (GUI.Button(new Rect(Screen.width-(116*ratio), 4*ratio, 112*ratio, 64*ratio), "NEXT LEVEL")){
						if(Application.loadedLevelName.Equals("scene"+AllLevels.levels[AllLevels.levels.Length-1])){
							Application.LoadLevel("End");
						}else{
							Application.LoadLevel("scene"+AllLevels.levels[currentLevelNumber]);
						}
					}
				}
			}else{
				if (GUI.Button(new Rect(Screen.width-(116*ratio), 4*ratio, 112*ratio, 64*ratio), "NEXT LEVEL")){
					if(Application.loadedLevelName.Equals("scene"+AllLevels.levels[AllLevels.levels.Length-1])){
						Application.LoadLevel("End");
					}else{
						Application.LoadLevel("scene"+AllLevels.levels[currentLevelNumber]);
					}
				}
			}

			if (GUI.Button(new Rect(4*ratio, 4*ratio, 112*ratio, 64*ratio), "MENU")){
				Application.LoadLevel("Menu");
			}
		}
		else if(died && !isEnd || died && !gotChest && isEnd){
			GUI.skin = skin;
			if (GUI.Button(new Rect(Screen.width-(116*ratio), 4*ratio, 112*ratio, 64*ratio), "PLAY AGAIN")){
				Application.LoadLevel(Application.loadedLevel);
			}
			if (GUI.Button(new Rect(4*ratio, 4*ratio, 112*ratio, 64*ratio), "MENU")){
				Application.LoadLevel("Menu");
			}
			if(	Application.loadedLevelName.Equals("scene15") ||
				Application.loadedLevelName.Equals("scene3") ||
				Application.loadedLevelName.Equals("scene37")){
				finishText.guiText.text = "Level "+currentLevelNumber+"/30\n--------------\n\nRemember...\n\nZombies walk to the last place\nthey saw you.";
				finishText.SetActive(true);
			}
		}else if(!pause && Time.time > starttime+7f && Time.time < starttime+8f){
			GUI.skin = skin;
			finishText.SetActive(false);
		}
	}

	private void doAllSaveStuff(){
		PlayerPrefs.SetInt("finished"+Application.loadedLevelName,1);
		// Time.time is scaled time, so seconds spent paused at timeScale 0 do not count toward
		// timecount.
		timecount = Time.time - starttime;
		if(timecount<bestTime){
			bestTime = timecount;
			PlayerPrefs.SetFloat("time"+Application.loadedLevelName, bestTime);
		}
		if(gotChest){
			PlayerPrefs.SetInt("chest"+Application.loadedLevelName,1);
			// A chest time is written when it is faster than the saved one or when none is saved
			// (-1 or 0). number_of_chests grows only in the second case, so each scene adds to it
			// once.
			if(timecount<bestChestTime || bestChestTime==-1 || bestChestTime==0){
				if(bestChestTime==-1 || bestChestTime==0){
					number_of_chests++;
					PlayerPrefs.SetInt("number_of_chests",number_of_chests);
				}
				bestChestTime = timecount;
				PlayerPrefs.SetFloat("timechest"+Application.loadedLevelName, bestChestTime);
			}
			chestString = "YEAH, you picked up the chest";
		}
		PlayerPrefs.Save();

		// TimeSpan splits the seconds into parts: 75.4 s gives "1 min 15 secs" and 9.2 s gives "09
		// secs".
		var t1 = System.TimeSpan.FromSeconds(timecount);
		if(t1.Minutes>0){
			timeString = string.Format( "{0:D1} min {1:D2} secs", t1.Minutes, t1.Seconds);
		}else{
			timeString = string.Format( "{0:D2} secs", t1.Seconds);
		}

		var t2 = System.TimeSpan.FromSeconds(bestTime);
		if(t2.Minutes>0){
			timeString_best = string.Format( "{0:D1} min {1:D2} secs", t2.Minutes, t2.Seconds);
		}else{
			timeString_best = string.Format( "{0:D2} secs", t2.Seconds);
		}

		if(bestChestTime==-1){
			timeString_bestc = "N/A";
		}else{
			var t3 = System.TimeSpan.FromSeconds(bestChestTime);
			if(t3.Minutes>0){
				timeString_bestc = string.Format( "{0:D1} min {1:D2} secs", t3.Minutes, t3.Seconds);
			}else{
				timeString_bestc = string.Format( "{0:D2} secs", t3.Seconds);
			}
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.name == "Player"){
			won = true;
			// Passing won (true) tells the player this stop is a level finish, not a death.
			other.SendMessage("stopMove", won);
			gameObject.audio.Play();
			merda.audio.Play();
			gateparticles.particleSystem.Play();
			doAllSaveStuff();

			// The chest message is kept unless the chest count is still too low for scene29 or
			// scene23. In that case it is replaced, even after a chest was just picked up.
			if(!(Application.loadedLevelName.Equals("scene29") && number_of_chests<12) && !(Application.loadedLevelName.Equals("scene23") && number_of_chests<25)){
				//nothing
			}else{
				chestString = "you need more chests to continue";
			}

			finishText.guiText.text = "Level "+currentLevelNumber+"/30\n--------------\n"+timeString+"\n\n"+chestString+"\n\n\n\n\n\n\n\n"+
				"-+- Best time -+-\n"+timeString_best+
				"\n-+- Best chest time -+-\n"+timeString_bestc;
			finishText.SetActive(true);
		}
	}

	private void die(){

		// The died flag makes this run once. stopMove receives won, so a death after reaching the
		// gate is handled as a finish.
		if(!died){
			p.SendMessage("stopMove", won);
			died = true;
			if(!Application.loadedLevelName.Equals("scene47")){
				finishText.guiText.text = "Level "+currentLevelNumber+"/30";
				finishText.SetActive(true);
			}
		}
	}
}
