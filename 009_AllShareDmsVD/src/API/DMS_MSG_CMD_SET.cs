namespace AllShareDmsVD.API
{
    /// <summary>
    /// The command codes the client sends, under the names it uses; the values are the server's
    /// DMSAPI.DMS_MSG_CMD_* codes.
    /// </summary>
    public enum DMS_MSG_CMD_SET
    {
        DMS_MSG_CMD_GET_CURR_DIR_LIST = DMSAPI.DMS_MSG_CMD_GET_CURR_DIR_LIST,
        DMS_MSG_CMD_ADD_DIR = DMSAPI.DMS_MSG_CMD_ADD_DIR,
        DMS_MSG_CMD_CANCEL_DIR = DMSAPI.DMS_MSG_CMD_CANCEL_DIR,
        DMS_MSG_CMD_SYNCDBUPD = DMSAPI.DMS_MSG_CMD_BUILD_DB,
        DMS_MSG_CMD_GET_DEVICE_LIST = DMSAPI.DMS_MSG_CMD_GET_DEVICE_LIST,
        DMS_MSG_CMD_ACCEPT_CP = DMSAPI.DMS_MSG_CMD_ACCP_DEV,
        DMS_MSG_CMD_DENY_CP = DMSAPI.DMS_MSG_CMD_DENY_DEV,
        DMS_MSG_CMD_REMOVE_CP = DMSAPI.DMS_MSG_CMD_REMV_DEV,
        DMS_MSG_CMD_GET_SERVER_NAME = DMSAPI.DMS_MSG_CMD_GET_SERVER_NAME,
        DMS_MSG_CMD_SET_SERVER_NAME = DMSAPI.DMS_MSG_CMD_SET_SERVER_NAME,
        DMS_MSG_CMD_GET_UPLOAD_DIR = DMSAPI.DMS_MSG_CMD_GET_UPLOAD_DIR,
        DMS_MSG_CMD_SET_UPLOAD_DIR = DMSAPI.DMS_MSG_CMD_SET_UPLOAD_DIR,
        DMS_MSG_CMD_UDN_GET = DMSAPI.DMS_MSG_CMD_GET_UDN,
        DMS_MSG_CMD_APP_NOTIF_PORT = DMSAPI.DMS_MSG_CMD_BIND_APP_NOTIF_PORT,
        DMS_MSG_CMD_GET_BUILD_STATUS = DMSAPI.DMS_MSG_CMD_GET_BUILD_STATUS,
        DMS_MSG_CMD_SET_FORCE_SYNC_STOP = DMSAPI.DMS_MSG_CMD_SET_FORCE_SYNC_STOP,
        DMS_MSG_CMD_GET_FULLPATH = DMSAPI.DMS_MSG_CMD_GET_FULL_PATH,
        DMS_MSG_CMD_GET_FULLPATH_DCM = DMSAPI.DMS_MSG_CMD_GET_FULL_PATH_DCM
    }

    /// <summary>
    /// Result of a client call: success is the server's DMS_IPC_OK; a call that threw gives the
    /// exception code.
    /// </summary>
    public enum ALLSHARE_RESULT
    {
        ERROR_MME_SUCCESS = DMSAPI.DMS_IPC_OK,
        ERROR_MME_EXCEPTION = -1
    }

    /// <summary>
    /// The size of one received notification frame.
    /// </summary>
    public enum dms_notf_ex
    {
        DMS_NOTF_SIZE = dms_notf_t.dms_notf_t_size
    }
}
