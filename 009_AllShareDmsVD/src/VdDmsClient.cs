/*
 * Talks to a local DMS service over UDP on the loopback interface. Most send_ methods fill a
 * dms_msg_t with the UI app type, a command code, a payload length and payload bytes, then hand it
 * to WinDMSMsgSndRcv. That method serializes the message, sends it to the port from the DMSPort
 * registry value through AdvSndRcvData's retry loop, and overwrites the same message with the
 * reply; callers then read the answer from msg.leng and msg.data. The three device-ACL methods
 * build an ACL request and go through send_UPNP_ACL_COMMAND_REQ. The class is meant to be reached
 * through Instance, because its constructor binds static sockets.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using Microsoft.Win32;

using AllShareDmsVD.API;
using System.Collections.Generic;

namespace AllshareDmsVD
{
    public class VdDmsClient
    {
        public const int CD_ACTION = 0;
        public const int CD_QUERY = 1;
        public const int CD_EVENTMSG = 2;
        public const int CD_MODERATED_EVENT_SENT = 3;
        public const int CD_POSTDATA = 4;
        public const int CD_DELDATA = 5;
        public const int CD_ACL_NOTIFY = 6;

        /// <summary>
        /// Standard Windows access-right bits, combined below into service access masks.
        /// </summary>
        public const long DELETE = 0x00010000L;
        public const long READ_CONTROL = 0x00020000L;
        public const long WRITE_DAC = 0x00040000L;
        public const long WRITE_OWNER = 0x00080000L;
        public const long SYNCHRONIZE = 0x00100000L;

        public const long STANDARD_RIGHTS_REQUIRED = 0x000F0000L;

        /// <summary>
        /// All three equal READ_CONTROL, as in the Windows definitions.
        /// </summary>
        public const long STANDARD_RIGHTS_READ = 0x00020000L;
        public const long STANDARD_RIGHTS_WRITE = 0x00020000L;
        public const long STANDARD_RIGHTS_EXECUTE = 0x00020000L;
        public const long STANDARD_RIGHTS_ALL = 0x001F0000L;

        public const long SPECIFIC_RIGHTS_ALL = 0x0000FFFFL;

        public const long SERVICE_QUERY_CONFIG = 0x00000001;
        public const long SERVICE_CHANGE_CONFIG = 0x00000002;
        public const long SERVICE_QUERY_STATUS = 0x00000004;
        public const long SERVICE_ENUMERATE_DEPENDENTS = 0x00000008;
        public const long SERVICE_START = 0x00000010;
        public const long SERVICE_STOP = 0x00000020;
        public const long SERVICE_PAUSE_CONTINUE = 0x00000040;
        public const long SERVICE_INTERROGATE = 0x00000080;
        public const long SERVICE_USER_DEFINED_CONTROL = 0x00000100;

        /// <summary>
        /// Evaluates to 0x000F0000 | 0x1FF = 0x000F01FF, because the nine service rights are the
        /// bits 0x001 through 0x100.
        /// </summary>
        public const long _SERVICE_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED | SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | SERVICE_ENUMERATE_DEPENDENTS | SERVICE_START | SERVICE_STOP | SERVICE_PAUSE_CONTINUE | SERVICE_INTERROGATE | SERVICE_USER_DEFINED_CONTROL;

        public const String DmsServiceName = "QuavilorAllShare";

        #region singleton

        /// <summary>
        /// Creates the instance on first access under a lock, so concurrent first calls build it
        /// once. If the constructor throws, instance stays null and the exception reaches the
        /// caller.
        /// </summary>
        public static VdDmsClient Instance
        {
            get
            {
                lock (typeof(VdDmsClient))
                {
                    if (instance == null)
                    {
                        instance = new VdDmsClient();
                    }
                    return instance;
                }
            }
        }

        #endregion

        // HTML Tag
        private Dictionary<String, String> EscapeTagDic = new Dictionary<String, String>();
        private Dictionary<String, String> UnEscapeTagDic = new Dictionary<String, String>();

        private static VdDmsClient instance = null;

        //Network
        private int svcPort = 6355;
        private static byte[] data = new byte[1024];
        private static IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
        /// <summary>
        /// Shared by every AdvSndRcvData call on every thread; each ReceiveFrom writes the replying
        /// endpoint into it.
        /// </summary>
        private static EndPoint remote = (EndPoint)sender;
        /// <summary>
        /// Changed only by AdvSndRcvData, which adds 10 each time a datagram is too large for its
        /// buffer.
        /// </summary>
        private static int size = 30;

        //Socket
        private static Socket sockSelect = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        /// <summary>
        /// Both static sockets are created when the type initializes and bound in the constructor,
        /// so their ports are known only after Instance is first read.
        /// </summary>
        private static Socket sockNotifyRecv = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        public static Socket SockSelect
        {
            get { return sockSelect; }
        }

        public static Socket SockNotifRecv
        {
            get { return sockNotifyRecv; }
        }

        private static int portSelect = 0;
        public static int PortSelect
        {
            get { return portSelect; }
            set { portSelect = value; }
        }
        /// <summary>
        /// The constructor replaces the starting value 46001 with the port the OS actually
        /// assigned.
        /// </summary>
        public static int PortNotifyRecv = 46001;

        //Path
        private string RootKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";


        /// <summary>
        /// Binds the two static sockets. Bind on an already bound socket throws, so a second
        /// construction fails, and callers should go through Instance.
        /// </summary>
        public VdDmsClient()
        {
            // SocketSelect용 Initializer
            IPEndPoint localDev = new IPEndPoint(IPAddress.Loopback, 0);
            SockSelect.Bind(localDev);
            PortSelect = ((IPEndPoint)SockSelect.LocalEndPoint).Port;

            // localDev has port 0, so reusing it still gives this socket its own OS-chosen port.
            SockNotifRecv.Bind(localDev);
            PortNotifyRecv = ((IPEndPoint)SockNotifRecv.LocalEndPoint).Port;

            // HTML Tags
            EscapeTagDic.Add("&", "&amp;");
            EscapeTagDic.Add("<", "&lt;");
            EscapeTagDic.Add(">", "&gt;");
            EscapeTagDic.Add("'", "&apos;");
            EscapeTagDic.Add("\"", "&quot;");
            UnEscapeTagDic.Add("&amp;", "&");
            UnEscapeTagDic.Add("&lt;", "<");
            UnEscapeTagDic.Add("&gt;", ">");
            UnEscapeTagDic.Add("&apos;", "'");
            UnEscapeTagDic.Add("&quot;", "\"");
        }

        /// <summary>
        /// Returns the service's current status, or Stopped when reading it throws. Reading Status
        /// of a service that is not installed raises InvalidOperationException, so a missing
        /// service also reports Stopped.
        /// </summary>
        public ServiceControllerStatus getServiceStatus(String serviceName)
        {
            try
            {
                ServiceController service = new ServiceController(serviceName);

                if (service != null)
                {
                    return service.Status;
                }
                else
                {
                    return ServiceControllerStatus.Stopped;
                }
            }
            catch (Exception)
            {
                return ServiceControllerStatus.Stopped;
            }
        }
       

		/// <summary>
		/// Asks the service for its name and returns it unescaped through serverName. The reply
		/// payload holds UTF-8 text followed by one terminator byte, which is counted in leng.
		/// </summary>
		public void send_DMS_MSG_CMD_GET_SERVER_NAME(ref String serverName)
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_SERVER_NAME;
                msg.leng = 0;

                this.WinDMSMsgSndRcv(msg, 10);

                // leng - 1 drops the terminator: a reply with leng 6 decodes 5 bytes. When no
                // reply came, leng is still 0 from the request, new Byte[-1] throws
                // OverflowException, and serverName becomes empty.
                Byte[] temp = new Byte[(msg.leng - 1)];
                Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                serverName = System.Text.Encoding.UTF8.GetString(temp);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                serverName = "";
            }

            // Runs on both the success path and the exception path; it leaves an empty string
            // unchanged.
            serverName = UnEscapeTag(serverName);
        }

        public void send_DMS_MSG_CMD_SET_SERVER_NAME(String serverName)
        {
            try
            {
                // Escaping happens before encoding, and leng counts one byte past the text for the
                // terminator: "A&B" becomes "A&amp;B", which is 7 bytes, so leng is 8.
                serverName = EscapeTag(serverName);
                byte[] temp = System.Text.Encoding.UTF8.GetBytes(serverName);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_SET_SERVER_NAME;
                msg.leng = temp.Length + 1;
                System.Buffer.BlockCopy(temp, 0, msg.data, 0, temp.Length);

                WinDMSMsgSndRcv(msg, 10);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Applies each replacement to the whole string in the dictionary's enumeration order.
        /// '&amp;' is added first so it is replaced before the others; otherwise the '&amp;' in an
        /// already produced '&amp;lt;' would become '&amp;amp;lt;'. With that order "a&lt;b&amp;c"
        /// becomes "a&amp;lt;b&amp;amp;c".
        /// </summary>
        private String EscapeTag(String input)
        {
            foreach (String key in EscapeTagDic.Keys)
            {
                input = input.Replace(key, EscapeTagDic[key]);
            }
            return input;
        }

        /// <summary>
        /// Reverses EscapeTag by plain replacement, so "a&amp;lt;b" becomes "a&lt;b".
        /// </summary>
        private String UnEscapeTag(String input)
        {
            foreach (String key in UnEscapeTagDic.Keys)
            {
                input = input.Replace(key, UnEscapeTagDic[key]);
            }
            return input;
        }
        
		/// <summary>
		/// Fetches the ACL list of the given type and appends one DeviceInformation per entry to
		/// deviceList, which the caller supplies and which is not cleared first. Any failure is
		/// only logged, so after an error deviceList holds whatever entries were added before it.
		/// </summary>
		public void send_DMS_MSG_CMD_GET_DEVICE_LIST(ArrayList deviceList, upnp_acl_t type)
        {
            try
            {
                dms_msg_t sendMsg = new dms_msg_t();
                sendMsg.appt = upnp_app_t.UPNP_APP_UI;
                sendMsg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_DEVICE_LIST;
                sendMsg.leng = 0;

                // The ACL type goes into the first four payload bytes in host byte order, while
                // leng stays 0.
                byte[] temp = BitConverter.GetBytes((int)type);
                System.Buffer.BlockCopy(temp, 0, sendMsg.data, 0, temp.Length);

                WinDMSMsgSndRcv(sendMsg, 10);

                // Reply layout: a four-byte entry count, then that many 66-byte entries back to
                // back.
                int deviceCount = BitConverter.ToInt32(sendMsg.data, 0);

                upnp_acl_entry_t[] allowList = new upnp_acl_entry_t[deviceCount];
                // Entries start after the count: with a count of 2 they are read from offsets 4
                // and 70, and ptr ends at 136.
                int ptr = 0x04;

                Byte[] data = new Byte[66];
                for (int i = 0; i < deviceCount; i++)
                {
                    // The same 66-byte buffer is refilled for each entry before FromByte parses
                    // it. If the count runs past the end of the reply data, BlockCopy throws and
                    // the remaining entries are skipped.
                    System.Buffer.BlockCopy(sendMsg.data, ptr, data, 0, 66);
                    ptr += 66;

                    if (data != null)
                    {
                        if (allowList[i] == null)
                        {
                            allowList[i] = new upnp_acl_entry_t();
                        }

                        allowList[i].FromByte(data);
                    }

                    if (allowList[i] != null)
                    {
                        string devName = System.Text.Encoding.UTF8.GetString(allowList[i].getDevName());
                        // Strips the NUL padding of the fixed-width name field.
                        devName = devName.TrimEnd('\0');
                        
                        // The placeholder name "unknown device" becomes a Korean word when the
                        // configured culture is ko-KR, and "Device" otherwise.
                        if (Common.Util.RegistryManager.LanguageCulture.Equals("ko-KR"))
                        {
                            devName = devName.Replace("unknown device", "기기");
                        }
                        else
                        {
                            devName = devName.Replace("unknown device", "Device");
                        }

                        string ipAddress = System.Text.Encoding.UTF8.GetString(allowList[i].getIpAddr());
                        string macAddress = System.Text.Encoding.UTF8.GetString(allowList[i].getMacAddr());

                        bool isAllow = false;

                        // Only entries from the UPNP_ACL_P list are marked as allowed; every other
                        // list type gives false.
                        if (type == upnp_acl_t.UPNP_ACL_P)
                        {
                            isAllow = true;
                        }

                        AllShareRemote.DeviceInformation info = new AllShareRemote.DeviceInformation(devName, ipAddress, macAddress, "0-0", isAllow);
                        deviceList.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Sends an allow command for one device. The IP and the name are copied up to their field
        /// lengths and truncated beyond them. The result is the code from
        /// send_UPNP_ACL_COMMAND_REQ, or ERROR_MME_EXCEPTION when building the request throws.
        /// </summary>
        public int send_DMS_MSG_CMD_ACCP_DEV(Byte[] ipAddress, Byte[] macAddress, Byte[] deviceName)
        {
            try
            {
                upnp_acl_commd_req_t aclCmdMsg = new upnp_acl_commd_req_t();
                aclCmdMsg.setCommand(upnp_acl_commd_t.UPNP_ACL_COMMD_ALW_CP);

                // A shorter address copies all its bytes and leaves the rest of the field as the
                // request object holds it; a longer or equal one copies exactly
                // UPNP_ACL_IP_ADDR_STR_LEN bytes.
                if (ipAddress.Length < Upnp.UPNP_ACL_IP_ADDR_STR_LEN)
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, ipAddress.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, Upnp.UPNP_ACL_IP_ADDR_STR_LEN);
                }
                // The MAC is always copied at the full field length, so macAddress needs at least
                // UPNP_ACL_MAC_ADDR_STR_LEN bytes. A shorter array makes BlockCopy throw, and the
                // method returns ERROR_MME_EXCEPTION.
                System.Buffer.BlockCopy(macAddress, 0, aclCmdMsg.getMacAddress(), 0, Upnp.UPNP_ACL_MAC_ADDR_STR_LEN);
                if (deviceName.Length < Upnp.UPNP_ACL_DEV_NAME_STR_LEN)
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, deviceName.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, Upnp.UPNP_ACL_DEV_NAME_STR_LEN);
                }

                int result = send_UPNP_ACL_COMMAND_REQ(aclCmdMsg, (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_ACCEPT_CP);
				return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
			}
        }

        /// <summary>
        /// Same steps as send_DMS_MSG_CMD_ACCP_DEV, but with the deny ACL command and the DENY_CP
        /// message code.
        /// </summary>
        public int send_DMS_MSG_CMD_DENY_DEV(Byte[] ipAddress, Byte[] macAddress, Byte[] deviceName)
        {
            try
            {
                upnp_acl_commd_req_t aclCmdMsg = new upnp_acl_commd_req_t();
                aclCmdMsg.setCommand(upnp_acl_commd_t.UPNP_ACL_COMMD_DEN_CP);

                if (ipAddress.Length < Upnp.UPNP_ACL_IP_ADDR_STR_LEN)
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, ipAddress.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, Upnp.UPNP_ACL_IP_ADDR_STR_LEN);
                }
                System.Buffer.BlockCopy(macAddress, 0, aclCmdMsg.getMacAddress(), 0, Upnp.UPNP_ACL_MAC_ADDR_STR_LEN);
                if (deviceName.Length < Upnp.UPNP_ACL_DEV_NAME_STR_LEN)
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, deviceName.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, Upnp.UPNP_ACL_DEV_NAME_STR_LEN);
                }

                int result = send_UPNP_ACL_COMMAND_REQ(aclCmdMsg, (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_DENY_CP);
				return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
			}
        }

        /// <summary>
        /// Same steps as send_DMS_MSG_CMD_ACCP_DEV, but with the remove ACL command and the
        /// REMOVE_CP message code.
        /// </summary>
        public int send_DMS_MSG_CMD_REMV_DEV(Byte[] ipAddress, Byte[] macAddress, Byte[] deviceName)
        {
            try
            {
                upnp_acl_commd_req_t aclCmdMsg = new upnp_acl_commd_req_t();
                aclCmdMsg.setCommand(upnp_acl_commd_t.UPNP_ACL_COMMD_REM_CP);

                if (ipAddress.Length < Upnp.UPNP_ACL_IP_ADDR_STR_LEN)
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, ipAddress.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(ipAddress, 0, aclCmdMsg.getIpAddress(), 0, Upnp.UPNP_ACL_IP_ADDR_STR_LEN);
                }

                System.Buffer.BlockCopy(macAddress, 0, aclCmdMsg.getMacAddress(), 0, Upnp.UPNP_ACL_MAC_ADDR_STR_LEN);
                if (deviceName.Length < Upnp.UPNP_ACL_DEV_NAME_STR_LEN)
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, deviceName.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(deviceName, 0, aclCmdMsg.getDeviceName(), 0, Upnp.UPNP_ACL_DEV_NAME_STR_LEN);
                }

                int result = send_UPNP_ACL_COMMAND_REQ(aclCmdMsg, (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_REMOVE_CP);
				return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
			}
        }
        
        /// <summary>
        /// Wraps a serialized ACL request in a UI message under the given command code. Exactly 78
        /// bytes are sent, so ToByte must yield at least that many; otherwise BlockCopy throws and
        /// ERROR_MME_EXCEPTION is returned.
        /// </summary>
        public int send_UPNP_ACL_COMMAND_REQ(upnp_acl_commd_req_t acl_cmd_msg, int dms_msg_cmmd)
        {
            try
            {
                dms_msg_t dmsMsg = new dms_msg_t();
                dmsMsg.appt = upnp_app_t.UPNP_APP_UI;
                dmsMsg.cmmd = dms_msg_cmmd;
                dmsMsg.leng = 78;
                System.Buffer.BlockCopy(acl_cmd_msg.ToByte(), 0, dmsMsg.data, 0, 78);

                // Success here means only that a reply arrived; the reply payload is not
                // inspected.
                int result = WinDMSMsgSndRcv(dmsMsg, 10);
                return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
			}
        }
        
		/// <summary>
		/// Fetches the current directory list as UTF-8 text. Unlike the name replies, the text
		/// starts at payload offset 4 and is leng bytes long, with no terminator dropped. On any
		/// exception currDirList keeps its previous value.
		/// </summary>
		public void send_DMS_MSG_CMD_GET_CURR_DIR_LIST(ref String currDirList)
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_CURR_DIR_LIST;
                msg.leng = 0;

                this.WinDMSMsgSndRcv(msg, 10);

                Byte[] temp = new Byte[msg.leng];
                System.Buffer.BlockCopy(msg.data, 0x04, temp, 0, msg.leng);
                currDirList = System.Text.Encoding.UTF8.GetString(temp);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Sends one directory name as UTF-8, with leng one past the text for a terminator. The
        /// exchange's return code is not checked, so a failed send shows only in the debug log.
        /// </summary>
        public void send_DMS_MSG_CMD_ADD_DIR(String directoryName)
        {
            try
            {
                byte[] wFileList = System.Text.Encoding.UTF8.GetBytes(directoryName);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_ADD_DIR;
                msg.leng = wFileList.Length + 1;
                System.Buffer.BlockCopy(wFileList, 0, msg.data, 0, wFileList.Length);

                this.WinDMSMsgSndRcv(msg, 10);

                Byte[] temp = new Byte[msg.leng];
                System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Same request shape as send_DMS_MSG_CMD_ADD_DIR, under the CANCEL_DIR command.
        /// </summary>
        public void send_DMS_MSG_CMD_CANCEL_DIR(String directoryName)
        {
            try
            {
                byte[] wFileList = System.Text.Encoding.UTF8.GetBytes(directoryName);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_CANCEL_DIR;
                msg.leng = wFileList.Length + 1;
                System.Buffer.BlockCopy(wFileList, 0, msg.data, 0, wFileList.Length);

                this.WinDMSMsgSndRcv(msg, 10);

                Byte[] temp = new Byte[msg.leng];
                System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Reads the upload directory into directoryName only when the exchange returns 0.
        /// Otherwise, or on an exception, directoryName keeps what the caller passed in.
        /// </summary>
        public void send_DMS_MSG_CMD_GET_UPLOAD_DIR(ref String directoryName)
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_UPLOAD_DIR;
                msg.leng = 0;

                int result = WinDMSMsgSndRcv(msg, 10);
                if (result == 0)
                {
                    Byte[] temp = new Byte[msg.leng - 1];
                    System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                    directoryName = System.Text.Encoding.UTF8.GetString(temp);
                }
                else
                {
                    AllShareRemote.Win32.OutputDebugString("Fail to get UPLOAD_FOLDER. RESULT=" + result);
                }
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Sends the upload directory as UTF-8 plus one terminator byte. A nonzero exchange code is
        /// logged and not returned.
        /// </summary>
        public void send_DMS_MSG_CMD_SET_UPLOAD_DIR(String directoryName)
        {
            try
            {
                byte[] wFileList = System.Text.Encoding.UTF8.GetBytes(directoryName);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_SET_UPLOAD_DIR;
                msg.leng = wFileList.Length + 1;
                System.Buffer.BlockCopy(wFileList, 0, msg.data, 0, wFileList.Length);

                int result = this.WinDMSMsgSndRcv(msg, 10);
                if (result != 0)
                {
                    AllShareRemote.Win32.OutputDebugString("Fail to set UPLOAD FOLDER. RESULT=" + result);
                }
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Sends the SYNCDBUPD command with an empty payload and returns the exchange code, or
        /// ERROR_MME_EXCEPTION if building the message throws.
        /// </summary>
        public int send_DMS_MSG_CMD_BUILD_DB()
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_SYNCDBUPD;
                msg.leng = 0;

                int result = this.WinDMSMsgSndRcv(msg, 10);
                if (result != 0)
                {
                    AllShareRemote.Win32.OutputDebugString("RESULT=" + result);
                }
                return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
            }
        }
        
        /// <summary>
        /// Polls database build progress. On success both out values come from the reply; on
        /// failure or exception both are set to 0 and the code is returned.
        /// </summary>
        public int send_DMS_MSG_CMD_GET_BUILD_STATUS(out int isFinished, out int count)
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_BUILD_STATUS;
                msg.leng = 0;

                int result = this.WinDMSMsgSndRcv(msg, 10);
                if (result == 0)
                {
                    // If leng is 0 here, the negative array size throws, and the exception path
                    // sets both outputs to 0.
                    Byte[] temp = new Byte[msg.leng - 1];
					System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                    
                    // The payload holds two four-byte integers in host byte order: on a
                    // little-endian host, bytes 01 00 00 00 2C 01 00 00 give isFinished 1 and
                    // count 300.
                    isFinished =  BitConverter.ToInt32(msg.data, 0);
                    count = BitConverter.ToInt32(msg.data, 4);

                    return result;
                }
                else
                {
                    isFinished = 0;
                    count = 0;
                    AllShareRemote.Win32.OutputDebugString("RESULT=" + result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                isFinished = 0;
                count = 0;
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
            }
        }

        /// <summary>
        /// Asks the service to stop a running database update. The code is returned unchanged, and
        /// success is only logged.
        /// </summary>
        public int send_DMS_MSG_CMD_SET_FORCE_SYNC_STOP()
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_SET_FORCE_SYNC_STOP;
                msg.leng = 0;

                int result = this.WinDMSMsgSndRcv(msg, 10);
                if (result == 0)
                {
                    AllShareRemote.Win32.OutputDebugString("SUCCESS TO STOP UPDATING DB");
                }
                return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
                return (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
            }

        }

        /// <summary>
        /// Same reply handling as the server-name query, but the text is not unescaped, and udn
        /// keeps its previous value when an exception is thrown.
        /// </summary>
        public void send_DMS_MSG_CMD_GET_UDN(ref String udn)
        {
            try
            {
                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_UDN_GET;
                msg.leng = 0;

                this.WinDMSMsgSndRcv(msg, 10);

                Byte[] temp = new Byte[(msg.leng - 1)];
                System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                udn = System.Text.Encoding.UTF8.GetString(temp);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Registers the port on which this application receives notifications.
        /// </summary>
        public void send_DMS_MSG_CMD_BIND_APP_NOTIF_PORT(int port)
        {
            try
            {
                Byte[] bytePort = BitConverter.GetBytes(port);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_APP_NOTIF_PORT;
                msg.leng = 4;

                // The two low bytes are swapped and the two high bytes kept. On a little-endian
                // host, port 46001 (0xB3B1) gives B1 B3 00 00 and is sent as B3 B1 00 00, so the
                // 16-bit port value is in network byte order.
                msg.data[0] = bytePort[1];
                msg.data[1] = bytePort[0];
                msg.data[2] = bytePort[2];
                msg.data[3] = bytePort[3];

                this.WinDMSMsgSndRcv(msg, 10);
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
        }

        /// <summary>
        /// Resolves an object ID to a full path. FullPath stays empty unless the exchange succeeds;
        /// then it holds the reply text minus its terminator byte.
        /// </summary>
        public int send_DMS_MSG_CMD_GET_FULL_PATH(string objectID, ref string FullPath)
        {
            int result = 0;

            FullPath = string.Empty; 
            try
            {
                byte[] wObjectID = System.Text.Encoding.UTF8.GetBytes(objectID);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_FULLPATH;
                msg.leng = wObjectID.Length + 1;
                System.Buffer.BlockCopy(wObjectID, 0, msg.data, 0, wObjectID.Length);

                result = this.WinDMSMsgSndRcv(msg, 10);
                if (result != (int)ALLSHARE_RESULT.ERROR_MME_SUCCESS)
                {
                    AllShareRemote.Win32.OutputDebugString("Fail to set UPLOAD FOLDER. RESULT=" + result);
                    FullPath = "";
                }
                else
                {
                    Byte[] temp = new Byte[(msg.leng - 1)];
                    System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                    FullPath = System.Text.Encoding.UTF8.GetString(temp);
                }

                return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }

            // Reached only after an exception. The return value is then 0 if the exception came
            // before the exchange, or the exchange code if it came after.
            return result;
        }

        /// <summary>
        /// Same as send_DMS_MSG_CMD_GET_FULL_PATH, but the object is named by two integers instead
        /// of an ID string.
        /// </summary>
        public int send_DMS_MSG_CMD_GET_FULL_PATH_DCM(int iRid, int iMediaType, ref string FullPath)
        {
            int result = 0;

            FullPath = string.Empty;
            try
            {
                Byte[] wRid = BitConverter.GetBytes(iRid);
                Byte[] wMediaType = BitConverter.GetBytes(iMediaType);

                dms_msg_t msg = new dms_msg_t();
                msg.appt = upnp_app_t.UPNP_APP_UI;
                msg.cmmd = (int)DMS_MSG_CMD_SET.DMS_MSG_CMD_GET_FULLPATH_DCM;
                msg.leng = 8;
                // Bytes 0-3 carry iRid and bytes 4-7 carry iMediaType, both in host byte order
                // without the swap the notification port gets: on a little-endian host, iRid 5 is
                // 05 00 00 00.
                msg.data[0] = wRid[0];
                msg.data[1] = wRid[1];
                msg.data[2] = wRid[2];
                msg.data[3] = wRid[3];
                msg.data[4] = wMediaType[0];
                msg.data[5] = wMediaType[1];
                msg.data[6] = wMediaType[2];
                msg.data[7] = wMediaType[3];

                result = this.WinDMSMsgSndRcv(msg, 10);
                if (result != (int)ALLSHARE_RESULT.ERROR_MME_SUCCESS)
                {
                    AllShareRemote.Win32.OutputDebugString("Fail to set UPLOAD FOLDER. RESULT=" + result);
                    FullPath = "";
                }
                else
                {
                    Byte[] temp = new Byte[(msg.leng - 1)];
                    System.Buffer.BlockCopy(msg.data, 0, temp, 0, msg.leng - 1);
                    FullPath = System.Text.Encoding.UTF8.GetString(temp);
                }

                return result;
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Service port taken from the DMSPort registry value, read again on every access.
        /// </summary>
        public int UPNP_APP_SVC_PORT
        {
            get
            {
                try
                {
                    // A value below 6355 is raised to 6355, so 5000 gives 6355 and 7000 stays
                    // 7000. A missing key makes GetValue return null and the int cast throw, which
                    // the catch turns into 6355; a value that is not an integer ends the same way.
                    svcPort = (int)Microsoft.Win32.Registry.GetValue(RootKey, "DMSPort", 6355);
                    if (svcPort < 6355)
                    {
                        svcPort = 6355;
                    }

                    return svcPort;
                }
                catch
                {
                    return 6355;
                }
            }
        }

        /// <summary>
        /// Sends msg and overwrites it with the reply. Returns ERROR_MME_SUCCESS only when a reply
        /// came; on timeout or socket error it returns ERROR_MME_EXCEPTION and msg is left as sent.
        /// </summary>
        private int WinDMSMsgSndRcv(dms_msg_t msg, int sec)
        {
            int result = (int)ALLSHARE_RESULT.ERROR_MME_EXCEPTION;
            try
            {
                // Built on each call, so a changed DMSPort registry value takes effect on the next
                // exchange.
                IPEndPoint _local = new IPEndPoint(IPAddress.Loopback, UPNP_APP_SVC_PORT);

                // A fresh unbound socket for each exchange; the first SendTo binds it to an
                // OS-chosen port, and the reply is read on that port.
                Socket _sock2 = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // ReceiveTimeout is in milliseconds and sec in seconds, so sec = 10 waits 10 s per attempt.
                _sock2.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, sec * 1000);

                Byte[] buffer = msg.ToByte();

                // AdvSndRcvData receives into the same buffer it sends, so a reply cannot be
                // longer than the serialized request. FromByte then parses the whole buffer, so
                // bytes past the reply length are left over from the request.
                if (AdvSndRcvData(_sock2, buffer, _local) > 0)
                {
                    msg.FromByte(buffer);
                    result = (int)ALLSHARE_RESULT.ERROR_MME_SUCCESS;
                }

                _sock2.Close();

            }
            catch (System.Net.Sockets.SocketException ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
            catch (System.ArgumentNullException ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
            catch (System.NullReferenceException ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
            catch (Exception ex)
            {
                AllShareRemote.Win32.OutputDebugString(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Sends message and waits for one reply, with up to five attempts. timeout counts failed
        /// attempts from 0 and the loop stops after the fifth, so with a 10 s receive timeout the
        /// worst case is about 50 s. Returns the reply length, or 0 after all attempts fail.
        /// </summary>
        private int AdvSndRcvData(System.Net.Sockets.Socket s, Byte[] message, EndPoint rmtdevice)
        {
            int result = 0;
            int timeout = 0;

            do
            {
                try
                {
                    s.SendTo(message, message.Length, SocketFlags.None, rmtdevice);
                    // A receive timeout throws a SocketException whose code matches neither case
                    // below, so result stays 0 and the attempt counts as failed.
                    result = s.ReceiveFrom(message, ref remote);
                }
                catch (SocketException ex)
                {
                    // 10054 is the Winsock connection-reset code, which on UDP follows a send to a
                    // port nobody listens on; the attempt is retried.
                    if (ex.ErrorCode == 10054)
                    {
                        result = 0;
                        AllShareRemote.Win32.OutputDebugString("SocketException:10054");
                    }
                    else if (ex.ErrorCode == 10040)
                    {
                        // 10040 is the Winsock message-too-long code, raised when the reply
                        // exceeds the buffer; the attempt is retried with the same buffer.
                        size += 10;
                        result = 0;
                        AllShareRemote.Win32.OutputDebugString("SocketException:10040");
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and counted as a failed attempt.
                    AllShareRemote.Win32.OutputDebugString(ex.ToString());
                }

                if (result > 0)
                {
                    return result;
                }
                else
                {
                    timeout++;
                }
            }
            while (timeout <= 4);

            return 0;
        }

        /// <summary>
        /// Blocks until one datagram arrives on sock and parses it into notfMsg. Returns false only
        /// when the receive throws, which includes a datagram larger than DMS_NOTF_SIZE bytes.
        /// </summary>
        public static bool ReceiveNotify(Socket sock, dms_notf_t notfMsg)
        {
            IPEndPoint _sender = new IPEndPoint(IPAddress.Any, 0);
            EndPoint _remote = (EndPoint)_sender;
            Byte[] _temp = new Byte[(int)dms_notf_ex.DMS_NOTF_SIZE];

            try
            {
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

            return true;
        }
    }
}
