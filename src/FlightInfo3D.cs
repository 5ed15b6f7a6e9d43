/*
 * Spawns a compass under this object and, each frame, turns its "Compass" child to show the wind
 * heading relative to the aeroplane's heading; the wind heading is read once at start.
 */
using UnityEngine;
using UnityEngine.UI;
using FlightSimulator.Aeroplane;
using FlightSimulator;
using Vectrosity;


public class FlightInfo3D : MonoBehaviour
{
    public FlightSimulator.Aeroplane.AeroplaneController aeroplane;
    public GameObject prefabCompass;
    public WeatherManager weather_manger;



    Transform trCompass;
    float wind_direction;

    void Start()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(prefabCompass);
        obj.transform.SetParent(transform);
        obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, -100);
        obj.transform.localScale = Vector3.one * 100;
        trCompass = obj.transform.FindChild("Compass").transform;

        if (weather_manger.WindSpeed.sqrMagnitude>0)
        {
            Quaternion q = Quaternion.LookRotation(weather_manger.WindSpeed, Vector3.up);
            wind_direction = q.eulerAngles.y;
        }
        else
        {
            // 1000 is no real heading, so it marks calm wind and Update leaves the compass
            // untouched.
            wind_direction = 1000;
            
        }
    }

    void Update()
    {
        if (wind_direction != 1000)
        {
            float o = wind_direction - aeroplane.TR.eulerAngles.y;
            // Wraps the difference into 0–360: wind 30 and plane 90 give -60, stored as 300.
            if (o < 0)
                o += 360;

            trCompass.localEulerAngles = new Vector3(0, 0, o);
        }

        
    }
}
