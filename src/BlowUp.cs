/*
 * Once startCount is set, counts whole seconds and at the tenth starts FreeRunner.Instance's Boom
 * coroutine.
 */
using UnityEngine;

public class BlowUp : MonoBehaviour {
	public bool startCount;
	public int seconds;
	public float waitTime = 1;

	void Update () {
		if (startCount) {
			waitTime -= Time.deltaTime;
			if (waitTime <= 0) {
				seconds++;
				waitTime = 1;
				if (seconds == 10) {
					FreeRunner.Instance.StartCoroutine("Boom");
				}
			}
		}
	}
}
