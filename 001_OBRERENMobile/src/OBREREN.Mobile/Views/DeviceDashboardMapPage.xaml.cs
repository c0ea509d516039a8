/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor just loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDashboardMapPage : ContentPage
    {
        public DeviceDashboardMapPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
