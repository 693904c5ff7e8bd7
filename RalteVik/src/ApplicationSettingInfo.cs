using System;
using System.Configuration;

namespace RalteVik
{
    /// <summary>
    /// How much the status grid of the export window shows.
    /// </summary>
    public enum ReportType
    {
        SingleTier,
        DualTierInfo,
        Complete
    }

    /// <summary>
    /// Settings read from RalteVik.exe.config.
    /// </summary>
    public static class ApplicationSettingInfo
    {
        /// <summary>
        /// The appSettings key "ReportType"; SingleTier when it is missing or not a ReportType name.
        /// </summary>
        public static ReportType ReportTypeInfo = ReadReportType();

        private static ReportType ReadReportType()
        {
            ReportType objReportType;
            if (Enum.TryParse(ConfigurationManager.AppSettings["ReportType"], out objReportType))
                return objReportType;
            return ReportType.SingleTier;
        }
    }
}
