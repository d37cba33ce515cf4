// Stand-in for the Newtonsoft.Json.Shims namespace of the Unity (AOT) build of Json.NET: its [Preserve] marker,
// which only tells the engine's code stripper to keep a type. Newtonsoft.Json 13 has no such namespace.
using System;

namespace Newtonsoft.Json.Shims
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
