namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// The meter colour break points, as indexes into the settings' MeterBreakPoints list: the warning (upper)
    /// point is MeterBreakPoint1, the caution (lower) point MeterBreakPoint2.
    /// </summary>
    public enum BreakPointType
    {
        Warning = 0,
        Caution = 1
    }
}
