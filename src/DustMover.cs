using UnityEngine;

public class DustMover : MonoBehaviour {

	public float speed = -0.5f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		var pos = transform.position;
		// Speed is in units per second, so the drift is frame-rate independent. The default drifts
		// left 0.5 per second.
		pos.x += speed * Time.deltaTime;
		transform.position = pos;
	}
}
