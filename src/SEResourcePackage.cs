using UnityEngine;

/// <summary>
/// Adds nothing to its base; the distinct type lets GameManager fetch the sound effect package
/// apart from the music one.
/// </summary>
public class SEResourcePackage : ResourcePackage<AudioClip>
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
