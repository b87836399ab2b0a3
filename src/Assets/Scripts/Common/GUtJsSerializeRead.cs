/*
 * A JSON reader built on CJSONSerializerReader, with a static helper that turns UTF-8 bytes
 * written as hex text back into a string.
 */
using System;
using System.Text;
using Game.UtilityExtension;

namespace GLib
{
    /// <summary>JSON 읽기: CJSONSerializerReader 의 Serialize(key, ref value) 를 그대로 쓴다</summary>
    public class GUtJsSerializeRead : CJSONSerializerReader
    {
        public GUtJsSerializeRead(JSONObject json)
            : base(json)
        {
        }

        /// <summary>UTF-8 바이트를 16진수 문자열로 적은 것("E4BDA0...")을 풀어낸다. 16진수 문자열이 아니면 그대로 돌려준다</summary>
        public static string HexUTF8Decode(string sHex)
        {
            // Input that is empty or has an odd length cannot be hex pairs, so it is returned
            // unchanged.
            if (String.IsNullOrEmpty(sHex) || (sHex.Length % 2) != 0)
            {
                return sHex;
            }
            byte[] bytes = new byte[sHex.Length / 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each pair gives one byte, high digit first: "4142" gives 0x41 then 0x42, which
                // is "AB".
                int iHigh = _HexDigit(sHex[i * 2]);
                int iLow = _HexDigit(sHex[i * 2 + 1]);
                if (iHigh < 0 || iLow < 0)
                {
                    // One non-hex character anywhere makes the whole input come back as it was.
                    return sHex;
                }
                bytes[i] = (byte)((iHigh << 4) | iLow);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        private static int _HexDigit(char c)
        {
            // Upper- and lower-case digits are both accepted; -1 marks a character that is not
            // hex.
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }
    }
}
