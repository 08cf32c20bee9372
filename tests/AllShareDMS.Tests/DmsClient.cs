using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using AllShareRemote;

namespace AllShareDMS.Tests
{
    /// <summary>
    /// Reaches the service as the main program's RemoteClient does: a TCP channel and a proxy to
    /// AllShare.DMSRemoteAgent at the published port.
    /// </summary>
    static class DmsClient
    {
        /// <summary>The build output (bin/), where the service and its data files are.</summary>
        public static readonly string Bin = System.IO.Path.GetDirectoryName(typeof(DmsClient).Assembly.Location);

        /// <summary>
        /// Removes a test folder with rm: the service makes a folder named "C:\Download" in it, which
        /// MONO_IOMAP keeps the managed calls from removing.
        /// </summary>
        public static void Remove(string folder)
        {
            using (System.Diagnostics.Process rm = System.Diagnostics.Process.Start("rm", "-rf \"" + folder + "\"")) rm.WaitForExit();
        }

        public static AllShareDmsMessage Connect(string port)
        {
            try
            {
                ChannelServices.RegisterChannel(new TcpChannel(), false);
            }
            catch (Exception) { }
            return (AllShareDmsMessage)Activator.GetObject(typeof(AllShareDmsMessage), "tcp://localhost:" + port + "/AllShare.DMSRemoteAgent");
        }
    }
}
