/*
 * Maps a team record stored in Parse to typed properties, reading and writing each server field
 * through the ParseObject property bag. A team name is linked to a client company and a business
 * unit.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("EmployeeTeams")]
    public class EmployeeTeamObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(); }
            set { SetProperty<BusinessUnitObject>(value); }
        }

        [ParseFieldName("TeamName")]
        public string TeamName
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }
    }
}
