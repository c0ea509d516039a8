/*
 * Defines a Xamarin.Forms tabbed page built from its compiled XAML; the constructor only loads
 * that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootTabbedPage : Xamarin.Forms.TabbedPage
    {
        public RootTabbedPage()
        {
            // Skipping this leaves the page without its XAML-declared content.
            InitializeComponent();
        }
    }
}
