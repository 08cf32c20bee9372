/*
 * Receives DMS notifications on a loopback UDP socket and raises them as events on a background
 * thread. The constructor binds the socket to a port the OS picks. StartCallBack starts the
 * receive thread at most once per start/stop cycle, then sends that port to the DMS service
 * through the VdDmsClient singleton, so notifications can arrive only after StartCallBack. Each
 * datagram is decoded into a fresh dms_notf_t and passed to the OnDmsNotificationReceived
 * subscribers. StopCallBack aborts the thread but leaves the socket open, so StartCallBack can run
 * again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using AllShareDmsVD.API;
using Common.Util;

namespace AllShareDmsVD
{
    public class VdDmsCallBack
    {
        public event DmsNotificationReceived OnDmsNotificationReceived;

        private Thread CallbackThread;

        private Socket SockNotifyRecv;
        private int PortNotifyRecv;

        public VdDmsCallBack()
        {
            #region SocketSelect Initialize

            try
            {
                // SocketSelect용 Initializer
                IPEndPoint localDev = new IPEndPoint(IPAddress.Loopback, 0);

                SockNotifyRecv = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // Binding to port 0 makes the OS choose a free loopback port, which is read back
                // from LocalEndPoint on the next line.
                SockNotifyRecv.Bind(localDev);
                PortNotifyRecv = ((IPEndPoint)SockNotifyRecv.LocalEndPoint).Port;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }

            #endregion
        }


        public void StartCallBack()
        {
            try
            {
                if (PortNotifyRecv == 0)
                {
                    AllShareLogger.OutputDebugString("[StartCallBack] Fail to start CallBack - Port is null");
                    return;
                }
                // A second StartCallBack while the thread exists creates no new thread, but it
                // still sends the port binding again.
                if (CallbackThread == null)
                {
                    CallbackThread = new Thread(new ParameterizedThreadStart(CallBackThreadProc));
                    CallbackThread.IsBackground = true;
                    CallbackThread.Start(null);
                }

                // Tells the DMS service which local port to send notifications to;
                // send_DMS_MSG_CMD_BIND_APP_NOTIF_PORT reorders the port's bytes before sending.
                AllshareDmsVD.VdDmsClient.Instance.send_DMS_MSG_CMD_BIND_APP_NOTIF_PORT(PortNotifyRecv);

            }
            catch (Exception e)
            {
                AllShareRemote.Win32.OutputDebugString(e.ToString());
            }
        }

        public void StopCallBack()
        {
            try
            {
                if (CallbackThread != null)
                {
                    if (CallbackThread.IsAlive == true)
                    {
                        // Abort raises ThreadAbortException on the receive thread, and the empty
                        // catch at the end of CallBackThreadProc absorbs it. Clearing the
                        // reference afterwards lets a later StartCallBack create a new thread on
                        // the same socket.
                        CallbackThread.Abort();
                    }
                    CallbackThread = null;
                }
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        private void CallBackThreadProc(object obj)
        {
            try
            {
                if (SockNotifyRecv == null)
                {
                    AllShareLogger.OutputDebugString("[CallBackThreadProc] Fail to Start DMS CallBackThread - Sock is null !");
                    return;
                }
                // Runs until the thread is aborted or something outside the handler call throws;
                // both end in the outer empty catch.
                while (true)
                {
                    // A fresh object for each datagram, so a handler that keeps the reference
                    // doesn't see it overwritten by the next receive.
                    dms_notf_t notfMsg = new dms_notf_t();
                    // On false, which means the receive threw, no event is raised and the loop
                    // receives again at once.
                    if (VdDmsCallBack.ReceiveNotify(SockNotifyRecv, notfMsg))
                    {
                        if (this.OnDmsNotificationReceived != null)
                        {
                            // Handlers run on this thread; an exception a handler throws is logged
                            // and the loop keeps receiving.
                            try
                            {
                                this.OnDmsNotificationReceived(notfMsg);
                            }
                            catch (Exception ex)
                            {
                                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                            }
                        }
                    }
                }
            }
            catch {}
        }

        public static bool ReceiveNotify(Socket sock, dms_notf_t notfMsg)
        {
            IPEndPoint _sender = new IPEndPoint(IPAddress.Any, 0);
            EndPoint _remote = (EndPoint)_sender;
            Byte[] _temp = new Byte[(int)dms_notf_ex.DMS_NOTF_SIZE];

            try
            {
                // ReceiveFrom blocks with no timeout. A datagram longer than DMS_NOTF_SIZE bytes
                // throws, so the method logs and returns false.
                int _result = sock.ReceiveFrom(_temp, ref _remote);
                if (_result > 0)
                {
                    notfMsg.FromByte(_temp);
                }
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.Message);
                return false;
            }

            // Also true for a zero-byte datagram, in which case notfMsg stays as it was passed in.
            return true;
        }
    }
}
