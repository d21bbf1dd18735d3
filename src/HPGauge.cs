/*
 * Gauge whose text reads as in "HP 30/120".
 */
using UnityEngine;

public class HPGauge : Gauge
{
    public override void updateText()
    {
        if (GaugeText != null)
        {
            GaugeText.text = "HP " + GaugeNum + "/" + GaugeMax;
        }
    }
}
