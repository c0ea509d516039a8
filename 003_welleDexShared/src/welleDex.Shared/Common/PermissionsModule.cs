/*
 * Lists the permission areas, with company-level values first and business-unit-level values next.
 * Alias names follow, each sharing the numeric value of an earlier member.
 */
namespace welleDex.Shared.Common
{
    public enum PermissionsModule
    {
        // Company level
        CompanyMasters,
        UserManagement,
        RatesCodes,
        WorkSchedules,
        ActivitiesMasters,
        JobTemplates,
        StudentManagement,
        StudentBiometrics,
        StudentClocking,
        DeviceManagement,

        // Business unit level
        Alerts,
        DashboardAttendance,
        DashboardClocking,
        DashboardDevices,
        EmployeeManagement,
        EmployeeBiometrics,
        EmployeeLeave,
        TimeSheets,
        Clocking,
        JobCards,
        EmployeeActivities,

        // Names used by the mobile app for the modules above
        EmployeeDashboard = DashboardAttendance,
        ClockingDashboard = DashboardClocking,
        DeviceRecords = DashboardDevices,
        JobCardsList = JobCards,
        EmployeeActivitiesList = EmployeeActivities,
        SHIFTAUDIT_ALERTS = Alerts,
        SHIFTAUDIT_EMPLOYEE_RECORDS = TimeSheets
    }
}
