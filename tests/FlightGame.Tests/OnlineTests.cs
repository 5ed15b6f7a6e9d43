/*
 * Checks the network screens against Run.Server, a local server shared by all runs; Requests uses
 * its Log hook to collect the requests made during script steps. Down takes the server off its
 * port for a while and puts a bare TCP listener there, so the game meets a server that never
 * answers. Clear opens the mission clear screen with a set score so that it uploads as it would
 * after a flight. The ranking test seeds scores by calling Server.Handle directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>The jobs that talk to the server stand-in: start, score upload, ranking, more games.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// This is the address the game is expected to end up with, whether or not the server
        /// answers.
        /// </summary>
        static string Setting => Environment.GetEnvironmentVariable("FLIGHTGAME_SERVER");
        /// <summary>
        /// A p plus nine hex digits of a new GUID, so tests sharing the server don't collide on
        /// names.
        /// </summary>
        static string Nick() => "p" + Guid.NewGuid().ToString("N").Substring(0, 9);

        /// <summary>Notes the server's requests ("path [body] -> reply") while the lines run.</summary>
        static List<string> Requests(Run run, params string[] lines)
        {
            var seen = new List<string>();
            // Entries are added under a lock, and the hook is cleared in finally so later steps
            // don't log into this list.
            Run.Server.Log = s => { lock (seen) seen.Add(s); };
            try { run.Do(lines); } finally { Run.Server.Log = null; }
            return seen;
        }

        /// <summary>The server down: its port takes connections and closes them unanswered; returns the request lines.</summary>
        static List<string> Down(Action during)
        {
            var seen = new List<string>();
            // The server is stopped first to free its port for the listener.
            Run.Server.Stop();
            var port = new TcpListener(IPAddress.Loopback, Run.Server.Port);
            port.Start();
            Task.Run(async () =>
            {
                // Each connection gives up its first line, the HTTP request line, and is then
                // closed unanswered; port.Stop ends the loop with an exception that is swallowed.
                try { while (true) using (var c = await port.AcceptTcpClientAsync()) { var line = new StreamReader(c.GetStream()).ReadLine(); lock (seen) seen.Add(line); } }
                catch (Exception) { }
            });
            // The server comes back on the same port even when during throws.
            try { during(); } finally { port.Stop(); Run.Server.Start(Run.Server.Port); }
            return seen;
        }

        /// <summary>The nickname prompt of the first start, filled in.</summary>
        static void Register(Run run, string nick) => run.Do("type input_nickname " + nick, "touch OnTouchRegisterNickname", "wait 1");

        /// <summary>A cleared mission's result, opened as FlightManager opens it after a flight (nothing recorded for replay).</summary>
        static List<string> Clear(Run run, int mission, int plane, int score)
        {
            var recorder = new GameObject("RecordGameplay");
            recorder.SetActive(false);
            RecordGameplay.SP = recorder.AddComponent<RecordGameplay>();
            g.gl.SelectedMission = mission;
            g.gl.SelectedPlaneModel = plane;
            FlightManager.Score = new FlightManager.score { Flight = Global.EncodeScore(score), Total = Global.EncodeScore(score) };
            var clear = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SubView/Result/MissionClearVC"));
            // UpdateScore starts the upload, and the requests made in the following second are
            // collected.
            clear.GetComponent<MissionClearVC>().UpdateScore();
            var seen = Requests(run, "wait 1");
            UnityEngine.Object.Destroy(clear);
            // Destroy takes effect at the end of a frame, so a short wait removes the screen
            // before the next step.
            run.Do("wait 0.1");
            return seen;
        }

        static int ServerScore(int mission, int plane) => Global.DecodeMaxScore(g.gl.UserMission[mission].server_score[plane], mission);

        [Fact]
        public void StartChecksTheVersionOnTheServerAndFallsBackOnTheSettingWhenItIsDown()
        {
            using (var run = new Run(toCenter: false))
            {
                var seen = Requests(run, "wait 8");
                Assert.Contains("/game/login/check_version.php [] -> 1.0.0", seen);
                Assert.Equal(Setting, Global.IP);
            }
            var down = Down(() =>
            {
                using var run = new Run(toCenter: false);
                Assert.Contains("scene Center", run.Do("wait 8"));
                Assert.Equal(Setting, Global.IP);
                Assert.Empty(Host.Exceptions);
            });
            // When it gets no answer, the version request is sent twice.
            Assert.Equal(2, down.Count(l => l == "POST /game/login/check_version.php HTTP/1.1"));
        }

        [Fact]
        public void AClearedMissionsScoreIsUploadedOnlyWithARegisteredNickname()
        {
            using var run = new Run();
            // The name holds a backtick and a space, the separator the request bodies below use,
            // and is refused.
            Register(run, "p` q");
            Assert.Contains("textMessage: That nickname cannot be used. Try another.", run.Do("views"));
            Assert.Contains("view - AlarmBoxVC(Clone)", run.Do("press buttonOk"));
            // Without a registered nickname no score request is sent, and the server holds no
            // score.
            Assert.DoesNotContain(Clear(run, 3, 0, 9000), r => r.Contains("register_score"));
            Assert.Equal(0, ServerScore(3, 0));
            Register(run, Nick());
            var sent = Clear(run, 3, 0, 9000);
            // The body starts with mission 3 and plane 0 and ends with the user id and password.
            Assert.Contains(sent, r => r.StartsWith("/game/mission/register_score.php [3` 0` ") && r.EndsWith("` " + g.gl.UserID + "` " + g.gl.Passwd + "] -> register_score_ok"));
            Assert.Equal(9000, ServerScore(3, 0));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>The shown rows of the ranking tab's list: rank, nickname, and whether it is marked as the player's.</summary>
        static List<(string rank, string nick, bool mine)> Rows(int tab)
        {
            var layer = GameObject.Find("RankingVC(Clone)").transform.Find("image_scroll_view" + tab + "/scrolling_layer");
            // Only active rows count, and each gives its rank text, nickname and whether
            // ImageMyScore is shown.
            return Enumerable.Range(0, layer.childCount).Select(layer.GetChild).Where(r => r.gameObject.activeSelf)
                .Select(r => (r.Find("TextRank").GetComponent<Text>().text, r.Find("TextUserName").GetComponent<Text>().text, r.Find("ImageMyScore").gameObject.activeSelf)).ToList();
        }

        [Fact]
        public void RankingShowsTotalAndMissionTabsByPlaneAndPageWithThePlayersRowMarked()
        {
            string a = Nick(), b = Nick();
            using (var first = new Run()) { Register(first, a); Clear(first, 12, 0, 9500); }
            // Fifty-five players are added with scores from 9999 down to 9945 on mission 12 and
            // plane 0; register_nickname replies with id and password joined by the separator.
            for (int i = 0; i < 55; i++)
            {
                var id = Run.Server.Handle("login/register_nickname.php", Nick()).Split("` ");
                Run.Server.Handle("mission/register_score.php", $"12` 0` 100` {9999 - i}` 0` 0` 0` 0` 0` {id[0]}` {id[1]}");
            }
            using var run = new Run();
            Register(run, b);
            Clear(run, 12, 1, 9000);
            run.Do("touch OnTouchRanking", "wait 1");
            var vc = run.View<RankingVC>();
            var mine = Rows(0).Single(r => r.mine);
            Assert.Equal((RankingVC.my_rank.ToString(), b), (mine.rank, mine.nick));
            Assert.Equal(3, RankingVC.my_star); // 9,000 on mission 12, whose star level is 2

            var text = run.Do("touch OnTouchTab 1", "touch OnTouchMenu 0", "touch RankingMissionScroll_0.OnTouchItem scroll_content_12", "wait 1", "views");
            Assert.Contains("text_selected_index: Mission 13 :", text);
            // Ranks 1 to 55 go to the seeded scores, a's 9500 is 56th and b's 9000 is 57th. The
            // list opens on the player's page, which starts at 51, so they are its sixth and
            // seventh rows.
            Assert.Equal(new[] { ("56", a, false), ("57", b, true) }, Rows(1).Skip(5));
            // On that last page only first and previous are shown; on the first page only next is
            // shown.
            Assert.True(vc.button_first.gameObject.activeSelf && vc.button_prev.gameObject.activeSelf && !vc.button_next.gameObject.activeSelf);
            run.Do("touch OnTouchDirection 0", "wait 1");
            Assert.Equal("1", Rows(1)[0].rank);
            Assert.True(!vc.button_first.gameObject.activeSelf && !vc.button_prev.gameObject.activeSelf && vc.button_next.gameObject.activeSelf);
            run.Do("touch OnTouchDirection 1", "wait 1");
            Assert.Equal("51", Rows(1)[0].rank);
            run.Do("touch OnTouchDirection -1", "wait 1", "touch OnTouchTop");
            Assert.Equal("1", Rows(1)[0].rank);

            text = run.Do("touch OnTouchMenu 1", "touch RankingMissionScroll_1.OnTouchItem scroll_content_2", "wait 1", "views");
            Assert.Contains("text_selected_airplane: " + g.gl.PlaneInfo[1].name, text);
            Assert.Equal(new[] { ("1", b, true) }, Rows(1));

            run.Do("touch OnTouchBack", "wait 1");
            // With the server down, opening the ranking shows the network error.
            Down(() => Assert.Contains("Network Error!", run.Do("touch OnTouchRanking", "wait 1", "views")));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MoreGamesShowWithThreeHouseGamesAndPlayNowSendsTheStoreLink()
        {
            using var run = new Run();
            Assert.Contains("text_more_games: More Games", run.Do("views"));
            Assert.Contains("view + MoreGamesVC(Clone)", run.Do("touch OnMoreGame", "wait 1"));
            var layer = run.View<MoreGames>().scrolling_layer;
            var shown = Enumerable.Range(0, layer.childCount).Select(layer.GetChild).ToList();
            // The layer may hold more rows than games, so Distinct checks only that exactly these
            // three names appear.
            Assert.Equal(new[] { "scroll_content_0", "scroll_content_1", "scroll_content_2" }, shown.Select(u => u.name).Distinct().OrderBy(n => n));
            Assert.All(shown, u => Assert.NotNull(u.Find("ImageGame").GetComponent<Image>().sprite));
            Assert.Contains("javaLinkPlayStore(market://details?id=com.example.house.paperglider)", run.Do("touch PlayNow"));
            // Moving the layer 400 to the left brings the next game under PlayNow.
            Assert.Contains("javaLinkPlayStore(market://details?id=com.example.house.harbourtug)", run.Do("move scrolling_layer -400 0", "wait 0.1", "touch PlayNow", "touch Close"));
            // A fixed seed makes the banner's random appearance repeat the same way, and up to
            // twenty trips to the ranking and back wait for it.
            UnityEngine.Random.InitState(1);
            for (int i = 0; i < 20 && run.View<ButtonBanner>() == null; i++) run.Do("touch OnTouchRanking", "wait 0.5", "touch OnTouchBack", "wait 0.5");
            Assert.Matches(@"javaLinkPlayStore\(market://details\?id=com\.example\.house\.(paperglider|cloudcourier)\)", run.Do("touch ButtonBanner.PlayNow"));
            Assert.Empty(Host.Exceptions);
        }
    }
}
