using UnityEngine;

public class childChk : MonoBehaviour {
	public int childNum;

	//当該オブジェクトが表示された時
	private bool isVisible = false;
	void OnBecameVisible(){
		isVisible = true;
	}
	void OnBecameInvisible(){
		isVisible = false;
	}

	// Use this for initialization
	void Start () {
		childNum = 0;
	}
	// Update is called once per frame
	void Update () {
		//非表示の時は以下処理を行わない
		if (!isVisible) {
			return;
		}
		//子の数を取る
		childNum = transform.childCount;
		//子がゼロの場合は親を削除する
		if (childNum == 0) {
			Destroy (gameObject);
		}		
	}
}
