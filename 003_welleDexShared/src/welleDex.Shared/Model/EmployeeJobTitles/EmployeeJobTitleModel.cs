/*
 * Stores a job title name for a client company as a Parse record, with both fields read and
 * written through GetProperty and SetProperty.
 */
using Parse;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Employee Job Title class 
    /// </summary>
    [ParseClassName("EmployeeJobTitles")]
    public class EmployeeJobTitleObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("Name")]
        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
    }
}
