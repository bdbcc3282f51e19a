namespace DalriRen.Common.Models
{
    /// <summary>
    /// An application chosen for split tunnelling; ImageSource holds its icon as PNG bytes.
    /// </summary>
    public class TunnelingApp
    {
        public string Name { get; set; }
        public byte[] ImageSource { get; set; }
        public string CompleteExePath { get; set; }
        public bool IsSelected { get; set; }
    }
}
