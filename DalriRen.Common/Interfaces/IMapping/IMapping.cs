using DalriRen.Common.Enums;
using System;

namespace DalriRen.Common.Interfaces.IMapping
{
    /// <summary>
    /// A registration for DI: the service type (null to register the type as itself), the
    /// implementation and its lifetime.
    /// </summary>
    public interface IMapping
    {
        Type BaseType { get; }
        Type Type { get; }
        DependencyLife DependencyLife { get; }
    }
}
