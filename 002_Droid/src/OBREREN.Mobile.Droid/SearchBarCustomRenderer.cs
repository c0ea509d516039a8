/*
 * Registered through the assembly attribute as the Android renderer for Xamarin.Forms SearchBar,
 * it reuses the stock SearchBarRenderer and, after each element property change, makes the native
 * SearchView's inner search plate transparent.
 */
using Android.Widget;
using Android.Graphics;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Content;
using OBREREN.Mobile.Droid;

[assembly: ExportRenderer(typeof(SearchBar), typeof(SearchBarCustomRenderer))]
namespace OBREREN.Mobile.Droid
{
    public class SearchBarCustomRenderer : SearchBarRenderer
    {
        /// <summary>Fires when element property changed</summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Property changed event handler</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first so that Control holds the native SearchView before its
            // child views are looked up.
            base.OnElementPropertyChanged(sender, e);
            Xamarin.Forms.Color borderColor = Xamarin.Forms.Color.LightGray;
            SearchView search = this.Control;
            // The search plate is a framework view with no public constant, so its id is resolved
            // by name from the platform resources at runtime.
            int searchPlateId = search.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
            var search_plate = search.FindViewById(searchPlateId);
            // A transparent background on the plate removes the default backing drawn behind the
            // query text.
            search_plate.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
        }
        /// <summary>Calls the constructor with your context</summary>
        /// <param name="context">Context</param>
        public SearchBarCustomRenderer(Context context) : base(context) 
        {
        }
    }
}
