/*
 * Builds a looping carousel of cross-promoted games from the ad manager, lets the player swipe
 * through it, and opens the centred game's store page. Start copies the ad entries that have a
 * sprite into parallel arrays. After a delay, InitScrollList creates five items and
 * ResetScrollList lays them out around the scroll layer. Each item's name holds a game index after
 * prefab_name, and UpdateScrollView parses that index back to set the sprite, the new badge and
 * the draw order. Update moves current_idx by one step per drag past one item spacing, and each
 * new touch snaps the layer back and renames the items around current_idx.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using WELTAREL.Advertisement;

[RequireComponent(typeof(ScrollRect))]
public class MoreGames : MonoBehaviour, IBeginDragHandler {

    public GameObject prefab_scroll_list;
    public RectTransform scrolling_layer;

    private List<GameObject> unit_list;

    private Vector3 begin_drag_position;
    private int start_main_idx;

    /// <summary>
    /// Item names are this prefix plus a game index, such as scroll_content_7. UpdateScrollView,
    /// UpdateScrollList and OnBeginDrag parse the number back, so names must keep exactly this
    /// form.
    /// </summary>
    private string prefab_name = "scroll_content_";
    /// <summary>
    /// ResetScrollList and ResetScrollListItem split the slots as 0–2 and 3–4 using a literal 5, so
    /// they assume five items.
    /// </summary>
    private int max_display_scroll_num = 5;
    /// <summary>
    /// The spacing between items in layer units, and also how far the layer must move before Update
    /// counts a step.
    /// </summary>
    private int scroll_item_distance = 380;

    /// <summary>
    /// Stays false until ResetScrollList has named and placed the items; until then
    /// ResetScrollListItem and UpdateScrollView return at once.
    /// </summary>
    private bool is_init_complete;

    /// <summary>
    /// Per-game arrays are filled in parallel and indexed by game index; at most MaxGameNum usable
    /// entries are kept, and the rest of a longer ad list is skipped.
    /// </summary>
    private int[] app_id = new int[MaxGameNum];
    private string[] ad_image_name = new string[MaxGameNum];
    private int[] is_new_game = new int[MaxGameNum];
    private Sprite[] image_game = new Sprite[MaxGameNum];
    private string[] android_url = new string[MaxGameNum];
    private string[] ios_url = new string[MaxGameNum];

    private const int ofs = 4;
    private const int MaxGameNum = 20;

    private int total_item_num;

    private int current_idx;

    /// <summary>
    /// Set once a drag has counted a step, so one touch moves current_idx by at most one game;
    /// cleared when the next touch begins.
    /// </summary>
    private bool scrolled;

    void Start() {
        // Nothing is set up without g.gl, so the carousel's Update is turned off in that case.
        if (g.gl == null) { enabled = false; return; }
        unit_list = new List<GameObject>();
        begin_drag_position = scrolling_layer.localPosition;
        scrolling_layer.gameObject.SetActive(false);

        if (g.ad_mgr != null) {
            List<ADmanager.ADdata> crossADList = new List<ADmanager.ADdata>(g.ad_mgr.GetADList(ADmanager.MoreGame));
            int cnt = 0;
            for (int i = 0; i < crossADList.Count && cnt < MaxGameNum; i++) {
                app_id[cnt] = crossADList[i].app_id;
                ad_image_name[cnt] = crossADList[i].file_name;
                is_new_game[cnt] = crossADList[i].is_new ? 1 : 0;
                image_game[cnt] = g.ad_mgr.CreateSprite(ad_image_name[cnt]);
                android_url[cnt] = crossADList[i].android_url;
                ios_url[cnt] = crossADList[i].ios_url;
                // cnt only advances when a sprite was created. An entry without a sprite is
                // therefore overwritten by the next one, and total_item_num counts only games that
                // can be shown.
                if (image_game[cnt] != null) {
                    cnt++;
                }
            }
            total_item_num = cnt;
            // With fewer than three usable games, the whole carousel object is destroyed before
            // any items are built.
            if (total_item_num < 3) {
                Destroy(gameObject);
                return;
            }
            StartCoroutine(InitScrollList());
        }
    }

    // Update is called once per frame
    void Update() {
        // scroll event
        if (!scrolled) {
            // A positive offset past one spacing moves back one game, and a negative one moves
            // forward one game.
            if (Mathf.Abs(scrolling_layer.localPosition.x) > scroll_item_distance) {
                scrolled = true;
                if (scrolling_layer.localPosition.x > scroll_item_distance) {
                    current_idx--;
                }
                else if (scrolling_layer.localPosition.x < -scroll_item_distance) {
                    current_idx++;
                }
                // Wraps at both ends: with 6 games, stepping forward from 5 gives 6, which becomes
                // 0.
                if (current_idx >= total_item_num) {
                    current_idx = 0;
                }
                else if (current_idx < 0) {
                    current_idx = total_item_num - 1;
                }
            }
        }
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                scrolling_layer.localPosition = begin_drag_position;
                scrolled = false;
                ResetScrollListItem();
                UpdateScrollView();
            }
        }

        animateScrollItem();
    }

    private void animateScrollItem() {
        foreach (GameObject unit in unit_list) {
            float distance_to_center = Mathf.Abs(unit.GetComponent<RectTransform>().localPosition.x + scrolling_layer.localPosition.x);
            // Alpha fades to 0 at 1.5 spacings and scale fades to 0 at 3 spacings, with scale
            // peaking at 1.3. For example, 380 units from the centre gives alpha (570 − 380) / 570
            // ≈ 0.33 and scale (1140 − 380) / 1140 × 1.3 ≈ 0.87.
            float alpha = Mathf.Clamp01((scroll_item_distance * 1.5f - distance_to_center) / (scroll_item_distance * 1.5f));
            float scale = Mathf.Clamp01((scroll_item_distance * 3 - distance_to_center) / (scroll_item_distance * 3)) * 1.3f;
            unit.GetComponent<CanvasGroup>().alpha = alpha;
            unit.GetComponent<RectTransform>().localScale = Vector3.one * scale;
        }
    }

    IEnumerator InitScrollList() {
        yield return new WaitForSeconds(Global.DelayInitSeconds);
        for (int i = 0; i < max_display_scroll_num; i++) {
            GameObject unit = Instantiate(prefab_scroll_list);
            unit_list.Add(unit);
        }
        ResetScrollList();
        animateScrollItem();
    }

    private void ResetScrollListItem() {
        if (is_init_complete == false) return;

        // Slot 0 holds the centred game, slots 1 and 2 hold the next two games and slots 4 and 3
        // hold the previous two, wrapping at both ends. For example, with 10 games and current_idx
        // 9, slots 0–4 are named 9, 0, 1, 7, 8.
        int left_idx = current_idx;
        int right_idx = current_idx;

        unit_list[0].transform.name = string.Format("{0}{1}", prefab_name, current_idx);

        for (int i = 1; i <= 2; i++) {
            left_idx++;
            if (left_idx >= total_item_num) left_idx = 0;
            unit_list[i].transform.name = string.Format("{0}{1}", prefab_name, left_idx);
        }
        for (int i = 5 - 1; i >= 3; i--) {
            right_idx--;
            if (right_idx < 0) right_idx = total_item_num - 1;
            unit_list[i].transform.name = string.Format("{0}{1}", prefab_name, right_idx);
        }

        UpdateScrollView();
    }

    void ResetScrollList() {
        scrolling_layer.sizeDelta = new Vector2(max_display_scroll_num * scroll_item_distance, 420);
        scrolling_layer.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0);
        Vector3 worldPosCenter = scrolling_layer.position;

        int i = 0;
        foreach(GameObject unit in unit_list) {
            unit.transform.SetParent(scrolling_layer.transform);
            RectTransform unit_rect = unit.GetComponent<RectTransform>();
            unit_rect.position = worldPosCenter;
            // Slots 0–2 sit 0, 1 and 2 spacings to the right and show games 0–2; slots 3 and 4 sit
            // 2 and 1 spacings to the left and show the last two games. With exactly three games,
            // slots 3 and 4 are named 1 and 2, so the same game appears twice.
            if (i < 3) {
                unit.transform.name = string.Format("{0}{1}", prefab_name, i);
                unit_rect.localPosition = new Vector3(unit_rect.localPosition.x + i * scroll_item_distance, unit_rect.localPosition.y);
            }
            else {
                unit.transform.name = string.Format("{0}{1}", prefab_name, total_item_num - (5 - i));
                unit_rect.localPosition = new Vector3(unit_rect.localPosition.x - (5 - i) * scroll_item_distance, unit_rect.localPosition.y);
            }
            i++;
        }

        start_main_idx = 0;
        is_init_complete = true;

        scrolling_layer.gameObject.SetActive(true);

        UpdateScrollView();
    }

    private void UpdateScrollView() {
        if (is_init_complete == false) return;

        foreach (GameObject unit in unit_list) {
            // The parsed index selects the sprite and the new flag, so it must lie within 0 to
            // total_item_num − 1.
            int game_idx = int.Parse(unit.name.Replace(prefab_name, string.Empty));
            if (game_idx == current_idx) {
                // The centred game goes last among its siblings so it draws over the others.
                unit.transform.SetAsLastSibling();
            }
            else {
                unit.transform.SetAsFirstSibling();
            }
            unit.transform.FindChild("ImageGame").GetComponent<Image>().sprite = image_game[game_idx];
            if (is_new_game[game_idx] == 1) {
                unit.transform.FindChild("ImageNew").gameObject.SetActive(true);
            }
            else {
                unit.transform.FindChild("ImageNew").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves the item at first_idx to one spacing beyond the item at last_idx, shifts its name
    /// index by five in that direction, and reorders unit_list to match; equal indexes do nothing.
    /// For example, first_idx 0, last_idx 4 and scroll_content_2 gives scroll_content_7, placed
    /// right of the last item.
    /// </summary>
    private void UpdateScrollList(int first_idx, int last_idx) {
        int direction;
        if (first_idx < last_idx) {
            direction = 1;
        }
        else if (first_idx > last_idx) {
            direction = -1;
        }
        else {
            return;
        }

        Vector3 last_localpos = unit_list[last_idx].GetComponent<RectTransform>().localPosition;
        unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(last_localpos.x + (direction * scroll_item_distance), last_localpos.y);

        string first_unit_name = unit_list[first_idx].transform.name;
        int first_idx_num = int.Parse(first_unit_name.Replace(prefab_name, string.Empty));
        int changed_idx_num = first_idx_num + (direction * max_display_scroll_num);
        unit_list[first_idx].transform.name = string.Format("{0}{1}", prefab_name, changed_idx_num);

        GameObject item = unit_list[first_idx];
        unit_list.RemoveAt(first_idx);
        if (first_idx < last_idx) {
            unit_list.Add(item);
        }
        else {
            unit_list.Insert(0, item);
        }

        UpdateScrollView();
    }

    public void OnBeginDrag(PointerEventData ev) {
        // Nothing is recorded when there are no more games than slots; otherwise start_main_idx
        // takes the first item's game index.
        if (total_item_num <= max_display_scroll_num) return;
        start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
    }

    public void scrollViewDidScroll() {
    }

    public void Close() {
        Destroy(gameObject);
    }

    public void PlayNow () {
        if (g.game_mgr != null) {
            // DontRequireReceiver means no error is raised if g.game_mgr has no linkPlayStore
            // receiver.
            g.game_mgr.SendMessage("linkPlayStore", android_url[current_idx], SendMessageOptions.DontRequireReceiver);
        }
    }

}
