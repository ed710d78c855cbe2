/*
 * Positions the camera at level start and then eases it onto the player. Awake sets fog and
 * ambient light and averages the positions of all Wall-tagged objects. Start places the camera
 * above that average, or above the player in scene47. After a 2.1 s wait the coroutine allows the
 * player to move, and LateUpdate slerps the camera toward a fixed offset from the player while
 * dimming the ambient light.
 */
using UnityEngine;
using System.Collections;

public class FollowPlayerFromAir : MonoBehaviour {
	private Vector3 v = new Vector3(2f, 4f, -2f);
	private bool mustWait = true;
	private float timer;
	private float travelling_v = 0.025f;
	public Transform t;
	public Transform first;
	private Vector3 middle = new Vector3(0,0,0);

	private Color fog_orig;
	private bool stopambient;

	void Awake(){
		fog_orig = new Color(0.10980392f, 0.10980392f, 0.10980392f);
		RenderSettings.ambientLight = new Color(92/255f, 92/255f, 92/255f);
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogEndDistance = 200f;
		t = GameObject.Find("Player").transform;
		first = GameObject.Find("Gate").transform;

		int c = 0;
		foreach (GameObject w in GameObject.FindGameObjectsWithTag("Wall")){
			middle += w.transform.position;
			c++;
		}
		middle/=c;
	}

	IEnumerator Wait(){
		yield return new WaitForSeconds(2.1f);
		mustWait = false;
		t.gameObject.SendMessage("canMove", true);
	}

	void Start(){
		float f = 5f;
		if(Application.loadedLevelName.Equals("scene47")){
			transform.position = t.position+v; 
		}else{
			transform.position = middle+v;
		}
		// With f = 5 this raises the start point by another (4, 5, -4) beyond v.
		transform.position = new Vector3(transform.position.x+(f/1.25f),transform.position.y+(f),transform.position.z-(f/1.25f));
		StartCoroutine(Wait());
	}

	void LateUpdate(){
		if(!mustWait){
			timer += Time.deltaTime;
			// timer keeps growing, so the slerp fraction 0.025*timer climbs each frame and reaches
			// 1 after 40 seconds.
			transform.position = Vector3.Slerp(transform.position, t.position+v, travelling_v*timer);

			if(!stopambient){
				RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight,fog_orig, travelling_v*timer);
				// The ambient fade stops once the red channel is within 0.02 of fog_orig.
				if(Mathf.Abs(RenderSettings.ambientLight.r - fog_orig.r)<0.02f){
					stopambient=true;
				}
			}
		}

	}
}
