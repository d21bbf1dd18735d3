/*
 * Base bar gauge whose image width shrinks in proportion to a current value over a maximum. The
 * setters clamp the value into 0..GaugeMax and call the updateText hook, which subclasses override
 * to print the numbers, while Update redraws the width each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour
{
    public int GaugeNum = 0;
    public int GaugeMax = 0;
    public GameObject objGauge;
    public GameObject objValue;

    protected Text GaugeText;
    private Vector2 deltaSize;
    private float defWidth;
    private RectTransform rt;

    // Use this for initialization
    void Start ()
    {
        rt = objGauge.GetComponent<RectTransform>();
        GaugeText = objValue.GetComponent<Text>();
        // Starts full, so the width read next is taken as the full-gauge width.
        GaugeNum = GaugeMax;
        defWidth = rt.sizeDelta.x;
        updateText();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // A 200-wide bar holding 30 of 120 is drawn 50 wide.
        rt.sizeDelta = new Vector2(defWidth * GaugeNum / GaugeMax, rt.sizeDelta.y);
        if (GaugeNum == 0)
        {
            GaugeEmpty();
        }
    }


    public void setGaugeNum(int value)
    {
        if (GaugeMax <= value)
        {
            GaugeNum = GaugeMax;
        }
        else if (value <= 0)
        {
            GaugeNum = 0;
        }
        else
        {
            GaugeNum = value;
        }
        updateText();
    }

    public void addGaugeNum(int value)
    {
        // Clamps the sum, so adding -50 to 30 gives 0 rather than -20.
        if (GaugeMax <= GaugeNum + value)
        {
            GaugeNum = GaugeMax;
        }
        else if (GaugeNum + value <= 0)
        {
            GaugeNum = 0;
        }
        else
        {
            GaugeNum += value;
        }
        updateText();
    }

    public void setGaugeMax(int value)
    {
        GaugeMax = value;
        // Re-clamps the current value, so lowering the max below it pulls it down.
        setGaugeNum(GaugeNum);
    }



    public void GaugeEmpty()
    {
    }

    public void OnMaxHPChange(int max_hp)
    {
        setGaugeMax(max_hp);
    }

    public void OnHPChange(int hp)
    {   
        setGaugeNum(hp);
    }

    public virtual void updateText()
    {
    }
}
