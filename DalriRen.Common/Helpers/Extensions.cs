using DalriRen.Common.Enums;
using Newtonsoft.Json;
using System.Linq;
using System.Text;

namespace DalriRen.Common.Helpers
{
    public static class Extensions
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The text's UTF-8 bytes as lower-case hex, cut or padded with '0' to length digits.
        /// </summary>
        public static string ToHex(this string text, int length)
        {
            var hex = string.Concat(Encoding.UTF8.GetBytes(text ?? "").Select(b => b.ToString("x2")));
            return hex.PadRight(length, '0').Substring(0, length);
        }

        /// <summary>
        /// The protocol code that servers carry for a protocol chosen on screen; Auto stands for
        /// OpenVPN over UDP.
        /// </summary>
        public static string ToMappedProtocolName(this ProtocolUI protocol)
        {
            return protocol == ProtocolUI.Auto ? ProtocolUI.UDP.ToString() : protocol.ToString();
        }
    }
}
