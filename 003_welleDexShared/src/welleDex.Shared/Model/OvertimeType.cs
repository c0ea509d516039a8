/*
 * A Parse-backed overtime type in the "OvertimeTypes" class, holding a name, description, numeric
 * rate multiplier and a PAHOvertime text value, scoped to a client company. No property here
 * applies the multiplier to any pay figure.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("OvertimeTypes")]
    public class OvertimeTypeObject : ParseObject
    {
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
                // When the company pointer or its name is null this returns "<error>", unlike the
                // other models, which return an empty string.
                return BaseClientCompany?.CompanyName ?? "<error>";
            }
        }


        [ParseFieldName("Name")]
        public string Name
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("Description")]
        public string Description
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// Stored as a double with no range check. Any value, including zero or a negative number,
        /// is accepted as set.
        /// </summary>
        [ParseFieldName("RateMultiplier")]
        public double RateMultiplier
        {
            get => GetProperty<double>();
            set => SetProperty(value);
        }

        [ParseFieldName("PAHOvertime")]
        public string PAHOvertime
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }
    }
}
