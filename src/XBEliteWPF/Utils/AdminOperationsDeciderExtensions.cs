/*
 * Extension methods that let any holder of an admin-operations decider update or install the
 * service, update or install the driver, or start services. The install paths show a warning
 * dialog first. Each path calls the decider in a fixed order (stop, install, start) and passes the
 * integer result to one checker, which returns true only for zero. A cancelled dialog, a
 * clean-boot start, or any nonzero result shows a message and then ends the process with that
 * code, so the false return after the exit call is not reached in normal flow.
 */
using System;
using JalraLia.NET.Common.DSBaseApp;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Runtime.InteropServices;
using System.Windows;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils
{
    public static class AdminOperationsDeciderExtensions
    {
        /// <summary>
        /// Win32 call used here only with SM_CLEANBOOT; it returns zero for a normal boot and
        /// nonzero when Windows was started in a fail-safe mode.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        internal static extern int GetSystemMetrics(int smIndex);
        internal const int SM_CLEANBOOT = 0x43;
        /// <summary>
        /// Running services are stopped first only when updating, and they are started again only
        /// when restartService is set and the install returned 0. If stopping fails, the install is
        /// skipped and the stop code becomes the result, so the checker shows its message and exits
        /// with that code.
        /// </summary>
        public static bool TryInstallService(this IAdminOperationsDeciderContainer zis, bool serviceAlreadyInstalled = false, bool restartService = false)
        {
            int result = 0;
            int resultAdminStartServiceCL = 0;
            var messageResult = DTMessageBox.Show(DTLocalization.GetString(serviceAlreadyInstalled ? 11782 : 11783), MessageBoxButton.OKCancel, MessageBoxImage.Warning, serviceAlreadyInstalled ? "Update" : "Install", true);
            if (messageResult == MessageBoxResult.OK)
            {
                if (serviceAlreadyInstalled)
                {
                    result = zis.AdminOperationsDecider.StopSystemServices();
                }

                // On a fresh install result is still 0 because stopping was skipped, so the
                // install always runs then.
                if (result == 0)
                {
                    resultAdminStartServiceCL = zis.AdminOperationsDecider.InstallServices();
                    if (resultAdminStartServiceCL == 0 && restartService)
                    {
                        zis.AdminOperationsDecider.StartSystemServices();
                    }
                }
                else
                {
                    resultAdminStartServiceCL = result;
                }
            }
            else
            {
                // Cancel ends the process at once with the cancelled error code, so the checker
                // below never runs on this path.
                resultAdminStartServiceCL = (int)Errors.ERROR_CANCELLED;
                Environment.Exit(resultAdminStartServiceCL);
            }

            return CheckForKnownInstallServiceOrDriverErrors(resultAdminStartServiceCL);
        }

        /// <summary>
        /// Unlike the service path, services are always stopped before the driver install and
        /// always started again after a successful one, whatever driverAlreadyInstalled says; the
        /// flag only picks the dialog text and button caption.
        /// </summary>
        public static bool TryInstallDriver(this IAdminOperationsDeciderContainer zis, bool driverAlreadyInstalled = false)
        {
            int resultAdminStartServiceCL = 0;

            var messageResult = DTMessageBox.Show(DTLocalization.GetString(driverAlreadyInstalled ? 11784 : 11785), MessageBoxButton.OKCancel, MessageBoxImage.Warning, DTLocalization.GetString(driverAlreadyInstalled ? 11146 : 11145), true);
            if (messageResult == MessageBoxResult.OK)
            {
                int result = zis.AdminOperationsDecider.StopSystemServices();
                if (result == 0)
                {
                    resultAdminStartServiceCL = zis.AdminOperationsDecider.InstallDriver();
                    if (resultAdminStartServiceCL == 0)
                    {
                        zis.AdminOperationsDecider.StartSystemServices();
                    }
                }

                else
                {
                    resultAdminStartServiceCL = result;
                }
            }
            else
            {
                resultAdminStartServiceCL = (int)Errors.ERROR_CANCELLED;
                Environment.Exit(resultAdminStartServiceCL);
            }

            return CheckForKnownInstallServiceOrDriverErrors(resultAdminStartServiceCL);
        }

        /// <summary>
        /// In a clean-boot session it shows a warning and exits with the cancelled code before
        /// touching any service; otherwise it starts services and passes the result to the shared
        /// checker.
        /// </summary>
        public static bool StartServices(this IAdminOperationsDeciderContainer zis)
        {
            if (GetSystemMetrics(SM_CLEANBOOT) != 0)
            {
                DTMessageBox.Show(string.Format(DTLocalization.GetString(11925), "reWASD"), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
                Environment.Exit((int)Errors.ERROR_CANCELLED);
            }
            var result = zis.AdminOperationsDecider.StartSystemServices();
            return CheckForKnownInstallServiceOrDriverErrors(result);
        }

        /// <summary>
        /// Zero returns true. Any other value shows one of several warnings, picked by the code
        /// with a generic message that includes the number as the fallback. It then ends the
        /// process with that code as its exit status.
        /// </summary>
        private static bool CheckForKnownInstallServiceOrDriverErrors(int installResult)
        {
            if (installResult == 0)
            {
                return true;
            }

            if (installResult == 740)
            {
                DTMessageBox.Show(DTLocalization.GetString(11787), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
            }
            else if (installResult == (int)Errors.ERROR_SUCCESS_REBOOT_REQUIRED)
            {
                // Only the reboot-required code sets the application-wide reboot flag, and it does
                // so before its message is shown.
                DSBaseApplication.IsRebootRequired = true;
                DTMessageBox.Show(DTLocalization.GetString(11788), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
            }
            else if (installResult == 1460)
            {
                DTMessageBox.Show(DTLocalization.GetString(11789), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
            }
            else if (installResult == -536870333)
            {
                DTMessageBox.Show(DTLocalization.GetString(11790), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
            }
            else
            {
                DTMessageBox.Show(string.Format(DTLocalization.GetString(11791), installResult), MessageBoxButton.OK, MessageBoxImage.Warning, null, false);
            }

            // Reached for every nonzero code, including reboot-required, so even that outcome
            // terminates the process.
            Environment.Exit(installResult);
            return false;
        }

    }
}
