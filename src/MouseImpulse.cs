/*
 * Moves the player with the stick in joy. The stick's direction, rotated -45° about Y, sets the
 * facing. Holding Space in the editor or on desktop, or touching the lower-left area on other
 * platforms, walks forward through the CharacterController with the steps sound and the walking
 * animation. The canMove message switches input on and off. stopMove ends play either as a death
 * (die sound, dead animation) or as a finish (mesh hidden, zombies stopped). After either,
 * LateUpdate eases the main camera's field of view toward 70.
 */
using UnityEngine;

public class MouseImpulse : MonoBehaviour {

	public AudioClip dieSound;
	public AudioClip stepsSound;
	private Vector3 destinationPosition; 
	private float destinationDistance;
	public float moveSpeed;
	private bool isDead = false;
	private bool _canMove = false;
	private bool victory = false;
	private bool dontwalk;
	private Animator anim;

	CharacterController cc;

	private GameObject rotateJoyStickObject;
	private joy rotateJoyStick;
	private bool joystick = true;
	private bool w;

	private float original_y;
	private Vector2 centerPosition;


	// Use this for initialization
	void Awake () {
		// The joy component on "P" supplies the stick vector read in Update. canMove and stopMove
		// show and hide this object.
		rotateJoyStickObject = GameObject.Find("P");
		rotateJoyStick = rotateJoyStickObject.GetComponent<joy>();
		if(!joystick){
			GameObject.Find("J").SetActive(false);
		}
	}

	void Start () {
		anim = GameObject.Find("basicLPguy").GetComponent<Animator>();
		_canMove = false;
		destinationPosition = transform.position;
		cc = gameObject.GetComponent<CharacterController>();
		audio.clip = stepsSound;
		original_y = transform.position.y;
	}
	
	void stopMove(bool finishedLevel){
		// A death only counts while alive and not finishing. In scene47, dying after dontWalk was
		// received loads End. The victory branch needs _canMove, so it runs at most once. The
		// stick is hidden in every case.
		if(!isDead && !finishedLevel){
			if(dontwalk && Application.loadedLevelName.Equals("scene47")){
				Application.LoadLevel("End");
			}
			audio.Stop();
			audio.clip = dieSound;
			audio.Play();
			isDead = true;
			anim.SetBool("dead",true);
		}else if(finishedLevel && _canMove){
			GameObject.FindGameObjectWithTag("PlayerMesh").SetActive(false);
			GameObject[] go = GameObject.FindGameObjectsWithTag("Zombie");
			foreach(GameObject z in go){
				z.SendMessage("stopMove");
			}
			_canMove = false;
			victory = true;
		}
		rotateJoyStickObject.SetActive(false);
	}

	void canMove(bool cm){
		_canMove = cm;
		rotateJoyStickObject.SetActive(cm);
	}

	void dontWalk(){
		dontwalk = true;
	}

	void Update () {
		if(!isDead && _canMove){
			Vector2 pos = rotateJoyStick.position;
			Vector3 pos2 = transform.position;
			// The stick turns the player once either axis exceeds the 0.03 dead zone, so input
			// straight along one axis turns it too.
			if(Mathf.Abs(pos.x)>0.03f || Mathf.Abs(pos.y)>0.03f){
				destinationPosition = new Vector3(pos.x, 0, pos.y);
				// A -45° Y rotation maps stick up (0,1) to the world direction (-0.71, 0, 0.71).
				destinationPosition = Quaternion.Euler(0, -45, 0) * destinationPosition;
				// The pos2 terms cancel, so the facing is just the rotated stick direction.
				Quaternion targetRotation = Quaternion.LookRotation((pos2 + destinationPosition) - pos2);
				
				transform.rotation = targetRotation;
			}

			if(Application.isEditor || 
			   Application.platform == RuntimePlatform.LinuxPlayer  || 
			   Application.platform == RuntimePlatform.WindowsPlayer  || 
			   Application.platform == RuntimePlatform.OSXPlayer
			   ){
				if(Input.GetKey(KeyCode.Space)){
					// y is reset to original_y before each move so the player stays at its
					// starting height.
					transform.position = new Vector3(pos2.x, original_y, pos2.z);
					
						cc.Move(transform.forward * moveSpeed * Time.deltaTime);
						if(!audio.isPlaying){
							audio.Play();	
						}
						anim.SetBool("walking", true);
				}else{
					if(audio.isPlaying){
						audio.Stop();
					}
					anim.SetBool("walking", false);					
				}
			}else{
				w=false;
				// Any live touch in the left half of the screen and the lower 80% of its height
				// counts as walking.
				for(int i=0; i<Input.touchCount; i++) {
					if(Input.GetTouch(i).phase != TouchPhase.Ended && Input.GetTouch(i).phase != TouchPhase.Canceled){
						if(Input.GetTouch(i).position.x/Screen.width <= 0.5f){
							if(Input.GetTouch(i).position.y/Screen.height <= 0.8f){
								w = true; break;
							}
						}
					}
				}
				if(w){
					transform.position = new Vector3(pos2.x, original_y, pos2.z);
					
					cc.Move(transform.forward * moveSpeed * Time.deltaTime);
					// The walking flag changes only when the steps sound starts or stops, so the
					// animation follows the audio state.
					if(!audio.isPlaying){
						audio.Play();
						anim.SetBool("walking", true);
					}
				}else{
					if(audio.isPlaying){
						audio.Stop();
						anim.SetBool("walking", false);
					}
				}
			}

		}
	}
	void LateUpdate(){
		if(isDead || victory){
			// t = dt²(3 − 2dt); at 60 fps (dt ≈ 0.0167) t ≈ 0.00083 per frame, which makes the
			// zoom very slow.
			float t = Time.deltaTime*Time.deltaTime*(3.0f - 2.0f*Time.deltaTime);
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView,70f, t);
		}
	}
}
