/*
 * Gathers UPnP/DLNA limits and codes: ACL string lengths, message buffer sizes, SSDP and event
 * type numbers, return codes and thread stack sizes. It also holds enums naming the client
 * application kind and the internal task slots.
 */
using System;

namespace AllShareDmsVD.API
{
    public class Upnp
    {
        public const int MAX_CONCUR_NOTIF_PORT = 10;
        /** IP address length*/
        public const int UPNP_ACL_IP_ADDR_STR_LEN = 16;
        /** MAC address length */
        public const int UPNP_ACL_MAC_ADDR_STR_LEN = 18;
        /** DEVICE NAME length */
        public const int UPNP_ACL_DEV_NAME_STR_LEN = 31;
        /** UNKNOW DEVICE */
        public const string UPNP_ACL_UNKNOWN_DEV_STR = "unknown device";
        /* QUAVILOR device */
        public const string UPNP_ACL_QUAVILOR_DEV_STR = "Quavilor";

        /** dlna protocol information */
        public const String DLNACPVERSION = "1.50";
        /// <summary>
        /// Buffer sizes in bytes: 51200 for XML files, SOAP requests 20 × 1024 + 1024 = 21504, SOAP
        /// responses 204800, SSDP 3072 and GENA 20480.
        /// </summary>
        public const int MAX_XMLFILE_SIZE = (1024 * 50);
        public const int MAX_URL_LEN = 256;
        public const int MAX_UDN_LEN = 256;
        public const int MAX_FNAME_LEN = 64;
        public const int MAX_DEVICETYPE_LEN = 128;
        public const int MAXLINE = 1024;
        public const int NAME_SIZE = 128;
        public const int MAX_SSDP_NUM = 5;
        public const int SOAP_MSG_SIZE = (1024 * 20) + (1024 * 1);
        public const int SOAP_RESP_MSG_SIZE = (1024 * 200);
        public const int SSDP_MSG_SIZE = (1024 * 3);
        public const int GENA_MSG_SIZE = (1024 * 20);
        /// <summary>
        /// 1900 is the standard SSDP multicast port.
        /// </summary>
        public const int MULTICAST_PORT = 1900;
        public const int DLNA_PORT_BIND_TRY_MAX_NUM = 100;

        /// <summary>
        /// Kinds of SSDP message, numbered 0–3 and kept apart from the NOTIFY/M_SEARCH numbers
        /// below.
        /// </summary>
        public const int SSDP_ALIVE = 0;
        public const int SSDP_BYEBYE = 1;
        public const int SSDP_RESPONSE = 2;
        public const int SSDP_DISCOVER = 3;

        /** dlna error response */
        public const int ERROR_TYPE_400 = 1;
        /// <summary>
        /// These error types are ordinals 1–4, not the HTTP status in their names; 414 is 4.
        /// </summary>
        public const int ERROR_TYPE_412 = 2;
        public const int ERROR_TYPE_500 = 3;
        public const int ERROR_TYPE_414 = 4;

        /** dlna standard return code */
        public const int UPNP_E_SUCCESS = 0;
        /// <summary>
        /// UPNP_E_SUCCESS is 0 while UPNP_OK is 1, and UPNP_E_NOT_AVAILABLE and STERROR are both
        /// -1, so a -1 alone does not say which was meant.
        /// </summary>
        public const int UPNP_E_INVALID_URL = -108;
        public const int UPNP_E_INVALID_ACTION = -115;
        public const int UPNP_E_NOT_AVAILABLE = -1;
        public const int UPNP_OK = 1;
        public const int STERROR = -1;

        /// <summary>
        /// Request and event kinds are numbered in decades: 11–15 SSDP, 21 expiry, 31–37
        /// subscription and eventing, 41–42 control, 51 shutdown. No two groups share a value.
        /// </summary>
        public const int NOTIFY = 11;
        public const int M_SEARCH = 12;
        public const int MSEARCH_RESPONSE = 13;
        public const int MSEARCH_ERROR_RESPONSE = 14;
        public const int RESEARCHDEVICE = 15;

        public const int CD_EXPIRATION_TIMEOUT_TYPE = 21;

        public const int SUBSCRIBE_TYPE = 31;
        public const int UNSUBSCRIBE_TYPE = 32;
        public const int RENEW_TYPE = 33;
        public const int INITIAL_EVENT = 34;
        public const int SUBSC_TIMEOUT_TYPE = 35;
        public const int MODERATED_STATE_CHECK = 36;

        public const int CD_CONTROL_EVENT = 37;

        public const int CONTROL_QUERY = 41;
        public const int CONTROL_ACTION = 42;

        public const int CLOSE_DLNA_THREAD = 51;

        public const string DLNA_WINCE_APP_DIR = "\\Application Data";
        /// <summary>
        /// Thread stack sizes: 512 × 1024 = 524288 bytes and 128 × 1024 = 131072 bytes.
        /// </summary>
        public const int DLNA_PTHREAD_STACK_SIZE_WINXP = (512 * 1024);
        public const int DLNA_PTHREAD_STACK_SIZE_WINCE = (128 * 1024);

        /// define the pthread create operator defined linux
        // Defined if pthread attribute create detached defined, otherwise undefined
        public const int PTHREAD_CREATE_DETACHED = 0;
    }

    /// <summary>
    /// Client kind, written as the first 4-byte field of dms_msg_t.
    /// </summary>
    public enum upnp_app_t
    {
        UPNP_APP_UI = 0,
        UPNP_APP_SHELL_EXT
    };

    /// <summary>
    /// Task slots run 0–10. UPNP_TSK_MAX_NUM comes after the last one, so it equals 11, the count
    /// of slots before it.
    /// </summary>
    public enum upnp_tsk_consts
    {
        UPNP_TSK_CP = 0,
        UPNP_TSK_CP_ADDDEV_NTF,
        UPNP_TSK_CP_REMSEARCH,
        UPNP_TSK_CP_KEEPALIVE_CHECK,
        UPNP_TSK_CD,
        UPNP_TSK_CD_SEND_EVENTS,
        UPNP_TSK_CD_SSDP_NOTIFIES,
        UPNP_TSK_WEB_SERVER,
        UPNP_TSK_TIMER,
        UPNP_TSK_MT1900,
        UPNP_TSK_CHECK_IP,
        UPNP_TSK_MAX_NUM,
    };
}
