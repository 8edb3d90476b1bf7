/*
 * Enables FreeRunner on the assigned object when clicked, after which its Update builds the first
 * level.
 */
using UnityEngine;

public class StartGame : MonoBehaviour {
    public GameObject startGame;
	void OnClick () {
        startGame.GetComponent<FreeRunner>().enabled =true;
	}
}
