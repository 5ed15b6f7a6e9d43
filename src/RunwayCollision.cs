/*
 * Handles contacts on the runway mesh. The first contact from an object named BodyCapsule gives
 * the MeshCollider a smooth physics material. Any contact from an object not tagged Wheel ends the
 * flight as a crash, unless a belly landing is in progress.
 */
using UnityEngine;

public class RunwayCollision : MonoBehaviour
{
    bool material_added;

    void OnCollisionEnter(Collision coll)
    {
        if (!material_added)
        {
            if (coll.collider.gameObject.name.Equals("BodyCapsule"))
            {
                var smooth = Resources.Load<PhysicMaterial>("FlightSimulator/SmoothSurface");
                var runway_collider = GetComponent<MeshCollider>();
                // The smooth material is assigned once, on the body's first contact.
                if (runway_collider != null && smooth != null)
                {
                    runway_collider.material = smooth;
                    // If the material or the MeshCollider is missing, the flag stays false, so
                    // later contacts try again.
                    material_added = true;
                }
            }
        }

        // 비행기가 날개나 섬을 부딪히면 crash
        if (!coll.gameObject.tag.Equals("Wheel"))
        {
            if (!FlightSimulator.FlightManager.IsBellyLanding())
            {
                // crash
                g.flight_mgr.FlightFinish(FlightSimulator.FlightManager.ResultType.CRASH);
            }
        }
    }
}
