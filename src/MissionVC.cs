using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class MissionVC : BaseObject
{
    Etc.Classes.Lang.Lang lang_mgr;

    public Text text_title;
    public Text text_back;
    public Image image_icon;
    public RectTransform scrolling_layer;
    public GameObject prefab_scroll_list;
    public GameObject prefab_button_point;
    public Transform button_point_parent;
    public Button button_left;
    public Button button_right;

    List<GameObject> unit_list;
    RectTransform rt_page;
    int total_page_num;
    int total_item_num;
    int page_item_num = 6;
    int selected_page = 1;
    const int MAX_POINT_NUM = 20;
    string item_name = "item_";
    string page_name = "page_";
    string page_button_name = "page_button";
    GameObject[] button_point = new GameObject[MAX_POINT_NUM];
    Coroutine co_focus = null;
    float delta_x;
    Vector3 begin_drag_position;

    //---------------------------------------------------
    void Start()
    {
        if (g.gl == null)
            return;

        lang_mgr = new Etc.Classes.Lang.Lang("Language/subview", string.Format("mission_{0}", g.gl.Language.ToString()));

        unit_list = new List<GameObject>();

        total_item_num = Global.MaxMissionNum;
        total_page_num = total_item_num / page_item_num;
        if (total_item_num % page_item_num > 0)
            total_page_num++;
        g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg"));

        CreateButtonPoint();
        StartCoroutine(InitScrollList());
    }


    //---------------------------------------------------
    IEnumerator InitScrollList()
    {
        yield return new WaitForSeconds(Global.DelayInitSeconds);
        rt_page = prefab_scroll_list.GetComponent<RectTransform>();
        scrolling_layer.sizeDelta = new Vector2(rt_page.sizeDelta.x * (total_page_num + 2), scrolling_layer.rect.height);
        scrolling_layer.localPosition = new Vector2(-rt_page.sizeDelta.x, scrolling_layer.localPosition.y);

        begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
        if (total_page_num > 1)
        {
            for (int i = 0; i <= total_page_num + 1; i++)
                AddUnitList(i);
        }
        else
        {
            for (int i = 0; i < total_page_num; i++)
                AddUnitList(i);
            button_left.enabled = false;
            button_right.enabled = false;
            scrolling_layer.GetComponent<ScrollRect>().enabled = false;
        }

        for (int i = 0; i < unit_list.Count; i++)
        {
            int page = int.Parse(unit_list[i].name.Replace(page_name, string.Empty));
            for (int j = 0; j < page_item_num; j++)
            {
                GameObject go = unit_list[i].transform.GetChild(j).gameObject;

                int item_index = page * page_item_num + j;
                if (item_index < total_item_num)
                {
                    go.SetActive(true);
                    go.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0);
                    go.GetComponent<Image>().DOFade(1f, 0.5f);

                    Button button = go.GetComponent<Button>();
                    Text index_text = go.transform.FindChild("TextIndex").GetComponent<Text>();
                    Text name_text = go.transform.FindChild("TextName").GetComponent<Text>();
                    Text clear_text = go.transform.FindChild("TextCleared").GetComponent<Text>();
                    Text score_text = go.transform.FindChild("TextScore").GetComponent<Text>();
                    Image image_mission = go.transform.FindChild("ImageMission").GetComponent<Image>();
                    Image image_select = go.transform.FindChild("ImageSelect").GetComponent<Image>();
                    Image lock_image = go.transform.FindChild("ImageLock").GetComponent<Image>();
                    Image blink_image = go.transform.FindChild("ImageBlink").GetComponent<Image>();
                    Image star_image = go.transform.FindChild("ImageScoreStar").GetComponent<Image>();

                    index_text.text = string.Format("{0:00}", item_index + 1);
                    name_text.text = g.gl.MissionInfo[item_index].name;
                    image_select.gameObject.SetActive(false);
                    clear_text.text = string.Empty;
                    score_text.text = string.Empty;

                    blink_image.gameObject.SetActive(false);
                    star_image.gameObject.SetActive(false);

                    bool unlocked = g.gl.UserMission[item_index].unlock;
#if UNITY_ANDROID
                    if (!g.gl.FullVersion && (item_index == 8 && g.gl.UserMission[item_index - 1].completed))
                    {
                        unlocked = true;
                    }
#endif
                    if (!unlocked)
                    {
                        image_mission.gameObject.SetActive(false);
                        lock_image.gameObject.SetActive(true);
                        button.enabled = false;
                    }
                    else
                    {
                        button.enabled = true;
                        button.onClick.AddListener(OnTouchItem);

                        image_mission.gameObject.SetActive(true);
                        Sprite mission_img = Resources.Load<Sprite>("Image/Mission/mission" + string.Format("{0:00}", item_index + 1));
                        if (mission_img == null)
                        {
                            image_mission.sprite = Resources.Load<Sprite>("Image/Mission/ui_mission_img01");
                        }
                        else
                        {
                            image_mission.sprite = mission_img;
                        }
                        lock_image.gameObject.SetActive(false);
                        if (g.gl.GetMissionScore(item_index) > 0)
                        {
                            clear_text.text = lang_mgr.getString("cleared");
                            score_text.text = Currency.currency(g.gl.GetMissionScore(item_index));
                            star_image.gameObject.SetActive(true);
                            ImageScoreStar score_star = star_image.GetComponent<ImageScoreStar>();

                            score_star.UpdateView(g.gl.GetMissionStar(item_index, g.gl.GetMissionScore(item_index), false));
                        }
                        else
                        {
                            blink_image.gameObject.SetActive(true);
                        }
                    }


                }
                else
                {
                    go.SetActive(false);
                }
            }
        }


        selected_page = g.gl.SelectedMission / page_item_num + 1;
        scrolling_layer.localPosition = new Vector3(-rt_page.sizeDelta.x * selected_page, 0, 0);

        SendMessage("SetFont");

        text_title.text = lang_mgr.getString("title");
        text_back.text = lang_mgr.getString("back");
        
        UpdateView();
    }


    //---------------------------------------------------
    void AddUnitList(int idx)
	{
		GameObject clone = Instantiate (prefab_scroll_list) as GameObject;
		clone.transform.SetParent (scrolling_layer.transform);
        clone.transform.localPosition = new Vector3(rt_page.localPosition.x + rt_page.sizeDelta.x * idx, rt_page.localPosition.y, 0);
		clone.transform.localScale = Vector3.one;

		if (idx == 0)
			clone.name = page_name + (total_page_num - 1);
		else if (idx == total_page_num + 1)
			clone.name = page_name + (0);
		else
			clone.name = page_name + (idx - 1);

		unit_list.Insert (idx, clone);
	}


    //---------------------------------------------------
    void CreateButtonPoint()
    {
        for (int i = 1; i <= total_page_num; i++)
        {
            button_point[i] = Instantiate(prefab_button_point) as GameObject;
            button_point[i].transform.SetParent(button_point_parent);
            button_point[i].transform.localScale = Vector3.one;
            button_point[i].transform.localPosition = new Vector3(-(total_page_num / 2 * 30 + ((total_page_num + 1) % 2) * 15) + i * 30, -250, 0);
            button_point[i].GetComponent<Button>().onClick.AddListener(OnTouchButtonPoint);
            button_point[i].transform.name = page_button_name + i;
        }
    }




    //---------------------------------------------------
    void OnTouchButtonPoint()
    {
        selected_page = int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name.Replace(page_button_name, string.Empty));
        SetPageIndex(selected_page);
    }


    //---------------------------------------------------
    public void SetPageIndex(int index)
    {
        UpdateView();
        co_focus = StartCoroutine("ScrollLayerFocus", index);
    }


    //---------------------------------------------------
    void OnTouchItem()
    {
        int selected_index = int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name.Replace(item_name, string.Empty));
        g.gl.SelectedMission = (selected_page - 1) * page_item_num + selected_index;

#if UNITY_ANDROID
        if (!g.gl.FullVersion)
        {
            // Mission #9 이상부터 잠금처리
            if (g.gl.SelectedMission > 7)
            {
                g.gl.PlaySound_message_box();
                message_index = 0;
                showMessageBox(MessageBox.MessageBoxBtnType.yesno, lang_mgr.getString("confirm_store"), 0);
                return;
            }
        }
#endif

        g.gl.PlaySound_next_button();

        PlayerPrefs.SetInt("Selected_Mission", g.gl.SelectedMission);
        Destroy(this.gameObject);
        Instantiate(Resources.Load<GameObject>("SubView/Report/ReportVC"));
    }


    //---------------------------------------------------
    IEnumerator ScrollLayerFocus(int index)
    {
        float gap = -(rt_page.sizeDelta.x * index) - scrolling_layer.localPosition.x;

        for (int i = 0; i < 5; i++)
        {
            scrolling_layer.localPosition = new Vector3(scrolling_layer.localPosition.x + gap / 5, 0, 0);
            yield return new WaitForSeconds(0.01f);
        }

        begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
        co_focus = null;
    }


    //---------------------------------------------------
    public void OnTouchLeft()
    {
        g.gl.PlaySound_button();
        if (co_focus != null)
        {
            StopCoroutine("ScrollLayerFocus");
            co_focus = null;
        }
        if (selected_page <= 1)
        {
            selected_page = total_page_num;
            scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x - selected_page * rt_page.sizeDelta.x, scrolling_layer.localPosition.y);
            SetPageIndex(selected_page);
            return;
        }

        selected_page -= 1;
        SetPageIndex(selected_page);
    }


    //---------------------------------------------------
    public void OnTouchRight()
    {
        g.gl.PlaySound_button();
        if (co_focus != null)
        {
            StopCoroutine("ScrollLayerFocus");
            co_focus = null;
        }
        if (selected_page >= total_page_num)
        {
            selected_page = 1;
            scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x + total_page_num * rt_page.sizeDelta.x, scrolling_layer.localPosition.y);
            SetPageIndex(selected_page);
            return;
        }

        selected_page += 1;
        SetPageIndex(selected_page);
    }


    //---------------------------------------------------
    public void scrollViewDidScroll()
    {
        if (Input.touchCount > 0 && (Input.GetTouch(0).deltaPosition.x < -50 || Input.GetTouch(0).deltaPosition.x > 50))
            delta_x = Input.GetTouch(0).deltaPosition.x;
        else
            delta_x = 0;
    }


    //---------------------------------------------------
    public void OnEndDrag()
    {
        if (co_focus != null)
        {
            StopCoroutine("ScrollLayerFocus");
            co_focus = null;
        }
        if (delta_x < -50)
        {
            selected_page++;
        }
        else if (delta_x > 50)
        {
            selected_page--;
        }
        else
        {
            selected_page = (int)(-scrolling_layer.localPosition.x / rt_page.sizeDelta.x) + (int)((-scrolling_layer.localPosition.x / (rt_page.sizeDelta.x / 2)) % 2);
        }


        if (selected_page > total_page_num)
        {
            selected_page = 1;
            scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x + total_page_num * rt_page.sizeDelta.x, scrolling_layer.localPosition.y);
        }
        else if (selected_page < 1)
        {
            selected_page = total_page_num;
            scrolling_layer.localPosition = new Vector2(scrolling_layer.localPosition.x - selected_page * rt_page.sizeDelta.x, scrolling_layer.localPosition.y);
        }

        SetPageIndex(selected_page);
    }


    //---------------------------------------------------
    void UpdateView()
    {
        for (int i = 1; i <= total_page_num; i++)
        {
            if (int.Parse(button_point[i].name.Replace(page_button_name, string.Empty)) == selected_page)
            {
                button_point[i].transform.FindChild("ImageFill").gameObject.SetActive(true);
            }
            else
            {
                button_point[i].transform.FindChild("ImageFill").gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < unit_list.Count; i++)
        {
            int page = int.Parse(unit_list[i].name.Replace(page_name, string.Empty));
            for (int j = 0; j < page_item_num; j++)
            {
                GameObject go = unit_list[i].transform.GetChild(j).gameObject;
                int item_index = page * page_item_num + j;

                if (item_index < total_item_num)
                {
                    if (item_index == g.gl.SelectedMission)
                    {
                        go.transform.FindChild("ImageSelect").gameObject.SetActive(true);
                    }
                    else
                    {
                        go.transform.FindChild("ImageSelect").gameObject.SetActive(false);
                    }
                }
            }
        }
    }


    //---------------------------------------------------
    public void OnTouchBack()
    {
        g.gl.PlaySound_back_button();
        Destroy(this.gameObject);
        Instantiate(Resources.Load<GameObject>("SubView/Center/CenterVC"));
        g.gl.PlayMusic(Global.MusicType.Main, true);
    }


    public void OnTouchGo()
    {
        g.gl.PlaySound_next_button();
        PlayerPrefs.SetInt("Selected_Mission", g.gl.SelectedMission);
        Destroy(this.gameObject);
        Instantiate(Resources.Load<GameObject>("SubView/Report/ReportVC"));
    }


    protected override void closeMessageYes()
    {
        g.gl.PlaySound_next_button();
        base.closeMessageYes();

        if (message_index == 0)
        {
            Destroy(this.gameObject);
            g.gl.SubViewList.Add("SubView/Mission/MissionVC");
            Instantiate(Resources.Load<GameObject>("SubView/Store/StoreVC"));
        }
    }
}
