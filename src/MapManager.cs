/*
 * Keeps a map marker in step with the object tagged Player. Each frame the player's world x and z,
 * scaled by pos_rate, become the marker's anchored position, and its yaw becomes the marker's z
 * rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour {

    public RectTransform rectTrPlane;
    Transform plane_tr;

    Vector2 pos;
    Vector3 euler_angle;

    /// <summary>
    /// A world x of 1000 places the marker at 12.8.
    /// </summary>
    const float pos_rate = 0.0128f;

    void Start () {
        pos = Vector2.zero;
        euler_angle = Vector3.zero;

        GameObject player = GameObject.FindGameObjectWithTag ( "Player" );
        plane_tr = player != null ? player.transform : null;
        // Without a player the component disables itself, so Update never reads a null transform.
        if ( plane_tr == null ) {
            enabled = false;
        }
    }
    
    void Update () {
        pos.x = plane_tr.position.x * pos_rate;
        pos.y = plane_tr.position.z * pos_rate;

        rectTrPlane.anchoredPosition = pos;

        // 自機のY回転方向の角度を取り、オブジェクトを回転させ、進行方向を表す。
        euler_angle = plane_tr.eulerAngles;
        // The yaw is mirrored: 90 degrees becomes a z rotation of 270.
        euler_angle.z = 360 - euler_angle.y;
        euler_angle.x = 0;
        euler_angle.y = 0;
        rectTrPlane.eulerAngles = euler_angle;
    }
}
