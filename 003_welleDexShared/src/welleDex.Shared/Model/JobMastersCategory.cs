/*
 * A Parse-backed job category stored in the "JobMastersCategories" class, holding a name and a
 * pointer to its client company. ClientCompanyName returns an empty string when no company pointer
 * is set, so it never dereferences null.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("JobMastersCategories")]
    public class JobMastersCategoryObject : ParseObject
    {
        [ParseFieldName("Name")]
        public string Name
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }

        public string ClientCompanyName
        {
            get
            {
                if (BaseClientCompany == null)
                    return "";
                return BaseClientCompany.CompanyName;
            }
        }
    }
}
