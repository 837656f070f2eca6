/*
 * Keeps a kill floor under the camera by copying the camera's x after each frame's movement, and
 * sends GameOver on the first King contact; isDead blocks repeats until RestartGame clears it.
 */
using UnityEngine;

public class DeathZoneScript : MonoBehaviour {

	internal bool isDead;

	public GameObject gameManager;


	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate () {
		Vector3 pos=Camera.main.transform.position;
		pos.y=transform.position.y;
		pos.z=transform.position.z;
		transform.position=pos;
	}

	void OnCollisionEnter(Collision collision ){
		if(collision.gameObject.CompareTag("King")) {
			if(!isDead) {
				collision.gameObject.GetComponent<Rigidbody>().velocity=Vector3.zero;
				gameManager.SendMessage("GameOver",SendMessageOptions.RequireReceiver);
			}
			isDead=true;
		}
	}
}
