/*
 * Ranking screen that asks a server for one page of up to 50 ranking rows and stores them in
 * static fields that the scroll lists read. Start picks the tab, mission and airplane from the
 * previous screen's name, resets the player's own-rank fields and requests the head page.
 * ResponseFromServer parses the backtick-separated reply into ranking_info and derives the real
 * page number from the first row's rank. It then sends InitScrollList_ plus the tab number so the
 * visible list is rebuilt. Tab and page buttons change the selection and send a new request.
 */
using System;
using System.Text.RegularExpressions;
using DG.Tweening;
using Etc.Classes.Lang;
using FlightSimulator;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ranking row as parsed from the server reply; model_idx and star are filled only on some
/// tabs.
/// </summary>
public class tmp_ranking_info
{
    public string nickname;
    public int model_idx;
    public int score;
    public int rank;
    public int star;
}

public class RankingVC : NetworkObject
{
    Lang lang_mgr;

    public Text text_title;

    public Text text_total;
    public Text text_mission;

    public Text text_total_rank;
    public Text text_total_user_name;
    public Text text_total_score;
    public Text text_total_star;

    public Text text_mission_rank;
    public Text text_mission_user_name;
    public Text text_mission_model;
    public Text text_mission_score;

    public Text text_back;

    public Button[] button_tab = new Button[2];
    public Image[] image_scroll_view = new Image[2];

    public Button button_first;
    public Button button_prev;
    public Button button_next;

    public Button button_top;
    public Sprite[] sprite_top = new Sprite[2];

    public Image image_bg;

    public GameObject obj_drop_down;

    public const int MAX_ITEM_NUM = 50;
    /// <summary>
    /// Shared with the scroll list components; holds 50 rows allocated in Start, overwritten in
    /// place by each response.
    /// </summary>
    public static tmp_ranking_info[] ranking_info;
    /// <summary>
    /// 0 means the player was not found; the own-rank values are captured only from a head-page
    /// response.
    /// </summary>
    public static int my_rank;
    public static int my_score;
    public static int my_model_idx;
    public static int my_star;

    public static int selected_page;
    public static class Selected_Page
    {
        /// <summary>
        /// Requests the page around the player; the response replaces it with the real page number.
        /// </summary>
        public const int Head = -1;
    }
    static public int selected_mission;
    static public int selected_airplane;
    /// <summary>
    /// Number of rows in the last response; a full 50 enables the next button.
    /// </summary>
    static public int total_item_num;
    /// <summary>
    /// Set by the scroll list; false once the list is scrolled more than one row from the top.
    /// </summary>
    static public bool is_scrolling_layer_top;

    int selected_tab;

    /// <summary>
    /// Records which request is pending, so ResponseFromServer picks the matching parser.
    /// </summary>
    REQUEST request_idx;

    // Use this for initialization
    void Start()
    {
        if (g.gl == null)
            return;

        lang_mgr = new Lang("Language/subview", "ranking_" + g.gl.Language);

        text_title.text = lang_mgr.getString("title");

        text_total.text = lang_mgr.getString("total");
        text_mission.text = lang_mgr.getString("mission");

        text_total_rank.text = lang_mgr.getString("rank");
        text_total_user_name.text = lang_mgr.getString("user_name");
        text_total_score.text = lang_mgr.getString("score");
        text_total_star.text = lang_mgr.getString("star");

        text_mission_rank.text = lang_mgr.getString("rank");
        text_mission_user_name.text = lang_mgr.getString("user_name");
        text_mission_score.text = lang_mgr.getString("score");
        text_mission_model.text = lang_mgr.getString("model");

        text_back.text = lang_mgr.getString("back");

        g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);

        image_bg.color = new Color(1, 1, 1, 1);
        // The background starts opaque, fades out over half a second and is then hidden.
        image_bg.DOFade(0f, 0.5f).OnComplete(OnFadeComplete);

        my_rank = 0;
        my_score = 0;
        my_model_idx = -1;
        my_star = 0;

        selected_page = Selected_Page.Head;
        total_item_num = 0;
        is_scrolling_layer_top = false;
        // The last SubViewList entry is the screen this view was opened from. The center screen
        // opens the total tab for all missions, and the report screen opens the mission tab for
        // the current mission. Airplane selection opens the mission tab for the current mission
        // and plane.
        if (g.gl.SubViewList.Count > 0)
        {
            if( g.gl.SubViewList[g.gl.SubViewList.Count-1].Equals("SubView/Center/CenterVC") )
            {
                selected_tab = 0;
                selected_mission = 0;   // 메인화면에서는 비행선택이 되어 있지 않음
                selected_airplane = -1; // 메인화면에서는 모든 비행기 대상으로 랭킹을 가져오는게 목적
            }
            else if( g.gl.SubViewList[g.gl.SubViewList.Count-1].Equals("SubView/Report/ReportVC") )
            {
                selected_tab = 1;   // 미션 서브 메뉴가 활성화
                selected_mission = g.gl.SelectedMission;    // 현재 미션
                selected_airplane = -1; // 미션 서브 메뉴에서는 모든 비행기 대상으로 랭킹을 가져오는게 목적
            }
            else if (g.gl.SubViewList[g.gl.SubViewList.Count - 1].Equals("SubView/AirplaneSelection/AirplaneSelectionVC") )
            {
                selected_tab = 1;   // 미션 서브 메뉴가 활성화
                selected_mission = g.gl.SelectedMission;    // 현재 미션
                selected_airplane = g.gl.SelectedPlaneModel;    // 현재 미션에서 선택된 비행기
            }
        }

        // Sent without options, so a SetFont receiver must exist on this GameObject or Unity
        // reports an error.
        SendMessage("SetFont");

        // Rows are allocated before the request so the response can fill them in place.
        ranking_info = new tmp_ranking_info[MAX_ITEM_NUM];
        for (int i = 0; i < MAX_ITEM_NUM; ++i)
        {
            ranking_info[i] = new tmp_ranking_info();
        }

        UpdateView();
        UpdateRankingInfo();
    }

    void OnFadeComplete()
    {
        image_bg.gameObject.SetActive(false);
    }

    public void UpdateView()
    {
        // obj_drop_down is set on every pass, so its final state follows whether tab 1 is
        // selected.
        for (int i = 0; i < 2; ++i)
        {
            if( i == selected_tab)
            {
                button_tab[i].transform.FindChild("ImageSelected").gameObject.SetActive(true);
                image_scroll_view[i].gameObject.SetActive(true);
                obj_drop_down.SetActive(true);
            }
            else
            {
                button_tab[i].transform.FindChild("ImageSelected").gameObject.SetActive(false);
                image_scroll_view[i].gameObject.SetActive(false);
                obj_drop_down.SetActive(false);
            }
        }

        // First and previous are hidden both on page 0 and on the head page (-1).
        if(selected_page <= 0)
        {
            button_first.gameObject.SetActive(false);
            button_prev.gameObject.SetActive(false);
        }
        else
        {
            button_first.gameObject.SetActive(true);
            button_prev.gameObject.SetActive(true);
        }

        // A page with fewer than 50 rows is treated as the last one.
        if (total_item_num < MAX_ITEM_NUM)
        {
            button_next.gameObject.SetActive(false);
        }
        else
        {
            button_next.gameObject.SetActive(true);
        }
    }

    public void UpdateTopButton()
    {
        // Away from the top, the button is clickable and shows sprite_top[1].
        if (!is_scrolling_layer_top)
        {
            button_top.enabled = true;
            button_top.GetComponent<Image>().sprite = sprite_top[1];
                
        }
        else
        {
            button_top.enabled = false;
            button_top.GetComponent<Image>().sprite = sprite_top[0];
        }
    }

    /// <summary>
    /// Sends tab, page, mission, airplane, user ID and password as one string joined by a backtick
    /// and a space, the same separator the reply uses. request_idx is set first so the reply is
    /// parsed as a ranking.
    /// </summary>
    public void UpdateRankingInfo()
    {
        // 선택된 랭킹탭(message를 보낸 자식 오브젝트이름), 선택페이지, 선택비행기, 선택미션, 로그인 계정, 비번 순서의 데이터
        string send_content = String.Format("{0}` {1}` {2}` {3}` {4}` {5}", selected_tab, selected_page, 
            selected_mission, selected_airplane,g.gl.UserID, g.gl.Passwd);
        
        request_idx = REQUEST.GET_RANK;
        RequestToServer("info/get_rank_1.php", send_content, true);
    }

    public void OnTouchBack()
    {
        g.gl.PlaySound_back_button();

        // Destroy takes effect at the end of the frame, so the code below still runs; it rebuilds
        // the previous screen from its resource path and pops that entry.
        Destroy(this.gameObject);
        if (g.gl.SubViewList.Count > 0)
        {
            Instantiate(Resources.Load<GameObject>(g.gl.SubViewList[g.gl.SubViewList.Count - 1]));
            g.gl.SubViewList.RemoveAt(g.gl.SubViewList.Count - 1);
        }
            
    }

    public void OnTouchTab(int sender)
    {
        g.gl.PlaySound_button();

        // Switching tabs restarts at the head page and clears my_rank so the next response can
        // capture it again.
        if (selected_tab != sender)
        {
            selected_tab = sender;
            selected_page = Selected_Page.Head;
            my_rank = 0;

            UpdateView();
            UpdateRankingInfo();
        }
    }

    public void OnTouchDirection(int sender)
    {
        g.gl.PlaySound_button();

        // 0 jumps to the first page; any other value is added to the current page.
        if (sender == 0)
        {
            selected_page = 0;  // First 버튼이 sender가 0
        }
        else
        {
            selected_page += sender;    // prev, next 버튼이 sender가 1, -1

        }        

        UpdateRankingInfo();
    }

    public void OnTouchTop()
    {
        g.gl.PlaySound_button();

        // Rebuilds the active tab's list, which puts it back at the top.
        SendMessage("InitScrollList_" + selected_tab, SendMessageOptions.DontRequireReceiver);
    }

    protected override void ResponseFromServer(string content)
    {
        switch (request_idx)
        {
            case REQUEST.GET_RANK:
                // The reply's last field must be get_rank_ok; any other reply is shown as a
                // network error.
                if (Regex.Split(content, "` ")[Regex.Split(content, "` ").Length - 1].Equals("get_rank_ok"))
                {
                    int before_page = selected_page;

                    int position = 0;
                    // Layout: the count, then for each row the rank, the model index (mission tab
                    // with all planes only), nickname, score, and star (total tab only). For
                    // example, on the total tab "2` 1` a` 900` 3` 2` b` 800` 1` get_rank_ok"
                    // yields two rows.
                    total_item_num = int.Parse(Regex.Split(content, "` ")[position++]);
                    for (int i = 0; i < total_item_num; i++)
                    {
                        ranking_info[i].rank = int.Parse(Regex.Split(content, "` ")[position++]);
                        if( selected_tab == 1 && selected_airplane == -1 )
                        {
                            // 미션메뉴일 경우 것도 모든 비행기의 경우만 updatedRanking에 비행기 idx를 넣어줌
                            ranking_info[i].model_idx = int.Parse(Regex.Split(content, "` ")[position++]);
                        }
                        ranking_info[i].nickname = Regex.Split(content, "` ")[position++];
                        ranking_info[i].score = int.Parse(Regex.Split(content, "` ")[position++]);
                        if( selected_tab == 0 )
                        {
                            // 전체메뉴일 경우만 updateRanking에 별을 넣어줌
                            ranking_info[i].star = int.Parse(Regex.Split(content, "` ")[position++]);
                        }

                        // Own-rank values come only from the head page, matched on nickname.
                        if (before_page == Selected_Page.Head && g.gl.Nickname.Equals(ranking_info[i].nickname))
                        {
                            my_rank = ranking_info[i].rank;
                            my_score = ranking_info[i].score;
                            my_model_idx = ranking_info[i].model_idx;
                            my_star = ranking_info[i].star;
                        }
                    }
                    // Page from the first rank: rank 1 gives 0, rank 51 gives 1 and rank 120 gives
                    // 2. With no rows, the earlier ranking_info[0].rank is used, and a rank of 0
                    // gives (0 - 1) / 50 = 0 because integer division truncates toward zero.
                    selected_page = (ranking_info[0].rank - 1) / MAX_ITEM_NUM;

                    UpdateView();
                    SendMessage("InitScrollList_" + selected_tab, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    ShowNetworkErrorMsg(content);
                }
                break;
        }
    }

    enum REQUEST
    {
        GET_RANK
    }
}
