/*
 * Lists airplane filters as pooled row buttons, with row 0 for all airplanes and row n for
 * PlaneInfo[n - 1], and turns a tapped row into the ranking screen's airplane filter. Start fixes
 * the item count at 12, reads the row height, and starts a coroutine that builds the rows after
 * Global.DelayInitSeconds. UpdateScrollView stays idle until the rows are laid out. Row names
 * carry the item index, and scrolling recycles rows as in RankingMissionScroll_0. A tap writes the
 * filter to RankingVC and sends messages to components on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class RankingMissionScroll_1 : MonoBehaviour {
	const int MAX_DISPLAY_SCROLL_NUM = 14;

	public GameObject prefab_scroll_list;
	public RectTransform scrolling_layer;

	List<GameObject> unit_list;
	Vector3 begin_drag_position;
	int start_main_idx;
	int total_item_num;
	bool is_init_complete;
	int scroll_item_distance;
	/// <summary>
	/// Airplane index of the selection, one less than its row index; -1 is the All row, so All is
	/// highlighted at first.
	/// </summary>
	int selected_button = -1;
	
	string prefab_name = "scroll_content_";

	void Start()
	{
        total_item_num = 12;
		scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform>().sizeDelta.y;
		unit_list = new List<GameObject>();
		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
		StartCoroutine(InitScrollList());
	}

	IEnumerator InitScrollList()
	{
		yield return new WaitForSeconds(Global.DelayInitSeconds);
		
		for (int i=0; i< MAX_DISPLAY_SCROLL_NUM; i++) {
			if (i >= total_item_num) break;
			GameObject instance_scroll_list = (GameObject)GameObject.Instantiate(prefab_scroll_list);
			instance_scroll_list.GetComponent<Button>().onClick.AddListener(OnTouchItem);			// selected item
			
			unit_list.Add (instance_scroll_list);
		}
		
		ResetScrollList();
	}

	void OnTouchItem ()
	{
		g.gl.PlaySound_select();

		// Row index minus one: row 0 (All) gives -1, the value RankingVC.selected_airplane uses
		// for no filter, and row 3 gives airplane 2.
		selected_button = int.Parse(EventSystem.current.currentSelectedGameObject.name.Replace(prefab_name, string.Empty)) - 1;
		
		UpdateScrollView();
		RankingVC.selected_page = RankingVC.Selected_Page.Head;
		// The selected mission is left unchanged; only the page, own rank and airplane filter are
		// reset.
		RankingVC.my_rank = 0;
		RankingVC.selected_airplane = selected_button;
		
		// Argument 1 toggles the airplane drop-down in any component on this GameObject that
		// defines OnTouchMenu.
		SendMessage("OnTouchMenu", 1, SendMessageOptions.DontRequireReceiver);
        SendMessage("UpdateRankingInfo", SendMessageOptions.DontRequireReceiver);
	}

	void ResetScrollList ()
	{
		scrolling_layer.sizeDelta = new Vector2(scrolling_layer.sizeDelta.x, total_item_num * scroll_item_distance + 20);
		scrolling_layer.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0);
		
		Vector3 zero_vector = scrolling_layer.position;
		int count = 0;
		foreach (GameObject instance_scroll_list in unit_list) {
			instance_scroll_list.transform.name = string.Format("{0}{1}", prefab_name, count);
			instance_scroll_list.transform.SetParent(scrolling_layer.transform);
			
			RectTransform cur_rect_transform = instance_scroll_list.GetComponent<RectTransform>();
			cur_rect_transform.localScale = Vector3.one;
			cur_rect_transform.position = zero_vector;
			cur_rect_transform.localPosition = new Vector3(cur_rect_transform.localPosition.x, cur_rect_transform.localPosition.y - count * scroll_item_distance, 0);
			
			count++;
		}
		
		is_init_complete = true;
		UpdateScrollView();
	}

	void UpdateScrollView ()
	{
		if(!is_init_complete) {
			return;
		}

		foreach (GameObject instance_scroll_list in unit_list) {
			int instance_index = int.Parse(instance_scroll_list.transform.name.Replace(prefab_name, string.Empty));
			if(instance_index < total_item_num) {
				instance_scroll_list.SetActive(true);
				Text airplane_text = instance_scroll_list.transform.FindChild("Text").GetComponent<Text>();

                // Row 0 reads All; every other row shows the airplane one index lower.
                if (instance_index > 0)
                {
				    airplane_text.text = g.gl.PlaneInfo [ instance_index - 1].name;
                }
                else
                {
                    airplane_text.text = "All";
                }

				// Compared with selected_button + 1 because the selection is stored as an airplane
				// index, not a row index.
				if (instance_index == selected_button + 1) {
					airplane_text.color = g.gl.Yellow;
				} else {
					airplane_text.color = Color.white;
				}
			}
			else {
				instance_scroll_list.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Same recycling as RankingMissionScroll_0.UpdateScrollList.
	/// </summary>
	void UpdateScrollList (int first_idx, int last_idx)
	{
		int direction;
		if (first_idx < last_idx) direction = 1;
		else if (first_idx > last_idx) direction = -1;
		else return;
		
		Vector3 position_vector = unit_list[last_idx].GetComponent<RectTransform>().localPosition;
		unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(position_vector.x, position_vector.y - direction * scroll_item_distance, 0);
		
		string first_name = unit_list[first_idx].transform.name;
		int first_idx_num = int.Parse(first_name.Replace(prefab_name, string.Empty));
		int new_idx = first_idx_num + direction * MAX_DISPLAY_SCROLL_NUM;

		unit_list[first_idx].transform.name = string.Format("{0}{1}", prefab_name, new_idx);

		GameObject move_unit = unit_list[first_idx];
		unit_list.RemoveAt(first_idx);
		if (first_idx < last_idx) unit_list.Add(move_unit);
		else unit_list.Insert(0, move_unit);
		
		UpdateScrollView();
	}

	public void scrollViewDidScroll ()
	{		
		Vector3 scroll_local_position = scrolling_layer.localPosition;
		float offset = (scroll_local_position.y - begin_drag_position.y) / scroll_item_distance;
		// With total_item_num fixed at 12, below the pool size of 14, neither branch runs, so no
		// row is ever recycled.
		if(start_main_idx + MAX_DISPLAY_SCROLL_NUM < total_item_num && offset > start_main_idx + 1) {
			int loop = (int)offset - start_main_idx;
			for(int i = 0; i < loop; i++) {
				UpdateScrollList(0, MAX_DISPLAY_SCROLL_NUM - 1);
				start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
				if(start_main_idx + MAX_DISPLAY_SCROLL_NUM >= total_item_num) break;
			}
		} else if(start_main_idx > 0 && offset < start_main_idx) {
			int loop = start_main_idx - (int)offset;
			for(int i = 0; i < loop; i++) {
				UpdateScrollList(MAX_DISPLAY_SCROLL_NUM - 1, 0);
				start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
				if(start_main_idx <= 0) break;
			}
		}
	}
}
