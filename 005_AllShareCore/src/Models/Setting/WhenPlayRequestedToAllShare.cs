namespace AllShareCore.Models.Setting
{
    /// <summary>What the built-in player does when another device asks it to play.</summary>
    public enum WhenPlayRequestedToAllShare
    {
        PlayAlways,
        AskMe,
        NeverPlay
    }
}
