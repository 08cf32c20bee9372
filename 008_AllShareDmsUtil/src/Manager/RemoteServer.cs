/*
 * Starts the remote-access agent: it creates an AllShareRemoteServer, registers ServerRemoteObject
 * with it, and writes the port string returned by Initialize into the registry under DmsRoot.
 */
using System;
using AllShareDmsUtil.Configuration;
using AllShareDmsUtil.Manager;
using AllShareDmsUtil.Messages;
using Microsoft.Win32;
using AllShareRemote;
using AllShareRemote.Remote;

namespace AllShareDmsUtil.Manager
{
    public class RemoteServer
    {
        AllShareRemoteServer rServer = null;

        public void Initialize()
        {
            try
            {
                this.rServer = new AllShareRemoteServer();
                String portStr = this.rServer.Initialize(typeof(ServerRemoteObject), "DMSRemoteAgent", "AllShare.DMSRemoteAgent", "40010");
                // A null or empty result skips the write, so any port value already stored stays
                // as it was.
                if (String.IsNullOrEmpty(portStr) == false)
                {
                    Registry.SetValue(ConfigurationManager.DmsRoot, "DMSRemoteAgentPortNumber", portStr, RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the registry write, goes only to debugger output
                // and is swallowed, so the caller never sees it.
                Win32.OutputDebugString(e.ToString());
            }
        }
    }
}
