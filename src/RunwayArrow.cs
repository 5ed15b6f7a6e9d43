/*
 * Places five large 3D arrows above the runway landing point (g.tr_runway_landing), spaced along
 * its forward axis, and shows them one after another. SetArrowActive hides every arrow and then
 * either starts or stops the Fade coroutine, which switches the arrows on at 0.1-second intervals.
 * UpdateArrow rescales and respaces them by distance. Awake must run first so the arrow array
 * exists.
 */
using System.Collections;
using UnityEngine;

public class RunwayArrow : MonoBehaviour
{
    Transform[] tr_arrows;
    public bool IsArrowActive { get; private set; }

    void Awake()
    {
        // instantiate 3D arrows
        tr_arrows = new Transform[5];
        var prefab = Resources.Load<Transform>("FlightSimulator/Arrow3D");
        for (int i = 0; i < tr_arrows.Length; i++)
        {
            tr_arrows[i] = Instantiate(prefab);
            tr_arrows[i].localScale = Vector3.one * 1000f;
            tr_arrows[i].SetParent(transform);
        }

        // off arrows
        SetArrowActive(false);
    }

    public void PositionRunwayArrow()
    {
        SetArrowActive(false);
        var pos = g.tr_runway_landing.position + Vector3.up * 10f;
        for (int i = 0; i < tr_arrows.Length; i++)
        {
            tr_arrows[i].position = pos;
            tr_arrows[i].rotation = g.tr_runway_landing.rotation;
            pos += g.tr_runway_landing.forward * 2000f;
        }

        // Fade was stopped by SetArrowActive(false), so restarting it shows the arrows again from
        // the first one; IsArrowActive stays false here.
        StartCoroutine("Fade");
    }

    public void SetArrowActive(bool active)
    {
        IsArrowActive = active;

        for (int i = 0; i < tr_arrows.Length; i++)
        {
            tr_arrows[i].gameObject.SetActive(false);
        }

        if (active)
        {
            StartCoroutine("Fade");
        }
        else
        {
            StopCoroutine("Fade");
        }
    }

    IEnumerator Fade()
    {
        for (int i = 0; i < tr_arrows.Length; i++)
        {
            tr_arrows[i].gameObject.SetActive(true);

            yield return new WaitForSeconds(.1f);
        }
    }

    public void UpdateArrow(float distance)
    {
        // Distance is scaled over 0 to 20000 and clamped. For example, 10000 gives 0.5, so the
        // scale is 560 and the spacing 1250; 20000 or more gives the full 1000 and 2000.
        var normal_distance = Mathf.Clamp01(distance / 20000);
        var min_scale = Mathf.Lerp(120f, 1000f, normal_distance);
        var spacing = Mathf.Lerp(500f, 2000f, normal_distance);

        var pos = g.tr_runway_landing.position + Vector3.up * 10f;
        for (int i = 0; i < tr_arrows.Length; i++)
        {
            tr_arrows[i].localScale = Vector3.one * min_scale;
            tr_arrows[i].position = pos;
            pos += g.tr_runway_landing.forward * spacing;
        }
    }
}
