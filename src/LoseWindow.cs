using UnityEngine;

/// <summary>
/// Buttons on the loss window: retry reloads the battle scene, go-home loads the home page scene.
/// </summary>
public class LoseWindow : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickRetry()
    {
        GameManager.thisInstance.ChangeScene("Scene_Battle");
    }

    public void OnClickGoHome()
    {
        GameManager.thisInstance.ChangeScene("Scene_MyPage");
    }
}
