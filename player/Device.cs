// The start's prefab table for the screens that talk to the device (store, photo) (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] DevicePrefabs =
        {
            ("SubView/Store/StoreVC", new[] { typeof(StoreScroll) }),
            ("SubView/Misc/PhotoVC", new[] { typeof(PhotoAndroid) }),
        };
        static readonly (string path, Action<GameObject> setup)[] DeviceSetup =
        {
            ("SubView/Store/StoreVC", StoreList),
        };

        /// <summary>The store's page of planes: its children are the item frames item_0..item_2 in order (StoreScroll reads them by index and by name).</summary>
        static void StoreList(GameObject go)
        {
            var page = go.transform.Find("prefab_scroll_list");
            for (int i = 0; i < 3; i++) page.Find("item_" + i);
            go.GetComponent<StoreScroll>().prefab_scroll_list = page.gameObject;
        }
    }
}
