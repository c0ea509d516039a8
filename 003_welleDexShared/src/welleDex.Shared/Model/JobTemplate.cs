/*
 * A Parse-backed job template stored in "JobTemplates" that links a job type, a job category, a
 * client company and a list of template-activity records. Display strings join the template's
 * name, difficulty and description. Both ActivitiesCollection and ActivitiesList are rebuilt from
 * ActivitiesRecords on every read. The first wraps the records in an observable collection for
 * binding. The second copies them into plain report rows sorted by activity name. Setting
 * ActivitiesRecords raises a change notification for ActivitiesCollection, so anything bound to it
 * reads the new list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("JobTemplates")]
    public class JobTemplateObject : ParseObject
    {
        [ParseFieldName("Name")]
        public string Name
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("JobType")]
        public JobMastersTypeObject JobType
        {
            get => GetProperty<JobMastersTypeObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Missing type or category pointers give "&lt;unknown&gt;" here, while ClientCompanyName
        /// below falls back to an empty string.
        /// </summary>
        public string JobTypeName
        {
            get
            {
                if (JobType == null)
                    return "<unknown>";
                return JobType.Name;
            }
        }

        [ParseFieldName("JobCategory")]
        public JobMastersCategoryObject JobCategory
        {
            get => GetProperty<JobMastersCategoryObject>();
            set => SetProperty(value);
        }

        public string JobCategoryName
        {
            get
            {
                if (JobCategory == null)
                    return "<unknown>";
                return JobCategory.Name;
            }
        }

        [ParseFieldName("JobDifficulty")]
        public string JobDifficulty 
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

        public string JobNameWithDifficultyAndDescription
        {
            get
            {
                // Concatenation turns null parts into empty text. Name "Weeding", JobDifficulty
                // "Easy" and Description "Rows A-C" give "Weeding (Easy) - Rows A-C". A null
                // difficulty would give "Weeding () - Rows A-C".
                return Name + " (" + JobDifficulty + ") - " + Description;
            }
        }

        public string JobNameWithDifficulty
        {
            get
            {
                return Name + " (" + JobDifficulty + ")";
            }
        }

        [ParseFieldName("Activities")]
        public IList<JobTemplatesActivityObject> ActivitiesRecords
        {
            get {
                return GetProperty<IList<JobTemplatesActivityObject>>();
            }
            set
            {
                SetProperty<IList<JobTemplatesActivityObject>>(value);
                // ActivitiesCollection has no backing field and is computed on read. Without this
                // notification, views bound to it would keep showing the old list after the
                // records are replaced.
                OnPropertyChanged(nameof(ActivitiesCollection));
            }
        }

        public ObservableCollection<JobTemplatesActivityObject> ActivitiesCollection
        {
            get
            {
                // Each read returns a new collection. Adding to or removing from it changes
                // neither ActivitiesRecords nor the stored field.
                if (ActivitiesRecords == null)
                    return new ObservableCollection<JobTemplatesActivityObject>();
                else
                    return new ObservableCollection<JobTemplatesActivityObject>(ActivitiesRecords);
            }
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

        /// <summary>
        /// Builds detached report rows by copying each record's read-through values, so later
        /// changes to the Parse objects do not alter a list already returned.
        /// </summary>
        public List<JobTemplateActivityReportObject> ActivitiesList
        {
            get
            {
                // A null or empty record list yields an empty list, never null.
                if (ActivitiesRecords != null && ActivitiesRecords.Count > 0)
                {
                    var activitiesList = new List<JobTemplateActivityReportObject>();
                    foreach (var act in ActivitiesRecords)
                    {
                        // Values come from JobTemplatesActivityObject's read-through properties. A
                        // record whose JobActivity is null therefore produces ActivityName
                        // "<unknown>", quantity 0 and empty strings for most other fields.
                        var actObj = new JobTemplateActivityReportObject()
                        {
                            ActivityName = act.ActivityName,
                            ActivityDescription = act.ActivityDescription,
                            ActivityDifficulty = act.ActivityDifficulty,
                            ActivityJobCategory = act.ActivityJobCategory,
                            ActivityJobType = act.ActivityJobType,
                            ActivityMeasurement = act.ActivityMeasurement,
                            ActivityMeasurementCategory = act.ActivityMeasurementCategory,
                            ActivityMeasurementDescription = act.ActivityMeasurementDescription,
                            ActivityOutputQtyText = act.ActivityOutputQtyText,
                            ActivityPayRateText = act.ActivityPayRateText,
                            ActivityQuantity = act.ActivityQuantity,
                            ActivityQuantityMeasurement = act.ActivityQuantityMeasurement,
                            ActivityRatesCodeName = act.ActivityRatesCodeName,
                        };
                        activitiesList.Add(actObj);
                    }
                    // OrderBy is a stable sort using the default string comparer. Rows with equal
                    // names keep their record order, and "<unknown>" rows sort among the real
                    // names.
                    return activitiesList.OrderBy(x => x.ActivityName).ToList();
                }
                else
                    return new List<JobTemplateActivityReportObject>();
            }
        }
    }
}
