/*
 * Catches the King in a cannon and fires it: entering the trigger freezes the King at the cannon's
 * x and y, turns it to the cannon's up axis and blocks jumps, while a coroutine eases the camera
 * below and left of the cannon. The cannon sprite animation then plays, and its completion
 * launches the King and restores collision 0.2 seconds later. isCollied stops repeat catches until
 * the King exits.
 */
using UnityEngine;
using System.Collections;

public class CanonCatchScript : MonoBehaviour {

	private bool isCollied;
	internal Transform king;
	private bool isRoutineStarted=false;
	public float force = 5000f;
	public float cameraMoveSpeed = 10f;
	public float cameraCatchXDistance=5f;
	public float cameraCatchYDistance=5f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.CompareTag("King") && !isCollied) {			
			Camera.main.SendMessage("Jump",SendMessageOptions.RequireReceiver);	
			if(!isRoutineStarted) {
				StartCoroutine("MoveCamera");
			}

			king = collider.transform;
			// Both flags true means KingScript's tap handling finds no jump left, so the King
			// cannot leave the cannon by tapping.
			king.GetComponent<KingScript>().isClicked=true;
			king.GetComponent<KingScript>().isSecondClicked=true;
			king.GetComponent<Rigidbody>().velocity=Vector3.zero;
			Physics.IgnoreCollision(transform.GetComponent<Collider>(), king.GetComponent<Collider>(), true);	
			float z=king.position.z;
			king.GetComponent<Rigidbody>().isKinematic=true;
			Vector3 pos=gameObject.transform.position;
			pos.z=z;
			king.up=gameObject.transform.up;
			king.position=pos;			
			startAnimation();
			isCollied=true;

		}
	}

	IEnumerator MoveCamera() {
		isRoutineStarted=true;
		
		Vector3 movePostion=transform.position;
		movePostion.z=Camera.main.transform.position.z;
		// Target example: scale 1 and distance 5 put the camera 5 units left of the cannon and 25
		// units below it.
		movePostion.y=transform.position.y-transform.localScale.y*cameraCatchYDistance-20f;
		movePostion.x=transform.position.x-transform.localScale.x*cameraCatchXDistance;		
		float i=0;
		float rate=1f;
		// i grows by deltaTime each frame, so the blend lasts about a second, and the final Lerp,
		// with t clamped at 1, reaches the target.
		while(i<1f) {
			i+=rate*Time.deltaTime;
			movePostion=transform.position;
			movePostion.z=Camera.main.transform.position.z;
			movePostion.y=transform.position.y-transform.localScale.y*cameraCatchYDistance-20f;
			movePostion.x=transform.position.x-transform.localScale.x*cameraCatchXDistance;	
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, movePostion, i);
			yield return 0;
		}
		isRoutineStarted=false;
	}

	void startAnimation() {
		tk2dSpriteAnimator ani =transform.FindChild("CanonSprite").GetComponent<tk2dSpriteAnimator>();
		// Assignment rather than += keeps a single handler however many catches occur.
		ani.AnimationCompleted=OnAnimationCompleted;
		ani.Play();
	}



	void OnTriggerExit(Collider collider) {
		isCollied=false;
	}

	void OnAnimationCompleted( tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip) {
		StartCoroutine(AddForce());
		Camera.main.SendMessage("CanonFire",SendMessageOptions.RequireReceiver);
	}

	IEnumerator AddForce() {
		king.GetComponent<Rigidbody>().isKinematic=false;
		// ForceMode.Acceleration ignores mass; collision stays off 0.2 seconds so the launch
		// clears the cannon's collider.
		king.GetComponent<Rigidbody>().AddForce((transform.up).normalized*force,ForceMode.Acceleration);
	 	yield return new WaitForSeconds(0.2f);				
		Physics.IgnoreCollision(gameObject.GetComponent<Collider>(), king.GetComponent<Collider>(), false);
	}

}
