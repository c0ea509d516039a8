// Stand-in for Mono.Android (Android platform API), compile-only: the few Android types the
// 002_Droid renderer and Resource designer files name. There is no Android runtime here, so
// members that would need one throw NotSupportedException.
using System;

namespace Android.Content
{
    public abstract class Context
    {
        public virtual Res.Resources Resources => throw new NotSupportedException("No Android runtime.");
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public int GetIdentifier(string name, string defType, string defPackage) =>
            throw new NotSupportedException("No Android runtime.");
    }
}

namespace Android.Views
{
    public class View
    {
        public Content.Context Context => throw new NotSupportedException("No Android runtime.");

        public View FindViewById(int id) => throw new NotSupportedException("No Android runtime.");

        public void SetBackgroundColor(Graphics.Color color) => throw new NotSupportedException("No Android runtime.");
    }
}

namespace Android.Widget
{
    public class SearchView : Views.View
    {
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public static Color Transparent => default;
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// Unlike Mono.Android, UpdateIdValues here never calls the app's Resource class.
    /// </summary>
    public static class ResourceIdManager
    {
        // Resource ids in the designer files are already final here; nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}
