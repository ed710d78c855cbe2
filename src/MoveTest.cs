/*
 * Arrow-key control: Up and Down move along local forward at moveSpeed units per second, and Left
 * and Right turn about the up axis at turnSpeed degrees per second.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {

	public float moveSpeed = 4f;
	public float turnSpeed = 50f;

	void Update() {
		if (Input.GetKey(KeyCode.UpArrow)){
			transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
		}
	   
		if (Input.GetKey(KeyCode.DownArrow)){
		  transform.Translate(-Vector3.forward * moveSpeed * Time.deltaTime);
		}
	   
		if (Input.GetKey(KeyCode.LeftArrow)){
		  transform.Rotate(Vector3.up, -turnSpeed * Time.deltaTime);
		}
		if (Input.GetKey(KeyCode.RightArrow)){
		  transform.Rotate(Vector3.up, turnSpeed * Time.deltaTime);
		}
	}
}
