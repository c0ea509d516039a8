// Stand-in for GalaSoft.MvvmLight.Ioc.PreferredConstructorAttribute (IoC hint): a marker
// only; nothing in the app resolves view models through an IoC container.
using System;

namespace GalaSoft.MvvmLight.Ioc
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class PreferredConstructorAttribute : Attribute
    {
    }
}
