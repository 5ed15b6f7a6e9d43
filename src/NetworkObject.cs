/*
 * Base class for server requests. RequestToServer can show a connecting overlay, counts pending
 * requests and starts the Request coroutine. Request posts the encoded body and retries only on
 * timeout. It then passes the text or error to the virtual ResponseFromServer or
 * ErrorResponseFromServer, which subclasses override. request_cnt is shared by concurrent
 * requests, so the overlay stays up until the last one ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Security.Cryptography;


public class NetworkObject : BaseObject 
{
    protected float www_timeout = Global.WWW_TimeOut;
    private GameObject connecting_vc;
    private int request_cnt;


    IEnumerator Request(string php_file, string body)
    {
        string url = Global.IP + php_file;

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");       
        headers.Add("User-Agent", "EasyFlight");

        string encoded_data = TGlib.TGEncode.Encode(body);
        // The encoded body goes out as the single form field "weltarel".
        string data = "weltarel=" + encoded_data;

        WWW www = null;
        // Each attempt measures its own timeout from Time.time, which is scaled game time.
        for(int i=0;i<Global.WWW_MaxRetryCount;i++)
        {
            float start_time = Time.time;
            bool failed = false;

            www = new WWW(url, Encoding.UTF8.GetBytes(data), headers);
            while (!failed && !www.isDone)
            {
                float elapsed = Time.time - start_time;

                // On a timeout, www is disposed and set to null; if every attempt times out, it
                // stays null and is reported as "The request timed out".
                if (elapsed > www_timeout)
                {
                    if(www!=null)
                    {
                        www.Dispose();
                        www = null;
                    }
                    failed = true;
                    break;
                }
                yield return null;
            }
            // Any completed response, including one with an HTTP error, ends the loop; only
            // timeouts cause another attempt.
            if(!failed)
            {
                break;
            }
        }

        // The overlay is removed once no other request is pending, before either callback runs,
        // on success or failure.
        if (--request_cnt == 0)
            closeConnectingVC();

        if(www==null || !string.IsNullOrEmpty(www.error))
        {
            string error_log = www == null ? "The request timed out": www.error;

            ErrorResponseFromServer(error_log);
        }
        else
        {
            string content = www.text;

            ResponseFromServer(content);
        }
        if (www != null)
            www.Dispose();
    }

    /// <summary>
    /// The default does nothing with the response text; subclasses override it to parse it.
    /// </summary>
    virtual protected void ResponseFromServer(string content)
    {

    }

    /// <summary>
    /// The default plays the message-box sound and shows the error text in a box.
    /// </summary>
    virtual protected void ErrorResponseFromServer(string error)
    {
        g.gl.PlaySound_message_box();

        string msg = string.Format("Network Error!\n[{0}]", error);
        showMessageBox(1, msg, 0);
    }

    void loadConnectingVC()
    {
        // Reuses an existing overlay, so overlapping requests share a single instance.
        if (connecting_vc == null)
        {
            connecting_vc = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Misc/ConnectingVC")) as GameObject;
        }
    }

    void closeConnectingVC()
    {
        if (connecting_vc != null)
        {
            GameObject.Destroy(connecting_vc);
            connecting_vc = null;
        }
    }

    protected void ShowNetworkErrorMsg(string content)
    {
        g.gl.PlaySound_message_box();

        g.gl.MessageAdd = content;
        showMessageBox(2, 15);
    }

    protected void RequestToServer(string php_file, string body, bool showConnectingVC = true)
    {
        if(showConnectingVC)
        {
            loadConnectingVC();
        }

        // The count goes up even when no overlay is shown, so it matches the decrement at the end
        // of Request.
        request_cnt++;
        StartCoroutine(Request(php_file, body));
    }

}
