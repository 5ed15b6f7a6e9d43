/*
 * Raises the scene's terrain and airport transforms by per-airport vertical offsets when the scene
 * starts. In free flight, the airport id comes from the selection for the current scene index. In
 * a mission, it comes from airport0 for scene 0 and from airport1 otherwise. Ids not listed in the
 * switch get zero offsets, so nothing moves.
 */
using UnityEngine;

public class TerrainPosition : MonoBehaviour
{
    public Transform[] trTerrain;
    public Transform[] trAirport;

    void Awake()
    {
        SetPosition();
    }

    void SetPosition()
    {
        float terrain_y = 0;             // add/subtract terrain's y
        float airport_y = 0;             // add/subtract airport's y

        int airport_id = 0;
        if (g.gl.FreeFlight)
        {
            airport_id = g.gl.SelectedAirport[g.gl.CurrentSceneIdx];
        }
        else if (g.gl.CurrentSceneIdx == 0)
        {
            airport_id = g.gl.MissionInfo[g.gl.SelectedMission].airport0;
        }
        else
        {
            airport_id = g.gl.MissionInfo[g.gl.SelectedMission].airport1;
        }

        // Only PYEONGTAEK, CHANO and HAMPTON also raise the airport, by 10. For example,
        // PYEONGTAEK lifts the terrain by 50 and the airport by 10.
        switch (airport_id)
        {
            case (int)Airport.INCHEON:
                terrain_y = 30;
                break;
            case (int)Airport.PYEONGTAEK:
                terrain_y = 50;
                airport_y = 10;
                break;
            case (int)Airport.BANDARAYA:
                terrain_y = 40.55f;
                break;
            case (int)Airport.CHANO:
                terrain_y = 40.17f;
                airport_y = 10;
                break;
            case (int)Airport.FAILLEFER:
                terrain_y = 30.2f;
                break;
            case (int)Airport.JAGWADONG:
                terrain_y = 10;
                break;
            case (int)Airport.SINDEKALIJE:
                terrain_y = 30.4f;
                break;
            case (int)Airport.EMPTY_SPACE:
                terrain_y = 40;
                break;
            case (int)Airport.CARDIFF:
                terrain_y = 30.2f;
                break;
            case (int)Airport.HAMPTON:
                terrain_y = 40;
                airport_y = 10;
                break;
            case (int)Airport.SYDNEY:
                terrain_y = 37;
                break;
            case (int)Airport.HONGKONG:
                terrain_y = 40;
                break;
        }

        var terrain_offset = Vector3.up * terrain_y;
        for (int i = 0; i < trTerrain.Length; i++)
        {
            // The offsets are added to the positions set in the scene, so they are relative and
            // applied once, from Awake; a second call to SetPosition would add them again.
            trTerrain[i].position += terrain_offset;
        }

        var airport_offset = Vector3.up * airport_y;
        for (int i = 0; i < trAirport.Length; i++)
        {
            trAirport[i].position += airport_offset;
        }
    }
}
