/*
 * Binds the SMPCore.dll exports for initializing and terminating the core and walking native
 * lists. Private helpers build the config path, forward termination and hand out command numbers.
 */
using System;
using System.Runtime.InteropServices;

namespace AllShare.SMP.Native
{
    internal class SMPcore
    {
        #region const parameters

        private const string SMPCORE_DLL_NAME   = "SMPCore.dll";
        public  const int   NUMBER_DEVICE_ONE_TIME	= 40;
        private const int   NUMBER_BROWSE_ONE_TIME	= 100;
        private const int   NUMBER_SEARCH_ONE_TIME	= 100;

        #endregion
        int commandID;

        #region P/Invoke methods

        [DllImport(SMPCORE_DLL_NAME, CharSet = CharSet.Unicode)]
        internal extern static SMP_ERROR_CODE SMPInitializeSMP([MarshalAs(UnmanagedType.LPWStr)] string pConfigFilePath);
        /// <summary>
        /// A second overload of the same export that takes an extra int; MediaPlatform calls this
        /// form with 0.
        /// </summary>
        [DllImport(SMPCORE_DLL_NAME, CharSet = CharSet.Unicode)]
        internal extern static SMP_ERROR_CODE SMPInitializeSMP([MarshalAs(UnmanagedType.LPWStr)] string pConfigFilePath, int pLogEnable);
        [DllImport(SMPCORE_DLL_NAME, CharSet = CharSet.Unicode)]
        internal extern static IntPtr SMPListGetNextItem(IntPtr pList);
        [DllImport(SMPCORE_DLL_NAME, CharSet = CharSet.Unicode)]
        internal extern static SMP_ERROR_CODE SMPTerminateSMP();
        [DllImport(SMPCORE_DLL_NAME, CharSet = CharSet.Unicode)]
        internal extern static IntPtr SMPListCreate();
        #endregion

        /// <summary>
        /// Initialize UPnP
        /// </summary>
        /// <returns></returns>
        private SMP_ERROR_CODE SMP_INITIALIZESMP()
        {
            string configFilePath = System.Environment.CurrentDirectory;
            configFilePath += ".\\config\\UPnPConfig.xml";

            return SMPInitializeSMP (configFilePath);
        }

        /// <summary>
        /// Terminate UPnP
        /// </summary>
        /// <returns></returns>
        private SMP_ERROR_CODE SMP_TERMINATESMP()
        {
            return SMPTerminateSMP ();
        }

        /// <summary>
        /// Returns the next number and never 0: the first call gives 1, and after passing
        /// int.MaxValue the counter wraps to int.MinValue and climbs, so -1 is followed by 1. The
        /// counter is per instance, so separate SMPcore objects repeat numbers.
        /// </summary>
        private int SMP_GETCOMMANDID()
        {
            commandID++;
            if (commandID == 0)
            {
                commandID += 1;
            }
            return commandID;
        }
    }
}
