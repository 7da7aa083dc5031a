using System;

namespace Build.Annotations
{
    /// <summary>
    /// Marks a parameter, field or return value that is never null; a hint for readers and code
    /// analysis only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
