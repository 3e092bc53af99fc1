// Stands in for Mono.Android's Android.Runtime: the resource id updater, the attribute naming an assembly's resource
// designer class and the linker's Preserve attribute.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Updates library resource ids at start; the stand-in has no compiled resources, so nothing to update.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    /// <summary>
    /// Names the class holding an assembly's resource ids (Resource, with Drawable, Mipmap... inside).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    /// <summary>
    /// Tells the Android linker to keep members; no linker runs here.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
