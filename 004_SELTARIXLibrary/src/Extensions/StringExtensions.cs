using System.IO;
using System.Text;

namespace SELTARIX.Library.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceAt(this string value, int index, char c)
        {
            char[] chars = value.ToCharArray();
            chars[index] = c;
            return new string(chars);
        }

        /// <summary>
        /// The UTF-8 bytes of the text in a MemoryStream at position 0.
        /// </summary>
        public static Stream ToStream(this string value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(value));
        }
    }
}
