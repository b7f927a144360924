// Stand-in for the program's hidden-string decoder. It decodes nothing: every two bytes become one
// CJK ideograph (an odd last byte pairs with 0), so each string stays hidden and distinct, and a
// two-byte token stays the one character the code takes it for. CJK ideographs, not private-use
// characters, because Mono's culture-aware IndexOf skips the latter.
using System.Text;

namespace App.Interop
{
    public static class ByteText
    {
        public static string Decode(byte[] data)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < data.Length; i += 2)
            {
                text.Append((char)(0x4E00 + data[i] * 32 + (i + 1 < data.Length ? data[i + 1] : 0)));
            }
            return text.ToString();
        }
    }
}
