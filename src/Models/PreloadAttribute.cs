using System;

namespace VELTEVEX.Models
{
    /// <summary>
    /// Marker with no members; it only takes effect where code reads it through reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class PreloadAttribute : Attribute
    {
    }
}
