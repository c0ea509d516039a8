/*
 * A Parse-backed location in the "Locations" class that forms a hierarchy through a Parent pointer
 * to another location. A separate ParentObjectId text field also refers to the parent. Each record
 * carries a name, type, description, org code, area figures, planting density, age and a client
 * company pointer. FullLocation builds a one-line label from the location's own name and type plus
 * its direct parent's name.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("Locations")]
    public class LocationsObject : ParseObject
    {
        [ParseFieldName("Name")]
        public string Name
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }
        public string FullLocation
        {
            get
            {
                // Only one parent level is used. Name "Block 7" with Type "Field" gives "Block 7
                // (Field)" with no parent, and "Block 7 (Field, Estate North)" when the parent's
                // Name is "Estate North". The parent's Name must be loaded to appear.
                if (Parent == null)
                    return this.Name + " (" + this.Type + ")";
                else
                    return this.Name + " (" + this.Type + ", " + Parent.Name + ")";
            }
        }

        [ParseFieldName("Parent")]
        public LocationsObject Parent
        {
            get => GetProperty<LocationsObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// This text field is stored independently of the Parent pointer. Nothing in this class
        /// updates one when the other is set.
        /// </summary>
        [ParseFieldName("ParentObjectId")]
        public string ParentObjectId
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

        [ParseFieldName("Type")]
        public string Type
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
                // Returns an empty string when no company pointer is set.
                if (BaseClientCompany != null)
                    return BaseClientCompany.CompanyName;
                return "";
            }
        }

        [ParseFieldName("OrgCode")]
        public string OrgCode
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// Area is stored as a bare number. AreaMeasurement is a separate text field beside it, and
        /// this class never combines or converts the two.
        /// </summary>
        [ParseFieldName("Area")]
        public float Area
        {
            get => GetProperty<float>();
            set => SetProperty<float>(value);
        }

        [ParseFieldName("AreaMeasurement")]
        public string AreaMeasurement
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("PlantedPerHa")]
        public float PlantedPerHa
        {
            get => GetProperty<float>();
            set => SetProperty<float>(value);
        }

        [ParseFieldName("Age")]
        public float Age
        {
            get => GetProperty<float>();
            set => SetProperty<float>(value);
        }
    }
}
