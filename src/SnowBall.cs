/*
 * Each frame, until launched, checks whether the tagged player is horizontally within distance,
 * then makes the body dynamic and fires one impulse of strength speed.
 */
using UnityEngine;

public class SnowBall : MonoBehaviour {

	public GameObject player;
	public float distance = 5;
	public float angle = 45;
	public float speed = 1;
	public bool shotStart = false;

	Rigidbody2D rgid;
	// Use this for initialization
	void Start () {
		player = GameObject.FindWithTag("Player");
		rgid = gameObject.GetComponent<Rigidbody2D>();
	}

	void Update () {
		if(shotStart)return;
		FallSnowBall();
	}

	public void FallSnowBall(){
		if(player == null)return;
		Vector2 playerPos = player.transform.position;
		Debug.Log (playerPos);
		Vector2 snowballPos = gameObject.transform.position;
		// Using the player's y makes the check horizontal only.
		Vector2 snowballPosY = new Vector2(snowballPos.x, playerPos.y);
		if(Vector2.Distance(playerPos, snowballPosY) < distance){
			shotStart = true;
			rgid.isKinematic = false;
			// The angle is measured from straight up toward +x: 0 gives (0, 1), and 45 gives about
			// (0.71, 0.71).
			Vector2 dir = new Vector2(
				Mathf.Sin(Mathf.Deg2Rad*angle),
				Mathf.Cos(Mathf.Deg2Rad*angle)
			);
			rgid.AddForce(dir*speed, ForceMode2D.Impulse);
		}
	}
}
