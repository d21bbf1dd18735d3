using UnityEngine;


public class EndEffect : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy() {
		// Scene change runs when this object is destroyed, so the result screen opens only once
		// the effect ends.
		GameManager.thisInstance.ChangeScene("Scene_Result");
	}
}
