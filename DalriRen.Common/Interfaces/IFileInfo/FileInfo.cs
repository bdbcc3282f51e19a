using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DalriRen.Common.Interfaces.IFileInfo
{
    /// <summary>
    /// Describes a program file: its path, its description from the version resource (else its
    /// name) and its icon.
    /// </summary>
    public class FileInfo : IFileInfo
    {
        public string FilePath { get; protected set; }
        public string FileDescription { get; protected set; }
        public byte[] FileIcon { get; protected set; }

        protected IFileInfo GetFileInfo(string path)
        {
            var description = FileVersionInfo.GetVersionInfo(path).FileDescription;
            return new FileInfo
            {
                FilePath = path,
                FileDescription = string.IsNullOrWhiteSpace(description) ? Path.GetFileNameWithoutExtension(path) : description,
                FileIcon = GetIcon(path)
            };
        }

        private static byte[] GetIcon(string path)
        {
            using (var icon = Icon.ExtractAssociatedIcon(path))
            using (var bitmap = icon.ToBitmap())
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
