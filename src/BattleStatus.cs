/*
 * Holds the battle model so other scene objects can reach it via GetComponent.
 */
using UnityEngine;
using Maiden;
using Maiden.Status;

public class BattleStatus : MonoBehaviour {
	public Maiden.Status.BattleStatus model { get; set; }

	private void Start() {
	}

	// 毎フレーム1回の呼び出し
	private void Update() {
	}
}
