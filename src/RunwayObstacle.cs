/*
 * Spawns an A380-800 model under this object at a fixed start pose and moves it along scripted
 * paths with DOTween. Move(0) tweens for 10 seconds and then chains into Move(1), which moves and
 * turns over 5 seconds. Move(2) is a separate 15-second move, and other stage values do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class RunwayObstacle : MonoBehaviour
{
    Transform tr;

    void Awake()
    {
        tr = transform;

        // set start position
        tr.position = new Vector3(1476.572f, 70.47f, -736.2276f);
        tr.rotation = Quaternion.Euler(0, -24.52203f, 0);

        // instantiate airplane model
        Transform airplane = Instantiate(Resources.Load<Transform>("AirplaneModel/A380-800"));
        airplane.SetParent(tr);
        airplane.localPosition = Vector3.zero;
        airplane.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public void Move(int stage)
    {
        switch (stage)
        {
            case 0:
                Vector3 v0 = new Vector3(1451.2f, 70.58f, -680.5f);
                tr.DOMove(v0, 10f).OnComplete(() => { Move(1); });
                break;
            case 1:
                Vector3 v1 = new Vector3(1425f, 70.58f, -662.5f);
                Vector3 r1 = new Vector3(0f, 263.3799f, 0f);
                // The move and rotate tweens run in parallel with equal 5-second durations, so
                // they finish together.
                tr.DOMove(v1, 5f);
                tr.DORotate(r1, 5f);
                break;
            case 2:
                Vector3 v2 = new Vector3(1287.2f, 70.58f, -678.5f);
                tr.DOMove(v2, 15f);
                break;
        }
    }
}
