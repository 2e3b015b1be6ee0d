namespace PRIRORA.FrontPanel.Shared.SwitchFollowing
{
    /// <summary>
    /// The switches that can follow one another on a path. The setup menu's follow page (151) uses the names as the
    /// press and follow function names of its following states.
    /// </summary>
    public enum FollowingSwitchType
    {
        Select,
        Soloing,
        PreListen,
        Talkback
    }
}
