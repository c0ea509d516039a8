/*
 * A plain view model that pairs one employee with one job activity and carries quantity, progress
 * and man-day figures for display. It does not derive from ParseObject, so every numeric and text
 * field holds whatever the code building it assigns. The name and activity texts read through to
 * the two referenced objects and return "<unknown>" when either reference is null. The two totals
 * properties format the actual and expected figures into one display string.
 */
using System;

namespace welleDex.Shared.Model
{
    public class EmployeeActivityStatus
    {
        public EmployeeObject Employee { get; set; }
        public string EmployeeNumberWithFullName
        {
            get
            {
                return Employee?.EmployeeNumberWithFullName ?? "<unknown>";
            }
        }
        public JobActivitiesObject Activity { get; set; }
        public string ActivityName
        {
            get
            {
                return Activity?.NameWithDifficulty ?? "<unknown>";
            }
        }
        public string ActivityNameWithDifficultyDescription
        {
            get
            {
                return Activity?.NameWithDescriptionAndDifficulty ?? "<unknown>";
            }
        }
        public string OutputQtyText
        {
            get
            {
                return Activity?.OutputQtyText ?? "<unknown>";
            }
        }

        public double ExpectedQty { get; set; }
        public double ActualQty { get; set; }
        public int EmployeeCount { get; set; }
        public double DaysCount { get; set; }
        public int Progress { get; set; }
        public string QuantityMeasurement { get; set; }
        public string Measurement { get; set; }
        public string MeasurementDescription { get; set; }
        public double ExpectedMandays { get; set; }
        public double ActualMandays { get; set; }
        public string MandaysTotalsText
        {
            get
            {
                // Both numbers use the N2 format under the current culture, which gives two
                // decimals and group separators. For example, ActualMandays 3.5 and
                // ExpectedMandays 10 produce "3.50 of 10.00".
                return $"{ActualMandays:N2} of {ExpectedMandays:N2}";
            }
        }
        public string QuantityTotalsText
        {
            get
            {
                // This follows the same pattern as MandaysTotalsText. ActualQty 1250 and
                // ExpectedQty 2000 give "1,250.00 of 2,000.00" under an English culture.
                return $"{ActualQty:N2} of {ExpectedQty:N2}";
            }
        }
    }
}
