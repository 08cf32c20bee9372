/*
 * Defines how the installer registers the service: it runs under LocalSystem, starts
 * automatically, and uses the name Program.ServiceName expects.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace AllShareSlideShowService
{
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components;

		private ServiceProcessInstaller serviceProcessInstaller1;

		private ServiceInstaller serviceInstaller1;

		public ProjectInstaller()
		{
			InitializeComponent();
		}

		private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
		{ }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			//
			// serviceProcessInstaller1
			//
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			this.serviceProcessInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
			//
			// serviceInstaller1
			//
			this.serviceInstaller1.DisplayName = "SimpleSlideShowServer";
			this.serviceInstaller1.ServiceName = "SimpleSlideShowServer";
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			//
			// ProjectInstaller
			//
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
		}
	}
}
