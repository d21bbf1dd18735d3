using UnityEngine;

/// <summary>
/// This only holds a reference to the talk manager and has no behaviour of its own.
/// </summary>
public class TalkTab : MonoBehaviour
{
	public GameObject objTalkManager;

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}
}
