/*
 * Maps a Parse "DeviceBioUpdates" object that describes one update aimed at a device, which may be
 * linked to an employee. The stored fields go through GetProperty and SetProperty under their
 * ParseFieldName column names. The computed properties turn the linked company, unit, device and
 * employee into display text.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("DeviceBioUpdates")]
    public class DeviceBioUpdateObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }
        
        /// <summary>
        /// A missing company or business unit gives an empty string, while the device and employee
        /// lookups below use "&lt;unknown&gt;".
        /// </summary>
        public string ClientCompanyName => BaseClientCompany == null 
            ? "" : BaseClientCompany.CompanyName;
        
        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get => GetProperty<BusinessUnitObject>();
            set => SetProperty(value);
        }
        
        public string BusinessUnitName => BusinessUnit == null 
            ? "" : BusinessUnit.BUName;

        [ParseFieldName("UpdateTargetType")]
        public string UpdateTargetType
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("UpdateType")]
        public string UpdateType
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("UpdateObjectId")]
        public string UpdateObjectId
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("UpdateTargetDevice")]
        public DeviceDetailsObject UpdateTargetDevice
        {
            get => GetProperty<DeviceDetailsObject>();
            set => SetProperty(value);
        }
        
        public string UpdateTargetDeviceName => UpdateTargetDevice == null 
            ? "<unknown>" : UpdateTargetDevice.assetName;

        /// <summary>
        /// Checks the device's own company link and not just the device, so a device without a
        /// company also shows "&lt;unknown&gt;".
        /// </summary>
        public string UpdateTargetDeviceCompanyName => UpdateTargetDevice?.BaseClientCompany == null 
            ? "<unknown>" : UpdateTargetDevice.ClientCompanyName;
        
        public string UpdateTargetDeviceBusinessUnitName => UpdateTargetDevice?.BusinessUnit == null 
            ? "<unknown>" : UpdateTargetDevice.BusinessUnitName;

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get => GetProperty<EmployeeObject>();
            set => SetProperty(value);
        }

        public string FullName => Employee != null ? Employee.FullName : "";

        public string EmployeeNumber => Employee != null ? Employee.EmployeeNumber : "";
        
        /// <summary>
        /// With no linked employee, this shows the raw UpdateObjectId, so the row still identifies
        /// its target.
        /// </summary>
        public string EmployeeNumberWithFullName =>
            Employee != null ? Employee.EmployeeNumberWithFullName : UpdateObjectId;

        /// <summary>
        /// A missing employee or an employee without a unit both give "&lt;unknown&gt;".
        /// </summary>
        public string EmployeeBusinessUnitName => Employee?.BusinessUnit == null 
            ? "<unknown>" : Employee.BusinessUnitName;

    }
}
