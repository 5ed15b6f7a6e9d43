/*
 * Registers runway reference transforms in shared g fields. Index 0 becomes g.tr_runway_landing
 * and, in precision landing missions outside free flight, also spawns a landing line. Index 1
 * becomes g.tr_runway_landing1, and other index values register nothing.
 */
using UnityEngine;

public class RunwayLandingPoint : MonoBehaviour
{
    public int index;

    void Awake()
    {
        if (index == 0)
        {
            g.tr_runway_landing = transform;

            if (g.gl != null && !g.gl.FreeFlight && FlightSimulator.FlightManager.IsPrecisionLanding())
            {
                // generate landing line
                var landing_line = Instantiate(Resources.Load<Transform>("FlightSimulator/LandingLine"));
                landing_line.position = transform.position + Vector3.up * 0.15f;
                landing_line.rotation = transform.rotation;
                // The range stays 30 for any precision mission other than the two listed, so the
                // switch only narrows the area, to 20 for PrecisionLanding2.
                var range = 30f;

                switch (g.gl.SelectedMission)
                {
                    case GameConstants.Mission.PrecisionLanding1:
                        range = 30f;
                        break;
                    case GameConstants.Mission.PrecisionLanding2:
                        range = 20f;
                        break;
                }

                landing_line.GetComponent<LandingLine>().UpdateArea(range);
            }
        }
        else if (index == 1)
        {
            g.tr_runway_landing1 = transform;
        }
    }

    void OnDestroy()
    {
        // Destroying any instance clears both fields, whatever its index.
        g.tr_runway_landing = null;
        g.tr_runway_landing1 = null;
    }
}
