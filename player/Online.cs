// The start's prefab table for the screens that talk to the server (ranking, score upload, more games) (the host's part, not Unity).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] OnlinePrefabs =
        {
            ("MoreGames/MoreGamesVC", new[] { typeof(MoreGames) }),
        };
        static readonly (string path, Action<GameObject> setup)[] OnlineSetup =
        {
            ("SubView/Ranking/RankingVC", Ranking),
            ("SubView/Center/CenterVC", MoreGameButtons),
            ("SubView/Result/MissionClearVC", go => go.GetComponent<MissionClearVC>().rectTrStars = new RectTransform[3]),
            ("MoreGames/MoreGamesVC", go => go.GetComponent<ScrollRect>().content = go.GetComponent<MoreGames>().scrolling_layer = (RectTransform)go.transform.Find("scrolling_layer")),
        };

        /// <summary>The more-games button holds the menu's "More Games" label; the banner shows its image.</summary>
        static void MoreGameButtons(GameObject center)
        {
            center.transform.Find("ButtonMoreGame").gameObject.AddComponent<ButtonMoreGame>();
            center.GetComponent<CenterVC>().text_more_games = center.transform.Find("ButtonMoreGame/text_more_games").GetComponent<Text>();
            center.transform.Find("ButtonBanner").gameObject.AddComponent<ButtonBanner>();
        }

        /// <summary>The ranking's lists beside RankingVC: the total list in the total tab's panel; in the mission tab's panel
        /// the drop-downs (missions, planes) with their lists, then the mission list. Each list has its own rows and "my rank" box.</summary>
        static void Ranking(GameObject go)
        {
            var t = go.transform;
            var vc = go.GetComponent<RankingVC>();
            for (int i = 0; i < 2; i++) vc.image_scroll_view[i] = t.Find("image_scroll_view" + i).GetComponent<Image>();
            vc.obj_drop_down = t.Find("image_scroll_view1/obj_drop_down").gameObject;
            var total = go.AddComponent<RankingTotalScroll>();
            total.scrolling_layer = (RectTransform)t.Find("image_scroll_view0/scrolling_layer");
            total.image_my_rank = t.Find("image_scroll_view0/image_my_rank").GetComponent<Image>();
            var mission = go.AddComponent<RankingMissionScroll>();
            for (int i = 0; i < 2; i++) mission.image_drop_down[i] = t.Find("image_scroll_view1/obj_drop_down/image_drop_down" + i).GetComponent<Image>();
            go.AddComponent<RankingMissionScroll_0>().scrolling_layer = (RectTransform)mission.image_drop_down[0].transform.Find("ScrollView/scrolling_layer");
            go.AddComponent<RankingMissionScroll_1>().scrolling_layer = (RectTransform)mission.image_drop_down[1].transform.Find("ScrollView/scrolling_layer");
            mission.scrolling_layer = (RectTransform)t.Find("image_scroll_view1/scrolling_layer");
            mission.image_my_rank = t.Find("image_scroll_view1/image_my_rank").GetComponent<Image>();
        }
    }
}
