// Stand-in for Xamarin.Forms.Platform.Android.SearchBarRenderer (Android renderer of the
// Forms SearchBar), compile-only: the base 002_Droid's SearchBarCustomRenderer derives from.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class SearchBarRenderer
    {
        public SearchBarRenderer(global::Android.Content.Context context)
        {
        }

        public global::Android.Widget.SearchView Control => throw new NotSupportedException("No Android runtime.");

        /// <summary>
        /// Empty here, unlike Forms, which updates Control.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
