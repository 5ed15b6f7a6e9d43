/*
 * Drives the in-app store screen. On start it localizes the labels, shows either the full-version
 * pack or the scroll list, and checks the server version. Purchase and restore requests go out
 * through SendMessage to the store components on this object, and results come back as messages
 * handled here, such as updatePrice, saveTryToBuyAndroid, SetTransactionsCount and
 * AddRestoreTransaction. Receipts are then posted to the server, and request_idx records the
 * pending request so ResponseFromServer can route the reply. A connecting overlay is shown while
 * waiting and closed on the result and failure paths.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text;
using InAppPlugin.Android;
using Etc.Classes.Lang;
using System.Text.RegularExpressions;

public class StoreVC : NetworkObject
{
    private Lang lang_mgr;

    public Text text_tile;
    public Text text_buy, text_back;
    public Text text_mission_pack, text_restore;

    public Button button_mission_pack_buy;

    public Sprite[] sprite_buy = new Sprite[2];
    public Image image_mission_pack;
    public Image image_scroll_view;

    private GameObject local_connecting_vc;
    /// <summary>
    /// Counts receipt verification retries. saveTryToBuyAndroid resets it to 0 for each purchase,
    /// and ResponseFromServer caps it at 3.
    /// </summary>
    int verify_cnt;

    /// <summary>
    /// Price text for the full-version button. It stays empty until updatePrice parses a price, so
    /// the button shows no price before then.
    /// </summary>
    string full_version_price = string.Empty;

    /// <summary>
    /// Number of restored receipts expected, set by SetTransactionsCount. AddRestoreTransaction
    /// posts once the collected list reaches it.
    /// </summary>
    int restore_transactions_count;

    List<string> restore_transcation_receipts;

    /// <summary>
    /// Parts of the last Android purchase, kept so verifyReceipt can resend the same data on each
    /// retry.
    /// </summary>
    string signature;
    string signed_data;
    string payload;

    enum REQUEST
    {
        // 버전 확인
        CHECK_SERVER,
        // 구매 내역 복원
        RESTORE_PURCHASES,
        // 영수증 인증
        VERIFY_RECEIPT
    }


    /// <summary>
    /// Only one request is tracked, so a reply is routed by whichever request was issued last.
    /// </summary>
    REQUEST request_idx;

    // Use this for initialization
    void Awake()
    {
        // Renaming the object lets lookups by the name StoreVC, such as iOSInApp.GetInstance, find
        // it.
        gameObject.name = "StoreVC";
        restore_transcation_receipts = new List<string>();
    }


    // Use this for initialization
    void Start()
    {
        // Without g.gl, the labels stay unset and no store component or server check is set up.
        if (g.gl == null)
            return;

        lang_mgr  = new Lang("Language/subview", "store_"+g.gl.Language.ToString());

        gameObject.SendMessage("SetFont");

        text_tile.text = lang_mgr.getString("title");
        text_buy.text = lang_mgr.getString("button_buy");
        text_mission_pack.text = lang_mgr.getString("mission_pack");
        text_back.text = lang_mgr.getString("back");
        text_restore.text = lang_mgr.getString("restore");

        // The buy button stays disabled until updatePrice delivers a price or a failure path
        // re-enables it.
        EnableBuyButton(false);
        UpdateView();

        loadLocalConnectingVC();

        // The added component sits on this object, so the messages this class sends with
        // gameObject.SendMessage reach it too.
        gameObject.AddComponent<AndroidInApp>();

        CheckServer();
    }

    void UpdateView()
    {
        // When not full version, this shows the pack panel with the current price text and the
        // first buy sprite. Otherwise it shows the scroll list and asks other components to fill
        // it.
        if (g.gl.FullVersion == false)
        {
            image_mission_pack.gameObject.SetActive(true);
            image_scroll_view.gameObject.SetActive(false);

            button_mission_pack_buy.transform.FindChild("Text").GetComponent<Text>().text = full_version_price;
            button_mission_pack_buy.transform.FindChild("Image").GetComponent<Image>().sprite = sprite_buy[0];
        }
        else
        {
            image_scroll_view.gameObject.SetActive(true);
            gameObject.SendMessage("InitScrollList", SendMessageOptions.DontRequireReceiver);
            image_mission_pack.gameObject.SetActive(false);
        }
    }

    public void OnTouchMissionPackBuy()
    {
        g.gl.PlaySound_inapp_purchase();
        loadLocalConnectingVC();

        EnableBuyButton(false);

        // Sends product index 0 to any component on this object with a BuyItem method. The outcome
        // returns later as a message such as localFailedTransaction or localTimerFired.
        gameObject.SendMessage("BuyItem", 0, SendMessageOptions.DontRequireReceiver);
    }

    public void OnTouchBack()
    {
        g.gl.PlaySound_back_button();

        // Destroy takes effect at the end of the frame, so the lines below still run. They reopen
        // the last sub view in SubViewList and then pop it.
        Destroy(this.gameObject);

        if(g.gl.SubViewList.Count > 0)
        {
            Instantiate(Resources.Load<GameObject>(g.gl.SubViewList[g.gl.SubViewList.Count - 1]));
            g.gl.SubViewList.RemoveAt(g.gl.SubViewList.Count - 1);
        }
    }

    public void OnTouchRestore()
    {
        Debug.Log("OnTouchRestore");

        loadLocalConnectingVC();

        gameObject.SendMessage("RestoreCompletedTransactions", SendMessageOptions.DontRequireReceiver);
    }

    public void localInAppInitSuccess()
    {
        closeLocalConnectingVC();
    }

    public void localInAppInitFailed()
    {
        closeLocalConnectingVC();
    }

    /// <summary>
    /// Handles a timeout from the store component. Unless the user already has the full version,
    /// the buy button is re-enabled so they can try again.
    /// </summary>
    public void localTimerFired()
    {
        closeLocalConnectingVC();

        // 응답이 없을 경우 처리
        if (g.gl.FullVersion == false)
        {
            EnableBuyButton(true);
            string error = "Sorry. No response from Google in-app server. Please try it later.";
            showMessageBox(1, error, 0);
        }
    }

    public void localFailedTransaction()
    {
        closeLocalConnectingVC();

        if (g.gl.FullVersion == false)
        {
            EnableBuyButton(true);
            showMessageBox(1, lang_mgr.getString("purchase_cancel"), 0);
        }
    }

    void CheckServer()
    {
        // Uses a shorter www_timeout (5) than the receipt and restore requests (15).
        www_timeout = 5.0f;
        request_idx = REQUEST.CHECK_SERVER;
        RequestToServer("login/check_version.php", "", true);
    }

    // 구매내역 복원 진행 부분
    void AddRestoreTransaction(string receipt)
    {
        // SetTransactionsCount must run first. While restore_transactions_count is still 0, the
        // first receipt alone meets the check below and gets posted.
        restore_transcation_receipts.Add(receipt);

        // 모든 영수증을 다 가져왔다면 서버로 영수증을 보낸다.
        if(restore_transcation_receipts.Count >= restore_transactions_count)
        {
            closeLocalConnectingVC();

            // 서버로 보낼 데이터 정리
            StringBuilder sb = new StringBuilder();
            // The payload is the count, the receipts joined by commas, then the user ID, separated
            // by "` ". Two receipts a and b for user 7 give "2` a,b` 7".
            sb.Append(restore_transcation_receipts.Count);
            sb.Append("` ");
            for (int i = 0; i < restore_transcation_receipts.Count; i++)
            {
                sb.Append(restore_transcation_receipts[i]);
                if(i < restore_transcation_receipts.Count-1)
                {
                    sb.Append(',');
                }
            }
            sb.Append("` ");
            sb.Append(g.gl.UserID);

            www_timeout = 15.0f;

            String call_name = sb.ToString();

            request_idx = REQUEST.RESTORE_PURCHASES;
            RequestToServer("in_app/restore_purchases.php", call_name, true);
        }
    }

    // 구매내역 복원할 개수 설정
    public void SetTransactionsCount(string _count)
    {
        // int.Parse throws on non-numeric text. A count of 0 means nothing will be restored, so
        // the overlay closes right away.
        int count = int.Parse(_count);
        restore_transactions_count = count;

        // 구매내역 복원 개수가 0개일 때
        if (count == 0)
        {
            closeLocalConnectingVC();
        }
    }

    // 구글에서 받아온 구매내역
    public void RestorePurchases_Android(string data)
    {
        closeLocalConnectingVC();

        // 받은 구매내역에 대한 값 뽑아내기
        string[] strings = Regex.Split(data, "` ");
        int idx = 0;
        int count = int.Parse(strings[idx++]);

        // 구매내역이 있을 경우
        if (count > 0)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(count);

            for (int i = 0; i < count; i++)
            {
                sb.Append("` ");
                sb.Append(strings[idx++]);
                sb.Append("` ");
                sb.Append(strings[idx++]);
            }
            sb.Append("` ");
            sb.Append(g.gl.UserID);

            www_timeout = 15.0f;

            String call_name = sb.ToString();

            request_idx = REQUEST.RESTORE_PURCHASES;

            RequestToServer("in_app/restore_purchases_android.php", call_name, true);
        }
    }

    public void localRestoreTransactionFailed(string error)
    {
        Debug.Log("localRestoreTransactionFailed");
        closeLocalConnectingVC();
    }

    // 가격 설정
    public void updatePrice(string price)
    {
        // The pack panel is active only when the user lacks the full version (see UpdateView). In
        // that case the price goes to the full-version button; otherwise it goes to the plane
        // prices.
        if (image_mission_pack.gameObject.activeSelf)
        {
            string[] str = Regex.Split(price, "` ");

            // Only the first "` "-separated field is the full-version price, but the whole string
            // is still forwarded to SetPlanePrice.
            full_version_price = str[0];

            UpdateView();
            EnableBuyButton(true);

            gameObject.SendMessage("SetPlanePrice", price, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // 비행기 ID 별 구매된 가격 설정
            gameObject.SendMessage("updatePlanePrice", price, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void EnableBuyButton(bool enable)
    {
        if (enable)
            SetGui.SetButtonEnable(button_mission_pack_buy);
        else
            SetGui.SetButtonDisable(button_mission_pack_buy);
    }

    public void saveTryToBuyAndroid(string data)
    {
        if (image_mission_pack.gameObject.activeSelf)
        {
            string[] strs = Regex.Split(data, "` ");

            // Input that is not exactly signature, signed data and payload is dropped without
            // verification.
            if (strs.Length != 3)
                return;

            signature = strs[0];
            signed_data = strs[1];
            payload = strs[2];

            verify_cnt = 0;
            verifyReceipt();
        }
        else
        {
            gameObject.SendMessage("saveTryToBuyPlaneAndroid", data, SendMessageOptions.DontRequireReceiver);
        }
    }

    void verifyReceipt()
    {
        www_timeout = 15.0f;
        request_idx = REQUEST.VERIFY_RECEIPT;

        // The three purchase fields are joined with "` ", and the user ID is appended as the
        // fourth.
        string data = string.Format("{0}` {1}` {2}` {3}", signature, signed_data, payload, g.gl.UserID);

        RequestToServer("in_app/verify_receipt_android.php", data, true);
    }

    protected override void ChangeViewByMessageClose()
    {
        // Index 1 refreshes the view after a message closes. Index 2, set on a version mismatch or
        // a network error, leaves the store through OnTouchBack.
        if (message_index == 1)
        {
            UpdateView();
        }
        else if(message_index == 2)
        {
            OnTouchBack();
        }
    }

    protected override void closeMessageYes()
    {
        g.gl.PlaySound_inapp_purchase_end();

        base.closeMessageYes();
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.CHECK_SERVER)
        {
            // A reply equal to the expected version string does nothing. Any other reply shows the
            // maintenance notice, and through message_index 2 closes the store when dismissed.
            if(content.Equals("1.0.0"))
            {
            }
            else
            {
                message_index = 2;
                showMessageBox(1, lang_mgr.getString("server_maintenance"), 1);
            }
        }
        // 영수증 인증
        else if (request_idx == REQUEST.VERIFY_RECEIPT)
        {
            // Reply "0" means verified. It unlocks the full version, planes 1 and 2 and missions 0
            // to 14, then saves.
            if (content.Equals("0"))
            {
                // 인증 성공
                g.gl.FullVersion = true;
                g.gl.PlaneModelUnlock[1] = true;
                g.gl.PlaneModelUnlock[2] = true;

                for (int i = 0; i <= 14; i++)
                    g.gl.UserMission[i].unlock = true;

                TextFileMgr.SaveInAppPurchase();
                message_index = 4;
                showMessageBox(1, lang_mgr.getString("notice_purchase"), 0);
                closeLocalConnectingVC();

                UpdateView();

                // 비행기 구매에서 전체 버전 구매가 되었다면 다시 설정
                if (g.gl.FullVersion)
                {
                    // SendMessage reaches every component on this object, including this class's
                    // private EnableBuyButton. Other components' buy buttons are refreshed along
                    // with this one.
                    gameObject.SendMessage("EnableBuyButton", true, SendMessageOptions.DontRequireReceiver);
                    gameObject.SendMessage("UpdateBuyButton", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                // Retries up to three times, so a receipt is sent at most four times. verify_cnt
                // goes 0, 1, 2, 3, and the fourth failure shows invalid_receipt.
                if (verify_cnt < 3)
                {
                    verify_cnt++;
                    verifyReceipt();
                }
                else
                {
                    message_index = 3;
                    showMessageBox(1, lang_mgr.getString("invalid_receipt"), 0);
                    closeLocalConnectingVC();

                    EnableBuyButton(true);
                }
            }
        }
        // 구매내역 복원
        else if(request_idx == REQUEST.RESTORE_PURCHASES)
        {
            string[] results = Regex.Split(content, "` ");

            // The reply is the count, one product ID per item and a final restore_purchases_ok
            // marker. Without the marker the restore is treated as an invalid receipt.
            if(results[results.Length-1].Equals("restore_purchases_ok"))
            {
                int idx = 0;
                int count = int.Parse(results[idx++]);

                // planeIDs and planeProductIDs are parallel arrays. The product at index j unlocks
                // PlaneModelUnlock[planeIDs[j]], so index 4 unlocks slot 3.
                int[] planeIDs = new int[] { 6, 7, 8, 9, 3, 4, 5, 10 };
                string[] planeProductIDs = new string[]{ "com.sysatec.easyflight.a320neo",    // 6 비행기
                                                                "com.sysatec.easyflight.a330_800",    // 7 비행기
                                                                "com.sysatec.easyflight.a340_200",    // 8 비행기
                                                                "com.sysatec.easyflight.a380_800",    // 9 비행기
                                                                "com.sysatec.easyflight.b737_7",      // 3 비행기
                                                                "com.sysatec.easyflight.b747_8i",     // 4 비행기
                                                                "com.sysatec.easyflight.b787_9",      // 5 비행기
                                                                "com.sysatec.easyflight.cs100"        // 10 비행기
                                                               };

                for (int i = 0; i < count; i++)
                {
                    string pID = results[idx++];

                    for (int j = 0; j < planeProductIDs.Length; j++)
                    {
                        if (pID.Equals(planeProductIDs[j]))
                        {
                            g.gl.PlaneModelUnlock[planeIDs[j]] = true;
                            break;
                        }
                    }

                    // The full-version product grants the same unlocks as a verified purchase.
                    if (pID.Equals("com.sysatec.easyflight.fullversion"))
                    {
                        g.gl.FullVersion = true;
                        g.gl.PlaneModelUnlock[1] = true;
                        g.gl.PlaneModelUnlock[2] = true;

                        for (int j = 0; j <= 14; j++)
                            g.gl.UserMission[j].unlock = true;
                    }

                }

                // Saves once, after all restored items are applied.
                TextFileMgr.SaveInAppPurchase();
                UpdateView();

                // 비행기 구매에서 전체 버전 구매가 되었다면 다시 설정
                if (g.gl.FullVersion)
                {
                    gameObject.SendMessage("EnableBuyButton", true, SendMessageOptions.DontRequireReceiver);
                    gameObject.SendMessage("UpdateBuyButton", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                message_index = 3;
                showMessageBox(1, lang_mgr.getString("invalid_receipt"), 0);
                closeLocalConnectingVC();
            }
        }
    }

    protected override void ErrorResponseFromServer(string error)
    {
        // Only a failed version check gets its own message. It sets message_index 2 so closing the
        // message leaves the store; other failures use the base handling.
        if(request_idx == REQUEST.CHECK_SERVER)
        {
            message_index = 2;

            string str = string.Format(lang_mgr.getString("network_error"), error);
            showMessageBox(1, str, 1);
        }
        else
        {
            base.ErrorResponseFromServer(error);
        }
    }

    void loadLocalConnectingVC()
    {
        // At most one overlay exists, so a repeated load while it is open does nothing.
        if(local_connecting_vc == null)
            local_connecting_vc = (GameObject)Instantiate(Resources.Load("Prefabs/Misc/ConnectingVC"));
    }

    void closeLocalConnectingVC()
    {
        // Clearing the field lets the next loadLocalConnectingVC create a fresh overlay. Closing
        // when none is open does nothing.
        if(local_connecting_vc != null)
        {
            Destroy(local_connecting_vc);
            local_connecting_vc = null;
        }
    }
}
