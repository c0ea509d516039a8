/*
 * A tabbed page whose tabs and layout come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceTabbedPage : TabbedPage
    {
        public DeviceTabbedPage()
        {
            // Loads the tabs declared in XAML into this page.
            InitializeComponent();
        }
    }
}
