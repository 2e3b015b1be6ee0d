namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// The time units that the touch and mouse event translators convert between.
    /// </summary>
    public static class EventTranslator
    {
        public const long MillisecondsInSecond = 1000;
    }
}
