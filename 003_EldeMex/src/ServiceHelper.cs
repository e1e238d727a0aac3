using System.Management;
using System.ServiceProcess;

namespace EldeMex
{
    /// <summary>
    /// Changes a Windows service through WMI, as ServiceController itself cannot.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Sets how the service starts, through Win32_Service's ChangeStartMode; the mode names
        /// match ServiceStartMode's, e.g. "Automatic".
        /// </summary>
        public static void ChangeStartMode(ServiceController service, ServiceStartMode startMode)
        {
            using (var managementObject = new ManagementObject(new ManagementPath("Win32_Service.Name='" + service.ServiceName + "'")))
            {
                managementObject.InvokeMethod("ChangeStartMode", new object[] { startMode.ToString() });
            }
        }
    }
}
