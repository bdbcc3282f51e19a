namespace DalriRen.Common.Enums
{
    public enum DependencyLife
    {
        Singleton,
        Transient,
        Scoped
    }
}
