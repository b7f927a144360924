// Stand-in for the program's hidden-string decoder. It decodes nothing: it returns the bytes as
// hexadecimal text, so each string stays hidden, distinct and safe in a path.
using System.Text;

namespace App.Interop
{
    public static class ByteText
    {
        public static string Decode(byte[] data)
        {
            StringBuilder text = new StringBuilder();
            foreach (byte value in data)
            {
                text.Append(value.ToString("x2"));
            }
            return text.ToString();
        }
    }
}
