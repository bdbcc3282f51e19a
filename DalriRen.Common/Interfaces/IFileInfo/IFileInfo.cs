namespace DalriRen.Common.Interfaces.IFileInfo
{
    public interface IFileInfo
    {
        string FilePath { get; }
        string FileDescription { get; }
        /// <summary>
        /// The file's icon as PNG bytes.
        /// </summary>
        byte[] FileIcon { get; }
    }
}
