/*
 * Turns mouse drags or a tracked touch on the right half of the screen into position, a vector
 * with each axis clamped to -1..1 that MouseImpulse reads. The knob object "C" moves to match.
 * Start places and scales the pad near the lower right for the screen's aspect ratio. Releasing
 * the mouse button, or ending the tracked touch, recentres both the knob and position.
 */
using UnityEngine;

public class joy : MonoBehaviour {

	public Vector2 position;
	private bool is_pressed = false;
	private GameObject center;
	private float px;
	private float py;	
	int lastFingerId = -1;

	void Awake(){
		center = GameObject.Find("C");
	}
	
	void Start(){
		if(Screen.width>Screen.height){
			// The smaller screen side scales the x size, so the pad stays square on screen. At
			// 1920x1080 x is 0.856 and the x scale is 0.14.
			transform.position = new Vector3(0.8f+(0.1f*Screen.height/Screen.width),0.2f,0f);
			transform.localScale = new Vector3(0.25f*((float)Screen.height/Screen.width),0.25f,1f);
		}else{
			transform.position = new Vector3(0.8f,0.2f-(0.1f*Screen.width/Screen.height),0f);
			transform.localScale = new Vector3(0.25f,0.25f*((float)Screen.width/Screen.height),1f);
		}
	}

	void Update(){

		if(Application.isEditor || 
			Application.platform == RuntimePlatform.LinuxPlayer  || 
			Application.platform == RuntimePlatform.WindowsPlayer  || 
			Application.platform == RuntimePlatform.OSXPlayer ){

			if(Input.GetMouseButton(0)){
				px = Input.mousePosition.x/Screen.width;
				py = Input.mousePosition.y/Screen.height;
				// The offset is measured from the pad in screen fractions. The knob moves by 4×
				// the offset, clamped to ±0.5, and position by 8×, clamped to ±1. An offset of
				// 0.06 gives a knob of 0.24 and position 0.48.
				px -= transform.position.x;
				py -= transform.position.y;
				// A press must start on the right half. Once it has, is_pressed keeps the drag
				// tracked even if it crosses into the left half.
				if(Input.mousePosition.x>Screen.width/2f){
					center.transform.localPosition = new Vector3(Mathf.Clamp(px*4f,-0.5f,0.5f),Mathf.Clamp(py*4f,-0.5f,0.5f),1);
					position.x = Mathf.Clamp(px*8f, -1f,1f);
					position.y = Mathf.Clamp(py*8f, -1f,1f);
					is_pressed = true;
				}else if(is_pressed){
					center.transform.localPosition = new Vector3(Mathf.Clamp(px*4f,-0.5f,0.5f),Mathf.Clamp(py*4f,-0.5f,0.5f),1);
					position.x = Mathf.Clamp(px*8f, -1f,1f);
					position.y = Mathf.Clamp(py*8f, -1f,1f);
					is_pressed = true;
				}
			}else if(Input.GetMouseButtonUp(0)){
				is_pressed = false;
				center.transform.localPosition = new Vector3(0f,0f,1f);
				position = Vector2.zero;
			}
			
		}else{ //touch 
		
			for(int i=0; i<Input.touchCount; i++) {
				// A new touch on the right half takes over the stick, and moves of the tracked
				// finger update it. continue skips the release check for that touch.
				if( Input.GetTouch(i).phase == TouchPhase.Began || 
				  (Input.GetTouch(i).phase == TouchPhase.Moved && Input.GetTouch(i).fingerId == lastFingerId) 
				  ){
				    if(Input.GetTouch(i).position.x>Screen.width/2){
						lastFingerId = Input.GetTouch(i).fingerId;
			            px = Input.GetTouch(i).position.x/Screen.width;
						py = Input.GetTouch(i).position.y/Screen.height;
						px -= transform.position.x;
						py -= transform.position.y;
						center.transform.localPosition = new Vector3(Mathf.Clamp(px*4f,-0.5f,0.5f),Mathf.Clamp(py*4f,-0.5f,0.5f),1);
						position.x = Mathf.Clamp(px*8f, -1f,1f);
						position.y = Mathf.Clamp(py*8f, -1f,1f);
						continue;
			        }
			    }

			    // Ending or cancelling the tracked finger frees it and recentres the stick, so the
			    // next new touch can take over.
			    if (Input.GetTouch(i).fingerId == lastFingerId) {
			        if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled) {
			            lastFingerId = -1;
			            center.transform.localPosition = new Vector3(0f,0f,1f);
			            position = Vector2.zero;
			        }
			    }
			}
		}
	}	
}
