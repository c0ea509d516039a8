/*
 * Maps the ClientCompany Parse class. Each property reads and writes its field through GetProperty
 * and SetProperty under the property's name. The three module flags read as bool? and fall back to
 * false, so a record without the flag, or with it null, counts as switched off.
 */
using System.Collections.Generic;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("ClientCompany")]
    public class ClientCompanyObject : ParseObject
    {
        [ParseFieldName("CompanyName")]
        public string CompanyName
        {
            get { return GetProperty<string>(nameof(CompanyName)); }
            set { SetProperty(value, nameof(CompanyName)); }
        }

        [ParseFieldName("ModuleStudents")]
        public bool ModuleStudents
        {
            get { return GetProperty<bool?>(nameof(ModuleStudents)) ?? false; }
            set { SetProperty(value, nameof(ModuleStudents)); }
        }

        [ParseFieldName("ModuleTimeAndAttendance")]
        public bool ModuleTimeAndAttendance
        {
            get { return GetProperty<bool?>(nameof(ModuleTimeAndAttendance)) ?? false; }
            set { SetProperty(value, nameof(ModuleTimeAndAttendance)); }
        }

        [ParseFieldName("ModuleActivities")]
        public bool ModuleActivities
        {
            get { return GetProperty<bool?>(nameof(ModuleActivities)) ?? false; }
            set { SetProperty(value, nameof(ModuleActivities)); }
        }

        /// <summary>
        /// Holds related business unit objects as stored in the field. It reads null when the field
        /// is unset, so check it before iterating.
        /// </summary>
        [ParseFieldName("BusinessUnits")]
        public IList<BusinessUnitObject> BusinessUnits
        {
            get { return GetProperty<IList<BusinessUnitObject>>(nameof(BusinessUnits)); }
            set { SetProperty(value, nameof(BusinessUnits)); }
        }
    }
}
