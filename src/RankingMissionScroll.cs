/*
 * Shows the ranking for the chosen mission and airplane: a pool of 14 row objects is recycled as
 * the content layer scrolls, two drop-down panels slide open and shut, and a separate bar shows
 * the player's own rank. Data comes from the static RankingVC fields and the g.gl tables. Each
 * row's GameObject name carries the ranking index it shows, so UpdateScrollView, UpdateScrollList
 * and scrollViewDidScroll all parse that index back from the name. Start must run before
 * InitScrollList_1, which builds the pool once and then resets layout and contents. Scroll events
 * call scrollViewDidScroll, and OnTouchMenu toggles a drop-down and redraws the header.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;


public class RankingMissionScroll : MonoBehaviour {
	/// <summary>
	/// Size of the row pool; no more than this many row objects exist, however long the ranking is.
	/// </summary>
	const int MAX_DISPLAY_SCROLL_NUM = 14;

	public GameObject prefab_scroll_list;
	public RectTransform scrolling_layer;

	public Text text_selected_index;
	public Text text_selected_mission;
	public Text text_selected_airplane;
	public Image image_my_rank;

	/// <summary>
	/// Pooled rows kept in display order from top to bottom, so unit_list[0] is the row with the
	/// lowest index.
	/// </summary>
	List<GameObject> unit_list;
	Vector3 begin_drag_position;
	/// <summary>
	/// Ranking index shown by the top pooled row, read back from its name after each recycle.
	/// </summary>
	int start_main_idx;
	int total_item_num;
	/// <summary>
	/// Row height in layer units, taken from the prefab; used for layout and to turn the scroll
	/// position into a row offset.
	/// </summary>
	int scroll_item_distance;
	
	bool is_init_complete;

	string prefab_name = "scroll_content_";

	public Image[] image_drop_down = new Image[2];
	public Button[] button_drop_down = new Button[2];
	/// <summary>
	/// Open state of each drop-down; indices 0 and 1 match image_drop_down and button_drop_down.
	/// </summary>
	bool[] scroll_down = new bool [2];

	void Start()
	{
		total_item_num = RankingVC.total_item_num;
		scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform>().sizeDelta.y;
		// Resting position of the content layer; scroll offsets are measured from it.
		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;

        image_my_rank.gameObject.SetActive (false);
	}

	/// <summary>
	/// Builds the pool only on the first call, then resets it. It relies on Start having stored the
	/// row height and resting position.
	/// </summary>
	public void InitScrollList_1()
	{
		if (unit_list == null) {
			unit_list = new List<GameObject> ();

			for (int i=0; i< MAX_DISPLAY_SCROLL_NUM; i++) {
				GameObject instance_scroll_list = (GameObject)GameObject.Instantiate (prefab_scroll_list);
			
				unit_list.Add (instance_scroll_list);
			}
		}
		
		ResetScrollList ();
	}

	void ResetScrollList ()
	{
		// Re-read so the layer height matches the current ranking: total rows times row height
		// plus 20, e.g. 30 rows of height 80 give 2420.
		total_item_num = RankingVC.total_item_num;
		// Closes both drop-downs and scrolls back to the top, so the rows again show indices 0 to
		// 13.
		start_main_idx = 0;
		for (int i=0; i<2; i++) {
			scroll_down[i] = false;
		}
		scrolling_layer.sizeDelta = new Vector2(scrolling_layer.sizeDelta.x, total_item_num * scroll_item_distance + 20);
		scrolling_layer.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0);
		
		// Each row is first snapped to the layer's world position, then moved down count rows in
		// local space, so row 3 sits 3 × scroll_item_distance below the first.
		Vector3 zero_vector = scrolling_layer.position;
		int count = 0;

		foreach (GameObject instance_scroll_list in unit_list) {
			// The name suffix is the ranking index the row shows; renaming to 0..13 undoes any
			// earlier recycling.
			instance_scroll_list.transform.name = string.Format("{0}{1}", prefab_name, count);
			instance_scroll_list.transform.SetParent(scrolling_layer.transform);
			
			RectTransform cur_rect_transform = instance_scroll_list.GetComponent<RectTransform>();
			cur_rect_transform.localScale = Vector3.one;
			cur_rect_transform.position = zero_vector;
			cur_rect_transform.localPosition = new Vector3(cur_rect_transform.localPosition.x, cur_rect_transform.localPosition.y - count * scroll_item_distance, 0);
			
			count++;
		}
		
		is_init_complete = true;
		UpdateView ();
		UpdateScrollView ();
	}

	/// <summary>
	/// Tween callback after a closing slide; it deactivates only panels that are still closed, so a
	/// panel reopened during the 0.3 s slide stays visible.
	/// </summary>
	void ScrollViewDisabled ()
	{
		for (int i=0; i<2; i++) {
			if (!scroll_down [i]) {
				image_drop_down [i].gameObject.SetActive (false);
			}
		}
	}

	public void UpdateView()
	{
		for (int i=0; i<2; i++) {
			// An open panel's inner ScrollView is placed 356 units up and slid to 0 over 0.3 s,
			// and the other drop-down's button is disabled. A closed panel's ScrollView slides
			// from 0 back up to 356, and the other button is re-enabled. (i+1)%2 maps 0 to 1 and 1
			// to 0.
			GameObject object_scroll_rank = image_drop_down [i].transform.FindChild ("ScrollView").gameObject;
			RectTransform im_rank = object_scroll_rank.GetComponent<RectTransform> ();
			if (scroll_down [i]) {
				image_drop_down [i].gameObject.SetActive (true);
				im_rank.localPosition = new Vector3 (im_rank.localPosition.x, 356, im_rank.localPosition.z);
	            im_rank.DOLocalMoveY (0, 0.3f, false);
				SetGui.SetButtonDisable (button_drop_down[(i+1)%2]);
			} else {
				image_drop_down [i].gameObject.SetActive (false);
				im_rank.localPosition = new Vector3 (im_rank.localPosition.x, 0, im_rank.localPosition.z);
				im_rank.DOLocalMoveY (356, 0.3f, false).OnComplete(ScrollViewDisabled);
				SetGui.SetButtonEnable (button_drop_down [(i + 1) % 2]);
			}
		}

		// my_rank
		if (g.gl.Nickname.Length > 0) {
			image_my_rank.gameObject.SetActive (true);
			
			Text rank = image_my_rank.transform.FindChild ("TextRank").GetComponent<Text> ();
			Text nickname = image_my_rank.transform.FindChild ("TextUserName").GetComponent<Text> ();
			Text model = image_my_rank.transform.FindChild ("TextModel").GetComponent<Text> ();
			Text score = image_my_rank.transform.FindChild ("TextScore").GetComponent<Text> ();
			
			RectTransform nicknameRect = nickname.GetComponent<RectTransform> ();
			RectTransform starRect = image_my_rank.transform.FindChild ("ImageStar").GetComponent<RectTransform> ();
			
			if (RankingVC.my_rank == 0) {
				rank.text = "-";
				if (RankingVC.selected_airplane > -1) {
					model.text = g.gl.PlaneInfo [RankingVC.selected_airplane].name;
				} else {
					model.text = "-";
				}
				score.text = "-";
			} else {
				rank.text = RankingVC.my_rank.ToString ();
				// With a rank, the model is the filtered airplane, or the player's own model when
				// all airplanes are listed.
				if (RankingVC.selected_airplane > -1) {
					model.text = g.gl.PlaneInfo [RankingVC.selected_airplane].name;
				} else {
					model.text = g.gl.PlaneInfo [RankingVC.my_model_idx].name;
				}
				score.text = Currency.currency (RankingVC.my_score);
			}
			nickname.text = g.gl.Nickname;
			
			// move star
			starRect.localPosition = new Vector3 (nicknameRect.localPosition.x - nickname.preferredWidth / 2 - 5, starRect.localPosition.y, starRect.localPosition.z);
		} else {
			image_my_rank.gameObject.SetActive(false);
		}

        // Mission numbers are shown one-based, so selected_mission 2 reads as "Mission 3 :".
        text_selected_index.text = "Mission " + (RankingVC.selected_mission + 1) + " :";
        text_selected_mission.text = g.gl.MissionInfo[RankingVC.selected_mission].name;

        RectTransform rt_title_text = text_selected_index.GetComponent<RectTransform>();
        RectTransform rt_mission_text = text_selected_mission.GetComponent<RectTransform>();

        // The title is sized to its text and the mission name is placed after it: a preferred
        // width of 120 puts the title at x 130 and the name at x 140.
        rt_title_text.sizeDelta = new Vector2(text_selected_index.preferredWidth, rt_title_text.sizeDelta.y);
        rt_title_text.localPosition = new Vector3(rt_title_text.sizeDelta.x + 10, rt_title_text.localPosition.y, rt_title_text.localPosition.z);
        rt_mission_text.localPosition = new Vector3(rt_title_text.sizeDelta.x + 20, rt_mission_text.localPosition.y, rt_mission_text.localPosition.z);

        // A negative selected_airplane means no airplane filter.
        if (RankingVC.selected_airplane < 0)
        {
            text_selected_airplane.text = "All";
        }
        else
        {
            text_selected_airplane.text = g.gl.PlaneInfo[RankingVC.selected_airplane].name;
        }
	}
	
	public void UpdateScrollView ()
	{
		// Each pooled row parses its ranking index from its name. Rows at or past the ranking size
		// are hidden, so a short ranking leaves some of the 14 rows inactive.
		total_item_num = RankingVC.total_item_num;
		foreach (GameObject instance_scroll_list in unit_list) {
			int instance_index = int.Parse(instance_scroll_list.transform.name.Replace(prefab_name, string.Empty));
			if (instance_index < total_item_num) {
				instance_scroll_list.SetActive(true);
				GameObject object_my_score = instance_scroll_list.transform.FindChild("ImageMyScore").gameObject;

				Text rank = instance_scroll_list.transform.FindChild("TextRank").GetComponent<Text>();
				Text nickname = instance_scroll_list.transform.FindChild("TextUserName").GetComponent<Text>();
				Text model = instance_scroll_list.transform.FindChild("TextModel").GetComponent<Text>();
                Text score = instance_scroll_list.transform.FindChild("TextScore").GetComponent<Text>();

				rank.text = RankingVC.ranking_info [instance_index].rank.ToString();
				nickname.text = RankingVC.ranking_info [instance_index].nickname;
				// A filtered ranking shows the filtered airplane on every row; otherwise each row
				// shows the entry's own model.
				if (RankingVC.selected_airplane > -1) {
					model.text = g.gl.PlaneInfo [RankingVC.selected_airplane].name;
				} else {
					model.text = g.gl.PlaneInfo [RankingVC.ranking_info [instance_index].model_idx].name;
				}
                score.text = Currency.currency(RankingVC.ranking_info[instance_index].score);
				// Marks the entry whose rank equals the player's rank.
				if (RankingVC.ranking_info [instance_index].rank == RankingVC.my_rank) {
					object_my_score.SetActive(true);
				} else {
					object_my_score.SetActive(false);
				}
			}
			else {
				instance_scroll_list.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Recycles one row from one end of the pool to the other. With 0 and 13 (scrolling down), the
	/// top row moves one row height below the bottom row, its index grows by 14, and it goes to the
	/// end of unit_list. With 13 and 0, it moves above the top row, its index drops by 14, and it
	/// is inserted at the front. Equal indices do nothing.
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
		// There is nothing to recycle or flag when the ranking is empty.
		if(total_item_num == 0) {
			return;
		}
		
		// The top flag stays true until the layer has moved more than one row height from rest.
		// UpdateTopButton is sent to any component on this GameObject that defines it.
		float y = scrolling_layer.localPosition.y - begin_drag_position.y;
		if(y > scroll_item_distance) {
			RankingVC.is_scrolling_layer_top = false;
		} else {
			RankingVC.is_scrolling_layer_top = true;
		}
		SendMessage("UpdateTopButton", SendMessageOptions.DontRequireReceiver);
		
		Vector3 scroll_local_position = scrolling_layer.localPosition;
		// Offset counts the rows scrolled past. Down: with start_main_idx 0, 30 items and offset
		// 2.3, loop is 2, so rows 0 and 1 become 14 and 15 and start_main_idx ends at 2; the loop
		// stops once the last item is in the pool. Up: with start_main_idx 5 and offset 3.4, loop
		// is 2, and rows 18 and 17 become 4 and 3.
		float offset = (scroll_local_position.y - begin_drag_position.y) / scroll_item_distance;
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

	/// <summary>
	/// Toggles drop-down sender (0 or 1) and redraws, which slides the panel and disables the other
	/// drop-down's button while this one is open.
	/// </summary>
	public void OnTouchMenu(int sender)
	{
		g.gl.PlaySound_button();

		if (scroll_down[sender] == false) {
			scroll_down[sender] = true;
		} else {
			scroll_down[sender] = false;
		}
		UpdateView ();
	}
}
