using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace App.Interop
{
    /// <summary>
    /// The settings file, at the path that LoadSettings tests with File.Exists.
    /// </summary>
    public static class SettingsFile
    {
        public static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName + ByteText.Decode(new byte[]{11, 17, 17, 22, 30, 27, 19, 6, 13, 5, 19, 16})); }
        }

        public static void Save(string xml)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, xml);
        }

        /// <summary>
        /// Reads the file at path into a document; an empty path reads the settings file.
        /// </summary>
        public static XmlDocument Load(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path == "" ? FilePath : path);
            return document;
        }
    }
}
