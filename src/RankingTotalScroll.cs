/*
 * Shows a long ranking list with a fixed pool of 14 row objects that are moved and relabelled as
 * the content scrolls. Each row's name ends in the index of the ranking_info entry it shows, and
 * UpdateScrollView and OnTouchItem parse that index back out of the name. InitScrollList_0 builds
 * the pool once, then ResetScrollList stacks the rows at the top and fills them.
 * scrollViewDidScroll moves rows from one end of the pool to the other as the scroll offset passes
 * row boundaries. Row data, the player's own rank and the item count come from RankingVC's static
 * fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RankingTotalScroll : MonoBehaviour
{
    /// <summary>
    /// Pool size: no more than this many row objects exist, however many ranking entries there are.
    /// </summary>
    private const int MAX_DISPLAY_SCROLL_NUM = 14;

    public GameObject prefab_scroll_list;
    public RectTransform scrolling_layer;
    public Image image_my_rank;

    List<GameObject> unit_list;
    /// <summary>
    /// Content position captured in Start; all scroll offsets are measured from it.
    /// </summary>
    Vector3 begin_drag_position;

    /// <summary>
    /// Data index shown by the first row in the pool.
    /// </summary>
    int start_main_idx;
    int total_item_num;

    bool is_init_complete;

    /// <summary>
    /// Row height in pixels, taken from the row prefab; each row sits one such step below the
    /// previous one.
    /// </summary>
    int scroll_item_distance;

    string prefab_name = "scroll_content_";
    /// <summary>
    /// Data index of the last tapped row, parsed from its name; -1 until a row is tapped.
    /// </summary>
    int selected_button = -1;

    // Use this for initialization
    void Start()
    {
        scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform>().sizeDelta.y;
        begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
        image_my_rank.gameObject.SetActive(false);
    }

    /// <summary>
    /// RankingVC sends "InitScrollList_" plus the selected tab number, so this runs for tab 0, both
    /// after each ranking response and from the top button. The pool is created only on the first
    /// call; later calls reuse it and just reset positions.
    /// </summary>
    public void InitScrollList_0()
    {
        if (unit_list == null)
        {
            unit_list = new List<GameObject>();
            for (int i = 0; i < MAX_DISPLAY_SCROLL_NUM; ++i)
            {
                GameObject button = Instantiate(prefab_scroll_list);
                button.GetComponent<Button>().onClick.AddListener(OnTouchItem);
                unit_list.Add(button);
            }
        }

        UpdateView();
        ResetScrollList();
    }

    void OnTouchItem()
    {
        // The selected object is the tapped row, and its name suffix is its data index; for
        // example, scroll_content_17 gives 17.
        selected_button = int.Parse(EventSystem.current.currentSelectedGameObject.name.Replace(prefab_name, string.Empty));
        UpdateScrollView();
    }

    void ResetScrollList()
    {
        total_item_num = RankingVC.total_item_num;
        start_main_idx = 0;

        // The content height fits every entry plus 20 pixels; for example, 50 entries at 100
        // pixels give 5020.
        scrolling_layer.sizeDelta = new Vector2(scrolling_layer.sizeDelta.x, total_item_num * scroll_item_distance + 20);
        scrolling_layer.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0);
        var scroll_pos = scrolling_layer.position;
        int index = 0;
        foreach (GameObject unit in unit_list)
        {
            // Row i is named for data index i. Setting its world position to the layer's own
            // position zeroes its local offset, so the shift below leaves row i at a local y of -i
            // row heights.
            unit.transform.name = String.Format("{0}{1}", prefab_name, index);
            unit.transform.SetParent(scrolling_layer.transform);
            RectTransform r_transform = unit.GetComponent<RectTransform>();
            r_transform.localScale = Vector3.one;
            r_transform.position = scroll_pos;
            r_transform.localPosition = new Vector3(
                r_transform.localPosition.x, r_transform.localPosition.y - index * scroll_item_distance, 0);
            index += 1;
        }

        is_init_complete = true;
        UpdateScrollView();
    }

    public void UpdateView()
    {
        // The own-rank bar appears only when a nickname is set.
        if (g.gl.Nickname.Length > 0)
        {
            image_my_rank.gameObject.SetActive(true);

            Text text_my_rank = image_my_rank.transform.FindChild("TextRank").GetComponent<Text>();
            Text text_my_nickname = image_my_rank.transform.FindChild("TextUserName").GetComponent<Text>();
            Text text_my_score = image_my_rank.transform.FindChild("TextScore").GetComponent<Text>();
            Text text_my_star = image_my_rank.transform.FindChild("TextStar").GetComponent<Text>();

            RectTransform r_transform_my_nickname = text_my_nickname.GetComponent<RectTransform>();
            RectTransform r_transform_my_star = image_my_rank.transform.FindChild("ImageStar").GetComponent<RectTransform>();

            // A my_rank of 0 means the player was not found on the head page, so dashes are shown.
            if (RankingVC.my_rank == 0)
            {
                text_my_rank.text = "-";
                text_my_score.text = "-";
                text_my_star.text = "-";
            }
            else
            {
                text_my_rank.text = RankingVC.my_rank.ToString();
                text_my_score.text = Currency.currency(RankingVC.my_score);
                text_my_star.text = Currency.currency(RankingVC.my_star);
            }

            text_my_nickname.text = g.gl.Nickname;
            // Places the star icon left of the nickname at the nickname's x, minus half the text's
            // preferred width, minus 5; for example, x 0 and width 120 give -65.
            r_transform_my_star.localPosition = new Vector3(r_transform_my_nickname.localPosition.x - text_my_nickname.preferredWidth / 2 - 5,
                r_transform_my_star.localPosition.y, r_transform_my_star.localPosition.z);
        }
        else
        {
            image_my_rank.gameObject.SetActive(false);
        }
    }

    void UpdateScrollView()
    {
        // Skips work until ResetScrollList has named and placed the rows.
        if (is_init_complete == false)
            return;
        
        foreach (GameObject unit in unit_list)
        {
            int instance_index = int.Parse(unit.transform.name.Replace(prefab_name, string.Empty));
            // Rows whose index is past the received count are hidden, so a short list shows only
            // its own entries.
            if (instance_index < total_item_num)
            {
                unit.SetActive(true);

                GameObject obj_image_my_score = unit.transform.FindChild("ImageMyScore").gameObject;
                Text text_rank = unit.transform.FindChild("TextRank").GetComponent<Text>();
                Text text_user_name = unit.transform.FindChild("TextUserName").GetComponent<Text>();
                Text text_score = unit.transform.FindChild("TextScore").GetComponent<Text>();
                Text text_star = unit.transform.FindChild("TextStar").GetComponent<Text>();

                text_rank.text = RankingVC.ranking_info[instance_index].rank.ToString();
                text_user_name.text = RankingVC.ranking_info[instance_index].nickname;
                text_score.text = Currency.currency(RankingVC.ranking_info[instance_index].score);
                text_star.text = Currency.currency(RankingVC.ranking_info[instance_index].star);

                // Highlights the row whose rank equals the player's own rank.
                if (RankingVC.ranking_info[instance_index].rank == RankingVC.my_rank)
                {
                    obj_image_my_score.SetActive(true);
                }
                else
                {
                    obj_image_my_score.SetActive(false);
                }
            }
            else
            {
                unit.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves the row at first_idx to one row height past the row at last_idx and renames it 14
    /// indices further in that direction. It then moves that row to the matching end of unit_list,
    /// so list order stays equal to screen order. Direction 1 sends the top row to the bottom, -1
    /// sends the bottom row to the top, and equal indices do nothing.
    /// </summary>
    void UpdateScrollList(int first_idx, int last_idx)
    {
        int direction;
        if (first_idx < last_idx)
        {
            direction = 1;
        }
        else if (first_idx > last_idx)
        {
            direction = -1;
        }
        else
        {
            return;
        }

        Vector3 last_position = unit_list[last_idx].GetComponent<RectTransform>().localPosition;
        unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(
            last_position.x, last_position.y - direction * scroll_item_distance, 0);

        string first_name = unit_list[first_idx].transform.name;
        int first_idx_num = int.Parse(first_name.Replace(prefab_name, string.Empty));
        // For example, moving scroll_content_0 down renames it scroll_content_14, and moving
        // scroll_content_14 up renames it scroll_content_0.
        int new_idx_num = first_idx_num + direction * MAX_DISPLAY_SCROLL_NUM;
        unit_list[first_idx].transform.name = String.Format("{0}{1}", prefab_name, new_idx_num);

        GameObject first_unit = unit_list[first_idx];
        unit_list.RemoveAt(first_idx);
        if (first_idx < last_idx)
        {
            unit_list.Add(first_unit);
        }
        else
        {
            unit_list.Insert(0, first_unit);
        }

        UpdateScrollView();
    }

    /* ScrollView를 스크롤할 때 SendMessage로부터 불려진다 */
    public void scrollViewDidScroll()
    {
        if (total_item_num == 0)
            return;

        // Being more than one row away from the starting position counts as not at the top; any
        // component on this GameObject with UpdateTopButton is then told to refresh.
        float diff = scrolling_layer.localPosition.y - begin_drag_position.y;
        if (diff > scroll_item_distance)
        {
            RankingVC.is_scrolling_layer_top = false;
        }
        else
        {
            RankingVC.is_scrolling_layer_top = true;
        }
        SendMessage("UpdateTopButton", SendMessageOptions.DontRequireReceiver);

        Vector3 scroll_local_position = scrolling_layer.localPosition;
        // Scroll offset in rows. With 100-pixel rows, 50 entries and a start of 0, an offset of
        // 350 gives idx 3.5, so 3 rows move from top to bottom and the start becomes 3.
        float idx = (scroll_local_position.y - begin_drag_position.y) / scroll_item_distance;
        // Rows are recycled downward only when entries remain beyond the pool and the view is more
        // than one row past the current start.
        if (start_main_idx + MAX_DISPLAY_SCROLL_NUM < total_item_num
            && idx > start_main_idx + 1) /* MAX_DISPLAY_SCROLL_NUM보다 스크롤 갯수가 큰 경우에 동작 */
        {
            int scroll_num = (int)idx - start_main_idx;
            for (int i = 0; i < scroll_num; ++i)
            {
                UpdateScrollList(0, MAX_DISPLAY_SCROLL_NUM - 1);
                // After each move, the new first row's name gives the start index; the loop stops
                // once the pool covers the last entry.
                start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
                if (start_main_idx + MAX_DISPLAY_SCROLL_NUM >= total_item_num)
                    break;
            }
        }
        else if (start_main_idx > 0 && idx < start_main_idx)
        {
            // Scrolling back above the start recycles rows from bottom to top, one per row passed,
            // until the start reaches 0.
            int scroll_num = start_main_idx - (int)idx;
            for (int i = 0; i < scroll_num; ++i)
            {
                UpdateScrollList(MAX_DISPLAY_SCROLL_NUM - 1, 0);
                start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
                if (start_main_idx <= 0)
                    break;
            }
        }
    }
}
