/*
 * Lets the user pan, pinch-zoom and rotate a chosen photo inside a 1280x960 reference view, then
 * crops the centred 200x200 square and saves it as user.png. Update sends one-finger drags into
 * view_center and two-finger pinches into view_scale. Each change goes through DrawPhoto, which
 * clamps the centre so the photo keeps covering the crop square, then writes position and scale to
 * rectTrImage. A picked file arrives through SetPhoto, and ResizeImage fits it to the view and
 * sets the zoom floor. OnSetPhoto renders _camera off-screen, reads the square, saves it as PNG
 * and replaces this view with the options view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

public class PhotoVC : MonoBehaviour {

	public RectTransform rectTrImage;
	public Camera _camera;

	private Ray _ray;

	private Vector2 touch_pos;
	private Vector2 past_touch_pos;
	private Vector2 view_center;
	/// <summary>
	/// Reference view size set in InitTouchData; DrawPhoto, the pinch mapping and ResizeImage all
	/// work in these units rather than in screen pixels.
	/// </summary>
	private Rect win_size;
	/// <summary>
	/// 1 when past_touch_pos came from a single finger, 2 when it came from a pinch midpoint; the
	/// touch handlers use it to rebuild baselines after a switch between gestures.
	/// </summary>
	private int past_touch_count;
	private float y_half, x_half;
	private float view_top, view_btm, view_left, view_right;
	private float view_scale;
	private float old_dist;
	private float sensitivity;
	
	/// <summary>
	/// Side of the square that OnSetPhoto crops and that minimum_scale keeps the scaled photo from
	/// shrinking below.
	/// </summary>
	private const float photo_rect_size_x = 200;
	private const float photo_rect_size_y = 200;

	public Text text_title;
	public Text text_sub_title;
	public Text text_photo_roll;
	public Text text_ok;
	public Text text_back;
	Etc.Classes.Lang.Lang lang_mgr;

    private Image imagePhoto;
    /// <summary>
    /// Lowest view_scale a pinch may reach; ResizeImage recomputes it for each photo.
    /// </summary>
    private float minimum_scale = 0.3f;
    /// <summary>
    /// True after an odd number of quarter turns, when the photo's width lies along the vertical
    /// axis.
    /// </summary>
    private bool is_rotate = false;
    
	void InitTouchData (){
		view_scale = 1.0f;
		view_center = Vector2.zero;
		win_size = new Rect(0,0,1280,960);
		sensitivity = 2.0f;
	}
	
	// Update is called once per frame
	void Update () {
        // Each step checks touch count and phase itself, so at most one of them acts in a given
        // frame.
        TouchBegan();
		TouchMoved ();
		MultiTouch ();
	}
	
	void InitPhoto (){
		view_center = Vector2.zero;
	}
	
	/// <summary>
	/// Clamps view_center so the scaled photo covers the square from -100 to +100 around the view
	/// centre, which is the area OnSetPhoto crops, then applies centre and zoom. The test up &gt;
	/// -height/2 reduces to centre &gt; half - 100, so with a half extent of 300 the centre stays
	/// between -200 and 200. Only one bound is applied per axis.
	/// </summary>
	void DrawPhoto (){
        // After a quarter turn the width spans the vertical axis, so width_half bounds y and
        // height_half bounds x.
        if (is_rotate) {
            float height_half = view_scale * imagePhoto.sprite.texture.height / 2;
            float width_half = view_scale * imagePhoto.sprite.texture.width / 2;
            float up = view_center.y - width_half - (win_size.height / 2 - 100);
            float down = view_center.y + width_half + (win_size.height / 2 - 100);
            float left = view_center.x - height_half - (win_size.width / 2 - 100);
            float right = view_center.x + height_half + (win_size.width / 2 - 100);

            if (up > -win_size.height / 2) {
                view_center.y = width_half - 100;
            } else if (down < win_size.height / 2) {
                view_center.y = -width_half + 100;
            }
            if (left > -win_size.width / 2) {
                view_center.x = height_half - 100;
            } else if (right < win_size.width / 2) {
                view_center.x = -height_half + 100;
            }

            rectTrImage.anchoredPosition = view_center;
            rectTrImage.localScale = new Vector3(view_scale, view_scale,1);
        }
        else {
            float width_half = view_scale * imagePhoto.sprite.texture.width / 2;
            float height_half = view_scale * imagePhoto.sprite.texture.height / 2;
            float up = view_center.y - height_half - (win_size.height / 2 - 100);
            float down = view_center.y + height_half + (win_size.height / 2 - 100);
            float left = view_center.x - width_half - (win_size.width / 2 - 100);
            float right = view_center.x + width_half + (win_size.width / 2 - 100);

            if (up > -win_size.height / 2) {
                view_center.y = height_half - 100;
            } else if (down < win_size.height / 2) {
                view_center.y = -height_half + 100;
            }
            if (left > -win_size.width / 2) {
                view_center.x = width_half - 100;
            } else if (right < win_size.width / 2) {
                view_center.x = -width_half + 100;
            }

            rectTrImage.anchoredPosition = view_center;
            rectTrImage.localScale = new Vector3(view_scale, view_scale,1);
        }
	}
	
	/// <summary>
	/// Records where a one-finger touch starts, as the baseline that TouchMoved pans from.
	/// </summary>
	void TouchBegan (){
		bool is_over = false;

		
		if(Input.touchCount != 1)
			return;
		
		if(Input.GetTouch(0).phase != TouchPhase.Began)
			return;
		
		_ray = _camera.ScreenPointToRay(Input.GetTouch(0).position);
		
		touch_pos = Input.GetTouch(0).position;
		
		if (is_over)
			return;
		
		past_touch_pos = touch_pos;
		past_touch_count = 1;
	}
	
	/// <summary>
	/// Pans by the finger's movement since the last frame times sensitivity, so a 10 pixel drag
	/// moves the centre by 20 units.
	/// </summary>
	void TouchMoved (){
		if(Input.touchCount != 1)
			return;
		
		if(Input.GetTouch(0).phase != TouchPhase.Moved)
			return;

		
		touch_pos = Input.GetTouch(0).position;

		// Skipped when the baseline came from a pinch, so lifting one finger does not make the
		// photo jump; the baseline is still refreshed below.
		if (past_touch_count == 1)
		{
			view_center.x += (touch_pos.x - past_touch_pos.x) * sensitivity;
			view_center.y += (touch_pos.y - past_touch_pos.y) * sensitivity;
			DrawPhoto();
		}
		
		past_touch_pos = touch_pos;
		past_touch_count = 1;
	}

	void TouchEnded (){
		bool is_over = false;

		
		if(Input.touchCount != 1)
			return;
		
		if(Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		
		touch_pos = Input.GetTouch(0).position;
		
		if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
			is_over = true;
		
		if (is_over)
			return;
	}
	
	/// <summary>
	/// Pinch handling reads only the first two touches. The ratio of the finger distance to
	/// old_dist multiplies view_scale, and the midpoint's movement plus a zoom correction moves
	/// view_center.
	/// </summary>
	void MultiTouch () {
		if (Input.touchCount < 2)
			return;
		
		Touch t1 = Input.touches[0];
		Touch t2 = Input.touches[1];
		
		// A new finger resets the distance and midpoint baselines, so the first moved frame gives
		// a ratio of 1.
		if (t1.phase==TouchPhase.Began || t2.phase == TouchPhase.Began)
		{ // 처음 터치
			old_dist = Vector2.Distance(t1.position, t2.position);
			past_touch_pos = Vector2.Lerp(t1.position, t2.position, 0.5f);
			past_touch_count = 2;
		}
		if (t1.phase==TouchPhase.Moved || t2.phase == TouchPhase.Moved)
		{ // 이동|확대축소 중
			// After a one-finger pan, past_touch_pos holds a single finger's position, so both
			// baselines are rebuilt here.
			if (past_touch_count == 1)
			{
				old_dist = Vector2.Distance(t1.position, t2.position);
				past_touch_pos = Vector2.Lerp(t1.position, t2.position, 0.5f);
			}
			

			float new_dist = Vector2.Distance(t1.position, t2.position);
			float scale = new_dist/old_dist;
            // Above 4x, zooming in is blocked while zooming out still works; with no cap, a finger
            // distance going from 100 to 150 pixels gives 1.5 and turns a zoom of 1.0 into 1.5.
            if (view_scale > 4.0f && scale > 1.0f)
            {
                scale = 1.0f;
            }
			// 확대/축소
			view_scale *= scale;
            // At the floor, old_dist is left unchanged so later ratios stay relative to it, and
            // view_center is resynced with the on-screen position.
            if (view_scale < minimum_scale)
            {
                view_scale = minimum_scale;
                view_center = rectTrImage.anchoredPosition;
            }
            else
            {
                old_dist = new_dist;
                
                touch_pos = Vector2.Lerp(t1.position, t2.position, 0.5f);
                // Shifts the centre away from the pinch midpoint by (scale - 1) times their offset
                // so the point under the fingers stays put while zooming. The midpoint is taken
                // from screen pixels into the reference view, relative to its centre.
                Vector2 pinch_point = new Vector2((touch_pos.x / Screen.width - 0.5f) * win_size.width, (touch_pos.y / Screen.height - 0.5f) * win_size.height);
                Vector2 scaled_point = getScaledDifferencePoints(view_center, pinch_point, scale - 1);
                // Adds the midpoint's movement since the last frame to the zoom correction.
                view_center.x += touch_pos.x + scaled_point.x - past_touch_pos.x;
                view_center.y += touch_pos.y + scaled_point.y - past_touch_pos.y;
                past_touch_pos = touch_pos;
            }

			// Runs on both branches so that the clamped position and the zoom are applied again.
			DrawPhoto();
			// 이동
			past_touch_count = 2;
		}
	}
	
	//return the difference distance (often shortened to diff) 
	private Vector2 getScaledDifferencePoints(Vector2 from, Vector2 to, float scale){
		// Gives (from - to) times scale; for example, from (0,0), to (100,50) and a scale of 0.5
		// give (-50,-25).
		Vector2 diff = new Vector2 ();
		diff.x = (from.x - to.x)*scale;
		diff.y = (from.y - to.y)*scale;
		return diff;
	}

    // Use this for initialization
	void Start () {
        // Without g.gl nothing is set up, including imagePhoto and the touch defaults.
        if (g.gl == null)
        return;

        // Loads strings from the subview language table, keyed as photo_ followed by the current
        // language.
        lang_mgr = new Etc.Classes.Lang.Lang ("Language/subview", string.Format ("photo_{0}",g.gl.Language.ToString ()));

        text_title.text = lang_mgr.getString ("title");
        text_sub_title.text = lang_mgr.getString ("title");
        text_photo_roll.text = lang_mgr.getString ("photo_roll");
        text_ok.text = lang_mgr.getString ("ok");
        text_back.text = lang_mgr.getString ("back");
		// Instantiate adds (Clone) to the object's name, so this sets a fixed name.
		gameObject.name = "PhotoVC";

        imagePhoto = rectTrImage.GetComponent<Image>();
		InitTouchData();
        // Shows the last saved crop at the default zoom without going through ResizeImage, so the
        // RectTransform keeps its size.
        LoadPhotoImage();
	}

	public void OnOpenPhoto(){
        // Reaches any component on this object that has an OpenPhoto method, such as PhotoAndroid;
        // if there is none, nothing happens.
        gameObject.SendMessage("OpenPhoto", SendMessageOptions.DontRequireReceiver);
	}

	public void OnBack(){
        g.gl.PlaySound_back_button();
		// Destroy takes effect at the end of the frame, so the options view below is still
		// created.
		Destroy (gameObject);
        GameObject obj_load = (GameObject)Instantiate(Resources.Load("SubView/Option/OptionVC"));
	}

	void LoadPhotoImage (){
        try
        {
            if (File.Exists(GetPhotoFilePath()))
            {
                byte[] bytes = File.ReadAllBytes(GetPhotoFilePath());

                // LoadImage replaces the 2x2 placeholder's size with that of the decoded image;
                // images under 32 pixels on either side are rejected, and exceptions are only
                // logged.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);

                if (tex.LoadImage(bytes) && tex.width >= 32 && tex.height >= 32)
                {
                    Sprite photoSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    imagePhoto.sprite = photoSprite;
                }
            }
            else
            {
                Debug.Log("saved photo not exist");
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("error - " + e.ToString());
        }
	}

	public void OnSetPhoto(){
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
        // Bottom-left corner of the centred square; for a 1280x960 view this is (540,380),
        // covering 540 to 740 by 380 to 580, the area that DrawPhoto keeps covered.
        Vector2 pos = new Vector2(size.x / 2 - 100, size.y / 2 - 100);
        // ReadPixels reads from RenderTexture.active, so the previously active target is saved and
        // restored around it.
        RenderTexture prev = RenderTexture.active;
        // set a RenderTexture where the camera can draw into;
        RenderTexture renderTexture = new RenderTexture((int)size.x, (int)size.y, 24);

        Texture2D texture = new Texture2D((int)photo_rect_size_x, (int)photo_rect_size_y, TextureFormat.RGB24, false);

        // do the actual rendering
        _camera.targetTexture = renderTexture;
        _camera.Render();
        _camera.targetTexture = null;

        // read the renderTexture into a new Texture2D
        RenderTexture.active = renderTexture;

        texture.ReadPixels(new Rect((int)pos.x, (int)pos.y, photo_rect_size_x, photo_rect_size_y), 0, 0, false);
        texture.Apply();


        RenderTexture.active = prev;

        // and cleanup
        Destroy(renderTexture);

		if (imagePhoto != null && texture != null)
		{
			Sprite photoSprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			imagePhoto.sprite = photoSprite;
		}

		SaveTextureFile (texture);

		ClosePhotoVC ();
	}

    /// <summary>
    /// Turns the image a quarter turn about z; is_rotate flips each time, and DrawPhoto clamps
    /// again using the swapped extents.
    /// </summary>
    public void OnRotatePhoto()
    {
        imagePhoto.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, imagePhoto.GetComponent<RectTransform>().eulerAngles.z + 90);
        is_rotate = !is_rotate;
        DrawPhoto();
    }

	/// <summary>
	/// Receives a picked file path, for example from PhotoAndroid.unitySetPhoto; missing files,
	/// unreadable files and images under 32 pixels are logged or ignored.
	/// </summary>
	public void SetPhoto(string file_path){
		if (!File.Exists(file_path))
		{
			Debug.Log ("File not exist");
			return;
		}

		try
		{
			byte[] bytes = File.ReadAllBytes(file_path);

			Texture2D tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);

			if (tex.LoadImage(bytes) && tex.width >= 32 && tex.height >= 32)
			{
                g.gl.PlaySound_select();
                ResizeImage(tex);
	
			}
		}
		catch (System.Exception e)
		{
			Debug.Log ("error - " + e.ToString ());
		}

	}

	/// <summary>
	/// Overwrites user.png; write exceptions propagate to the caller.
	/// </summary>
	void SaveTextureFile(Texture2D texture){

		byte[] pngData = texture.EncodeToPNG();

		File.WriteAllBytes(GetPhotoFilePath(), pngData);
	}

	/// <summary>
	/// Sets a starting zoom that fits the photo in the 1280x960 view, and sets minimum_scale so
	/// that neither scaled side drops below 200.
	/// </summary>
	private void ResizeImage (Texture2D texture){
		//View의 Resolution이 1280*960일 때 그릴 수 있는 최대 사이즈
		float view_scale = 1f;
		if(texture.width > texture.height){
			if(texture.width > win_size.width){
				// e.g. 2560x1000 gives 0.5.
				view_scale = win_size.width / texture.width;
			}
			// A landscape photo can still be too tall for the 4:3 view, e.g. 1200x1000 gives 0.96.
			view_scale = Mathf.Min(view_scale, win_size.height / texture.height);
		}
		else{
			// Portrait and square photos are fitted by height only, so 800x1920 gives 0.5.
			if(texture.height > win_size.height){
				view_scale = win_size.height / texture.height;
			}
		}

		float tex_x_scale, tex_y_scale;
		tex_x_scale = photo_rect_size_x / texture.width;
		tex_y_scale = photo_rect_size_y / texture.height;

		// The larger ratio wins; 400x1000 gives 0.5 over 0.2, which keeps the narrow side at least
		// 200 wide.
		if (tex_x_scale >= tex_y_scale) 
			minimum_scale = tex_x_scale;
		else
			minimum_scale = tex_y_scale;

		// The local view_scale shadows the field until this assignment.
		this.view_scale = view_scale;

		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f));

		if (sprite != null) {
			// Using the native pixel size here leaves localScale, set by DrawPhoto, as the only
			// zoom.
			imagePhoto.rectTransform.sizeDelta= new Vector2(texture.width,texture.height);
            imagePhoto.sprite = sprite;
			// Recentres the photo before DrawPhoto clamps it and applies the new zoom.
			InitPhoto ();
			DrawPhoto ();
		}
	}

	private void ClosePhotoVC (){
        g.gl.PlaySound_back_button();
		Destroy (gameObject);
        GameObject obj_load = (GameObject)Instantiate(Resources.Load("SubView/Option/OptionVC"));
	}

	/// <summary>
	/// Single path shared by LoadPhotoImage, SaveTextureFile and CreatePhotoSprite.
	/// </summary>
	public static string GetPhotoFilePath(){
		return Global.GetLocalFilePath () + "/user.png";
	}

	/// <summary>
	/// Static, so other code can show the saved photo without this view; returns null when the file
	/// is missing, unreadable or under 32 pixels on a side.
	/// </summary>
	public static Sprite CreatePhotoSprite(){
		string path = GetPhotoFilePath ();
				

		if (!File.Exists(path))
		{
			Debug.Log ("File not exist");
			return null;
		}

		Sprite sprite = null;

		try
		{
			byte[] bytes = File.ReadAllBytes(path);

			Texture2D tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);

			if (tex.LoadImage(bytes) && tex.width >= 32 && tex.height >= 32)
			{
				sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}

		}
		catch (System.Exception e)
		{
			Debug.Log ("error - " + e.ToString ());
		}

		return sprite;
	}
}
