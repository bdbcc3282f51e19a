using DalriRen.Common.Enums;
using System;

namespace DalriRen.Common.Interfaces.IMapping
{
    public class Mapping<Base, Implementation> : IMapping
        where Base : class
        where Implementation : class, Base
    {
        public Mapping(DependencyLife life)
        {
            DependencyLife = life;
        }

        public Type BaseType => typeof(Base);
        public Type Type => typeof(Implementation);
        public DependencyLife DependencyLife { get; }
    }

    public class Mapping<Implementation> : IMapping
        where Implementation : class
    {
        public Mapping(DependencyLife life)
        {
            DependencyLife = life;
        }

        public Type BaseType => null;
        public Type Type => typeof(Implementation);
        public DependencyLife DependencyLife { get; }
    }
}
