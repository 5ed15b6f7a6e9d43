using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// This component is bound to the mission line group of GAME SCENE.
/// Draw the Spline Path using Vectrosity in 3D/2D game.
/// </summary>
public class DrawSplinePath : MonoBehaviour {

    public enum Type { _2D, _3D_1L, _3D_2L }    //  2D: MiniMap / 3D: GameScene

    public int frequency = 60;          // Specifies the maximum frequency of the line
    public float draw_time = 0.05f;     // Amount of time draw the path
    public float line_width = 12f;
    public Material line_material;

    public bool instant_draw;           // Draw at once without any delay.
    public Type type;                   // Type of drawing path. 2D or 3D

    public Transform spline_canvas;     // GUITexture or Canvas for drawing 2D/3D
    public RectTransform rectTr2DFrame; // The size of UI texture(ex, Path_Line_2D). If this value is null, spline canvas will be full screen. 

    private BezierSpline spline;
    private VectorLine path_line, path_line2;
    private Rect rect_2d;
    float pos_rate;

    private void Start()
    {
        spline = g.spline;

        if (rectTr2DFrame == null)  // If UI texture is not set, use the entire screen.
            rect_2d = new Rect(0, 0, Screen.width, Screen.height);
        else
        {   // sets the position and size relative to a screen point.
            // All four values are scaled by Screen.width / 1280, so the frame is laid out for a
            // 1280-wide reference; e.g. at 1920 wide a 200-unit width becomes 300 pixels. Height
            // uses the width ratio too.
            rect_2d.x = rectTr2DFrame.anchoredPosition.x * Screen.width / 1280f;   // anchoredPosition: coordinates(position) of the rectangle. bottom-left coordinates of the canvas is 0,0
            rect_2d.y = rectTr2DFrame.anchoredPosition.y * Screen.width / 1280f;
            rect_2d.width = rectTr2DFrame.rect.width * Screen.width / 1280f;
            rect_2d.height = rectTr2DFrame.rect.height * Screen.width / 1280f;
        }
        line_width = line_width * Screen.width / 1280f;
        // Maps spline world units onto the frame: a frame 300 pixels wide gives 0.003, so a point
        // 50000 units from the origin lands 150 pixels from the frame centre.
        pos_rate = rect_2d.width / 100000f;

        if (type == Type._2D)
        {
            if (instant_draw) DrawPath2D_Instant();
            else StartCoroutine(DrawPath2D());
        }
        else if (g.gl != null && !g.gl.FreeFlight && g.gl.MissionInfo[g.gl.SelectedMission].show_guide_line)
        {
            // Two-line mode is skipped for alpine flight; nothing is drawn then.
            if (type == Type._3D_1L)                                DrawPath3D_OneLine();
            else if (type == Type._3D_2L && !FlightSimulator.FlightManager.IsAlpineFlight())        DrawPath3D_TwoLine();
        }
    }

    // Draw dot spline with coroutine.
    IEnumerator DrawPath2D()
    {
        if (spline == null) yield break;

        path_line = new VectorLine("MissionPath_2D", new List<Vector2>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line.material = line_material;
        path_line.layer = 0;                // Select layers which camera to draw the line.
        path_line.textureScale = 1f;        // applied in Vectrosity 2.7.4, last(up to date) version.
        
        float step_size = 1f / frequency;
        // Uses <= so both ends t=0 and t=1 are included, giving frequency + 1 points. frequency
        // must be above zero or step_size divides by zero.
        for (int f = 0; f <= frequency; f++)
        {
            Vector3 pos3 = spline.GetPoint(f * step_size) * pos_rate;
            // World x and z become screen x and y, offset so the spline origin sits at the centre
            // of the frame; world y (height) is dropped.
            Vector2 pos = new Vector2(pos3.x + 0.5f * rect_2d.width + rect_2d.x, pos3.z + 0.5f * rect_2d.height + rect_2d.y);
            path_line.points2.Add(pos);
            // Redrawn after each added point so the path grows visibly; a full trace takes about
            // (frequency + 1) * draw_time seconds.
            path_line.Draw();
            yield return new WaitForSeconds(draw_time); // Wait for seconds
        }
    }

    void DrawPath2D_Instant() // Draw spline line all at once. 
    {
        if (spline == null) return;

        path_line = new VectorLine("MissionPath_2D", new List<Vector2>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line.material = line_material;
        path_line.layer = 0;                // Select layers which camera to draw the line.
        path_line.textureScale = 1f;        // applied in Vectrosity 2.7.4, last(up to date) version.

        float step_size = 1f / frequency;
        for (int f = 0; f <= frequency; f++)
        {
            Vector3 pos3 = spline.GetPoint(f * step_size) * pos_rate;
            Vector2 pos = new Vector2(pos3.x + 0.5f * rect_2d.width + rect_2d.x, pos3.z + 0.5f * rect_2d.height + rect_2d.y);
            path_line.points2.Add(pos);
        }
        path_line.Draw();
    }

    void DrawPath3D_OneLine()  // Draw 3D path with vectrosity.
    {
        if (spline == null) return;
        VectorLine.SetCamera3D();

        path_line = new VectorLine("MissionPath_3D", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line.material = line_material;
        path_line.layer = 0;                // Select layers which camera to draw the line.
        path_line.textureScale = 1f;        // applied in Vectrosity 2.7.4, last(up to date) version.

        float step_size = 1f / frequency;
        for (int f = 0; f <= frequency; f++)
        {
            Vector3 pos = spline.GetPoint(f * step_size);
            path_line.points3.Add(pos);
        }
        path_line.Draw3D();
        // Colour is set after Draw3D.
        path_line.SetColor(Color.yellow);   // sets the color of a line after it has been drawn.

        // The lines are drawn by new created Canvas object by Vectrosity Script. The parent has to be changed to current canvas.
        if (spline_canvas) path_line.rectTransform.SetParent(spline_canvas);
    }

    // Draw two long lines near starting point or landing point
    void DrawPath3D_TwoLine()  // Draw 3D path with vectrosity.
    {
        if (spline == null) return;
        VectorLine.SetCamera3D();

        path_line = new VectorLine("MissionPath_3D", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line2 = new VectorLine("MissionPath2_3D", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);
        
        path_line.material = line_material;
        path_line2.material = line_material;
        path_line.layer = 0;                // Select layers which camera to draw the line.
        path_line2.layer = 0;

        float step_size = 1f / frequency;
        for (int f = 0; f <= frequency; f++)
        {
            Vector3 pos = spline.GetPoint(f * step_size);
            Vector3 dir = spline.GetDirection(f * step_size);              
            // Horizontal offset perpendicular to the travel direction, 40 units to each side, so
            // the two lines run parallel either side of the path. A vertical direction gives a
            // zero cross product and both lines collapse onto the path.
            Vector3 modified = Vector3.Cross(Vector3.up, dir).normalized * 40f;

            path_line.points3.Add(pos - modified);
            path_line2.points3.Add(pos + modified);
        }

        // Select camera to draw the line.
        Vector3 campos = Camera.main.transform.position;
        Quaternion camrot = Camera.main.transform.rotation;
        Vector3 dir2 = spline.GetPoint(1f) - spline.GetPoint(0f);
        Vector3 nor = Vector3.Cross(Vector3.up, dir2).normalized;
        // Places the camera 10000 units to the side of the segment between the spline ends,
        // looking back at it.
        Camera.main.transform.position = (spline.GetPoint(0f) + spline.GetPoint(1f)) / 2f + nor * 10000f;
        Camera.main.transform.rotation = Quaternion.LookRotation(-nor);

        path_line.Draw3D();   // Draw in 3D space.
        path_line2.Draw3D();

        Camera.main.transform.position = campos;
        Camera.main.transform.rotation = camrot;

        // The lines are drawn by new created Canvas object by Vectrosity Script. The parent has to be changed to current canvas.
        if (spline_canvas)
        {
            path_line.rectTransform.SetParent(spline_canvas);
            path_line2.rectTransform.SetParent(spline_canvas);
        }
    }

    void DrawPath_TOL()  // Draw 3D path with vectrosity.
    {
        VectorLine.SetCamera3D();

        path_line = new VectorLine("MissionPath_3D", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line2 = new VectorLine("MissionPath2_3D", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);

        path_line.material = line_material;
        path_line2.material = line_material;
        path_line.layer = 0;                // Select layers which camera to draw the line.
        path_line2.layer = 0;

        TOLPathManager td = GetComponent<TOLPathManager>();
        if (td == null)
        {
            Debug.Log("TOPathManager Component is not existed");
            return;
        }

        float step_size = 1f / frequency;
        for (int f = 0; f <= frequency; f++)
        {
            Vector3 pos = td.GetPoint(f * step_size);
            // Unlike the spline version, one direction from the manager is used for every point,
            // so the offset is the same along the whole path.
            Vector3 dir = td.Direction;
            Vector3 modified = Vector3.Cross(Vector3.up, dir).normalized * 40f;

            path_line.points3.Add(pos - modified);
            path_line2.points3.Add(pos + modified);
        }

        Color color = Color.cyan;
        // Partly transparent cyan, separating these lines from the yellow single line.
        color.a = 0.6f;

        path_line.Draw3D();   // Draw in 3D space.
        path_line.SetColor(color);   
        path_line2.Draw3D();
        path_line2.SetColor(color);   

        // The lines are drawn by new created Canvas object by Vectrosity Script. The parent has to be changed to current canvas.
        if (spline_canvas)
        {
            path_line.rectTransform.SetParent(spline_canvas);
            path_line2.rectTransform.SetParent(spline_canvas);
        }
    }

    public void SetLineActive(bool active)
    {
        if (spline_canvas) spline_canvas.gameObject.SetActive(active);                
    }

    public void DrawNewLine()   // Draw new line for when mission type changes
    {
        // Old line objects are destroyed first so redrawing does not stack duplicates on the
        // canvas.
        if (path_line != null) Destroy(path_line.rectTransform.gameObject);
        if (path_line2 != null) Destroy(path_line2.rectTransform.gameObject);

        spline = g.spline;   // Mission line must be changed at the moment. 
        // Always redraws as two lines, whatever the configured type.
        DrawPath3D_TwoLine();
    }
}
