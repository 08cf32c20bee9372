/*
 * Entry point for both the service and its own installer. With no arguments it hands a
 * SlideShowService to the service control manager. With arguments, it takes an optional install
 * path from the second argument, then runs the command in the first: install, uninstall or help.
 * Install and uninstall go through an AssemblyInstaller over this assembly. Status checks rebuild
 * a ServiceController from ServiceName on every call.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Configuration.Install;
using AllShareRemote;
using System.Collections;

namespace AllShareSlideShowService
{
	internal static class Program
	{
		#region Public static variables
		public static string RegRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare";
		/// <summary>
		/// Must equal the ServiceName set in ProjectInstaller, or the status, stop and start
		/// helpers look up a service that does not exist.
		/// </summary>
		public static string ServiceName = "SimpleSlideShowServer";
		/// <summary>
		/// Stays empty unless a -path: argument is given; Path.Combine in RegisterFireWall then
		/// yields only the bare file name.
		/// </summary>
		public static string InstallPath = "";
		#endregion 

		/// <summary>
		/// 프로세스 실행 시 인자 처리
		/// </summary> 
		private static void Main(string[] args)
		{
			Win32.OutputDebugString("[SlideShow] Main(ENTER)");

			//인자 없이 실행시 서비스 프로그램 실행
			if (args == null || args.Length == 0)
			{
				// No arguments means the service control manager launched the process; Run blocks
				// until the service stops.
				ServiceBase[] ServicesToRun = new ServiceBase[] { new SlideShowService() };
				ServiceBase.Run(ServicesToRun);
				return;
			}

			//인자 처리
			//ex) AllShareSlideShowService.exe -i
			//ex) AllShareSlideShowService.exe -i -path:"c:\Program Files\Quavilor\AllShare"
			try
			{
				//실행 경로 처리 - 2번째 인자를 무조건 경로로 간주한다
				if (args.Length == 2 && !string.IsNullOrEmpty(args[1]))
				{
					Win32.OutputDebugString("[SlideShow] : with option[1]:" + args[1]);
					string option_1 = args[1];
					// Only a second argument is examined. For args {"-i", "-path:\"C:\\A\""},
					// quote removal gives "-path:C:\A" and removing six characters gives "C:\A".
					if (option_1.StartsWith("-path:"))
					{
						Program.InstallPath = option_1.Replace("\"", "");	//"s 제거
						#pragma warning disable 612, 618
						// StartsWith has already shown the first six characters are "-path:" with
						// no quotes among them, so stripping quotes never moves that prefix.
						Program.InstallPath = Program.InstallPath.Remove(0, 6);	//앞에 "-path:" 제거
						#pragma warning restore 612, 618
					}
				}
				Win32.OutputDebugString("[SlideShow] InstallPath = " + InstallPath);
			}
			catch
			{
				//arg가 없으면 default 라고 판단함.				
			}


			// args has at least one element here. An unrecognised command throws, so the process
			// ends without logging Main(EXIT).
			switch (args[0])
			{
				//서비스를 등록한다
				case "-i":
					InstallService();
					break;

				//서비스 등록을 해제한다
				case "-u":
					UninstallService();
					break;

				//도움말
				case "-help":
				case "-h":
					Win32.OutputDebugString("[SlideShow] AllShareSlideShowService.exe [-i/-u/-h]");
					break;

				default:
					Win32.OutputDebugString("[SlideShow] arg[0]=" + args[0]);
					throw new NotImplementedException();
			}
			Win32.OutputDebugString("[SlideShow] Main(EXIT)");
		}

		#region Windows Service Installer

		/// <summary>
		/// 서비스가 현재 시스템에 등록되어 있는지 확인합니다
		/// </summary>
		/// <returns>등록 여부</returns>
		private static bool IsInstalled()
		{
			// Constructing the controller does not query the service; reading Status does, and any
			// exception from it is treated as "not installed".
			using (ServiceController controller = new ServiceController(ServiceName))
			{
				try
				{
					ServiceControllerStatus status = controller.Status;
					Win32.OutputDebugString("[SlideShow] SerivceStatus : " + status);
				}
				catch
				{
					return false;
				}

				return true;
			}
		}


		/// <summary>
		/// 서비스가 실행중인지
		/// </summary>
		/// <returns>실행 여부</returns>
		private static bool IsRunning()
		{
			using (ServiceController controller = new ServiceController(ServiceName))
			{
				// Checked first because reading Status on a missing service would throw.
				if (!IsInstalled())
					return false;

				return (controller.Status == ServiceControllerStatus.Running);
			}
		}

		/// <summary>
		/// 서비스 인스톨러를 생성합니다
		/// </summary>
		/// <returns>서비스 인스톨러</returns>
		private static AssemblyInstaller GetInstaller()
		{
			// The null command line gives the installer no extra options. Installers marked
			// RunInstaller(true), such as ProjectInstaller, are found in this assembly.
			AssemblyInstaller installer = new AssemblyInstaller(typeof(SlideShowService).Assembly, null);
			installer.UseNewContext = true;
			return installer;
		}

		/// <summary>
		/// 서비스를 설치합니다
		/// </summary>
		private static void InstallService()
		{
			Win32.OutputDebugString("[SlideShow] InstallService(ENTER)");

			// Installing an already installed service is a silent no-op, so repeating -i is
			// harmless.
			if (IsInstalled()) return;

			using (AssemblyInstaller installer = GetInstaller())
			{
				IDictionary state = new Hashtable();
				try
				{
					// Install and Commit share one state dictionary, and Rollback needs that same
					// dictionary. A rollback failure is swallowed so the original exception is the
					// one rethrown.
					installer.Install(state);
					installer.Commit(state);
				}
				catch
				{
					try
					{
						installer.Rollback(state);
					}
					catch { }
					throw;
				}
			}
			Win32.OutputDebugString("[SlideShow] InstallService(EXIT)");
		}

		/// <summary>
		/// 서비스 방화벽 등록
		/// </summary>
		private static void RegisterFireWall()
		{
			string fullPath = Path.Combine(Program.InstallPath, "AllShareSlideShowService.exe");

			// The bool result of AuthorizeProgram is not checked; the log records only the path.
			Firewall.AuthorizeProgram("Quavilor AllShare SlideShow Service", fullPath);
			Win32.OutputDebugString("[FIREWALL] " + fullPath);
		}

		/// <summary>
		/// 서비스를 설치 제거합니다
		/// </summary>
		private static void UninstallService()
		{
			Win32.OutputDebugString("[SlideShow] UninstallService(ENTER)");

			// Uninstalling a missing service returns quietly, mirroring InstallService.
			if (!IsInstalled()) return;

			try
			{
				// The service is stopped, and its stop is waited on, before the installer removes
				// it; any failure propagates to Main.
				StopService();

				using (AssemblyInstaller installer = GetInstaller())
				{
					IDictionary state = new Hashtable();
					try
					{
						installer.Uninstall(state);
					}
					catch
					{
						throw;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// 서비스를 시작합니다
		/// </summary>
		private static void StartService()
		{
			if (!IsInstalled()) return;

			using (ServiceController controller = new ServiceController(ServiceName))
			{
				try
				{
					if (controller.Status != ServiceControllerStatus.Running)
					{
						controller.Start();
						// If Running is not reached within 300 seconds, WaitForStatus throws; the
						// catch logs and rethrows it.
						controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(300));
						Win32.OutputDebugString("[SlideShow]  " + ServiceName + " Started.");
					}
				}
				catch
				{
					Win32.OutputDebugString("[SlideShow] Fail to start " + ServiceName);
					throw;
				}
			}
		}

		/// <summary>
		/// 서비스를 중지합니다
		/// </summary>
		private static void StopService()
		{
			if (!IsInstalled()) return;

			using (ServiceController controller = new ServiceController(ServiceName))
			{
				try
				{
					// There are three cases. Any state other than Stopped or StopPending gets Stop
					// plus a wait. StopPending gets only the wait, since a stop is already under
					// way. Stopped needs nothing.
					if (controller.Status != ServiceControllerStatus.Stopped && controller.Status != ServiceControllerStatus.StopPending)
					{
						controller.Stop();
						controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(300));
						Win32.OutputDebugString("[SlideShow]  " + ServiceName + " Stopped.");
					}
					else if (controller.Status == ServiceControllerStatus.StopPending)
					{
						controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(300));
						Win32.OutputDebugString("[SlideShow] " + ServiceName + " Stopped.");
					}
				}
				catch
				{
					Win32.OutputDebugString("[SlideShow] Fail to stop " + ServiceName);
					throw;
				}
			}
		}
		#endregion
	} 
}
