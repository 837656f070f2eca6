/*
 * Catches an object tagged King when it hits this wheel. The object stops, stands on the contact
 * point, turns kinematic, and becomes a child so that it rides along. The wheel also sends Jump to
 * the main camera and pans the camera toward a point offset from the wheel.
 */
using System.Collections;
using UnityEngine;

public class WheelCatchScript : MonoBehaviour
{
	/// <summary>
	/// Blocks a second catch until some collision leaves this object.
	/// </summary>
	private bool isCollied;

	private bool isRoutineStarted;

	public float cameraMoveSpeed = 10f;

	public float cameraCatchXDistance = 5f;

	public float cameraCatchYDistance = 5f;

	public float force = 1200f;

    private void Start ()
	{
	}

    private void Update ()
	{
	}

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.CompareTag("King") && !this.isCollied) {
			Camera.main.SendMessage("Jump");
			collision.rigidbody.velocity = Vector3.zero;
			// Points the caught object's up axis from the wheel centre through the contact point.
			collision.transform.up = collision.contacts[0].point - base.transform.position;
			collision.gameObject.transform.position = collision.contacts[0].point;
			collision.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			collision.gameObject.transform.parent = base.gameObject.transform;
			this.isCollied = true;
			if (!this.isRoutineStarted) {
				base.StartCoroutine("MoveCamera");
			}
		}
	}

	private void OnCollisionExit (Collision collision)
	{
		this.isCollied = false;
	}

	private IEnumerator MoveCamera ()
	{
		this.isRoutineStarted = true;
		Vector3 movePostion = base.transform.position;
		movePostion.z = Camera.main.transform.position.z;
		movePostion.y = base.transform.position.y - base.transform.localScale.y * this.cameraCatchYDistance - 5f;
		movePostion.x = base.transform.position.x - base.transform.localScale.x * this.cameraCatchXDistance + 2f;
		float i = 0f;
		float rate = 1f;
		// The value i grows by about deltaTime each frame, so the pan lasts about one second. The
		// target is recomputed every frame to follow the wheel, and once i reaches 1 the camera
		// lands exactly on it.
		while (i < 1f) {
			i += rate * Time.deltaTime;
			movePostion = base.transform.position;
			movePostion.z = Camera.main.transform.position.z;
			movePostion.y = base.transform.position.y - base.transform.localScale.y * this.cameraCatchYDistance - 5f;
			// With a scale of 1 and the default distances, the target is 3 units left of and 10
			// units below the wheel.
			movePostion.x = base.transform.position.x - base.transform.localScale.x * this.cameraCatchXDistance + 2f;
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, movePostion, i);
			yield return 0;
		}
		this.isRoutineStarted = false;
	}
}
