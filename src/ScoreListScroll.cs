using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Etc.Classes.Lang;

/// <summary>
/// Recycles unit_num pooled text units over a longer list of score items; each unit's GameObject
/// name holds the item index it shows, which sets its Y position.
/// </summary>
public class ScoreListScroll : MonoBehaviour
{
    public RectTransform scrollLayer;               // Scrollview content object (Vertical Layout Group)
    public GameObject prefabScoreText;              // Prefab for score unit

    ScoreListUnit[] unit_list;                      // Score unit list
    int unit_num;                                   // listed score unit number
    int total_item_num;                             // total score item number
    int start_main_idx;                             // Scroll position start index on total score list
    float unit_height;                              // height of score unit
    int view_unit_num;                              // score unit number listed on 'Scrollview'
    string[] string_score_type;                     // string of score type 

    struct score_item
    {
        public int time;                            // seconds of event time
        public int score;                           // deduction score
        public int type;                            // score type - flight, landing speed, etc
    }
    /// <summary>
    /// Static, so items survive scene reloads until InitScoreItems clears them.
    /// </summary>
    static List<score_item> score_items;

    void Awake()
    {
        g.score_list_scroll = this;

        // 현재 언어에 맞는 점수 type 초기화
        Lang score_lang = new Lang("Language/subview", ("mission_clear_" + g.gl.Language.ToString()));
        // Slot 6 is filled only for on-schedule, precision or centre landing; otherwise it stays
        // null.
        string_score_type = new string[7];
        string_score_type[0] = score_lang.getString("flight");
        string_score_type[1] = score_lang.getString("center_line");
        string_score_type[2] = score_lang.getString("landing_speed");
        string_score_type[3] = score_lang.getString("vertical_speed");
        string_score_type[4] = score_lang.getString("taxi");
        string_score_type[5] = score_lang.getString("check_point");

        if (FlightSimulator.FlightManager.IsOnScheduleLanding())
        {
            string_score_type[6] = score_lang.getString("landing_time");
        }
        else if (FlightSimulator.FlightManager.IsPrecisionLanding())
        {
            string_score_type[6] = score_lang.getString("base_line");
        }
        else if (FlightSimulator.FlightManager.IsLandingAtCenter())
        {
            string_score_type[6] = score_lang.getString("center_line_plus");
        }
    }

    /// <summary>
    /// clear score_item list
    /// </summary>
    public static void InitScoreItems()
    {
        if (score_items == null)
        {
            score_items = new List<score_item>();
        }
        score_items.Clear();
    }

    /// <summary>
    /// Score List 초기화
    /// </summary>
    public void InitScrollList()
    {
        start_main_idx = 0;

        // score unit 높이와 score unit 이 보이는 개수를 정한다.
        unit_height = prefabScoreText.GetComponent<RectTransform>().sizeDelta.y;
        // Truncates, e.g. a 230-high view with 50-high units shows 4 units.
        view_unit_num = (int)(GetComponent<RectTransform>().sizeDelta.y / unit_height);

        // 실제 score unit 의 개수는 보여지는 unit 개수보다 3개가 더 많다.
        unit_num = view_unit_num + 3;

        // 특정 개수의 score_unit 생성
        unit_list = new ScoreListUnit[unit_num];
        // The name initially equals the pool index so DrawScrollList can parse it before any item
        // is shown.
        for (int i = 0; i < unit_num; i++)
        {
            GameObject ins = Instantiate(prefabScoreText) as GameObject;
            unit_list[i] = ins.GetComponent<ScoreListUnit>();
            unit_list[i].transform.SetParent(scrollLayer.transform, false);
            unit_list[i].gameObject.name = i.ToString();
        }

        // Scroll Content object 높이값을 읽어들인 score item 개수에 맞춰 설정한다.
        scrollLayer.sizeDelta = new Vector2(scrollLayer.sizeDelta.x, 0);
        // With no items, total_item_num keeps its previous value and units are left as
        // instantiated.
        if (score_items.Count > 0)
        {
            total_item_num = score_items.Count;
            scrollLayer.sizeDelta = new Vector2(scrollLayer.sizeDelta.x, total_item_num * unit_height);
            ResetScrollListPosition();
        }
    }

    /// <summary>
    /// 특정 score unit의 내용을 변경한다.
    /// </summary>
    void UpdateScrollListUnit(int idx, int main_idx)
    {
        // Units past the last item are hidden; idx is a pool slot, main_idx an item index.
        if (main_idx < total_item_num)
        {
            unit_list[idx].gameObject.SetActive(true);

            // set text [time] score_type score
            var content = string.Format("[{0:00}:{1:00}] {2} <color=yellow>-{3}</color>", 
                (score_items[main_idx].time / 60), 
                (score_items[main_idx].time % 60), 
                string_score_type[score_items[main_idx].type],
                score_items[main_idx].score);
            unit_list[idx].UpdateText(content);

            // 실제 Item 의 인덱스를 object 이름에 적용하여 Position 값을 연산할 때 참조할 수 있도록 한다.
            unit_list[idx].gameObject.name = main_idx.ToString();
        }
        else
        {
            // OFF score unit
            unit_list[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Score Item이 추가된 경우 Score unit 을 갱신하여 item 들이 순서대로 배치되도록 한다.
    /// </summary>
    void UpdateScrollList()
    {
        for (int i = 0; i < unit_num; i++)
        {
            int main_idx = i + start_main_idx;
            // Slot = item index modulo pool size, so each item always lands in the same slot as
            // scrolling shifts start_main_idx.
            int idx = main_idx % unit_num;
            UpdateScrollListUnit(idx, main_idx);
        }
    }

    /// <summary>
    /// 스코어 유닛의 Y값을 연산하여 순서에 맞게 위치시킨다.
    /// </summary>
    void DrawScrollList()
    {
        for (int i = 0; i < unit_num; i++)
        {
            // Relies on every unit name being an integer item index.
            int idx = int.Parse(unit_list[i].gameObject.name);
            unit_list[i].RectTr.anchoredPosition = new Vector2(0, -idx * unit_height);
        }
    }

    /// <summary>
    /// score list 내용이 스크롤되어 위치가 갱신된 경우 스코어 유닛의 내용을 재배치 한다.
    /// </summary>
    public void scrollViewDidScroll()
    {
        var content_pos = scrollLayer.anchoredPosition;
        // Number of rows scrolled past the top, e.g. y 260 with 50-high units gives 5.2.
        var rest = content_pos.y / unit_height;

        // score list 를 위보다 아래로 스크롤 할 경우
        if (start_main_idx + unit_num < total_item_num && rest > start_main_idx + 1)
        {
            int num = (int)rest - start_main_idx;
            for (int i = 0; i < num; i++)
            {
                // 위쪽으로 사라지는 리스트 중 가장 오래된 리스트의 내용을 밑으로 추가 될 리스트의 내용으로 갱신한다.
                UpdateScrollListUnit(start_main_idx % unit_num, start_main_idx + unit_num);
                start_main_idx++;
                // Stops one short of the end so the window never starts on the last item alone.
                if (start_main_idx == total_item_num - 1)
                {
                    break;
                }
            }
            DrawScrollList();
        }
        // score list 를 아래보다 위로 스크롤 할 경우
        else if (start_main_idx > 0 && rest < start_main_idx)
        {
            // Truncation means rest 4.9 against start 5 recycles nothing until rest drops below 4.
            int num = start_main_idx - (int)rest;
            for (int i = 0; i < num; i++)
            {
                // 밑쪽으로 사라지는 리스트 중 가장 오래된 리스트의 내용을 위로 추가 될 리스트의 내용으로 갱신한다.
                start_main_idx--;
                UpdateScrollListUnit(start_main_idx % unit_num, start_main_idx);
                if (start_main_idx == 0)
                {
                    break;
                }
            }
            DrawScrollList();
        }
    }

    /// <summary>
    /// InitScrollList must run first, since unit_height, view_unit_num and the pool come from it.
    /// </summary>
    public void AddScore(FlightSimulator.FlightManager.ScoreType type, int time, int score)
    {
        // set temp score item
        score_item new_score;
        new_score.time = time;
        new_score.score = score;
        new_score.type = (int)type;

        // add to item list
        score_items.Add(new_score);

        // update content layer height
        total_item_num++;
        // total_item_num is counted separately from score_items.Count and stays in step only
        // through this method.
        scrollLayer.sizeDelta = new Vector2(scrollLayer.sizeDelta.x, total_item_num * unit_height);

        // if we overflow the end edge, then scroll the list down
        if (total_item_num > view_unit_num)
        {
            // Auto-scrolls only when the view is already within about two rows of the bottom, so a
            // user reading earlier rows is not moved.
            if (scrollLayer.anchoredPosition.y >= (total_item_num - view_unit_num - 1.9f) * unit_height)
            {
                // add offset about the added unit height
                scrollLayer.anchoredPosition += (Vector2.up * unit_height);
            }
        }

        // refresh current units
        UpdateScrollList();
        DrawScrollList();
    }

    /// <summary>
    /// scroll 의 최하단으로 스크롤 한다.
    /// </summary>
    public void ResetScrollListPosition()
    {
        // Scrolls so the last view_unit_num items fill the view; shorter lists stay at the top.
        if (total_item_num > view_unit_num)
        {
            scrollLayer.anchoredPosition = new Vector2(
                scrollLayer.anchoredPosition.x, (total_item_num - view_unit_num) * unit_height);
        }
        UpdateScrollList();
        DrawScrollList();
    }
}
