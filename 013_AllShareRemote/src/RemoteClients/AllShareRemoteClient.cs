/*
 * Obtains a client proxy for an object published by AllShareRemoteServer. The constructor
 * registers a client TcpChannel; GetOjbect then asks Activator.GetObject for a proxy to the given
 * type and URL and stores it in msg. It reports the outcome both as its return value and in
 * IsConnected, and callers cast msg to the type they requested. For a server-activated object the
 * proxy is built locally, so a true result does not prove the server is reachable; network
 * failures surface on the first call made through msg.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels.Tcp;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Net.Sockets;


namespace AllShareRemote.RemoteClients
{
        public class AllShareRemoteClient
        {
            IDictionary props = new Hashtable();
            public object msg = null;

            public bool IsConnected = false;
            Type MessageType;
            string URL;
            /// <summary>
            /// A second default-named TcpChannel in the same process fails to register, for example
            /// when two clients are constructed. The catch logs this and the object is still
            /// created with IsConnected false.
            /// </summary>
            public AllShareRemoteClient()
            {
                try
                {
                    TcpChannel tcp = new TcpChannel();
                    ChannelServices.RegisterChannel(tcp, Remote.AllShareRemoteServer.ChannelSecurable);
                }
                catch
                {
                    Win32.OutputDebugString("AllShareAgent Error: unable to locate server");
                    IsConnected = false;
                    return;
                }
            }

            /// <summary>
            /// Each call replaces msg. On any exception msg is reset to null and false is returned,
            /// so callers should check the result before using msg.
            /// </summary>
            public bool GetOjbect(Type messageType, string url)
            {
                try
                {
                    msg = Activator.GetObject(messageType, url);
                    if (msg.Equals(null))
                    {
                        Win32.OutputDebugString("AllShareAgent Error: unable to locate server (" + url + ")" );
                        IsConnected = false;
                    }
                    else
                        IsConnected = true;
                }
                catch (SocketException ex)
                {
                    Win32.OutputDebugString("AllShareAgent Error: unable to locate server (" + url + ")");
                    Win32.OutputDebugString(ex.ToString());
                    IsConnected = false;
                    msg = null;
                }
                catch (Exception ex)
                {
                    Win32.OutputDebugString("AllShareAgent Error: unable to locate server (" + url + ")");
                    Win32.OutputDebugString(ex.ToString());
                    IsConnected = false;
                    msg = null;
                }
                return IsConnected;
            }

            /// <summary>
            /// Unlike the other overload, a failure here leaves the previous msg in place and only
            /// clears IsConnected.
            /// </summary>
            public bool GetOjbect()
            {
                try
                {
                    msg = Activator.GetObject(MessageType, URL);
                    if (msg.Equals(null))
                    {
                        Win32.OutputDebugString("Error: unable to locate server");
                        IsConnected = false;
                    }
                    else
                        IsConnected = true;
                }
                catch (SocketException ex)
                {
                    Win32.OutputDebugString(ex.ToString());
                    IsConnected = false;
                }
                catch (Exception ex)
                {
                    Win32.OutputDebugString(ex.ToString());
                    IsConnected = false;
                }
                return IsConnected;
            }
        }
}
