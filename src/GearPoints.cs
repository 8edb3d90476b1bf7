/*
 * Drives a spinning gem: after a delay it takes a random gem material, rises into place, and
 * scores by colour when the player touches it. Materials are told apart by instance name: green
 * adds 10 points and a gear, yellow adds 50 points and a yellow gem, and red toggles the player's
 * BlowUp countdown. Each gem that disappears lowers FreeRunner's METEOR so more meteors can fall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GearPoints : MonoBehaviour {
	public List<Material> gemMaterial = new List<Material>();
	public RaycastHit hitDownInfo = new RaycastHit();
	public GameObject trailRenderer; 
	FreeRunner freeRunner;
	public AudioClip gearPickup;
	public GameObject collider1;
    public GameObject layer0;
    public bool freerunnercomp;
	public bool gemPlaced;
	public float waitTime = 3f;
	void Start(){
		object[] gemMaterials = Resources.LoadAll("GemMaterial", typeof(Material));
		foreach (object material in gemMaterials)
		{
			gemMaterial.Add(material as Material);
		}
		freeRunner = GameObject.Find("FreeRunner").GetComponent<FreeRunner>();
		// The delay shrinks by half a second per level, so level 1 waits 2.5 s and level 4 waits 1
		// s.
		waitTime = 3f - (freeRunner.level * 0.5f);
	}
	void Update () {
		transform.Rotate(0,100*Time.deltaTime,0);
		// Scheduled every frame, but TextureChange cancels all pending calls, so the colour is
		// re-rolled about once per delay.
		Invoke("TextureChange", waitTime);
	}

	void TextureChange(){
		// A green gem with nothing below it is removed, freeing a meteor slot.
		if (gameObject.renderer.material.name == "Green (Instance)") {
			RaycastHit hitInfo;
			Ray rayDown = new Ray(transform.position, Vector3.down);
			if (Physics.Raycast (rayDown, out hitInfo)) {
			} else {
				freeRunner.METEOR = freeRunner.METEOR - 1;
				Destroy (gameObject);
			}
		}
		if (gameObject.name == "BonusGem(Clone)") {
			// Bonus gems draw from the first three loaded materials and ordinary gems from the
			// first two; the upper bound is excluded.
			gameObject.renderer.material = gemMaterial[Random.Range(0,3)];
		} else {
			gameObject.renderer.material = gemMaterial[Random.Range(0,2)];
		}
		// Only the first run lifts the gem by 1.5 units.
		if (!gemPlaced) {
			transform.Translate(Vector3.up * 1.5f, Space.World);
			gemPlaced = true;
		}
		CancelInvoke("TextureChange");

	}
	void OnTriggerEnter(Collider collider){
		if (collider.gameObject.tag == "MyPlayer") {
			collider1 = collider.gameObject;
			PickUp ();
        }
	}
    /// <summary>
    /// Waits eight seconds before removing the hidden gem, so the pickup clip on this object's
    /// AudioSource is not cut short.
    /// </summary>
    IEnumerator Destroy() {
        yield return new WaitForSeconds(8);
        freeRunner.METEOR = freeRunner.METEOR - 1;
        Destroy(gameObject);
    }
	void PickUp(){
		audio.clip = gearPickup;
		audio.Play();
		if (gameObject.renderer.material.name == "Red (Instance)") {
			// The first red pickup starts the player's countdown, and the next one stops it and
			// resets its seconds and waitTime.
			if(!collider1.GetComponent<BlowUp>().startCount){
				collider1.GetComponent<BlowUp>().startCount = true;
			} else {
				collider1.GetComponent<BlowUp>().startCount = false;
				collider1.GetComponent<BlowUp>().seconds = 0;
				collider1.GetComponent<BlowUp>().waitTime = 1;
				
			}
		}
		if (gameObject.renderer.material.name == "Yellow (Instance)") {
			freeRunner.spawnCount = freeRunner.spawnCount + 1;
			GameObject labelObj = freeRunner.freeRunnerScoreLable;
			// The score is kept in the label text, so it is parsed, increased and written back.
			int newScore = int.Parse(labelObj.GetComponent<UILabel>().text);
			newScore = newScore + 50;
			labelObj.GetComponent<UILabel>().text = newScore.ToString();
		}
		if (gameObject.renderer.material.name == "Green (Instance)") {
			freeRunner.gears = freeRunner.gears + 1;
			GameObject labelObj = freeRunner.freeRunnerScoreLable;
			int newScore = int.Parse(labelObj.GetComponent<UILabel>().text);
			newScore = newScore + 10;
			labelObj.GetComponent<UILabel>().text = newScore.ToString();
		}
		// Disabling collider and renderer blocks a second pickup while the gem waits to be
		// destroyed.
		gameObject.GetComponent<BoxCollider>().enabled = false;
		gameObject.GetComponent<MeshRenderer>().enabled = false;
		StartCoroutine("Destroy");
	}

}
