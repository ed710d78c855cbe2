using UnityEngine;

/// <summary>
/// Update makes the Light l fluctuate: its intensity follows mig + amplitut * sin(Time.time).
/// </summary>
public class LinghIntensityFluctuate : MonoBehaviour {

	public Light l;
	public float amplitut;
	public float mig;

	void Start () {
	}
	void Update () {
		l.intensity = mig + amplitut * Mathf.Sin(Time.time);
	}
}
