/*
 * Builds a horizontally scrolling aircraft picker. Start filters the unlocked models into
 * plane_array, skipping any that the chosen mission or airports rule out, and a delayed coroutine
 * then creates up to ten reusable list cells. Each cell's name carries the plane_array index it
 * shows, and UpdateScrollView, OnTouchItem and the recycling in UpdateScrollList all parse that
 * index back out. Selecting a cell writes g.gl.SelectedPlaneModel and refreshes the detail panel,
 * its 3D model and the list. Scrolling is measured from the layer's offset against
 * begin_drag_position, so ResetScrollList has to run before the scroll, arrow and focus handlers
 * do useful work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Etc.Classes.Lang;

public class AirplaneSelectionVC : BaseObject
{
	/// <summary>
	/// Prefix of every cell's name; the rest of the name is the decimal plane_array index, which
	/// int.Parse reads back wherever a cell is touched or recycled.
	/// </summary>
	private string prefab_name = "scroll_content_";
	private Lang lang_mgr;
	public GameObject prefab_scroll_list;
	public RectTransform scrolling_layer;
	/// <summary>
	/// Pool of pooled cells kept in on-screen order, left to right, so entry 0 is the leftmost and,
	/// once ten exist, entry 9 the rightmost.
	/// </summary>
	private List<GameObject> unit_list;
	/// <summary>
	/// Scroll layer's local position right after layout; its x minus the current x, divided by
	/// scroll_item_distance, gives how many cells have scrolled past.
	/// </summary>
	private Vector3 begin_drag_position;
	/// <summary>
	/// Index shown by the leftmost pooled cell.
	/// </summary>
	private int start_main_idx;
	private int total_item_num;
	/// <summary>
	/// Eligible model ids packed from slot 0; only the first total_item_num slots are meaningful,
	/// and list positions map to models through it.
	/// </summary>
	int[] plane_array = new int[Global.MaxPlaneModelNum];
	/// <summary>
	/// Indexed by model id, not by list position, and set to true for every entry in Start.
	/// </summary>
	bool[] tmp_item_purchased = new bool[11];
	private const int max_display_scroll_num = 10;
	private int scroll_item_distance;
	/// <summary>
	/// Number of cells treated as one page when choosing the starting offset and the right-arrow
	/// limit.
	/// </summary>
	private int page_item_num = 7;

	public Text text_title;
	public Text[] text_info_value = new Text[6];
	public Text text_airplane_info, text_length, text_height, text_wingspan, text_speed, text_range;
	public Text text_normal_landing_speed, text_back, text_go, text_index, text_name, text_score, text_score_value;
	public Image image_score;
	public Image image_score_star, image_airplane_info, image_blink;
	public Button button_ranking;
	private GameObject airplane;

	/// <summary>
	/// Running ScrollLayerFocus coroutine, or null; the arrow handlers ignore presses while it is
	/// set.
	/// </summary>
	Coroutine co_focus;
	/// <summary>
	/// Set at the end of layout in ResetScrollList; UpdateScrollView and scrollViewDidScroll return
	/// early until then.
	/// </summary>
	bool is_init_complete;
	int current_idx;

	void Start()
	{
		// Without the global game state nothing is built, and the list coroutine is not started.
		if(g.gl == null)
			return;

		lang_mgr = new Lang("Language/subview", "airplane_selection_" + g.gl.Language.ToString());

		for(int i=0; i<tmp_item_purchased.Length; i++)
			tmp_item_purchased[i] = true;
		
		// Set when the currently selected model gets filtered out, so that a still-available model
		// can replace it.
		bool flag_avoid_select = false;

		// Checks model ids 0 to 10; each unlocked model that passes both filters is appended to
		// plane_array in id order.
		for(int i=0; i<11; i++) {
			if(!g.gl.PlaneModelUnlock[i])
				continue;
			
			// Models whose max_payload exceeds 140 are dropped for the alpine and shortest-landing
			// missions, and in free flight when either chosen airport is Lukla or Saba.
			if(g.gl.PlaneInfo[i].max_payload > 140) {
				if(g.gl.SelectedMission == GameConstants.Mission.AlpineLanding
				|| g.gl.SelectedMission == GameConstants.Mission.ShortestLanding
				|| (g.gl.FreeFlight && (g.gl.SelectedAirport[0]==GameConstants.AirportIndex.Lukla || g.gl.SelectedAirport[1]==GameConstants.AirportIndex.Lukla || g.gl.SelectedAirport[0]==GameConstants.AirportIndex.Saba || g.gl.SelectedAirport[1]==GameConstants.AirportIndex.Saba))) {
					if(g.gl.SelectedPlaneModel == i)
						flag_avoid_select = true;
					continue;
				}
			}
			
			// The two large models are also dropped when Bern is either free-flight airport, or
			// when a take-off or landing mission uses Bern.
			if(i == GameConstants.PlaneModel.B747_8I || i == GameConstants.PlaneModel.A380_800) {
				if(g.gl.FreeFlight && (g.gl.SelectedAirport[0]==GameConstants.AirportIndex.Bern || g.gl.SelectedAirport[1]==GameConstants.AirportIndex.Bern) || (!g.gl.FreeFlight && FlightSimulator.FlightManager.IsTakeOffOrLanding() && (g.gl.MissionInfo[g.gl.SelectedMission].airport0==GameConstants.AirportIndex.Bern || g.gl.MissionInfo[g.gl.SelectedMission].airport1==GameConstants.AirportIndex.Bern))) {
					if(g.gl.SelectedPlaneModel == i)
						flag_avoid_select = true;
					continue;
				}
			}
			
			plane_array[total_item_num] = i;
			total_item_num++;
		}

		// Falls back to the first eligible model; when nothing is eligible, the old selection
		// stays.
		if(total_item_num>0 && flag_avoid_select)
			g.gl.SelectedPlaneModel = plane_array[0];
		
		g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);
		image_score.gameObject.SetActive(false);
		button_ranking.gameObject.SetActive(false);
		StartCoroutine(InitScrollList());
	}

	IEnumerator InitScrollList()
	{
		yield return new WaitForSeconds(Global.DelayInitSeconds);
		unit_list = new List<GameObject>();
		// Creates min(total_item_num, 10) cells, e.g. 11 eligible models give 10 cells and 4 give
		// 4; each cell routes its click to OnTouchItem.
		for(int i=0; i<max_display_scroll_num; i++) {
			if(i < total_item_num) {
				GameObject unit = (GameObject)Instantiate(prefab_scroll_list);
				unit.GetComponent<Button>().onClick.AddListener(OnTouchItem);
				unit_list.Add(unit);
			}
		}

		ResetScrollList();
	}

	void OnTouchItem()
	{

		int old_model = g.gl.SelectedPlaneModel;
		// The clicked cell's name suffix is its plane_array index, e.g. scroll_content_3 selects
		// plane_array[3].
		g.gl.SelectedPlaneModel = plane_array[int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name.Replace(prefab_name, string.Empty))];

		// A paid model not marked purchased keeps the new selection but opens a confirmation;
		// message_index 0 tells closeMessageYes to open the store.
		if(g.gl.PlaneInfo[g.gl.SelectedPlaneModel].pay != 0 && !tmp_item_purchased[g.gl.SelectedPlaneModel]) {
			g.gl.PlaySound_message_box();
			message_index = 0;
			showMessageBox(3, lang_mgr.getString("confirm_store"), 0);
			return;
		}

		g.gl.PlaySound_select();
		
		// The stat animation replays only on a real change: each value is squashed to zero width
		// and grows back over 0.1 s.
		if(old_model != g.gl.SelectedPlaneModel) {
			for(int i=0; i<6; i++) {
				text_info_value[i].GetComponent<RectTransform>().localScale = new Vector3(0f, 1f, 1f);
				text_info_value[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			}
		}
		
		UpdateView();
		UpdateScrollView();
	}

	void ResetScrollList()
	{
		// The step between cells is the prefab width plus 10 (the value of
		// max_display_scroll_num), e.g. a prefab 150 wide gives 160.
		scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform>().sizeDelta.x + max_display_scroll_num;
		begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
		// Content width covers every eligible model, not just the pooled cells.
		scrolling_layer.sizeDelta = new Vector2(total_item_num * scroll_item_distance, scrolling_layer.sizeDelta.y);
		Vector3 tmp = scrolling_layer.position;
		
		int i=0;
		foreach(GameObject obj in unit_list) {
			// Cells are numbered from 0 and laid out in a row from the layer's origin, one step
			// apart.
			obj.transform.name = string.Format("{0}{1}", prefab_name, i);
			obj.transform.SetParent(scrolling_layer.transform);
			RectTransform view = obj.GetComponent<RectTransform>();
			view.localScale = Vector3.one;
			view.position = tmp;
			view.localPosition = new Vector3(view.localPosition.x + (i * scroll_item_distance), view.localPosition.y, 0f);
			i++;
		}
		
		is_init_complete = true;

		// Finds the selected model's list position; if it is not found, current_idx keeps its
		// previous value.
		for(int j=0; j<total_item_num; j++) {
			if(plane_array[j] == g.gl.SelectedPlaneModel) {
				current_idx = j;
				break;
			}
		}
		
		// Snaps to the start of its page of 7 and, with more than 7 models, caps at
		// total_item_num-8. Example: 11 models with the selection at position 9 give 7, which is
		// capped to 3, so the layer shifts left by three steps.
		current_idx = (current_idx / page_item_num) * page_item_num;
		if(current_idx > (total_item_num-page_item_num-1) && total_item_num > page_item_num) {
			current_idx = total_item_num-page_item_num-1;
		}
		scrolling_layer.localPosition = new Vector3(begin_drag_position.x - (current_idx*scroll_item_distance), scrolling_layer.localPosition.y, scrolling_layer.localPosition.z);

		// SetFont is sent to the other components on this GameObject and runs before the labels
		// get their localized text.
		SendMessage("SetFont");
		text_title.text = lang_mgr.getString("title");
		text_score.text = lang_mgr.getString("score");
		text_airplane_info.text = lang_mgr.getString("airplane_info");
		text_length.text = lang_mgr.getString("length");
		text_height.text = lang_mgr.getString("height");
		text_wingspan.text = lang_mgr.getString("wingspan");
		text_speed.text = lang_mgr.getString("speed");
		text_range.text = lang_mgr.getString("range");
		text_normal_landing_speed.text = lang_mgr.getString("normal_landing_speed");
		text_back.text = lang_mgr.getString("back");
		text_go.text = lang_mgr.getString("go");
		
		UpdateView();
		UpdateScrollView();

		// Cells fade in from transparent over 0.5 s; cells past the item count stay hidden.
		foreach(GameObject obj in unit_list) {
			int idx = int.Parse(obj.transform.name.Replace(prefab_name, string.Empty));
			if(idx < total_item_num) {
				obj.SetActive(true);
				obj.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
				obj.GetComponent<Image>().DOFade(1f, 0.5f);
			}else{
				obj.SetActive(false);
			}
		}
	}

	void UpdateScrollView()
	{
		if(!is_init_complete)
			return;

		foreach(GameObject obj in unit_list) {

			// Each cell reads its index from its own name, so a recycled cell shows its new model
			// without extra bookkeeping.
			int idx = int.Parse(obj.transform.name.Replace(prefab_name, string.Empty));
			if(idx < total_item_num) {

				obj.SetActive(true);

				Image thumb = obj.transform.FindChild("ImageThumb").GetComponent<Image>();
				Image lock_img = obj.transform.FindChild("ImageLock").GetComponent<Image>();
				Image select_img = obj.transform.FindChild("ImageSelect").GetComponent<Image>();
				Text text_name = obj.transform.FindChild("TextName").GetComponent<Text>();
				Text text_score = obj.transform.FindChild("TextScore").GetComponent<Text>();
				Image image_score_star = obj.transform.FindChild("ImageScoreStar").GetComponent<Image>();

				// Thumbnails load from Resources by model name, and the G550 image is the fallback
				// when none exists.
				Sprite sprite = Resources.Load<Sprite>("Image/AirplaneSelection/" + g.gl.PlaneInfo[plane_array[idx]].name);
				if(sprite != null) {
					thumb.sprite = sprite;
				}else{
					thumb.sprite = Resources.Load<Sprite>("Image/AirplaneSelection/G550");
				}
				text_name.text = g.gl.PlaneInfo[plane_array[idx]].name;
				text_score.text = string.Empty;
				image_score_star.gameObject.SetActive(false);

				// Best score and stars appear only in mission mode, and only when this model's
				// decoded score is above zero.
				if(!g.gl.FreeFlight) {

					if(Global.DecodeMaxScore(g.gl.UserMission[g.gl.SelectedMission].score[plane_array[idx]], g.gl.SelectedMission) > 0) {
						text_score.text = Currency.currency(Global.DecodeMaxScore(g.gl.UserMission[g.gl.SelectedMission].score[plane_array[idx]], g.gl.SelectedMission));
						image_score_star.gameObject.SetActive(true);
						image_score_star.GetComponent<ImageScoreStar>().UpdateView(g.gl.GetMissionStar(g.gl.SelectedMission, g.gl.UserMission[g.gl.SelectedMission].score[plane_array[idx]], true));
					}
	
				}
				// The lock shows for a paid model not marked purchased, and the select marker
				// shows for the current model.
				if(g.gl.PlaneInfo[plane_array[idx]].pay != 0 && !tmp_item_purchased[plane_array[idx]]) {
					lock_img.gameObject.SetActive(true);
				}else{
					lock_img.gameObject.SetActive(false);
				}
				if(plane_array[idx] == g.gl.SelectedPlaneModel) {
					select_img.gameObject.SetActive(true);
				}else{
					select_img.gameObject.SetActive(false);
				}
			}else{
				obj.SetActive(false);
			}
		}
	}

	void UpdateView()
	{
		// Shows the model id one-based in two digits, e.g. id 0 shows 01.
		text_index.text = string.Format("{0:00}", g.gl.SelectedPlaneModel+1);
		text_name.text = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].name;

		if(g.gl.FreeFlight) {
			image_blink.gameObject.SetActive(false);
			button_ranking.gameObject.SetActive(false);
		}else{
			image_blink.gameObject.SetActive(true);
			button_ranking.gameObject.SetActive(true);
			
			// The score panel appears only for completed missions; Start hides it.
			if(g.gl.UserMission[g.gl.SelectedMission].completed) {
				image_score.gameObject.SetActive(true);
				text_score_value.text = Currency.currency(Global.DecodeMaxScore(g.gl.UserMission[g.gl.SelectedMission].score[g.gl.SelectedPlaneModel], g.gl.SelectedMission));
				image_score_star.GetComponent<ImageScoreStar>().UpdateView(g.gl.GetMissionStar(g.gl.SelectedMission, g.gl.UserMission[g.gl.SelectedMission].score[g.gl.SelectedPlaneModel], true));
			}
		}

		text_info_value[0].text = string.Format("{0:0.#}m", g.gl.PlaneInfo[g.gl.SelectedPlaneModel].length);
		text_info_value[1].text = string.Format("{0:0.#}m", g.gl.PlaneInfo[g.gl.SelectedPlaneModel].height);
		text_info_value[2].text = string.Format("{0:0.#}m", g.gl.PlaneInfo[g.gl.SelectedPlaneModel].wing_span);
		text_info_value[3].text = string.Format("{0:0.00} mach", g.gl.PlaneInfo[g.gl.SelectedPlaneModel].speed);
		text_info_value[4].text = Currency.currency(g.gl.PlaneInfo[g.gl.SelectedPlaneModel].flight_range) + "km";
		// Landing speed is controlFailSpeed converted with the Ms2Knot factor, plus a margin of 25
		// knots.
		text_info_value[5].text = string.Format("{0:0.0} knots", (g.gl.PlaneInfo[g.gl.SelectedPlaneModel].controlFailSpeed*GameConstants.Unit.Ms2Knot + 25f));

		// The previous preview is destroyed before the new one is created, so only one model sits
		// under Plane.
		if(airplane != null)
			Destroy(airplane);

		string modelName = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].name;
		airplane = (GameObject)Instantiate(Resources.Load<GameObject>("AirplaneModel/" + modelName));
		airplane.transform.SetParent(transform.FindChild("Plane").transform);
		airplane.transform.localPosition = Vector3.zero;
		// A uniform scale of 50 divided by the real length makes each model about 50 units long,
		// e.g. a 25 m aircraft is scaled by 2.
		airplane.transform.localScale = new Vector3(50f/g.gl.PlaneInfo[g.gl.SelectedPlaneModel].length, 50f/g.gl.PlaneInfo[g.gl.SelectedPlaneModel].length, 50f/g.gl.PlaneInfo[g.gl.SelectedPlaneModel].length);
		airplane.transform.localRotation = Quaternion.identity;
		// Hands the new model to receivers on this GameObject, such as PlaneRotate.setModelling,
		// which turns the model and its parent.
		SendMessage("setModelling", airplane.transform);
	}

	/// <summary>
	/// Recycles one pooled cell. The cell at first_idx moves one step beyond the cell at last_idx,
	/// its name index shifts by 10 in that direction, and it moves to that end of unit_list. With
	/// 10 cells, (0, 9) turns the leftmost cell showing 2 into the rightmost showing 12, (9, 0)
	/// does the reverse, and equal indices do nothing.
	/// </summary>
	void UpdateScrollList(int first_idx, int last_idx)
	{
		int offset;
		if(first_idx < last_idx) {
			offset = +1;
		}else if(first_idx > last_idx) {
			offset = -1;
		}else{
			return;
		}
		Vector3 pos = unit_list[last_idx].GetComponent<RectTransform>().localPosition;
		unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(pos.x + (offset * scroll_item_distance), pos.y, 0f);
		
		string name = unit_list[first_idx].transform.name;
		int idx = int.Parse(name.Replace(prefab_name, string.Empty));
		
		
		int modifyIdx = idx + offset*max_display_scroll_num;
		unit_list[first_idx].transform.name = string.Format("{0}{1}", prefab_name, modifyIdx);
		
		
		GameObject obj = unit_list[first_idx];
		unit_list.RemoveAt(first_idx);
		
		if(first_idx < last_idx) {
			unit_list.Add(obj);
		}else{
			unit_list.Insert(0, obj);
		}
		UpdateScrollView();
	}

	public void scrollViewDidScroll()
	{
		if(!is_init_complete)
			return;
		
		Vector3 tmp = scrolling_layer.localPosition;
		
		// Scrolled distance in cells, e.g. a layer moved 400 left of its start with a step of 160
		// gives 2.5.
		float value = (begin_drag_position.x - tmp.x) / scroll_item_distance;
		
		// Forward recycling happens only while models remain beyond the pooled window, which also
		// means ten cells exist and index 9 is valid. Example: start 0 and value 2.5 give two
		// passes, after which the leftmost cell shows 2.
		if(start_main_idx+max_display_scroll_num < total_item_num && value >= start_main_idx+1) {
			
			int cycle = (int)value - start_main_idx;
			for(int i=0; i<cycle; i++) {
				UpdateScrollList(0, 9);
				
				string name = unit_list[0].transform.name;
				start_main_idx = int.Parse(name.Replace(prefab_name, string.Empty));
				
				// Stops once the window reaches the last model, even if more passes were asked
				// for.
				if(start_main_idx+max_display_scroll_num >= total_item_num)
					break;
			}
			
		}else if(start_main_idx > 0 && value < start_main_idx) {
			
			// Scrolling back moves the rightmost cells to the front until the leftmost index
			// matches the scrolled position or reaches 0.
			int cycle = start_main_idx - (int)value;
			for(int i=0; i<cycle; i++) {
				UpdateScrollList(9, 0);
				
				string name = unit_list[0].transform.name;
				start_main_idx = int.Parse(name.Replace(prefab_name, string.Empty));
				
				if(start_main_idx <= 0)
					break;
			}
		}
	}

	public void OnTouchLeft()
	{
		g.gl.PlaySound_button();

		// A press during a running focus animation is ignored, though its sound still plays.
		if(co_focus != null)
			return;
		// The current position is the truncated number of steps scrolled.
		current_idx = (int)((begin_drag_position.x - scrolling_layer.localPosition.x) / scroll_item_distance);
		if(current_idx > 0) {
			--current_idx;
			co_focus = StartCoroutine(ScrollLayerFocus());
		}
	}

	public void OnTouchRight()
	{
		g.gl.PlaySound_button();

		if(co_focus != null)
			return;
		current_idx = (int)((begin_drag_position.x - scrolling_layer.localPosition.x) / scroll_item_distance);
		// Right stops once current_idx + 7 reaches total_item_num - 1, e.g. with 11 models the
		// furthest index is 3, which matches the cap in ResetScrollList.
		if(current_idx + page_item_num < total_item_num-1) {
			++current_idx;
			co_focus = StartCoroutine(ScrollLayerFocus());
		}
	}

	private IEnumerator ScrollLayerFocus()
	{
		// Covers the distance to current_idx's target in five equal moves 0.01 s apart, then snaps
		// to the exact position and clears co_focus so the arrows work again.
		float gap = scrolling_layer.localPosition.x-(begin_drag_position.x - (current_idx*scroll_item_distance));
		for(int i=0; i<5; i++) {
			scrolling_layer.localPosition = new Vector3(scrolling_layer.localPosition.x - (gap/5f), scrolling_layer.localPosition.y, scrolling_layer.localPosition.z);
			yield return new WaitForSeconds(0.01f);
		}
		scrolling_layer.localPosition = new Vector3(begin_drag_position.x - (current_idx*scroll_item_distance), scrolling_layer.localPosition.y, scrolling_layer.localPosition.z);
		co_focus = null;
	}

	public void OnTouchRanking()
	{
		g.gl.PlaySound_next_button();

		// This view's path is pushed onto SubViewList so that the ranking view's back action can
		// recreate it.
		Destroy(gameObject);
		g.gl.SubViewList.Add("SubView/AirplaneSelection/AirplaneSelectionVC");
		Instantiate(Resources.Load<GameObject>("SubView/Ranking/RankingVC"));
	}

	public void OnTouchBack()
	{
		g.gl.PlaySound_back_button();

		Destroy(gameObject);

		// Reopens the most recently pushed view and then pops it; with an empty list, this view
		// just closes.
		if(g.gl.SubViewList.Count > 0) {
			Instantiate(Resources.Load<GameObject>(g.gl.SubViewList[g.gl.SubViewList.Count-1]));
			g.gl.SubViewList.RemoveAt(g.gl.SubViewList.Count-1);
		}
	}

	public void OnTouchGo()
	{
		// select plane
		PlayerPrefs.SetInt("PLANE_MODEL", g.gl.SelectedPlaneModel);

		// The chosen model id is stored under PLANE_MODEL before the flight scene loads.
		GameManager.LoadFlightScene();
	}

	protected override void closeMessageYes()
	{
		g.gl.PlaySound_next_button();

		base.closeMessageYes();

		// Index 0 is the purchase prompt from OnTouchItem; confirming it pushes this view and
		// opens the store.
		if(message_index == 0) {
			Destroy(gameObject);
			g.gl.SubViewList.Add("SubView/AirplaneSelection/AirplaneSelectionVC");
			Instantiate(Resources.Load<GameObject>("SubView/Store/StoreVC"));
		}
	}
}
