/*
 * Lets UI raycasts hit the Image only where its sprite texture has nonzero alpha.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter {
	
	Sprite _sprite;
	
	private void Start() {
		_sprite = GetComponent<Image>().sprite;
	}
	
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
		RectTransform rt = (RectTransform)transform;
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out localPoint);
		
		// The local point is shifted by the pivot and divided by the rect size to give a 0 to 1
		// fraction. With width 100, pivot 0.5 and local x 0 this gives 0.5, which a 64-wide
		// texture rect at x 0 maps to pixel 32.
		var fixedPoint = new Vector2((localPoint.x + rt.pivot.x * rt.rect.width) / rt.rect.width, (localPoint.y + rt.pivot.y * rt.rect.height) / rt.rect.height);
		var rect = _sprite.textureRect;
		var x = Mathf.FloorToInt(rect.x + rect.width * fixedPoint.x);
		var y = Mathf.FloorToInt(rect.y + rect.height * fixedPoint.y);
		
		try {
			return (_sprite.texture.GetPixel(x, y).a > 0);
		} catch (UnityException) {
			Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
			Destroy(this);
			return false;
		}
	}
	
}
