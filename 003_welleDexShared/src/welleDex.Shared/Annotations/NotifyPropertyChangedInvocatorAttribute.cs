using System;

namespace welleDex.Shared.Annotations
{
    // Marks a method that raises PropertyChanged (code-analysis hint only)
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
