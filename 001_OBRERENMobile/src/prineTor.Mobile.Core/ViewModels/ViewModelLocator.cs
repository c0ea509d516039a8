namespace OBREREN.Mobile.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
        }
    }
}
