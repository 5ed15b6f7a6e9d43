// Stand-in for TGlib.TGEncode, the body format the game and its server share: URL-safe base64 of UTF-8, no padding.
using System;
using System.Text;

namespace TGlib
{
    public static class TGEncode
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? "")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Decode(string text)
        {
            string s = (text ?? "").Trim().Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')));
        }
    }
}
