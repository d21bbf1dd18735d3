using UnityEngine;

/// <summary>
/// Package of skill effect prefabs loaded through ResourcePackage; the Unity callbacks are empty.
/// </summary>
public class SkillEffectResourcePackage : ResourcePackage<GameObject>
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
