/*
 * Connects to an agent process on the local machine through .NET Remoting over TCP, then forwards
 * folder, access-right, path and ID requests to it. The constructor registers a TCP client
 * channel. GetOjbect reads the port from the registry and builds a proxy, which it stores in msg.
 * Most wrapper methods use msg only when it is non-null and otherwise return a fixed fallback.
 * GetServerName is the only wrapper that first tries to connect, so callers get real results only
 * after it or GetOjbect has succeeded.
 */
using System;
using System.Runtime.Remoting;
using Microsoft.Win32;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Common.Util;
using AllShareRemote;

namespace AllShareCore.Remote
{
    public class RemoteClient
    {
        public static string DmsRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";

        /// <summary>
        /// Proxy shared by every wrapper method; it is null until GetOjbect succeeds and is reset
        /// to null when GetOjbect fails.
        /// </summary>
        public AllShareDmsMessage msg;

        /// <summary>
        /// Set true only by GetOjbect; later remote calls never clear it.
        /// </summary>
        public bool IsConnected;

        public RemoteClient()
        {		//constructor
            Initialize();
        }

        public void Initialize()
        {
            //////////////////////////////////////////////////////////////////
            //
            // Create the channel.
            //
            try
            {
                TcpChannel chan = new TcpChannel();
                // The channel is created without a port, so it only makes outgoing calls; any
                // failure here is logged and leaves IsConnected false.
                ChannelServices.RegisterChannel(chan, false);
            }
            catch 
            {
                Win32.OutputDebugString("DMSRemoteAgentClient Error: unable to locate server");
                IsConnected = false;
            }
        }

        public bool GetOjbect()
        {
            try
            {
                String port = (String)Registry.GetValue(DmsRoot, "DMSRemoteAgentPortNumber", "40010");
                String url = "tcp://localhost:" + port + "/AllShare.DMSRemoteAgent";
                msg = (AllShareDmsMessage)Activator.GetObject(typeof(AllShareDmsMessage), url);
                if (msg.Equals(null))
                {
                    AllShareLogger.OutputDebugString("DMSRemoteAgentClient Error: unable to locate DMSAgentServer");
                    IsConnected = false;
                }
                else
                {
                    IsConnected = true;
                }
            }
            catch(System.Net.Sockets.SocketException ex)
            {
                AllShareLogger.OutputDebugString("DMSRemoteAgentClient Error: unable to locate DMSAgentServer");
                AllShareLogger.OutputDebugString("ErrorCode:" + ex.ErrorCode);
                AllShareLogger.OutputDebugString(ex.ToString());
                IsConnected = false;
                msg = null;
            }
            catch (Exception ex)
            {
                AllShareLogger.OutputDebugString("DMSRemoteAgentClient Error: unable to locate DMSAgentServer");
                AllShareLogger.OutputDebugString(ex.ToString());
                IsConnected = false;
                msg = null;
            }
            return IsConnected;
        }

        /// <summary>
        /// Returns null rather than an empty string when no connection can be made.
        /// </summary>
        public String GetServerName()
        {
            // Reconnects lazily: when IsConnected is false it tries GetOjbect once before making
            // the call.
            if (!IsConnected)
            {
                bool result = GetOjbect();
                if (!result)
                {
                    return null;
                }
            }
            return msg.GetServerName();
        }

        public String GetLocalFilePath(int resourceID)
        {
            if (msg == null)
                return string.Empty;
            AllShareLogger.OutputDebugString("GetLocalFilePath(int resourceID) : rid = " + resourceID);
            return msg.GetLocalFilePath(resourceID);
        }

        public String GetLocalFilePathByObjID(String objectID)
        {
            if (msg == null)
                return string.Empty;
            return msg.GetLocalFilePathByObjID(objectID);
        }

        public void SetDefaultAccessRight(bool right)
        {
            if (msg == null)
                return;
            msg.SetDefaultAccessRight(right);
        }

        public bool GetDefaultAccessRight()
        {
            if (msg == null)
                return false;
            return msg.GetDefaultAccessRight();
        }

        public String GetAudioFolder()
        {
            if (msg == null)
                return string.Empty;
            return msg.GetAudioFolder();
        }

        public String GetVideoFolder()
        {
            if (msg == null)
                return string.Empty;
            return msg.GetVideoFolder();
        }

        public String GetImageFolder()
        {
            if (msg == null)
                return string.Empty;
            return msg.GetImageFolder();
        }

        public void SetAudioFolder(String folder)
        {
            if (msg == null)
                return;
            msg.SetAudioFolder(folder);
        }

        public void SetVideoFolder(String folder)
        {
            if (msg == null)
                return;
            msg.SetVideoFolder(folder);
        }

        public void SetImageFolder(String folder)
        {
            if (msg == null)
                return;
            msg.SetImageFolder(folder);
        }

        /// <summary>
        /// -1 signals that no proxy is available.
        /// </summary>
        public int GetSUID()
        {
            if (msg == null)
                return -1;
            return msg.GetSUID();
        }

        /// <summary>
        /// True only means a proxy existed and the call raised no exception; the remote call
        /// returns no status to check.
        /// </summary>
        public bool RemoveContentsByUpdateID(int updateID)
        {
            if (msg == null)
                return false;
            msg.RemoveContentsByUpdateID(updateID);
            return true;
        }

        public string GetDeviceID()
        {
            if (msg == null)
                return string.Empty;
            // Calls the remote method twice, once for the log line and once for the result.
            AllShareLogger.OutputDebugString("AllShareCore.Remote.RemoteClient.GetDeviceID: " + msg.GetDeviceID());
            return msg.GetDeviceID();
        }
    }
}
