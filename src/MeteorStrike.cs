/*
 * Moves a meteor toward its aim point; when it hits anything other than the player, it explodes
 * and two seconds later leaves a gem in the level directory. A meteor that hits nothing within
 * five seconds is removed without a gem.
 */
using UnityEngine;
using System.Collections;

public class MeteorStrike : MonoBehaviour {
    public AudioClip explosion;
    public AudioClip wind;
    FreeRunner freeRunner;
    public Vector3 aimPoint;
    public float meteorSpeed;
    public Transform gem;
	public bool gemPlaced;
	bool hit;

	void Start () {
        freeRunner = GameObject.Find("FreeRunner").GetComponent<FreeRunner>();
        if (!audio.isPlaying)
        {
            audio.clip = wind;
            audio.Play();
        }     
        StartCoroutine("DestroyPrefab");

	}
    IEnumerator DestroyPrefab()
    {
        yield return new WaitForSeconds(5);
        if (!hit)
        {
            Destroy(gameObject);
        }
    }

	void OnTriggerEnter(Collider collide)
    {
        // Only the first contact with something other than the player counts, and hit also stops
        // DestroyPrefab from removing the meteor before its gem appears.
        if (collide.tag != "MyPlayer" && !hit)
        {
            hit = true;
            audio.clip = explosion;
            audio.Play();
            StartCoroutine("Destroy");
        }
    }
    IEnumerator Destroy()
    {
        yield return new WaitForSeconds(2);
        if (!gemPlaced)
        {
            Transform gemNew = (Transform)Instantiate(gem, transform.position, transform.rotation);
            // Parenting to FreeRunnerDirectory makes the gem go away with the level.
            gemNew.parent = GameObject.Find("FreeRunnerDirectory").transform;
            gemPlaced = true;           
            Destroy(gameObject);           
        }            
	}
    void Update()
    {
        // Lerping by deltaTime * meteorSpeed covers a fixed share of the remaining distance each
        // frame, so the meteor slows near the target; at speed 3 and 60 fps that share is 5%.
        transform.position = Vector3.Lerp(transform.position, aimPoint,(Time.deltaTime * meteorSpeed));
        
    }
        
}
