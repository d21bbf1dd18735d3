/*
 * Reveals result-screen objects one step at a time, in the order they are registered in the
 * inspector. Update moves to the next step once the 60-frame counter reaches stepCount. Each step
 * enables its object, and the gauge step stops automatic advancing until StepNext is called again.
 */
using UnityEngine;

public class ResultEffect : MonoBehaviour {
	
	private enum EffectStep {
		StepStart = 0,
		StepGauge,
		StepGetPoint,
		StepGetBonus,
		StepSumPoint,
		StepEnd,
	};

	// インスペクタから登録するのは、登場順に
	public GameObject objGetPoint;
	public GameObject objGetBonus;
	public GameObject objSumPoint;
	public GameObject objGoHomeButton;

	EffectStep mStep = EffectStep.StepStart;

	int flameCount = 0;
	int stepCount = 0;

	bool effectStepFlag = false;

	void Start () {
		effectStepFlag = true;
		mStep = EffectStep.StepStart;
		flameCount = 0;
		stepCount = 0;

	}


	void Update () {

		if (effectStepFlag) {

			if (Time.frameCount % 60 == 0) {
				flameCount += 1;
			}

			// On the first Update both counters are zero, so StepNext runs at once and enters the
			// gauge step. Each later step sets stepCount to 1, so the next step follows at the
			// next multiple of 60 frames.
			if (stepCount <= flameCount) {
				StepNext();
			}
		}
	}


	/// <summary>
	/// 次のステップに進める（フレーム経過・ボタン押下によって呼ばれます）
	/// </summary>
	public void StepNext() {
		mStep = mStep + 1;
		effectStepFlag = true;
		flameCount = 0;
		StepMove(mStep);
	}


	/// <summary>
	/// ステップ毎の処理
	/// </summary>
	void StepMove(EffectStep step) {
		switch (step) {
		case EffectStep.StepStart:
			break;
		case EffectStep.StepGauge:
			ExecuteStepGauge();
			stepCount = 1;
			break;
		case EffectStep.StepGetPoint:
			ExecuteStepGetPoint();
			stepCount = 1;
			break;
		case EffectStep.StepGetBonus:
			ExecuteStepGetBonus();
			stepCount = 1;
			break;
		case EffectStep.StepSumPoint:
			ExecuteStepSumPoint();
			stepCount = 1;
			break;
		case EffectStep.StepEnd:
			ExecuteDrawEnd();
			stepCount = 1;
			break;
		}
	}







	void ExecuteStepGauge() {
		// Stops Update from advancing, so leaving the gauge step needs an outside StepNext call.
		effectStepFlag = false;

	}
	
	void ExecuteStepGetPoint() {

		objGetPoint.SetActive(true);
	}
	void ExecuteStepGetBonus() {

		objGetBonus.SetActive(true);
	}
	void ExecuteStepSumPoint() {

		objSumPoint.SetActive(true);
	}
	void ExecuteDrawEnd() {
		objGoHomeButton.SetActive(true);
	}
}
