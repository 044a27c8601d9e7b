using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class DEBUG_GroundCounter : MonoBehaviour {
	
	/* 	This script is debug only.
		attach it to an object containing a TextMesh for instance.
		It displays the number of times the player touched ground
	 */
	
	
	JumpPlayer player;
	TextMesh text;
	
	// Use this for initialization
	void Start () {
		player = FindObjectOfType(typeof(JumpPlayer)) as JumpPlayer;
		text = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		text.text = player.NumGroundTouches.ToString();
	}
}
