/*
 * Tells install tooling how to register the program as a Windows service: its name, automatic
 * start and the LocalSystem account.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

/// <summary>
/// RunInstaller(true) lets installation utilities find and run this class.
/// </summary>
[RunInstaller(true)]
public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller processInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            processInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            // Run service using Local System account
            processInstaller.Account = ServiceAccount.LocalSystem;

            // ServiceName is the key the service control manager uses, and DisplayName is the name
            // service listings show.
            serviceInstaller.ServiceName = "BusyMagicRealProcessor";
            serviceInstaller.DisplayName = "BusyMagicRealProcessor";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            // Both installers are added, because the process installer supplies the account the
            // service runs under.
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
