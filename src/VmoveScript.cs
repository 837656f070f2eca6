/*
 * Swings the object along x between startPosition minus downRange and startPosition plus upRange,
 * keeping its y and z.
 */
using UnityEngine;

public class VmoveScript : MonoBehaviour
{
	public float upRange;

	public float downRange;

	public float speed;

	private float startPosition;

	private float upPos;

	private float downPos;

	private float angle;

    private void Start ()
	{
		this.startPosition = base.transform.position.x;
	}

	private void FixedUpdate ()
	{
		this.angle += this.speed;
		// The absolute sine goes from 0 to 1 and back to 0 every pi radians, so one sweep takes
		// pi/speed fixed steps, about 63 at speed 0.05.
		float swing = Mathf.Abs(Mathf.Sin(this.angle));
		this.upPos = this.startPosition + this.upRange;
		this.downPos = this.startPosition - this.downRange;
		float x = this.downPos + (this.upPos - this.downPos) * swing;
		base.transform.position = new Vector3(x, base.transform.position.y, base.transform.position.z);
	}
}
