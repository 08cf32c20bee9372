/*
 * Collects the numeric constants of the DMS interface: library name and version, result and error
 * codes, command numbers, and the buffer sizes that dms_msg_t and dms_notf_t use to lay out their
 * byte arrays. Every member is const, so its value is built into any code that uses it, and
 * changing one means rebuilding that code.
 */
using System;
using System.Net.Sockets;

namespace AllShareDmsVD.API
{
    public class DMSAPI
    {
        #region void
        public const String WINDMS_LIB_NAME = "WiselinkPro Lib";

        /// <summary>
        /// The library name above is 15 characters, well within this 64-character room.
        /// </summary>
        public const int MAX_WINDMS_LIB_NAME_SIZE = 64;

        /// <summary>
        /// Together with the minor number this gives version 0.9.
        /// </summary>
        public const int WINDMS_LIB_MAJ_VER = 0;

        public const int WINDMS_LIB_MIN_VER = 9;

        public const int WINDMS_OK = 0;

        /// <summary>
        /// Library errors sit above this base. Codes 201–229 cover service, mailslot, thread, file,
        /// socket and receive failures, and 211–218 have no constant. Codes 300–320 cover
        /// shared-directory and database work.
        /// </summary>
        public const int WINDMS_ERR_BASE = 200;

        public const int WINDMS_ERR_CANNOT_OPEN_SCM = 201;

        public const int WINDMS_ERR_CANNOT_OPEN_WINDMS = 202;

        public const int WINDMS_ERR_CANNOT_CREATE_MAILSLOT = 203;

        public const int WINDMS_ERR_CANNOT_CREATE_THREAD = 204;

        public const int WINDMS_ERR_CANNOT_CREATE_FILE = 205;

        public const int WINDMS_ERR_CANNOT_WRITE_FILE = 206;

        public const int WINDMS_ERR_CANNOT_READ_FILE = 207;

        public const int WINDMS_ERR_PARAM = 208;

        public const int WINDMS_ERR_MALLOC = 209;

        public const int WINDMS_ERR_THREAD = 210;

        public const int WINDMS_ERR_ACL_DEV_PARAM = 219;

        public const int WINDMS_ERR_ACL_DEV_NOT_FOUND = 220;

        public const int WINDMS_ERR_BAD_APP_TYPE = 221;

        public const int WINDMS_ERR_WINSOCK_INIT = 222;

        public const int WINDMS_ERR_BIND = 223;

        public const int WINDMS_ERR_GETSOCKNAME = 224;

        public const int WINDMS_ERR_CANNOT_RUN_WINDMS = 225;

        public const int WINDMS_ERR_RCV_TIMEOUT = 226;

        public const int WINDMS_ERR_RCV_ERROR = 227;

        public const int WINDMS_ERR_CANNOT_FIND_SVC_PORT = 228;

        public const int WINDMS_ERR_CANNOT_BIND_APPPORTS_ONCE = 229;

        public const int WINDMS_ERR_GET_UPLOAD_DIR = 300;

        public const int WINDMS_ERR_SET_UPLOAD_DIR = 301;

        public const int WINDMS_ERR_GET_DIREC_LIST = 302;

        public const int WINDMS_ERR_ADD_DIR = 303;

        public const int WINDMS_ERR_CANCEL_DIR = 304;

        public const int WINDMS_ERR_BUILD_DB = 305;

        public const int WINDMS_ERR_CLEAR_DB = 306;

        public const int WINDMS_ERR_CREATE_DB = 307;

        public const int WINDMS_ERR_DOWNLOAD_NOTI = 310;

        public const int WINDMS_ERR_ADD_DIR_CHILD_OF_SHARED_DIR = 311;

        public const int WINDMS_ERR_ADD_DIR_PARENT_OF_SHARED_DIR = 312;

        public const int WINDMS_ERR_ADD_DIR_TOO_MANY_SHARED_DIR = 313;

        public const int WINDMS_ERR_ADD_DIR_ALREADY_SHARED_DIR = 314;

        public const int WINDMS_ERR_GET_BUILD_STATUS = 320;

        /// <summary>
        /// Payload size of dms_notf_t. With its 12 header bytes the whole notification is 88 bytes.
        /// </summary>
        public const int DMS_NOTF_DATA_SIZE = 76;

        /// <summary>
        /// 16896 = 256 × 66, room for 256 upnp_acl_entry_t records of 66 bytes each.
        /// </summary>
        public const int DMS_GET_ACL_LIST_MAX_SIZE = 16896;

        public const int DMS_MSG_NTF_ACL = 0;

        /// <summary>
        /// Fixed length of dms_msg_t.data. FromByte always copies this many bytes, and ToByte does
        /// too unless leng is 4.
        /// </summary>
        public const int DMS_MSG_DATA_MAX_SIZE = 16896;

        /// <summary>
        /// Command numbers run 0–6, 10–26 and 28; 7–9 and 27 have no constant here.
        /// </summary>
        public const int DMS_MSG_CMD_GET_CURR_DIR_LIST = 0;

        public const int DMS_MSG_CMD_ADD_DIR = 1;

        public const int DMS_MSG_CMD_CANCEL_DIR = 2;

        public const int DMS_MSG_CMD_BUILD_DB = 3;

        public const int DMS_MSG_CMD_GET_ACL_MODE = 4;

        public const int DMS_MSG_CMD_SET_ACL_MODE = 5;

        public const int DMS_MSG_CMD_GET_DEVICE_LIST = 6;

        public const int DMS_MSG_CMD_ACCP_DEV = 10;

        public const int DMS_MSG_CMD_DENY_DEV = 11;

        public const int DMS_MSG_CMD_REMV_DEV = 12;

        public const int DMS_MSG_CMD_GET_SERVER_NAME = 13;

        public const int DMS_MSG_CMD_SET_SERVER_NAME = 14;

        public const int DMS_MSG_CMD_GET_UPLOAD_DIR = 15;

        public const int DMS_MSG_CMD_SET_UPLOAD_DIR = 16;

        public const int DMS_MSG_CMD_GET_UDN = 17;

        public const int DMS_MSG_CMD_OBJ_DOWNLOAD = 18;

        public const int DMS_MSG_CMD_CHECK_SHARED_DIR = 19;

        public const int DMS_MSG_CMD_GET_LIB_NAME_AND_VER = 20;

        public const int DMS_MSG_CMD_BIND_APP_NOTIF_PORT = 21;

        public const int DMS_MSG_CMD_UNBIND_APP_NOTIF_PORT = 22;

        public const int DMS_MSG_CMD_GET_NUMOF_SHARED_FILES = 23;

        public const int DMS_MSG_CMD_GET_BUILD_STATUS = 24;

        public const int DMS_MSG_CMD_SET_FORCE_SYNC_STOP = 25;

        public const int DMS_MSG_CMD_GET_FULL_PATH = 26;

        public const int DMS_MSG_CMD_GET_FULL_PATH_DCM = 28;

        public const int DMS_IPC_OK = 0;

        /// <summary>
        /// The IPC codes 300–303 have the same values as WINDMS_ERR_GET_UPLOAD_DIR through
        /// WINDMS_ERR_ADD_DIR, so what a code means depends on which set the caller checks it
        /// against.
        /// </summary>
        public const int DMS_IPC_ERR_BASE = 300;

        public const int DMS_IPC_ERR_NOT_IMPL = 301;

        public const int DMS_IPC_ERR_NOT_SUPPORTING = 302;

        public const int DMS_IPC_ERR_MAX_ENTRY_NUM_REACHED = 303;

        public const int DMS_MAX_PATH_LENGTH = 256;

        public const int DMS_MAX_PDI_LENGTH = 16;

        public const int DMS_MAX_FOLDER_ID_LENGTH = 16;
        #endregion
    }
}
