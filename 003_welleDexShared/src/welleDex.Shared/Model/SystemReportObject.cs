/*
 * Maps a Parse "SystemReports" record whose module, name, title, status and XML payload are plain
 * string fields. The server's creation and update timestamps are also exposed, converted to local
 * time.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Class <c>SystemReportObject</c> for Parse Server
    /// </summary>
    [ParseClassName("SystemReports")]
    public class SystemReportObject : ParseObject
    {
       

        [ParseFieldName("ReportModule")]
        public string ReportModule
        {
            get => GetProperty<string>("ReportModule");
            set => SetProperty(value, "ReportModule");
        }

        [ParseFieldName("ReportName")]
        public string ReportName
        {
            get => GetProperty<string>("ReportName");
            set => SetProperty(value, "ReportName");
        }

        [ParseFieldName("ReportTitle")]
        public string ReportTitle
        {
            get => GetProperty<string>("ReportTitle");
            set => SetProperty(value, "ReportTitle");
        }

        [ParseFieldName("ReportStatus")]
        public string ReportStatus
        {
            get => GetProperty<string>("ReportStatus");
            set => SetProperty(value, "ReportStatus");
        }

        [ParseFieldName("XmlData")]
        public string XmlData
        {
            get => GetProperty<string>("XmlData");
            set => SetProperty(value, "XmlData");
        }

        /// <summary>
        /// Converts the server timestamp to local time, and stays null when CreatedAt is null.
        /// </summary>
        public DateTime? CreatedDateTime => CreatedAt != null ? CreatedAt?.ToLocalTime() : null;

        /// <summary>
        /// Same conversion for the last update time; null when UpdatedAt is null.
        /// </summary>
        public DateTime? UpdatedDateTime => UpdatedAt != null ? UpdatedAt?.ToLocalTime() : null;
    }
}
