using Xamarin.Forms;

namespace OBREREN.Mobile.Controls
{
    // drawn without the search plate underline by the Android SearchBarCustomRenderer
    public class CustomSearchBar : SearchBar
    {
    }
}
