/*
 * Plain data holders for media renderer devices and the status values reported about them, each
 * tagged with a device UDN string. DMR values are fixed once constructed, because every setter is
 * private. The other classes and structs are mutable and copy their constructor arguments without
 * checks, so null or empty values pass through unchanged. PositionInfo formats its seconds for
 * display, and the two structs carry a Native.SMP_ERROR_CODE alongside the reported state or
 * command.
 */
using System.Text;
using System.Linq;
namespace AllShare.SMP
{
    public class DMR : IDMR
    {
        public string FriendlyName { get; private set; }
        public string DeviceUDN { get; private set; }
        public string IPAddress { get; private set; }
        public DeviceDescription Desciprtion { get; private set; }
        /// <summary>
        /// Starts all three strings as empty rather than null; Desciprtion stays null.
        /// </summary>
        public DMR()
        {
            FriendlyName = string.Empty;
            DeviceUDN = string.Empty;
            IPAddress = string.Empty;
        }
        /// <summary>
        /// Desciprtion is left null by this overload, so readers must null-check it.
        /// </summary>
        public DMR(string deviceUDN, string friendlyName, string ip)
        {
            DeviceUDN = deviceUDN;
            FriendlyName = friendlyName;
            IPAddress = ip;
        }


        public DMR(string deviceUDN, string friendlyName, string ip, DeviceDescription descript)
        {
            DeviceUDN = deviceUDN;
            FriendlyName = friendlyName;
            IPAddress = ip;
            Desciprtion = descript;
        }


        /// <summary>
        /// Returns only FriendlyName, so two renderers with the same name print identically and a
        /// null name yields null.
        /// </summary>
        public override string ToString()
        {
            return FriendlyName;
        }

    }

    public class PositionInfo
    {
        public int TotalDuration { get; set; }      // 전체 재생 시간 -> Secs.
        public int CurrentPosition { get; set; }    // 현재 재생 위치 -> Secs.
        public string UDN { get; set; }

        public PositionInfo(string udn, int total, int position)
        {
            this.UDN = udn;
            this.TotalDuration = total;
            this.CurrentPosition = position;
        }

        /// <summary>
        /// Builds two lines: for TotalDuration 300 and CurrentPosition 42 it gives "전체 : 300 Sec.",
        /// a newline from AppendLine, then "위치 : 42 Sec." with no trailing newline.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("전체 : ");
            builder.Append(TotalDuration.ToString());
            builder.Append(" Sec.");
            builder.AppendLine();
            builder.Append("위치 : ");
            builder.Append(CurrentPosition.ToString());
            builder.Append(" Sec.");
            return builder.ToString();
        }
    }

    public class ProtocolInfo
    {
        public string UDN { get; set; }
        public string TagValue { get; set; }

        public ProtocolInfo(string udn, string tag)
        {
            this.UDN = udn;
            this.TagValue = tag;
        }

        public override string ToString()
        {
            // Joins the two parts with " - ", so UDN "uuid-1" and tag "x" give "uuid-1 - x"; a
            // null part concatenates as an empty string.
            return UDN + " - " + TagValue;
        }
    }

    public class VolumeInfo
    {
        public string UDN { get; set; }
        public double Volume { get; set; }
        public VolumeInfo(string udn, double volume)
        {
            UDN = udn;
            Volume = volume;
        }
    }

    public class MuteInfo
    {
        public string UDN { get; set; }
        public MuteState State { get; set; }
        public MuteInfo(string udn, MuteState state)
        {
            UDN = udn;
            State = state;
        }
    }

    /// <summary>
    /// Because these are structs, TransportInfo and CommandResponseInfo are copied on assignment,
    /// so changing a field of a copy leaves the original unchanged; a default value has a null UDN
    /// and zeroed numbers.
    /// </summary>
    public struct TransportInfo
    {
        public string UDN;
        public PLAYBACK_STATE State;
        public int Status;
        public int CurrentSpeed;
        public Native.SMP_ERROR_CODE Error;

        public TransportInfo(string udn, PLAYBACK_STATE state, int status, int speed, Native.SMP_ERROR_CODE error)
        {
            UDN = udn;
            State = state;
            Status = status; 
            CurrentSpeed = speed;
            Error = error;
        }
    }

    public struct CommandResponseInfo
    {
        public string UDN;
        public RendererCommand Command;
        public Native.SMP_ERROR_CODE Error;
        public CommandResponseInfo(string udn, RendererCommand command, Native.SMP_ERROR_CODE error)
        {
            UDN = udn;
            Command = command;
            Error = error;
        }
    }


}
