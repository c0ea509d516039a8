namespace welleDex.Shared.Common
{
    public enum PermissionsModule
    {
        // company level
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

        // business unit level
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

        // names used by the mobile app for the modules above
        EmployeeDashboard = DashboardAttendance,
        ClockingDashboard = DashboardClocking,
        DeviceRecords = DashboardDevices,
        JobCardsList = JobCards,
        EmployeeActivitiesList = EmployeeActivities,
        SHIFTAUDIT_ALERTS = Alerts,
        SHIFTAUDIT_EMPLOYEE_RECORDS = TimeSheets
    }
}
