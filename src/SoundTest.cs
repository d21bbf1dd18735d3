/*
 * Plays the assigned AudioSource each time the A key goes down.
 */
using UnityEngine;

public class SoundTest : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        { 
            audioSource.Play(); 
        }
    }
}
