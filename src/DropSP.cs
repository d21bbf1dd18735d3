/*
 * Animates a dropped SP item: it bounces down, turns and flies to the SP gauge, then adds one SP
 * to the battle model and destroys itself. setStatuse must run first, since the gauge and model
 * are read later.
 */
using UnityEngine;

using Maiden.Status;

public class DropSP : MonoBehaviour {
	//決められた座標
	private GameObject objSPGauge;
	//スキルの管理するオブジェクト
	private GameObject objBattleStatus;

	void Start () {
		DropAnimation();
	}

	void Update () {

	}

	public void setStatuse(GameObject battle_status, GameObject gauge){
		objBattleStatus = battle_status;
		objSPGauge = gauge;
	}

	//スキルが使われた時のアニメーション
	void DropAnimation(){
		Vector3 pos = transform.position;
		// iTween calls each oncomplete method by name on this object, so renaming a method breaks
		// the chain.
		iTween.MoveBy( gameObject, iTween.Hash(
			"y", -10,
			"time", 1.0f,
			"easetype", "easeOutBounce",
				"oncomplete", "AbsorptionSPGauge"
		));
	}

	void AbsorptionSPGauge(){
		iTween.RotateTo( gameObject, iTween.Hash(
			"z", 90,
			"islocal", true,
			"delay", 0.2f,
			"time", 0.1f
		));
		iTween.MoveTo( gameObject, iTween.Hash(
			"position", objSPGauge.transform.position+new Vector3(0,3,0),
			"time", 1.5f,
			"delay", 0.2f,
			"easetype", "linearTween",
			"oncomplete", "Complete"
		));
	}

	void Complete(){
		Maiden.Status.BattleStatus status = objBattleStatus.GetComponent<BattleStatus>().model;
		status.character.sp += 1;
		Destroy(gameObject);
	}
}
