using UnityEngine;

public class SkillType : MonoBehaviour {

	public kSkillType skilltype;

	/// <summary>
	/// How a skill effect is placed; ME and ALL keep the prefab's own position, the rest use the
	/// target position.
	/// </summary>
	public enum kSkillType{
		NONE,
		ME,
		ONE,
		ALL_EACH,
		ALL,
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
