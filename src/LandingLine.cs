/*
 * Sizes two area transforms from a range and places them mirrored at equal positive and negative
 * z.
 */
using UnityEngine;

public class LandingLine : MonoBehaviour {

    public Transform[] areas;

    public void UpdateArea ( float range ) {
        // Only the first two entries of areas are used, so the array needs at least two. For
        // example, range 4.5 gives scale y 4 and z ±2.5.
        for ( int i = 0; i < 2; i++ ) {
            areas [ i ].localScale = new Vector3 ( 50.9f, range - 0.5f, 1f );
            float z = areas [ i ].localScale.y / 2f + 0.5f;
            if ( i == 1 ) {
                z = z * -1f;
            }
            areas [ i ].localPosition = new Vector3 ( 0f, 0f, z );
        }
    }
}
