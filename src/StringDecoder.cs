namespace App.Interop
{
    /// <summary>
    /// The hidden strings under the name that MainForm.4.cs uses: it points at ByteText.
    /// </summary>
    public static class StringDecoder
    {
        public static string Decode(byte[] data)
        {
            return ByteText.Decode(data);
        }
    }
}
