/*
 * Installer that the AssemblyInstaller in Program finds through RunInstaller(true). Its designer
 * part installs the service under LocalSystem with automatic start, taking the service name and
 * display name from ConfigurationManager.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace AllShareDMS
{
    /// <summary>
    /// ProjectInstaller
    /// </summary>
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {        
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }
    }
}
