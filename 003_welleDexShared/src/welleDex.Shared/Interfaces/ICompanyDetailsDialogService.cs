/*
 * Declares synchronous dialog calls that return a BusinessUnitObject, a bool confirmation, or show
 * a titled message.
 */
using welleDex.Shared.Model;

namespace welleDex.Shared.Interfaces
{
    public interface ICompanyDetailsDialogService
    {
        BusinessUnitObject AddBUData();
        BusinessUnitObject EditBUData(BusinessUnitObject data);
        bool ConfirmCancelChanges();
        void DisplayMessage(string Title,string Message);
    }
}
