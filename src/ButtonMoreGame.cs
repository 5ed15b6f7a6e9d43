/*
 * Decides whether the more-games button is shown. On start it hides itself and its new mark, then
 * counts the more-game entries whose image loads as a sprite. It appears only when at least three
 * such entries exist, and it shows the mark if any of them is flagged new. A tap plays a sound and
 * instantiates the more-games view prefab from Resources.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WELTAREL.Advertisement;

public class ButtonMoreGame : NetworkObject
{
    // Use this for initialization
    void Start()
    {
        transform.FindChild("ImageNewMark").gameObject.SetActive(false);
        gameObject.SetActive(false);

        if (g.ad_mgr != null)
        {
            List<ADmanager.ADdata> list = new List<ADmanager.ADdata>(g.ad_mgr.GetADList(ADmanager.MoreGame));
            int count = 0;
            bool isNew = false;

            for (int i = 0; i < list.Count; i++)
            {
                // An entry without a usable image is neither counted nor checked for its new flag.
                if (g.ad_mgr.CreateSprite(list[i].file_name) != null)
                {
                    count++;
                    if (list[i].is_new == true)
                    {
                        isNew = true;
                    }
                }
            }

            if (count >= 3)
            {
                gameObject.SetActive(true);
                if (isNew == true)
                {
                    transform.FindChild("ImageNewMark").gameObject.SetActive(true);
                }
            }
        }
    }

    public void OnMoreGame()
    {
        g.gl.PlaySound_next_button();

        GameObject prefab = (GameObject)Resources.Load("MoreGames/MoreGamesVC");
        Instantiate(prefab);
    }
}
