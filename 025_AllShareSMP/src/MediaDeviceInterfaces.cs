namespace AllShare.SMP
{
    /// <summary>
    /// Media renderer device
    /// </summary>
    public interface IDMR
    {
        string DeviceUDN { get; }
        string FriendlyName { get; }
        string IPAddress { get; }
        DeviceDescription Desciprtion { get; }
    }

    /// <summary>
    /// Media server device
    /// </summary>
    public interface IDMS
    {
        string DeviceUDN { get; }
        string FriendlyName { get; }
        string IPAddress { get; }
        DeviceDescription Desciprtion { get; }
    }
}
