using UnityEngine;

/// <summary>
/// Adds nothing to its base; its own type lets GameManager find the music package with GetComponent
/// and keep it apart from the sound effect package.
/// </summary>
public class BGMResourcePackage : ResourcePackage<AudioClip>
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
