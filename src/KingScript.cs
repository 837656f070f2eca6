/*
 * Controls the King: while unpaused, a tap on the TouchArea gives a first jump with the current
 * wheel's force and one second jump, both re-armed by landing on a wheel. Each frame it keeps the
 * King in its start z plane turning only about z, points it along its velocity once airborne,
 * pulls the camera after it near the screen edges, and slides the sky along with its x.
 */
using UnityEngine;
using System.Collections;

public class KingScript : MonoBehaviour {

	internal float force=1200f;
	public float secondJumpForce=1200;
	internal GameObject jointObject;
	internal bool isClicked;
	public bool isPause=true;
	internal Vector3 startPosition;
	internal bool isSecondClicked=false;
	internal bool isCameraFallow;
	public GameObject sky;
	// Use this for initialization
	void Start () {	
		startPosition=transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(!isPause) {

					if(Input.GetMouseButtonDown(0)) {

					RaycastHit hit;
					Ray ray;
					ray = Camera.main.ScreenPointToRay (Input.mousePosition);

					if(Physics.Raycast (ray, out hit)) {
						// jointObject is null until the first wheel contact, so taps before then
						// do nothing.
						if(hit.collider.CompareTag("TouchArea") && jointObject!=null) {


							if(!isClicked) {						
								StartCoroutine(AddForce(force));		
								Camera.main.SendMessage("Jump",SendMessageOptions.RequireReceiver);
								isClicked=true;
							} else {
								if(!isSecondClicked) {
									StartCoroutine(AddForce(secondJumpForce));						
									isSecondClicked=true;
								}
							}
						}
							}
				}
		}
		// Zeroing x and y leaves rotation only about the z axis.
		if(transform.rotation.x!=0 || transform.rotation.y!=0) {
			Quaternion q=Quaternion.identity;
			q.w=transform.rotation.w;
			q.z=transform.rotation.z;
			transform.rotation=q;
		}
		if(transform.position.z !=startPosition.z) {
			Vector3 pos=transform.position;
			pos.z=startPosition.z;
			transform.position=pos;
		}


		if(isClicked) {
			transform.up=Vector3.Slerp(transform.up, transform.GetComponent<Rigidbody>().velocity.normalized, Time.deltaTime*20f);			
		} 
		// camera fallowing king when king out of screen.
		Vector3 corner=new Vector3(Screen.width-30, Screen.height-30, transform.position.z);
		Vector3 pnt=Camera.main.ScreenToWorldPoint(corner);

		Vector3 corner2=new Vector3(0,20, transform.position.z);
		Vector3 pnt2=Camera.main.ScreenToWorldPoint(corner2);
		if(!transform.GetComponent<Rigidbody>().isKinematic) {
		// The test points sit 30 pixels in from the top-right corner and 20 up from the
		// bottom-left; passing above, right of or below them pulls the camera toward a point just
		// below and left of the King. Skipped while kinematic, as in a cannon.
		if(pnt.y < transform.position.y || pnt.x<transform.position.x || pnt2.y>transform.position.y) {
			Vector3 camPostion =transform.position;
				camPostion.z=Camera.main.transform.position.z;
				camPostion.x=transform.position.x-1f;
				camPostion.y=transform.position.y-1f;
				Camera.main.transform.position=Vector3.Lerp(Camera.main.transform.position,camPostion, Time.deltaTime*30f);
				isCameraFallow=true;

		}	
		}

		// sky fallowing king	
		Vector3 skyPosition=transform.position;
		skyPosition.y=sky.transform.position.y;
		skyPosition.z=sky.transform.position.z;
		sky.transform.position=skyPosition;


	}


	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.CompareTag("Wheel")) {

				jointObject=collision.gameObject;
			

			// Each wheel supplies its own first-jump force.
			force=jointObject.GetComponent<WheelCatchScript>().force;
			isClicked=false;
			isSecondClicked=false;
				
		} 
		if(collision.gameObject.CompareTag("DeathZone")) {
			transform.GetComponent<Rigidbody>().velocity=Vector3.zero;
			gameObject.SetActive(false);
		}

	}

	IEnumerator AddForce(float forcePower) {
		// Collision with the wheel stays off for 0.2 seconds so the King is not caught again at
		// once.
		Physics.IgnoreCollision(gameObject.transform.GetComponent<Collider>(), jointObject.GetComponent<Collider>(), true);	
		gameObject.transform.parent=jointObject.transform.parent.parent;
		gameObject.GetComponent<Rigidbody>().isKinematic=false;
		// Update sets the flags after starting this coroutine, and the code before the first yield
		// runs immediately, so this holds on the second jump: the King is turned 60 degrees above
		// horizontal toward its current x travel, and its velocity is cleared.
		if(isClicked && !isSecondClicked) {
			if(gameObject.GetComponent<Rigidbody>().velocity.x>0) {			
			transform.up=-Vector3.left;
				transform.Rotate(new Vector3(0,0,60f));
			} else {
			transform.up=Vector3.left;
				gameObject.transform.Rotate(new Vector3(0,0,-60));
			}

			transform.GetComponent<Rigidbody>().velocity=Vector3.zero;
		}
		gameObject.GetComponent<Rigidbody>().AddForce((transform.up).normalized*forcePower,ForceMode.Acceleration);
		
		yield return new WaitForSeconds(0.2f);				
		Physics.IgnoreCollision(gameObject.transform.GetComponent<Collider>(), jointObject.GetComponent<Collider>(), false);

	}
		   


}
