/*
 * Pairs a file name with its text, reads it from disk, and writes it back out, creating missing
 * folders first.
 */
using System.IO;

namespace APIUpdater.Framework.Core
{
    public class SourceFile
    {
        public SourceFile(string fileName, string text)
        {
            FileName = fileName;
            Text = text;
        }

        public string FileName { get; private set; }

        public string Text { get; private set; }

        public static SourceFile For(string path)
        {
            return new SourceFile(path, File.ReadAllText(path));
        }

        public void WriteTo(string path)
        {
            // GetFullPath comes first so a bare file name still yields its folder; otherwise
            // GetDirectoryName would give an empty string, which CreateDirectory rejects.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, Text);
        }

        public void Write(string outputPath)
        {
            // FileName may hold subfolders, which are recreated below outputPath.
            WriteTo(Path.Combine(outputPath, FileName));
        }
    }
}
