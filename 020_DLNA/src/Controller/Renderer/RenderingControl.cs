namespace DLNA.Controller.Renderer
{
    /// <summary>
    /// The reasons a transport can stop; None is last so that adding a new reason before it keeps
    /// the existing values stable.
    /// </summary>
    public enum StopCauser
    {
        DMC_Stop = 0,
        DMR_UserStop,
        Error,
        InjectCommand,
        ContentsFinished,
        None
    }

    public enum Channels
    {
        Master = 0
    }

    public enum PresetName
    {
        FactoryDefaults = 0
    }
}
