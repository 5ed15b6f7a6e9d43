/*
 * Shows one banner ad taken from the ad manager's banner list and passes a tap on it to the game
 * manager as a store-link message. On start the object hides itself. On about one start in four it
 * picks an entry and becomes visible, but only if that entry's image loads as a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WELTAREL.Advertisement;

public class ButtonBanner : MonoBehaviour
{
    int current_idx;
    string android_url;
    string ios_url;

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
        UpdateView();
    }

    void UpdateView()
    {
        if (g.ad_mgr != null)
        {
            List<ADmanager.ADdata> list = new List<ADmanager.ADdata>(g.ad_mgr.GetADList(ADmanager.Banner));
            int list_cnt = list.Count;
            // Integer Random.Range excludes its upper bound, so it yields 0 to 3, and only 0 shows
            // the banner.
            bool isAppear = (Random.Range(0, 4) == 0) ? true : false;
            if (isAppear == true && list_cnt > 0)
            {
                // Draws 0 to 9. Values 0–4 leave current_idx at 0, 5–6 pick 1, 7–8 pick 2 and 9
                // picks 3, each only if the list is long enough. For example, temp 8 with two
                // entries keeps index 0.
                int temp = Random.Range(0, 10);
                if (temp >= 5 && temp < 7 && list_cnt > 1)//1
                {
                    current_idx = 1;
                }
                else if (temp >= 7 && temp < 9 && list_cnt > 2)//2
                {
                    current_idx = 2;
                }
                else if (temp >= 9 && list_cnt > 3)
                {
                    current_idx = 3;
                }

                Sprite spr = g.ad_mgr.CreateSprite(list[current_idx].file_name);
                // A missing or undecodable image gives null, and the banner then stays hidden.
                if (spr != null)
                {
                    gameObject.SetActive(true);
                    transform.FindChild("ImageBanner").GetComponent<Image>().sprite = g.ad_mgr.CreateSprite(list[current_idx].file_name);
                    android_url = list[current_idx].android_url;
                    ios_url = list[current_idx].ios_url;
                }
            }
        }
    }

    public void PlayNow()
    {
        if (g.game_mgr != null)
        {
            g.game_mgr.transform.SendMessage("linkPlayStore", android_url, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
