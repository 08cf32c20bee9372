using System;
using System.Diagnostics;

namespace AllShareSlideShowService
{
	public static class Firewall
	{
		private static readonly string FirewallCmd = "netsh firewall add allowedprogram name=\"{0}\" program=\"{1}\" mode=ENABLE";
		private static readonly string FirewallAddTCPPortCmd = "netsh firewall add portopening name=\"{0}\" protocol=TCP port=\"{1}\" mode=ENABLE";

		private static readonly string AdvanceFirewallCmdIn = "netsh advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes";
		private static readonly string AdvFirewallAddTCPPortCmd = "netsh advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=TCP localport=\"{1}\" enable=yes";

		private static readonly string FirewallRemoveCmd = "netsh firewall delete allowedprogram program=\"{0}\" profile=all";

		private static readonly string FirewallRemoveTCPPortCmd = "netsh firewall delete portopening protocol=TCP port=\"{0}\"";
		private static readonly string AdvanceFirewallRemoveCmd = "netsh advfirewall firewall delete rule name=\"{0}\"";

		/// <summary>
		/// Windows major version 6 and later use advfirewall rules; earlier systems use the older
		/// netsh firewall context.
		/// </summary>
		private static readonly int VistaMajorVersion = 6;

		/// <summary>
		/// 프로그램을 화이트 리스트에 등록합니다 (프로그램화이어월 프로그램 정보 등록)
		/// </summary>
		/// <param name="name">규칙 이름</param>
		/// <param name="programFullPath">프로그램 경로</param>
		/// <returns>성공시 true, 실패시 false</returns>
		public static bool AuthorizeProgram(string name, string programFullPath)
		{
			//(WinVer >= Vista)
			if (Environment.OSVersion.Version.Major >= Firewall.VistaMajorVersion)
			{
				string cmd = AdvanceFirewallCmdIn;
				bool ret = false;

				//Name, ProgrameFullPathString Formatting 
				string fCmd = string.Format(cmd, name, programFullPath);

				ret = ExecuteShellCommand(fCmd);

				return ret;

			}

			else //(WinVer < Vista)
			{
				string cmd = Firewall.FirewallCmd;

				//Name, ProgrameFullPathString Formatting
				string fCmd = string.Format(cmd, name, programFullPath);

				return ExecuteShellCommand(fCmd);
			}
		}

		/// <summary>
		/// 포트를 화이트 리스트에 등록합니다 (프로그램화이어월 포트 정보 등록)
		/// </summary>
		/// <param name="name">규칙 이름</param>
		/// <param name="port">포트 번호</param>
		/// <returns>성공시 true, 실패시 false</returns>
		public static bool AuthorizePort(string name, string port)
		{
			//(WinVer >= Vista)
			//규칙 이름 중복확인은 따로 하지 않겠다.  그냥 아무 확인없이 Adding 한다.
			if (Environment.OSVersion.Version.Major >= Firewall.VistaMajorVersion)
			{
				string fCmd = string.Format(Firewall.AdvFirewallAddTCPPortCmd, name, port);

				return ExecuteShellCommand(fCmd);
			}
			else
			{
				string fCmd = string.Format(Firewall.FirewallAddTCPPortCmd, name, port);

				return ExecuteShellCommand(fCmd);
			}
		}

		/// <summary>
		/// 방화벽 규칙을 제거 합니다 (Vista 이상은 규칙 이름, 그 이전은 포트 번호 이용)
		/// </summary>
		/// <param name="name">규칙 이름</param>
		/// <param name="port">포트 번호</param>
		/// <returns>성공시 true, 실패시 false</returns>
		public static bool RemoveFirewallRule(string name, string port)
		{
			string fCmd = string.Empty;

			//(WinVer >= Vista)
			//규칙 이름 이용 규칙 삭제
			if (Environment.OSVersion.Version.Major >= Firewall.VistaMajorVersion)
				fCmd = string.Format(Firewall.AdvanceFirewallRemoveCmd, name);

			//(WinVer < Vista)
			else                            //포트 번호 이용 규칙 삭제
				fCmd = string.Format(Firewall.FirewallRemoveTCPPortCmd, port);

			return ExecuteShellCommand(fCmd);
		}

		/// <summary>
		/// netsh 명령을 수행 합니다 (창을 숨김)
		/// </summary>
		/// <param name="param">명령</param>
		/// <returns>성공시 true, 실패시 false</returns>
		private static bool ExecuteShellCommand(string param)
		{
			try
			{
				string netshPrefix = "netsh ";

				ProcessStartInfo execInfo = new ProcessStartInfo();
				execInfo.CreateNoWindow = true;
				execInfo.FileName = "netsh.exe";
				// Formats begin with "netsh " while netsh.exe is the file name, so the prefix is
				// removed from the arguments.
				execInfo.Arguments = param.StartsWith(netshPrefix) ? param.Substring(netshPrefix.Length) : param;
				execInfo.UseShellExecute = false;
				execInfo.RedirectStandardInput = true;
				execInfo.RedirectStandardOutput = true;
				execInfo.RedirectStandardError = true;

				Process executable = new Process();
				executable.EnableRaisingEvents = false;
				executable.StartInfo = execInfo;

				executable.Start();

				// Output and error are drained before WaitForExit so a full pipe cannot stall
				// netsh.
				executable.StandardInput.Close();
				executable.StandardOutput.ReadToEnd();
				executable.StandardError.ReadToEnd();
				executable.WaitForExit();
				int exitCode = executable.ExitCode;
				executable.Close();
				// True means netsh ran to completion and returned a zero exit code, so a rejected
				// command returns false.
				return exitCode == 0;
			}
			catch
			{
				return false;
			}
		}

	}
}
