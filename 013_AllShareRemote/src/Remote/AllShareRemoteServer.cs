/*
 * Publishes a remotable type over TCP. Initialize records the type and object URI and puts the
 * channel name and port into a property dictionary. ServerProcess then creates a TcpChannel,
 * moving to the next port number each time creation fails, registers the channel and exposes the
 * type as a well-known singleton under the URI. The caller receives the port actually used as a
 * string, or null when no channel could be created, and should use that value rather than the
 * requested one. Most other steps only write diagnostics through OutputDebugString.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Permissions;

namespace AllShareRemote.Remote
{
    public class AllShareRemoteServer
    {
        /// <summary>
        /// These properties are handed to TcpChannel. "name" and "port" are the keys set here, and
        /// "port" is rewritten on every retry.
        /// </summary>
        IDictionary props = new Hashtable();
        Type MessageType;
        string URL;

        /// <summary>
        /// A secured channel is available on the .NET Framework only; Mono refuses it as not securable.
        /// </summary>
        internal static readonly bool ChannelSecurable = Type.GetType("Mono.Runtime") == null;
        
        /// <summary>
        /// Any exception, including FormatException from a non-numeric port string inside
        /// ServerProcess, is swallowed and returned as null.
        /// </summary>
        public string Initialize(Type messageType, string name, string url, string port)
        {
            try
            {
                MessageType = messageType;
                URL = url;

                props["name"] = name;
                props["port"] = port;
                return ServerProcess(port);
            }
            catch { }
            return null;
        }
        [SecurityPermission(SecurityAction.Demand)]
        private string ServerProcess(string port)
        {
            // enumerate the registered channels
            IChannel[] channels;
            channels = ChannelServices.RegisteredChannels;
            for (int i = 0; i < channels.Length; i++ )
            {
                Win32.OutputDebugString("Name of Channel: " + channels[i].ChannelName);
                Win32.OutputDebugString("Priority of Channel:" + channels[i].ChannelPriority);
            }

            // Create, set up and register the Server TCP channel
            Win32.OutputDebugString("-- Create Server Channel");
            TcpChannel DMSChannel = null;

            int port_num = Convert.ToInt32(port);
            bool isInit = false;
            // Ten attempts are allowed. Starting at 8000, each failure moves to the next port;
            // after the failure at 8009 retryNum reaches 0 and null is returned, so ports 8000 to
            // 8009 are tried.
            int retryNum = 10;

            while (isInit == false )
            {
                try
                {
                    props["port"] = port_num.ToString();
                    DMSChannel = new TcpChannel(props, null, null);
                    isInit = true;
                }
                catch (Exception ex)
                {
                    retryNum--;
                    port_num++;
                    Win32.OutputDebugString(props["name"] + " can't be initialized (" + port_num.ToString() +")");
                    Win32.OutputDebugString(ex.ToString());
                    if ( port_num > 65536 || retryNum <= 0 ){
                        return null;
                    }
                }
            }
            
            // Failures from here on are only logged, and the method still returns the port, so a
            // non-null result does not by itself show that the type was published.
            try
            {
                // RegisterChannel throws if a channel with the same name is already registered in
                // the process.
                ChannelServices.RegisterChannel(DMSChannel, ChannelSecurable);
                // REGISTER
                // If using Well-Known Messages, registr to the message type
                RemotingConfiguration.RegisterWellKnownServiceType(
                    MessageType, URL, WellKnownObjectMode.Singleton);
                

                // name of channel
                Win32.OutputDebugString("The name of the channel is " + DMSChannel.ChannelName);
                // priority of channel
                Win32.OutputDebugString("The priority of the channel " + DMSChannel.ChannelPriority);
                // Show the URIs associated with the channel.
                ChannelDataStore channelData =
                    (ChannelDataStore)DMSChannel.ChannelData;
                if (channelData != null)
                {
                    foreach (string uri in channelData.ChannelUris)
                    {
                        // should be a something like tcp://localhost:<portNum>
                        Win32.OutputDebugString("The channel URI is " + uri);
                    }
                }

                // Show the URI associated with the message type.
                string[] urls = DMSChannel.GetUrlsForUri(URL);
                // GetUrlsForUri may return an empty array. Only the first URL is split into
                // channel and object parts, and only for logging.
                if (urls.Length > 0)
                {
                    string objectUrl = urls[0];
                    string objectUri;
                    string channelUri = DMSChannel.Parse(objectUrl, out objectUri);
                    Win32.OutputDebugString("The object  URL is " + objectUrl);
                    Win32.OutputDebugString("The object  URI is " + objectUri);
                    Win32.OutputDebugString("The channel URI is " + channelUri);
                }
            }
            catch (Exception ex)
            {
                Win32.OutputDebugString(ex.ToString());
            }

            // This is the port of the channel actually created, which is higher than the requested
            // one when earlier attempts failed.
            return port_num.ToString();
        }
    }
}
