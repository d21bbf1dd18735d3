/*
 * Shows a level as how many of the gauge objects are active, playing a rise or fall sound when it
 * changes.
 */
using UnityEngine;


public class Sentiment : MonoBehaviour
{
    public GameObject[] objSentimentGauge;
    public int value = 0;

    // Use this for initialization
    void Start()
    {
        ChangeActive();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnChange(int val)
    {
        if (value < val) GameManager.thisInstance.soundManager.PlaySE("se_battle_tention_up", false);
        else if (value > val) GameManager.thisInstance.soundManager.PlaySE("se_battle_tention_down", false);
        value = val;
        ChangeActive();
    }

    private void ChangeActive()
    {
        for(var i = 0; i < objSentimentGauge.Length; ++i)
        {
            // With value 3 only the first three objects are active; zero or less hides all.
            objSentimentGauge[i].SetActive(i < value);
        }
    }
}
