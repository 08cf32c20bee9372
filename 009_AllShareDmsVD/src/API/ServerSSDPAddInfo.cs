/*
 * Reason codes for SSDP announcements, grouped by tens: byebye 0–2, alive 10–12, power-state
 * byebye 20, M-SEARCH index 30.
 */
using System.Net.Sockets;

namespace AllShareDmsVD.API
{
    public enum ServerSSDPAddInfo {
        ADDINFO_BYEBYE_NORMAL = 0,
        ADDINFO_BYEBYE_PVR_ACTIVATED,
        ADDINFO_BYEBYE_DCM_DB_REBUILD,
        ADDINFO_ALIVE_NORMAL = 10,
        ADDINFO_ALIVE_PERMIT_IP,
        ADDINFO_ALIVE_DENIED_IP,
        ADDINFO_ALIVE_BYEBYE_POWERSTATE = 20,
        ADDINFO_MSEARCH_HANDLE_IDX = 30
    };
}
