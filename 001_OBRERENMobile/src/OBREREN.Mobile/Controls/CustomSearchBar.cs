using Xamarin.Forms;

namespace OBREREN.Mobile.Controls
{
    // Drawn without the search plate underline by the Android SearchBarCustomRenderer
    public class CustomSearchBar : SearchBar
    {
    }
}
