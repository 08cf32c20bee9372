/*
 * Serves files from a temp folder over HTTP. OnStart resolves a local IPv4 address and binds an
 * HttpListener, raising the port on conflicts. It then replaces the firewall rule for the bound
 * port and starts a background accept loop. Each accepted request goes to the thread pool, which
 * returns the file named by the URL's last segment or a 404. The static listener, IsReady flag and
 * TempFolder are shared between OnStart/OnStop, the accept thread and pool callbacks. OnStop
 * clears the flag, aborts the thread and removes the rule.
 */
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Text;
using System.ServiceProcess;
using System.Threading;
using AllShareRemote;

namespace AllShareSlideShowService
{
	public class SlideShowService : ServiceBase
	{
		#region Private static variables
		private static string ListenerPrefixes = null;
		private static HttpListener listener = null;
		private static string SlideShowServerIP = null;
		/// <summary>
		/// Polled by the accept loop between requests; OnStop sets it false and OnStart sets it
		/// true again.
		/// </summary>
		private static bool IsReady = true;
		#endregion

		#region Public static variables
		/// <summary>
		/// Default only; Initialize replaces it with the folder read from the registry.
		/// </summary>
		public static string TempFolder = "C:\\";
		public static string TargetFilePath = "C:\\test.xml";
		#endregion

		/// <summary>
		/// Starts at 54010 in Initialize and may be raised by StartBlockingListener. The firewall
		/// and registry use the final bound value.
		/// </summary>
		private int SlideShowServerPort;
		private Thread ListenerThread;

		private IContainer components = null;

		public SlideShowService()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 서비스가 시작되면 SlideShow Server의 초기화를 수행합니다.
		/// </summary>
		/// <param name="args"></param>
		protected override void OnStart(string[] args)
		{

			Win32.OutputDebugString("SlideShow Server OnStart()");


			// Either failure returns before any firewall change or thread start, without throwing
			// from OnStart.
			if (!this.Initialize()) return;

			if (!StartBlockingListener()) return;
			
			// Removed before adding because AuthorizePort never checks for an existing rule, so
			// restarts would otherwise stack duplicate rules.
			Firewall.RemoveFirewallRule("Quavilor AllShare SlideShow Service", this.SlideShowServerPort.ToString());
			Firewall.AuthorizePort   ("Quavilor AllShare SlideShow Service", this.SlideShowServerPort.ToString());
			Win32.OutputDebugString("[FIREWALL - Quavilor AllShare SlideShow Service] " + SlideShowServerPort.ToString());


			IsReady = true;
			this.ListenerThread = new Thread(this.ListenerThreadProc);
			// Background so the accept thread cannot keep the process alive after the service
			// stops.
			this.ListenerThread.IsBackground = true;
			this.ListenerThread.Start(null);

			Win32.OutputDebugString("SlideShow Server OnStarted");
		}

		public void ListenerThreadProc(object arg)
		{
			this.ProcessRequest();
		}

		/// <summary>
		/// 서비스가 중지되면 모든 Listener를 중지합니다.
		/// </summary>
		protected override void OnStop()
		{
			try
			{
				// Cleared before Abort so the loop would also end at its next check. Abort matters
				// because the thread is normally blocked inside GetContext.
				IsReady = false;
				if (this.ListenerThread != null && this.ListenerThread.IsAlive)
				{
					this.ListenerThread.Abort();
				}
				// Uses the same name and port as OnStart, so the rule added there is the one
				// removed.
				Firewall.RemoveFirewallRule("Quavilor AllShare SlideShow Service", this.SlideShowServerPort.ToString());
			}
			catch (Exception ex)
			{
				Win32.OutputDebugString(ex.ToString());
			}
			Win32.OutputDebugString("SlideShow Server is Stopped");
		}

		/// <summary>
		/// 서버의 초기화를 수행합니다.
		/// </summary>
		/// <returns>수행 실패시 false를 반환합니다</returns>
		private bool Initialize()
		{
			Win32.OutputDebugString("SlideShowServer.Initialize(ENTER)");

			//포트 번호 초기화
			SlideShowServerPort = 54010;

			//IP 초기화
			SlideShowService.SlideShowServerIP = NetworkManager.getLocalIPAddress();
			// Empty when no up Ethernet or wireless adapter has a DNS-eligible IPv4 address.
			if (string.IsNullOrEmpty(SlideShowService.SlideShowServerIP))
			{
				Win32.OutputDebugString("[SlideShowServer] Can't get the local IP. Network Adaptor is not available.");
				return false;
			}
			// Written before binding, so the registry holds this IP even if the listener later
			// fails to start.
			Common.Util.RegistryManager.SlideShowIPAddress = SlideShowServerIP;
			
			//TempFolder 설정
			SlideShowService.TempFolder = Common.Util.RegistryManager.SlideShowTempFolder;

			//스레드의 Max와 Min을 설정
			ThreadPool.SetMaxThreads(50, 1000);
			// Max is set before min so the minimum of 50 never exceeds the maximum; neither call's
			// bool result is checked.
			ThreadPool.SetMinThreads(50, 50);

			Win32.OutputDebugString("SlideShowServer.Initialize(EXIT)");

			return true;
		}

		/// <summary>
		/// 클라이언트의 요청을 기다리는 Listener를 시작합니다
		/// </summary>
		/// <returns>Listener 시작 성공 여부. 실패시에는 false를 반환합니다</returns>
		private bool StartBlockingListener()
		{
			Win32.OutputDebugString("StartBlockingListener(ENTER)");

			bool isSucceeded = false;
			int maxRetryCount = 5;
			// Each failed bind raises the port by one. With five attempts, ports 54010 to 54014
			// are tried before giving up.
			while (isSucceeded == false)
			{
				try
				{
					listener = new HttpListener();
					SlideShowService.ListenerPrefixes = "http://" + SlideShowService.SlideShowServerIP + ":" + this.SlideShowServerPort + "/SlideShow/";
					Win32.OutputDebugString("StartBlockingListener ListenerPrefixes = " + SlideShowService.ListenerPrefixes);
					listener.Prefixes.Add(SlideShowService.ListenerPrefixes);
					listener.Start();
					isSucceeded = true;
				}
				// Mono reports a port that another process holds as a SocketException.
				catch (Exception ex) when (ex is HttpListenerException || ex is System.Net.Sockets.SocketException)
				{
					Win32.OutputDebugString("HttpListenerException: " + ex.ToString());
					//다른 사람이 사용중이라면 다른 번호로 변경해서 다시 시도한다.
					this.SlideShowServerPort++;

					//최대 시도 횟수 중 다 사용했으면 실패 반환
					maxRetryCount--;
					// maxRetryCount reaches zero after the fifth failure, ending the loop with
					// false.
					if (this.SlideShowServerPort > 65536 || maxRetryCount <= 0)
					{
						return false;
					}
				}
			}

			//Successfully Started
			Common.Util.RegistryManager.SlideShowPortNumber = SlideShowServerPort;
			Win32.OutputDebugString("StartBlockingListener (Started)");
			return true;
		}

		/// <summary>
		/// 클라이언트로부터 파일 요청을 대기합니다.
		/// Listener가 알수없는 이유로 실패할 경우 -1를 반환합니다.
		/// </summary>
		/// <returns>Listen을 수행한 포트 번호</returns>
		private int ProcessRequest()
		{
			try
			{
				Win32.OutputDebugString("Start ProcessHttpRequest");
				// IsReady is only re-read after GetContext returns, so a pending wait is not ended
				// by the flag alone.
				while (IsReady == true)
				{
					try
					{
						//Blocking 방식으로 listener 대기
						HttpListenerContext context = listener.GetContext();
						// Handing each request to the pool returns the loop to GetContext at once;
						// concurrency is capped by the 50 workers set in Initialize.
						ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessHttpRequest), context);
					}
					catch (HttpListenerException httpException)
					{
						//Dispose 호출 시 Listener에서는 HttpListenerException을 발생시킨다. 
						Win32.LogException("HttpListenerException", httpException.Message, httpException.InnerException);
						// Both break paths fall through to Stop/Close and return the port
						// normally.
						break;
					}
					catch (InvalidOperationException invalidOperation)
					{
						Win32.LogException("InvalidOperationException", invalidOperation.Message, invalidOperation.InnerException);
						break;
					}
					catch (Exception exception)
					{
						Win32.LogException("Unknown Error", exception.Message, exception.InnerException);
						// Any other error closes the listener here and ends the loop with -1.
						listener.Stop();
						listener.Close();
						return -1;
					}
				}

				listener.Stop();
				listener.Close();
				// The returned port is discarded by ListenerThreadProc.
				return this.SlideShowServerPort;
			}
			catch (Exception e)
			{
				Win32.LogException("[SlideServer]", e.Message, e.InnerException);
				return -1;
			}
		}

		/// <summary>
		/// Http 요청을 처리합니다
		/// </summary>
		/// <param name="listenerContext">http 요청 정보</param>
		private void ProcessHttpRequest(object listenerContext)
		{
			
			try
			{
				Win32.OutputDebugString("ProcessHttpRequest(ENTER)");

				HttpListenerContext context = (HttpListenerContext)listenerContext;
				// Only the last path segment is kept, e.g. "/SlideShow/list.xml" gives "list.xml",
				// looked up inside TempFolder.
				string fileName = Path.GetFileName(context.Request.RawUrl);

				// Dmc에서 GET 요청을 보낸 파일명을 확인해서 파일을 리턴한다.
				string path = Path.Combine(SlideShowService.TempFolder, fileName);
				Win32.OutputDebugString("ProcessHttpRequest TempFolder =" + SlideShowService.TempFolder);
				Win32.OutputDebugString("ProcessHttpRequest path =" + path);

				byte[] resultStream;

				//파일이 없으면 404, 있으면 200을 리턴한다.
				if (!File.Exists(path))
				{
					Win32.OutputDebugString("ProcessHttpRequest NotFound");
					context.Response.StatusCode = 404;
					// The 404 body is plain text, yet it is still sent with the text/xml type set
					// below.
					resultStream = Encoding.UTF8.GetBytes("Fail to send SlideShow List");
				}
				else
				{
					Win32.OutputDebugString("ProcessHttpRequest OK");
					context.Response.StatusCode = 200;
					resultStream = File.ReadAllBytes(path);
				}



				// The single-string Add splits at the first colon, so this header is
				// contentFeatures.dlna.org with everything after the colon as its value.
				context.Response.Headers.Add("contentFeatures.dlna.org:DLNA.ORG_PN=DIDL_S;SEC.COM_DIDLSIMAGE=1");
				context.Response.ContentType = "text/xml";
				// Length is set before writing; disposing the output stream finishes the response.
				context.Response.ContentLength64 = resultStream.Length;
				using (Stream st = context.Response.OutputStream)
				{
					st.Write(resultStream, 0, resultStream.Length);
				}

				Win32.OutputDebugString("ProcessHttpRequest(EXIT)");

			}
			catch (Exception exception)
			{
				// Failures are only logged; the response is not closed explicitly on this path.
				Win32.LogException("Fail to process HttpRequest", exception.Message, exception.InnerException);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();

			this.ServiceName = "Service1";
		}
		#endregion
	}
}
