/*
 * Sets the process and resource culture from a registry value, then runs the tray context until it
 * exits.
 */
using System;
using System.Windows.Forms;
using AllShareTrayAgent.Resources;
using AllShareRemote;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
namespace AllShareTrayAgent
{
    static class Program
    {
        public static string Language = "en-US";
        public static string Root = @"HKEY_CURRENT_USER\Software\Quavilor\AllShare";

       
        public static System.Globalization.CultureInfo currentCulture = null;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
     
            try
            {
                // If the registry key is missing, GetValue returns null and the CultureInfo
                // constructor throws; an unknown culture name also throws. In either case the
                // catch only logs, the thread keeps the system culture, and Res.Culture stays
                // null, so resources follow the thread's UI culture.
                Language = (string)Registry.GetValue(Root, "Language", "en-US");
                currentCulture = new System.Globalization.CultureInfo(Language);
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentCulture;
                Res.Culture = currentCulture;
            }
            catch
            {
                Win32.OutputDebugString("[AllShareAgent] Fail to set LanguageCurture !!!");
            }      
                
    
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			TrayContext ctxt = new TrayContext();
			Application.Run(ctxt);
			// Reached after Application.Run returns, that is, after the context has exited.
			ctxt.monitoringThread.Abort();
		}
    }
}
