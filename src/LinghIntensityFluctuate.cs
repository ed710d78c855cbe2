using UnityEngine;

/// <summary>
/// Start and Update are empty, so these fields have no effect here.
/// </summary>
public class LinghIntensityFluctuate : MonoBehaviour {

	public Light l;
	public float amplitut;
	public float mig;

	void Start () {
	}
	void Update () {
	}
}
