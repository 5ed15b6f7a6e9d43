/*
 * Builds one of two paged airport pickers, the one that edits SelectedAirport[0] through g.gl.
 * After a start delay it fills a horizontally scrolling layer with pages of six thumbnails. It
 * also adds a copy of the last page before the first and a copy of the first page after the last,
 * so arrows, page dots and drags can wrap around without a visible jump. Each UpdateView locks the
 * item chosen in the sibling list and moves this list's select marker. The two pickers share state
 * through static fields each writes in Start and through calls to each other's UpdateView after a
 * tap; UpdateView needs unit_list and point_list, which exist only once InitScrollList has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class AirportSelectionScroll_0 : MonoBehaviour
{
	[Header("Reference Object")]
	public AirportSelectionVC		cs_airport_selection;
	public AirportSelectionScroll_1	cs_scroll_1;

	public RectTransform		scrolling_layer;
	public GameObject			prefab_scroll_list;
	public GameObject			prefab_button_point;
	public Image				image_point_parent;
	public Button				button_left;
	public Button				button_right;
	public Text[]				text_info_value = new Text[4];
	public Sprite				sprite_lock;
	public Sprite				sprite_select;
	public Image				image_airport;
	public Text					text_airport_name;

	/// <summary>
	/// Items per page, and also the number of child slots each page prefab needs, since slots 0 to
	/// 5 are all read with GetChild.
	/// </summary>
	private int					page_item_num = 6;
	private RectTransform		rt_page;

	/// <summary>
	/// 1-based page being shown; it equals the unit_list index of that page because unit 0 is the
	/// wrap copy of the last page.
	/// </summary>
	private int					selected_page = 1;

	private List<GameObject>	unit_list;
	private List<GameObject>	point_list;
	private string				item_name = "item_";
	private string				page_name = "page_";
	private string				point_name = "point";
	private const int			MAX_POINT_NUM = 20;

	private Vector3				begin_drag_position;

	private int					total_item_num;
	private int					total_page_num;

	/// <summary>
	/// Horizontal delta of the first touch, kept only when it is beyond ±50 and otherwise 0;
	/// OnEndDrag reads it to decide between a page step and rounding.
	/// </summary>
	private float				delta_x;
	/// <summary>
	/// Handle of the running ScrollLayerFocus; null when no snap is running.
	/// </summary>
	private Coroutine			co_focus;

	/// <summary>
	/// Own choice last drawn with the select marker, so the next UpdateView can clear it.
	/// </summary>
	private int					tmp_airport_idx_0;
	/// <summary>
	/// Index last drawn as locked in this list; the sibling seeds it in its Start, and UpdateView
	/// unlocks that item before locking the current one.
	/// </summary>
	public static int			tmp_airport_idx_1;
	
	/// <summary>
	/// Page count is the ceiling of items over six: 14 airports give 14 / 6 = 2 with remainder 2,
	/// so 3 pages.
	/// </summary>
	void Start ()
	{
		if (g.gl == null)
			return;

		total_item_num = Global.MaxAirportNum;
		total_page_num = total_item_num / page_item_num;
		if (total_item_num % page_item_num > 0)
			total_page_num++;

		// Restores this list's choice from PlayerPrefs (0 when never saved) and passes it to the
		// sibling's static field, so the sibling's first UpdateView unlocks the right item.
		g.gl.SelectedAirport [0] = PlayerPrefs.GetInt ("SELECTED_AIRPORT_0");
		AirportSelectionScroll_1.tmp_airport_idx_0 = g.gl.SelectedAirport [0];

		StartCoroutine (InitScrollList ());
	}

	IEnumerator InitScrollList() {
		yield return new WaitForSeconds (Global.DelayInitSeconds);

		unit_list	= new List<GameObject> ();

		//	set scrolling layer
		rt_page	= prefab_scroll_list.GetComponent<RectTransform> ();
		// Width is page width times (pages + 2); starting at x = -width shows unit 1, the real
		// first page.
		scrolling_layer.sizeDelta	= new Vector2 (rt_page.sizeDelta.x * (total_page_num + 2), 
												   scrolling_layer.rect.height);
		scrolling_layer.localPosition	= new Vector2 (-rt_page.sizeDelta.x, 
													    scrolling_layer.localPosition.y);

		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;

		//	setting scroll pages
		if (total_page_num > 1) {
			// With several pages, units 0 to total+1 are built; with one page or none, only real
			// pages exist and the arrows and dragging are switched off.
			for (int i = 0; i <= total_page_num + 1; i++)
				AddUnitList (i);
		}
		else {
			for (int i = 0; i < total_page_num; i++)
				AddUnitList (i);
			button_left.enabled = false;
			button_right.enabled = false;
			scrolling_layer.GetComponent<ScrollRect>().enabled	= false;
		}

		//	setting airport thumbnails
		foreach (GameObject unit in unit_list) {
			// The unit name carries its real page number, so each copy gets the same airports as
			// the page it mirrors. For 3 pages and 14 airports, page_2 maps to airports 12 to 17;
			// 12 and 13 are shown and the other slots are hidden.
			int unit_id = int.Parse (unit.name.Replace (page_name, string.Empty));
			for (int j = 0; j < page_item_num; j++) {
				GameObject obj = unit.transform.GetChild (j).gameObject;
				obj.GetComponent<Button>().onClick.AddListener (OnTouchItem);

				int airport_id = unit_id * page_item_num + j;
				if (airport_id < total_item_num) {
					obj.SetActive (true);
					// Starts fully transparent and fades to opaque over half a second with
					// DOTween.
					obj.GetComponent<Image> ().color	= new Color (1, 1, 1, 0);
					obj.GetComponent<Image> ().DOFade (1, 0.5f);

					Image image_thumb			= obj.GetComponent<Image> ();
					Image image_thumb_pressed	= obj.transform.FindChild ("ImagePressed").GetComponent<Image> ();
					image_thumb_pressed.sprite	= sprite_select;
					Sprite spr	= Resources.Load<Sprite> ("Image/AirportSelection/airportselect_airportthum_" + airport_id);
					// Falls back to a shared thumbnail when no sprite exists for this airport
					// index.
					if( spr == null )
						image_thumb.sprite			= Resources.Load<Sprite> ("Image/AirportSelection/airportselect_airportthum_grand");
					else
						image_thumb.sprite			= Resources.Load<Sprite> ("Image/AirportSelection/airportselect_airportthum_" + airport_id);
				}
				else
					obj.SetActive (false);
			}
		}

		//	setting scroll page points
		InitPointList ();

		// Integer division picks the page: airport 8 gives 8 / 6 + 1 = 2, and the layer jumps to x
		// = -2 * width with no animation.
		selected_page = g.gl.SelectedAirport [0] / page_item_num + 1;
		scrolling_layer.localPosition = new Vector3 (-rt_page.sizeDelta.x * selected_page, 0, 0);

		UpdateView ();
	}

	/// <summary>
	/// Creates one dot per page, named point1 to pointN and placed 30 units apart at y = -54. For 3
	/// pages the start is -(1 * 30 + 0) = -30, so the dots sit at x = -30, 0 and 30.
	/// </summary>
	void InitPointList() {
		point_list	= new List<GameObject> ();

		for (int i = 1; i <= total_page_num; i++) {
			GameObject point = Instantiate (prefab_button_point);
			point.transform.SetParent (image_point_parent.transform);
			point.transform.localScale	= Vector3.one;
			point.transform.localPosition	= new Vector3 (-(total_page_num / 2 * 30 + ((total_page_num + 1) % 2 * 15)) + (i - 1) * 30, -54, 0);

			point.GetComponent<Button> ().onClick.AddListener (OnTouchPoint);
			point.transform.name	= point_name + i;
			point_list.Add (point);
		}
	}

	void OnTouchPoint() {
		// The number after the dot's name prefix is the 1-based page to show.
		selected_page	= int.Parse (EventSystem.current.currentSelectedGameObject.name.Replace (point_name, string.Empty));
		SetPageIndex (selected_page);
	}

	void OnTouchItem() {
		g.gl.PlaySound_select ();

		// Taps whose grandparent is named ScrollLayer_1 are ignored here.
		string parent_name	= EventSystem.current.currentSelectedGameObject.transform.parent.parent.name;
		if (parent_name.Equals ("ScrollLayer_1"))
			return;
		// The index comes from selected_page, not from the tapped unit: item_2 on page 3 gives (3
		// - 1) * 6 + 2 = 14. Only a changed choice redraws both pickers and the view controller.
		int idx	= (selected_page - 1) * page_item_num + int.Parse (EventSystem.current.currentSelectedGameObject.name.Replace (item_name, string.Empty));
		if (idx != g.gl.SelectedAirport [0]) {
			g.gl.SelectedAirport [0] = idx;
			UpdateView ();
			cs_scroll_1.UpdateView ();
			cs_airport_selection.UpdateView ();
		}
	}

	/// <summary>
	/// Places unit idx one page width to the right per index from the prefab's own position and
	/// names it after the real page it shows. Index 0 mirrors the last page, index total+1 mirrors
	/// page 0, and the rest are idx - 1; with 3 pages the names are page_2, page_0, page_1, page_2,
	/// page_0.
	/// </summary>
	void AddUnitList(int idx) {
		GameObject unit = Instantiate (prefab_scroll_list);
		unit.transform.SetParent (scrolling_layer.transform);
		unit.transform.localPosition	= new Vector3 (rt_page.localPosition.x + rt_page.sizeDelta.x * idx, 
			rt_page.localPosition.y, 0);
		unit.transform.localScale		= Vector3.one;

		if (idx == 0)
			unit.name = page_name + (total_page_num - 1);
		else if (idx == total_page_num + 1)
			unit.name = page_name + 0;
		else
			unit.name = page_name + (idx - 1);

		// Units are added in index order, so this Insert appends.
		unit_list.Insert (idx, unit);
	}

	/// <summary>
	/// Moves the layer toward x = -width * index in five equal steps 0.01 s apart, with the gap
	/// measured once at the start, then clears co_focus.
	/// </summary>
	IEnumerator ScrollLayerFocus(int index) {
		float gap	= -(rt_page.sizeDelta.x * index) - scrolling_layer.localPosition.x;
		for (int i = 0; i < 5; i++) {
			scrolling_layer.localPosition	= new Vector3 (scrolling_layer.localPosition.x + gap / 5f, 0, 0);
			yield return new WaitForSeconds (0.01f);
		}
		co_focus	= null;
	}

	public void OnTouchLeft() {
		g.gl.PlaySound_button ();

		if (co_focus != null) {
			StopCoroutine ("ScrollLayerFocus");
			co_focus	= null;
		}

		// From page 1 the layer jumps left by total pages, from unit 1 to unit total+1, the
		// identical copy of page 0. It then animates one page right, onto the last page.
		if (selected_page <= 1) {
			selected_page	= total_page_num;
			scrolling_layer.localPosition = new Vector2 (scrolling_layer.localPosition.x - selected_page * rt_page.sizeDelta.x, 
				scrolling_layer.localPosition.y);
			SetPageIndex (selected_page);
		}
		else {
			selected_page--;
			SetPageIndex (selected_page);
		}
	}

	public void OnTouchRight() {
		g.gl.PlaySound_button ();

		if (co_focus != null) {
			StopCoroutine ("ScrollLayerFocus");
			co_focus	= null;
		}

		// From the last page at x = -total * width the layer jumps to x = 0, the copy of the last
		// page at unit 0, then animates to page 1.
		if (selected_page >= total_page_num) {
			selected_page	= 1;
			scrolling_layer.localPosition = new Vector2 (scrolling_layer.localPosition.x + total_page_num * rt_page.sizeDelta.x, 
			                                             scrolling_layer.localPosition.y);
			SetPageIndex (selected_page);
		}
		else {
			selected_page++;
			SetPageIndex (selected_page);
		}
	}

	/// <summary>
	/// Redraws the dots and markers first, then restarts the snap; stopping by name ends a snap
	/// started by name from any caller.
	/// </summary>
	public void SetPageIndex(int index) {
		UpdateView ();
		StopCoroutine ("ScrollLayerFocus");
		co_focus = StartCoroutine ("ScrollLayerFocus", index);
	}

	public void scrollViewDidScroll() {
		//	scrolling layer drag event
		if (Input.touchCount > 0) {
			// A negative delta means the finger moved left.
			if (Input.GetTouch (0).deltaPosition.x < -50 || Input.GetTouch (0).deltaPosition.x > 50) {
				delta_x = Input.GetTouch (0).deltaPosition.x;
				Debug.Log ("Delta_x = " + delta_x);
			}
			else
				delta_x = 0;
		} else
			delta_x = 0;
	}

	public void OnEndDrag() {

		if (co_focus != null) {
			StopCoroutine ("ScrollLayerFocus");
			co_focus	= null;
		}

		// A leftward flick goes to the next page and a rightward one to the previous; otherwise
		// the nearest page is found by rounding. With width 100 and x = -250 this gives 2 +
		// (int)(5 % 2) = 3; with x = -240 it gives 2 + (int)(4.8 % 2) = 2.
		if (delta_x < -50)
			selected_page++;
		else if (delta_x > 50)
			selected_page--;
		else
			selected_page = (int)(-scrolling_layer.localPosition.x / rt_page.sizeDelta.x) + (int)(-scrolling_layer.localPosition.x / (rt_page.sizeDelta.x/2f) % 2f);

		// Stepping past either end lands on a wrap copy; shifting by total pages moves to the
		// matching real page, so the snap starts from an identical view.
		if (selected_page > total_page_num) {
			selected_page = 1;
			scrolling_layer.localPosition = new Vector2 (scrolling_layer.localPosition.x + total_page_num * rt_page.sizeDelta.x, 
			                                             scrolling_layer.localPosition.y);
		}
		else if(selected_page < 1) {
			selected_page = total_page_num;
			scrolling_layer.localPosition = new Vector2 (scrolling_layer.localPosition.x - selected_page * rt_page.sizeDelta.x, 
			                                             scrolling_layer.localPosition.y);
		}

		SetPageIndex (selected_page);
	}

	public void UpdateView() {

		text_airport_name.text	= g.gl.AirportInfo[g.gl.SelectedAirport[0]].airport_name;

		// Fills only the dot whose number equals selected_page.
		for (int i = 0; i < total_page_num; i++) {
			if (int.Parse(point_list[i].name.Replace(point_name, string.Empty)) == selected_page) {
				point_list [i].transform.FindChild ("ImageFill").gameObject.SetActive (true);
			} else {
				point_list [i].transform.FindChild ("ImageFill").gameObject.SetActive (false);
			}
		}

		// unit_list index is page + 1 because unit 0 is the wrap copy, so airport 8 is unit 2,
		// slot 2; only that unit is changed, not its copy.
		int page_idx	= tmp_airport_idx_1 / page_item_num + 1;
		int item_idx	= tmp_airport_idx_1 % page_item_num;
		GameObject obj_unlock	= unit_list[page_idx].transform.GetChild (item_idx).gameObject;
		obj_unlock.GetComponent<Button> ().enabled = true;
		obj_unlock.transform.FindChild ("ImageLock").gameObject.SetActive (false);

		// Locks the sibling's current choice so it cannot also be picked here, and remembers it
		// for the next unlock.
		page_idx	= g.gl.SelectedAirport [1] / page_item_num + 1;
		item_idx	= g.gl.SelectedAirport [1] % page_item_num;
		GameObject obj_lock	= unit_list[page_idx].transform.GetChild (item_idx).gameObject;
		obj_lock.GetComponent<Button> ().enabled = false;
		Image image_lock	= obj_lock.transform.FindChild("ImageLock").GetComponent<Image>();
		image_lock.gameObject.SetActive (true);
		image_lock.sprite	= sprite_lock;

		tmp_airport_idx_1	= g.gl.SelectedAirport [1];

		// When both lists hold the same airport, the select marker is left as is; otherwise it
		// moves from the last drawn choice to the current one, and the large image takes that
		// thumbnail's sprite.
		if (g.gl.SelectedAirport [0] != g.gl.SelectedAirport [1]) {
			page_idx = tmp_airport_idx_0 / page_item_num + 1;
			item_idx = tmp_airport_idx_0 % page_item_num;
			GameObject obj_unselect = unit_list [page_idx].transform.GetChild (item_idx).gameObject; 
			Image image_unselect = obj_unselect.transform.FindChild ("ImageSelect").GetComponent<Image> ();
			image_unselect.gameObject.SetActive (false);

			page_idx = g.gl.SelectedAirport [0] / page_item_num + 1;
			item_idx = g.gl.SelectedAirport [0] % page_item_num;
			GameObject obj_select = unit_list [page_idx].transform.GetChild (item_idx).gameObject;
			Image image_select = obj_select.transform.FindChild ("ImageSelect").GetComponent<Image> ();
			image_select.gameObject.SetActive (true);
			image_select.sprite = sprite_select;

			image_airport.sprite = obj_select.GetComponent<Image> ().sprite;

			tmp_airport_idx_0	= g.gl.SelectedAirport [0];
		}
	}
}
