/*
 * Spins this object's first child by wheelRotationIncrement degrees about negative z per step;
 * each step waits speedTime times deltaTime seconds, then starts the next.
 */
using System.Collections;
using UnityEngine;

public class WheelRotationScript : MonoBehaviour
{
	public float speedTime = 1f;

	public float wheelRotationIncrement = 1f;

	internal Transform wheel;

	private void OnEnable ()
	{
		// The object needs at least one child.
		this.wheel = base.transform.GetChild(0);
		base.StartCoroutine(this.RotateWheel());
	}

	public IEnumerator RotateWheel ()
	{
		yield return new WaitForSeconds(this.speedTime * Time.deltaTime);
		this.wheel.Rotate(-Vector3.forward * this.wheelRotationIncrement);
		base.StartCoroutine(this.RotateWheel());
	}
}
