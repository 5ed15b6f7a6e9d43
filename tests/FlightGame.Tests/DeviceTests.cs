/*
 * Drives the store and photo screens through Run scripts and checks the logged text, the unlock
 * table, files in the run's data folder and the exceptions the host caught. Shared switches set
 * the device's side: AndroidDevice.Paid and Run.Server.ReceiptsPaid let a purchase go through,
 * Run.Server.Version brings up maintenance, and AndroidDevice.GallerySetting names the picked
 * photo. Game.Boot on the same folder restarts the game over its saved data; on a new subfolder it
 * starts with none.
 */
using System;
using System.IO;
using System.Linq;
using FlightPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>The jobs that talk to the device: store, photo, file folder.</summary>
    public class DeviceTests
    {
        static Button[] BuyButtons(Run run) => run.View<StoreScroll>().GetComponentsInChildren<Button>().Where(b => b.name == "ButtonBuy").ToArray();

        [Fact]
        public void StoreShowsPricesThenUnpaidBuyingFailsUnlockingNothingAndRestoreFindsNothing()
        {
            using var run = new Run();
            var text = run.Do("touch OnTouchStore", "wait 3", "views");
            // Each field of the views dump is a line indented by two spaces, so this pins one list
            // entry: price $0.95, any index, then the name B737-7.
            Assert.Matches(@"Text: \$0\.95\n  TextIndex: \d+\n  TextName: B737-7\n", text);
            text = run.Do("touch OnTouchItem ButtonBuy", "wait 1", "views", "touch closeMessage", "touch OnTouchMissionPackBuy", "wait 1", "views");
            Assert.Contains("javaInAppPurchase(5)", text);
            Assert.Contains("javaInAppPurchase(0)", text);
            // Split yields one piece more than there are matches, so this counts the cancellation
            // message twice: once for the plane and once for the mission pack.
            Assert.Equal(2, text.Split("textMessage: The purchase was cancelled.").Length - 1);
            Assert.True(BuyButtons(run).Length >= 8 && BuyButtons(run).All(b => b.interactable));
            text = run.Do("touch closeMessage", "touch OnTouchRestore", "wait 1");
            Assert.Contains("javaRestorePurchases", text);
            Assert.DoesNotContain(Host.Objects, go => go.name.StartsWith("ConnectingVC"));
            // The failed buy unlocks nothing beyond the three planes open from the start and
            // writes no unlock file.
            Assert.Equal(new[] { true, true, true, false }, g.gl.PlaneModelUnlock.Take(4));
            Assert.False(File.Exists(Path.Combine(run.DataPath, "plane_unlock.dat")));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StoreOnAWrongServerVersionShowsMaintenanceAndLeaves()
        {
            using var run = new Run();
            // Run.Server is shared by all runs, so the version is reset in finally even when an
            // assertion fails.
            Run.Server.Version = "0.9.0";
            try
            {
                Assert.Contains("textMessage: The server is under maintenance.", run.Do("touch OnTouchStore", "wait 3", "views"));
                var text = run.Do("press buttonMessage", "wait 1");
                Assert.Contains("view - StoreVC", text);
                Assert.Contains("view + CenterVC(Clone)", text);
            }
            finally { Run.Server.Version = "1.0.0"; }
        }

        [Fact]
        public void PaidPlaneUnlocksStaysUnlockedAfterARestartAndIsRestoredOnAFreshDataFolder()
        {
            using var run = new Run();
            AndroidDevice.Paid = true;
            Run.Server.ReceiptsPaid = true;
            var text = run.Do("touch OnTouchStore", "wait 3", "touch OnTouchItem ButtonBuy", "wait 2", "views");
            Assert.Contains("textMessage: Thank you! Your purchase is complete.", text);
            Assert.True(g.gl.PlaneModelUnlock[3]);
            Assert.DoesNotContain("TextName: B737-7", run.Do("press buttonMessage", "wait 1", "views"));
            // Booting again on the same data folder must read the unlock back from what the
            // purchase saved.
            Game.Boot(run.DataPath);
            text = run.Do("wait 8", "touch OnTouchStore", "wait 3", "views");
            Assert.True(g.gl.PlaneModelUnlock[3]);
            Assert.DoesNotContain("TextName: B737-7", text);
            Assert.Contains("TextName: B747-8I", text);
            // A new subfolder holds no saved unlock, so the plane is for sale until OnTouchRestore
            // gets it back through the server's paid receipt.
            Game.Boot(Path.Combine(run.DataPath, "fresh"));
            Assert.Contains("TextName: B737-7", run.Do("wait 8", "touch OnTouchStore", "wait 3", "views"));
            Assert.DoesNotContain("TextName: B737-7", run.Do("touch OnTouchRestore", "wait 2", "views"));
            Assert.True(g.gl.PlaneModelUnlock[3]);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PhotoFromTheGalleryIsMovedRotatedAndSavedAsTheUserPicture()
        {
            using var run = new Run();
            string gallery = Path.Combine(run.DataPath, "gallery.png");
            File.WriteAllBytes(gallery, new Texture2D(400, 300).EncodeToPNG());
            // The setting is process-wide, so finally clears it before other tests can open this
            // file.
            Environment.SetEnvironmentVariable(AndroidDevice.GallerySetting, gallery);
            try
            {
                run.Do("touch OnTouchOption", "touch OnChangePhoto", "wait 1", "touch OnOpenPhoto");
                var photo = run.View<PhotoVC>();
                var image = photo.rectTrImage.GetComponent<Image>();
                Assert.Equal(400, image.sprite.texture.width);
                run.Do("drag 600 400 20 10", "touch OnRotatePhoto");
                Assert.Equal(new Vector2(40, 20), photo.rectTrImage.anchoredPosition);
                Assert.Equal(90f, image.rectTransform.eulerAngles.z, 3);
                // two fingers spread to 1.5 times about a point right of and above the centre: that point stays under them
                Host.Touch(700, 450, TouchPhase.Began, 0); Host.Touch(820, 450, TouchPhase.Began, 1);
                run.Do("wait 0.02");
                // The finger gap grows from 120 (700 to 820) to 180 (670 to 850), which is the
                // factor 1.5, while the midpoint stays at x = 760.
                Host.Touch(670, 450, TouchPhase.Moved, 0, -30, 0); Host.Touch(850, 450, TouchPhase.Moved, 1, 30, 0);
                run.Do("wait 0.02");
                Assert.Equal(new Vector2(0, -30), photo.rectTrImage.anchoredPosition);
                run.Do("touch OnSetPhoto", "wait 1");
                // The 2 by 2 size is only a start: LoadImage resizes the texture to the stored
                // image, which is 200 by 200 whatever the 400 by 300 source.
                var saved = new Texture2D(2, 2);
                Assert.True(saved.LoadImage(File.ReadAllBytes(Path.Combine(run.DataPath, "user.png"))));
                Assert.Equal((200, 200), (saved.width, saved.height));
                Assert.Equal(200, run.View<ImageUserInfo>().imagePhoto.sprite.texture.width);
                Assert.Empty(Host.Exceptions);
            }
            finally { Environment.SetEnvironmentVariable(AndroidDevice.GallerySetting, null); }
        }
    }
}
