using UnityEngine;

public class SpeedBreakerTrigger : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void OnTriggerExit(Collider col){
		Debug.Log ("Trigger");
		GameManager.instance.speedBumpPassed++;
		// Disabling the collider counts each bump only once, on its first exit.
		this.gameObject.GetComponent<BoxCollider> ().enabled = false;
	}
}
