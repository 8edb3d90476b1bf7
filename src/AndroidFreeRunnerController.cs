/*
 * Each frame moves the object by the tilt, x to world x and y to world z, and lets it fall while
 * no collider lies below.
 */
using UnityEngine;

public class AndroidFreeRunnerController : MonoBehaviour {
	public float speed = 10f;
	public float fallSpeed = 20f;
	RaycastHit hitDownInfo;

	void Update () {
		Vector3 tilt = Input.acceleration;
		transform.Translate(new Vector3(tilt.x, 0, tilt.y) * speed * Time.deltaTime, Space.World);
		if (!Physics.Raycast(new Ray(transform.position, Vector3.down), out hitDownInfo)) {
			transform.Translate(Vector3.down * fallSpeed * Time.deltaTime, Space.World);
		}
	}
}
