/*
 * Keeps more-game and banner ad lists, each as a server copy and a local copy, and keeps their
 * image files and list files in the persistent data path in step with a remote server. On start it
 * registers itself in g.ad_mgr, reads the local list files, waits one second and requests the ad
 * info. The parsed reply fills the server lists. Missing images are then fetched one request at a
 * time, and each image reply saves the file and issues the next request. Banner downloads start
 * from the image reply that finds no more-game image left to fetch. When a type finishes, its
 * server list is written back as that type's local list file.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace WELTAREL.Advertisement
{
    public class ADmanager : MonoBehaviour
    {
        /// <summary>
        /// One ad entry, parsed from the server reply or from a list file. is_new is read and
        /// written only for more-game entries.
        /// </summary>
        public class ADdata
        {
            public int app_id;
            public bool is_new;
            public string file_name;
            public string ios_url;
            public string android_url;
        }

        /// <summary>
        /// These are the indexes into both list arrays and version_file_path, and the only type
        /// values GetADList accepts.
        /// </summary>
        public const int MoreGame = 0;
        public const int Banner = 1;

        enum REQUEST
        {
            GET_MOREGAMES_INFO,
            DOWNLOAD_MOREGAME,
            DOWNLOAD_BANNER
        };

        /// <summary>
        /// Entries whose app_id equals this value are dropped while the server reply is parsed.
        /// </summary>
        const int GameID = 4;
        const int MaxGameNum = 100;

        /// <summary>
        /// Indexed by MoreGame or Banner. The server lists hold the latest reply, and the local
        /// lists hold what was read from disk or downloaded.
        /// </summary>
        List<ADdata>[] server_game_list;
        List<ADdata>[] local_game_list;
        /// <summary>
        /// Counts the download requests issued for the type being fetched. It is reset to 0 before
        /// banners start.
        /// </summary>
        int download_trial;

        string[] version_file_path;

        static int count = 0;
        int index;

        /// <summary>
        /// count is static and shared, so only the first instance persists across scene loads, and
        /// every later one destroys itself.
        /// </summary>
        void Awake()
        {
            index = count;
            count++;
            if (index == 0)
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        IEnumerator Start()
        {
            g.ad_mgr = this;

            server_game_list = new List<ADdata>[2];
            local_game_list = new List<ADdata>[2];

            for (int i = 0; i < 2; i++)
            {
                server_game_list[i] = new List<ADdata>();
                local_game_list[i] = new List<ADdata>();
            }

            version_file_path = new string[2];
            version_file_path[MoreGame] = Application.persistentDataPath + "/moregames.txt";
            version_file_path[Banner] = Application.persistentDataPath + "/banners.txt";

            readLocalVersion();

            // The wait comes after the local lists are read, so GetADList serves local data until
            // a valid server reply arrives.
            yield return new WaitForSeconds(1.0f);
            RequestToServer("get_ad_info.php", string.Empty, REQUEST.GET_MOREGAMES_INFO);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. A type outside 0..1 gives null. An empty
        /// server list, as before the reply or after a reply with no valid entries, falls back to
        /// the local list.
        /// </summary>
        public List<ADdata> GetADList(int type)
        {
            if (type < 0 || type > 1)
            {
                return null;
            }

            if (server_game_list[type].Count == 0)
            {
                return local_game_list[type];
            }
            else
            {
                return server_game_list[type];
            }
        }

        /// <summary>
        /// Returns null for a name that resolves outside the data folder, for a missing file or for
        /// a read error. A file that fails to decode or is under 32 pixels on a side is deleted, so
        /// later calls also get null.
        /// </summary>
        public Sprite CreateSprite(string file_name)
        {
            if (isInsideDataPath(file_name) == false || File.Exists(Application.persistentDataPath + "/" + file_name) == false)
            {
                return null;
            }

            Sprite spr = null;

            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + file_name);
                Texture2D tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);
                if (tex.LoadImage(bytes) == true && tex.width >= 32 && tex.height >= 32)//valid image
                {
                    spr = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    File.Delete(Application.persistentDataPath + "/" + file_name);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("error - " + e.ToString());
            }

            return spr;
        }

        /// <summary>
        /// Splits each file on a backtick followed by a space. The tokens are a count, then for
        /// each entry its app_id, file name, new flag (more games only) and two URLs. For example,
        /// the banner text "1` 7` a.png` u1` u2" gives one entry. A parse error is logged, and the
        /// entries added before it are kept.
        /// </summary>
        void readLocalVersion()
        {
            for (int type = 0; type < 2; type++)
            {
                if (File.Exists(version_file_path[type]) == true)
                {
                    try
                    {
                        local_game_list[type].Clear();

                        string data = File.ReadAllText(version_file_path[type]);
                        string[] array = Regex.Split(data, "` ");
                        int idx = 0;
                        int num = int.Parse(array[idx++]);
                        for (int i = 0; i < num; i++)
                        {
                            ADdata ad = new ADdata();
                            ad.app_id = int.Parse(array[idx++]);
                            ad.file_name = array[idx++];
                            if (type == MoreGame)
                            {
                                ad.is_new = (int.Parse(array[idx++]) > 0) ? true : false;
                            }
                            ad.android_url = array[idx++];
                            ad.ios_url = array[idx++];

                            local_game_list[type].Add(ad);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("error - " + e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Requests the image of the first server entry that has no local entry with the same
        /// app_id and file name, then returns false. If nothing is missing, or download_trial has
        /// reached the server list size, it saves the list and returns true.
        /// </summary>
        bool downloadFile(int type)// return : is done downloading
        {
            if (download_trial >= server_game_list[type].Count)
            {
                saveUpdate(type);
                return true;
            }

            bool ok = true;
            for (int i = 0; i < server_game_list[type].Count; i++)
            {
                bool isExist = false;
                for (int j = 0; j < local_game_list[type].Count; j++)
                {
                    if (server_game_list[type][i].app_id == local_game_list[type][j].app_id &&
                        server_game_list[type][i].file_name.Equals(local_game_list[type][j].file_name))
                    {
                        isExist = true;
                        break;
                    }
                }

                if (isExist == false)
                {
                    ok = false;

                    download_trial++;

                    if (type == MoreGame)
                    {
                        RequestToServer(server_game_list[type][i].file_name, string.Empty, REQUEST.DOWNLOAD_MOREGAME, i);
                    }
                    else
                    {
                        RequestToServer(server_game_list[type][i].file_name, string.Empty, REQUEST.DOWNLOAD_BANNER, i);
                    }

                    break;
                }
            }

            if (ok == true)
            {
                saveUpdate(type);
            }

            return ok;
        }

        /// <summary>
        /// Accepts a name only if its resolved full path starts with the data folder plus a
        /// separator, so a name like "../x" fails. A name that makes GetFullPath throw also gives
        /// false.
        /// </summary>
        bool isInsideDataPath(string file_name)
        {
            try
            {
                string root = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(Application.persistentDataPath + "/" + file_name);
                return full.StartsWith(root, StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The texture is destroyed on both paths once it is no longer needed. A name outside the
        /// folder is dropped without writing.
        /// </summary>
        void saveDownloadFile(Texture2D tex, string file_name)
        {
            if (isInsideDataPath(file_name) == false)
            {
                Destroy(tex);
                return;
            }
            byte[] bytes = tex.EncodeToPNG();
            Destroy(tex);
            File.WriteAllBytes(Application.persistentDataPath + "/" + file_name, bytes);
        }

        /// <summary>
        /// Entries whose image file is absent are pruned, and the rest are written in the layout
        /// readLocalVersion parses. An empty server list writes nothing and leaves the old file in
        /// place.
        /// </summary>
        void saveUpdate(int type)
        {
            int total_cnt = server_game_list[type].Count;
            if (total_cnt > 0)
            {
                StringBuilder builder = new StringBuilder();
                // Walks backwards so that RemoveAt does not shift entries still to be checked.
                for (int j = server_game_list[type].Count - 1; j >= 0; j--)
                {
                    if (File.Exists(Application.persistentDataPath + "/" + server_game_list[type][j].file_name) == false)
                    {
                        server_game_list[type].RemoveAt(j);
                    }
                }
                builder.Append(server_game_list[type].Count.ToString());
                for (int i = 0; i < server_game_list[type].Count; i++)
                {
                    builder.Append("` ");
                    builder.Append((server_game_list[type][i].app_id).ToString());
                    builder.Append("` ");
                    builder.Append(server_game_list[type][i].file_name);
                    if (type == MoreGame)
                    {
                        if (server_game_list[type][i].is_new == true)
                        {
                            builder.Append("` 1");
                        }
                        else
                        {
                            builder.Append("` 0");
                        }
                    }
                    builder.Append("` ");
                    builder.Append(server_game_list[type][i].android_url);
                    builder.Append("` ");
                    builder.Append(server_game_list[type][i].ios_url);
                }

                File.WriteAllText(version_file_path[type], builder.ToString());
            }
        }


        /// <summary>
        /// The reply is a token list that must end in get_ad_info_ok; otherwise both server lists
        /// stay unchanged. It holds a more-game count with five fields per entry, then a banner
        /// count with four fields per entry (no new flag). Entries with app_id GameID, or with a
        /// file name outside the data folder, are skipped.
        /// </summary>
        void ResponseFromServer(string content, REQUEST request_idx)
        {
            if (request_idx == REQUEST.GET_MOREGAMES_INFO)
            {
                int idx = 0;
                string[] array = Regex.Split(content, "` ");
                if (array[array.Length - 1].Equals("get_ad_info_ok"))
                {
                    server_game_list[MoreGame].Clear();
                    server_game_list[Banner].Clear();

                    int num = int.Parse(array[idx++]);
                    for (int i = 0; i < num; i++)
                    {
                        ADdata ad = new ADdata();
                        ad.app_id = int.Parse(array[idx++]);
                        ad.file_name = array[idx++];
                        ad.is_new = (int.Parse(array[idx++]) > 0) ? true : false;
                        ad.android_url = array[idx++];
                        ad.ios_url = array[idx++];

                        if (ad.app_id != GameID && isInsideDataPath(ad.file_name))
                        {
                            server_game_list[MoreGame].Add(ad);
                        }
                    }

                    num = int.Parse(array[idx++]);
                    for (int i = 0; i < num; i++)
                    {
                        ADdata ad = new ADdata();
                        ad.app_id = int.Parse(array[idx++]);
                        ad.file_name = array[idx++];
                        ad.android_url = array[idx++];
                        ad.ios_url = array[idx++];
                        if (ad.app_id != GameID && isInsideDataPath(ad.file_name))
                        {
                            server_game_list[Banner].Add(ad);
                        }
                    }

                    // Only the more-game downloads start here. Banner downloads follow from
                    // ResponseFromServerImage.
                    downloadFile(MoreGame);
                }
            }
        }

        /// <summary>
        /// tag is the server list index sent with the request and identifies the entry the image
        /// belongs to. After saving, the local entry with the same app_id takes the new file name,
        /// or a new entry without URLs is added, so the next downloadFile call counts the image as
        /// present.
        /// </summary>
        void ResponseFromServerImage(Texture2D tex, REQUEST request_idx, int tag)
        {
            if (request_idx == REQUEST.DOWNLOAD_MOREGAME || request_idx == REQUEST.DOWNLOAD_BANNER)
            {
                try
                {
                    if (tex != null)
                    {
                        int type=0;
                        if(request_idx==REQUEST.DOWNLOAD_MOREGAME)
                        {
                            type=MoreGame;
                        }
                        else
                        {
                            type=Banner;
                        }
                        saveDownloadFile(tex, server_game_list[type][tag].file_name);

                        bool isExist = false;
                        for (int j = 0; j < local_game_list[type].Count; j++)
                        {
                            if (local_game_list[type][j].app_id == server_game_list[type][tag].app_id)
                            {
                                local_game_list[type][j].file_name = server_game_list[type][tag].file_name;
                                isExist = true;
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            ADdata ad = new ADdata();
                            ad.app_id = server_game_list[type][tag].app_id;
                            ad.file_name = server_game_list[type][tag].file_name;
                            local_game_list[type].Add(ad);
                        }

                        // Once the more-game list is complete, the trial counter is reset and the
                        // banner chain starts. A finished banner chain only saves.
                        if (downloadFile(type) == true && type == MoreGame)
                        {
                            download_trial = 0;
                            downloadFile(Banner);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("error - " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Overload for requests that need no tag, such as the info request.
        /// </summary>
        void RequestToServer(string php_file, string body, REQUEST request_idx)
        {
            RequestToServer(php_file, body, request_idx, 0);
        }

        void RequestToServer(string php_file, string body, REQUEST request_idx, int tag)
        {
            Debug.Log("php:" + php_file + "/data:" + body);
            StartCoroutine(Request(php_file, body, request_idx, tag));
        }

        /// <summary>
        /// Posts a fixed form body to php_file under the base address taken from the
        /// FLIGHTGAME_SERVER environment variable, or under a built-in default. On an error only a
        /// log entry is written and no handler runs, so a download chain stops there.
        /// </summary>
        IEnumerator Request(string php_file, string body, REQUEST request_idx, int tag)
        {
            string url = (Environment.GetEnvironmentVariable("FLIGHTGAME_SERVER") ?? "http://moregames-server.example:8184/Moregames/") + php_file;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("User-Agent", "Moregames");
            string data = "moregames=weltarel";
            WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(data), headers);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("response error:" + www.error);
            }
            else
            {
                if (request_idx == REQUEST.GET_MOREGAMES_INFO)
                {
                    string received_data = www.text;
                    Debug.Log("response:" + received_data);
                    ResponseFromServer(received_data, request_idx);
                }
                else if (request_idx == REQUEST.DOWNLOAD_MOREGAME || request_idx == REQUEST.DOWNLOAD_BANNER)
                {
                    // tag comes back unchanged, so the handler can find the matching server entry.
                    ResponseFromServerImage(www.texture, request_idx, tag);
                }
            }
            www.Dispose();
        }
    }
}
