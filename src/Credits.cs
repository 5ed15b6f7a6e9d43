/*
 * Scrolls a credits layer upward inside its parent until the layer reaches the parent's height,
 * and shows the bundle version. A touch more than 10 units from the end tweens the layer to the
 * end. A touch near the end turns the parent's main buttons back on and removes the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class Credits : MonoBehaviour {

	public RectTransform rectTrScrollLayer;
	public Text textBundleVersion;
	
	private float scrollUpSpeed = 3f;
	private float endingLength;
	private bool isScroll;
	private float viewSizeHeight;

	void Awake () {
		textBundleVersion.text = string.Format ("V {0} free", Global.BundleVersion);

		viewSizeHeight = rectTrScrollLayer.transform.parent.GetComponent<RectTransform>().sizeDelta.y;

		StartScroll();
	}

	void StartScroll() {
		isScroll = true;
		// The coroutine is started by name so that OnTouch can stop it with
		// StopCoroutine("ScrollingView").
		StartCoroutine ("ScrollingView");
	}

	IEnumerator ScrollingView() {
		yield return null;
		
		Vector2 scroll_vec = Vector3.up * scrollUpSpeed;
		
		while(isScroll) {
			// The layer moves 3 units per 0.02-second wait, roughly 150 units a second.
			yield return new WaitForSeconds (0.02f);

			if (rectTrScrollLayer.anchoredPosition.y < viewSizeHeight) {
				rectTrScrollLayer.anchoredPosition += scroll_vec;
			} else {
				isScroll = false;
			}
		}
	}

	public void OnTouch() {
		if (g.gl != null) {
			g.gl.PlaySound_button();
		}

		StopCoroutine ("ScrollingView");
		
		if (Mathf.Abs(rectTrScrollLayer.anchoredPosition.y - viewSizeHeight) > 10) {
			Vector2 scroll_end_pos = new Vector2 (rectTrScrollLayer.anchoredPosition.x, viewSizeHeight);
			rectTrScrollLayer.DOAnchorPos(scroll_end_pos, 0.5f);
		} else {
			transform.parent.SendMessage ("SetMainButtonsActive", true, SendMessageOptions.DontRequireReceiver);
			rectTrScrollLayer.DOKill();
			Destroy (gameObject);
		}
	}
}
