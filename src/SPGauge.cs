/*
 * Gauge whose text reads as in "SP 12/40".
 */
using UnityEngine;

public class SPGauge : Gauge
{

    public override void updateText()
    {
        if (GaugeText != null)
        {
            GaugeText.text = "SP " + GaugeNum + "/" + GaugeMax;
        }
    }
}
