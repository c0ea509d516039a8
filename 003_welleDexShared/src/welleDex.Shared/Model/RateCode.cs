/*
 * A Parse-backed pay rate code stored in the "EmployeeRateCodes" class, which has a different name
 * from the C# type, so queries must use the attribute's class name. It holds a code name, a
 * measurement type, a flat rate amount, an hourly rate amount, archived and clocking flags, a
 * description, the PAHEnterpriseCode, CPActivity and CPField texts, and a client company pointer.
 */
using System.Collections.Generic;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("EmployeeRateCodes")]
    public class RateCodesObject : ParseObject
    {
        [ParseFieldName("CodeName")]
        public string CodeName
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("MeasurementType")]
        public string MeasurementType
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// RateAmount and RateAmountHourly are separate stored floats. Neither is computed from the
        /// other here.
        /// </summary>
        [ParseFieldName("RateAmount")]
        public float RateAmount
        {
            get => GetProperty<float>();
            set => SetProperty<float>(value);
        }

        [ParseFieldName("RateAmountHourly")]
        public float RateAmountHourly
        {
            get => GetProperty<float>();
            set => SetProperty<float>(value);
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
                // Returns an empty string when no company pointer is set.
                if (BaseClientCompany != null)
                    return BaseClientCompany.CompanyName;
                return "";
            }
        }

        [ParseFieldName("Archived")]
        public bool Archived
        {
            // Reading through a nullable bool makes a record with no stored Archived value read as
            // false. ClockingNotRequired below is read as a plain bool without this step.
            get => GetProperty<bool?>().GetValueOrDefault() ;
            set => SetProperty<bool>(value);
        }

        [ParseFieldName("ClockingNotRequired")]
        public bool ClockingNotRequired
        {
            get => GetProperty<bool>();
            set => SetProperty<bool>(value);
        }

        [ParseFieldName("PAHEnterpriseCode")]
        public string PAHEnterpriseCode
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("CPActivity")]
        public string CPActivity
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("CPField")]
        public string CPField
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("Description")]
        public string Description
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
    }
}
