/*
 * Saves mission scores and plane-unlock flags to files under the local data path. Each file is
 * backtick-separated text that starts with a version number. Both files pass through TGEncode. The
 * unlock file is also XORed byte by byte with a chained device key and stored as Base64, so it
 * reads back correctly only with the same device id. Each Save and Load pair must keep the same
 * field order. Every method returns false without touching state when g.gl is null.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System;
using System.Text.RegularExpressions;
using TGlib;

public class TextFileMgr
{
    public static bool SaveScore()
    {
        if (g.gl == null)
        {
            return false;
        }
        // After the version "100", the file holds a score and then a server_score for each plane
        // model of each mission, in mission-major order. With 2 missions and 3 models, that is 1 +
        // 2*3*2 = 13 fields.
        string path = Global.GetLocalFilePath() + "/mission_score1.dat";
        StringBuilder scoreString = new StringBuilder();
        scoreString.Append("100");

        for (int i = 0; i < Global.MaxMissionNum; i++)
        {
            for (int j = 0; j < Global.MaxPlaneModelNum; j++)
            {
                AppendData(scoreString, g.gl.UserMission[i].score[j]);
                AppendData(scoreString, g.gl.UserMission[i].server_score[j]);
            }
        }
        // Any failure while encoding or writing is returned as false rather than thrown.
        try
        {
            string output = TGEncode.Encode(scoreString.ToString());
            File.WriteAllText(path, output);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    static public bool LoadScore()
    {
        if (g.gl == null)
        {
            return false;
        }
        string path = Global.GetLocalFilePath() + "/mission_score1.dat";
        string data;
        int version = 0;

        if (File.Exists(path))
        {
            try
            {
                data = File.ReadAllText(path);
                data = TGEncode.Decode(data);

                int index = 0;
                // Fields are read back in exactly the order SaveScore appended them. A file with
                // too few fields throws on indexing and the catch returns false, but entries
                // already assigned stay changed.
                string[] arr = Regex.Split(data, "`");
                version = int.Parse(arr[index++]);

                // Versions below 100 are rejected without changing any score.
                if (version >= 100)
                {
                    for (int i = 0; i < Global.MaxMissionNum; i++)
                    {
                        for (int j = 0; j < Global.MaxPlaneModelNum; j++)
                        {
                            g.gl.UserMission[i].score[j] = int.Parse(arr[index++]);
                            g.gl.UserMission[i].server_score[j] = int.Parse(arr[index++]);
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // 파일 접근에 실패했습니다.
                return false;
            }

        }
        else
        {
            // With no file, every model of a mission starts at that mission's value from
            // Global.GetDefaultEncodedMaxScore. The method still returns false in this case.
            for (int i = 0; i < Global.MaxMissionNum; i++)
            {
                int score = Global.GetDefaultEncodedMaxScore(i);
                for (int j = 0; j < Global.MaxPlaneModelNum; j++)
                {
                    g.gl.UserMission[i].score[j] = score;
                    g.gl.UserMission[i].server_score[j] = score;
                }
            }
            data = string.Empty;
            Debug.Log("File not exist");
            return false;
        }
    }



    static public bool SaveInAppPurchase()
    {
        if (g.gl == null)
        {
            return false;
        }
        string path = Global.GetLocalFilePath() + "/plane_unlock.dat";
        StringBuilder scoreString = new StringBuilder();
        // Version 101 means a full-version field follows the version. Here that field is always
        // written as 1, followed by one 0/1 flag per plane model.
        scoreString.Append("101");
        string str_full_version = "` 1";
        scoreString.Append(str_full_version);
        for (int i = 0; i < 11; i++)
        {
            if (g.gl.PlaneModelUnlock[i])
            {
                scoreString.Append("` 1");
            }
            else
            {
                scoreString.Append("` 0");
            }
        }
        try
        {
            string output = TGEncode.Encode(scoreString.ToString());

            // The order matters: TGEncode runs first, then the key XOR. LoadInAppPurchase undoes
            // them in reverse order.
            string unique_id = GetDeviceID();
            output = EncodeWithKey(output, unique_id);

            File.WriteAllText(path, output);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    static public bool LoadInAppPurchase()
    {
        if (g.gl == null)
        {
            return false;
        }
        bool result = false;
        // Flags are cleared first, so a missing or unreadable file leaves models locked except for
        // the unlocks applied after the try block.
        for (int i = 0; i < 11; i++)
        {
            g.gl.PlaneModelUnlock[i] = false;
        }
        string path = Global.GetLocalFilePath() + "/plane_unlock.dat";
        string data;
        int version = 0;
        if (File.Exists(path))
        {
            try
            {
                data = File.ReadAllText(path);
                string unique_id = GetDeviceID();
                data = DecodeWithKey(data, unique_id);
                data = TGEncode.Decode(data);
                int index = 0;
                // Splitting on "` " with the space matches the separators that SaveInAppPurchase
                // appends.
                string[] arr = Regex.Split(data, "` ");
                version = int.Parse(arr[index++]);
                if (version >= 100)
                {
                    // For version 101 and above, the full-version field is skipped without reading
                    // its value, and FullVersion is set to true.
                    if (version >= 101)
                    {
                        index++;
                        g.gl.FullVersion = true;
                    }
                    for (int i = 0; i < 11; i++)
                    {
                        g.gl.PlaneModelUnlock[i] = int.Parse(arr[index++]) == 1 ? true : false;
                    }
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
        }
        else
        {
            Debug.Log("Plane File not exist");
            result = false;
        }
        // Model 0 is unlocked whatever the load result, and a full version also unlocks models 1
        // and 2.
        g.gl.PlaneModelUnlock[0] = true;

        if (g.gl.FullVersion)
        {
            for (int i = 1; i < 3; i++)
            {
                g.gl.PlaneModelUnlock[i] = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Each value is preceded by a backtick, so every field, including the first after the version,
    /// has its own separator.
    /// </summary>
    static void AppendData(StringBuilder builder, int data)
    {
        builder.Append("`");
        builder.Append(data);
    }
    static void AppendData(StringBuilder builder, float data)
    {
        builder.Append("`");
        builder.Append(data);
    }
    static void AppendData(StringBuilder builder, string data)
    {
        builder.Append("`");
        builder.Append(data);
    }



    /// <summary>
    /// Each output byte is the input byte XOR the key byte at position i mod key length XOR the
    /// previous output byte, starting from 0. For example, input 0x41,0x42 with the one-byte key
    /// 0x10 gives 0x51, then 0x42^0x10^0x51 = 0x03.
    /// </summary>
    static string EncodeWithKey(string param, string key)
    {
        byte[] inBytes = Encoding.UTF8.GetBytes(param);
        byte[] bKey = Encoding.UTF8.GetBytes(key);

        byte m_b = 0x00;
        byte m_b_plain = 0x00;
        int m_iKeyLen = key.Length;
        byte[] resBytes = new byte[inBytes.Length];
        for (int i = 0; i < inBytes.Length; i++)
        {
            m_b = (byte)(inBytes[i] ^ bKey[i % m_iKeyLen] ^ m_b_plain);
            m_b_plain = m_b;
            resBytes[i] = m_b;
        }
        return System.Convert.ToBase64String(resBytes);
    }

    /// <summary>
    /// Reverses EncodeWithKey by chaining on the previous encoded input byte, so 0x51,0x03 with key
    /// 0x10 yields 0x41, then 0x03^0x10^0x51 = 0x42. Invalid Base64 throws, and LoadInAppPurchase
    /// catches it.
    /// </summary>
    public static string DecodeWithKey(string param, string key)
    {

        byte[] inBytes = System.Convert.FromBase64String(param);
        byte[] bKey = Encoding.UTF8.GetBytes(key);

        byte m_b = 0x00;
        byte m_b_plain = 0x00;
        int m_iKeyLen = bKey.Length;
        byte[] resBytes = new byte[inBytes.Length];
        for (int i = 0; i < inBytes.Length; i++)
        {
            m_b = (byte)(inBytes[i] ^ bKey[i % m_iKeyLen] ^ m_b_plain);
            m_b_plain = inBytes[i];
            resBytes[i] = m_b;
        }

        return Encoding.UTF8.GetString(resBytes);

    }

    /// <summary>
    /// GameManager.device_id is used when it is non-null; otherwise Unity's device identifier is
    /// used. This ties the unlock file to that id.
    /// </summary>
    static string GetDeviceID()
    {
        return GameManager.device_id ?? SystemInfo.deviceUniqueIdentifier;
    }



}
