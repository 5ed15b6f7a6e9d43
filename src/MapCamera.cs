/*
 * Renders the attached camera once into a 512 by 512 render texture and copies the pixels into a
 * Texture2D. The result is shown as a sprite on imageMap, and then the camera's own game object is
 * destroyed. Start runs as a coroutine so the camera can be switched off until the end of the
 * first frame before the capture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent ( typeof ( Camera ) )]
public class MapCamera : MonoBehaviour {

    public UnityEngine.UI.Image imageMap;

    IEnumerator Start () {
        
		Camera map_camera = GetComponent<Camera> ();

        // カメラを一旦止めて描画し直す
        map_camera.enabled = false;
        yield return new WaitForEndOfFrame ();
        map_camera.enabled = true;

		// テクスチャ作成
        int map_width = 512;
        int map_height = 512;

        // The current active render texture is saved so it can be restored after ReadPixels, which
        // reads from RenderTexture.active.
        var currentRT = RenderTexture.active;
        var rt = new RenderTexture ( map_width, map_height, 24 );
        Texture2D screenShot = new Texture2D ( map_width, map_height, TextureFormat.RGB24, false );

        map_camera.targetTexture = rt;
        map_camera.Render ();
        map_camera.targetTexture = null;

        RenderTexture.active = rt;
        screenShot.ReadPixels ( new Rect ( 0, 0, map_width, map_height ), 0, 0, false );
        screenShot.Apply ();
        RenderTexture.active = currentRT;

        // レンダーテクスチャの破棄
        GameObject.Destroy ( rt );

        // textureをimageに反映
        if ( imageMap != null && screenShot != null ) {
            // The sprite covers the whole texture with a centred pivot.
            imageMap.sprite = Sprite.Create ( screenShot, new Rect ( 0, 0, screenShot.width, screenShot.height ), new Vector2 ( 0.5f, 0.5f ) );
        }

        // cameraオブジェクトを削除
        GameObject.Destroy ( this.gameObject );
    }
}
