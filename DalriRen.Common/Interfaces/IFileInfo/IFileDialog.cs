namespace DalriRen.Common.Interfaces.IFileInfo
{
    public interface IFileDialog
    {
        IFileInfo Launch(string title, bool multiselect, string filter, string initialDirectory);
    }
}
