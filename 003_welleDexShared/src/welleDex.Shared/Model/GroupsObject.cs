/*
 * Models a named group with a description, stored in the Parse class given in the attribute and
 * tied to a client company. The unmapped ClientCompanyName returns an empty string when no company
 * is linked.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("Groups")]
    public class GroupsObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }

        public string ClientCompanyName
        {
            get
            {
                return BaseClientCompany != null ? BaseClientCompany.CompanyName : "";
            }
        }

        [ParseFieldName("Name")]
        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Description")]
        public string Description
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }
    }
}
