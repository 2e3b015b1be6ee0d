/*
 * Holds byte constants and nothing else; const members are static in C#, so callers read them
 * through the type name and the empty constructor adds nothing they depend on.
 */
namespace USBTiles.Broadcast
{
    class ConditionProviderAssistantService
    {
        /// <summary>
        /// The only value given as a number rather than a character; it is 31, just below the
        /// printable ASCII range, which starts at 32.
        /// </summary>
        public const byte captionSet = 31;
        /// <summary>
        /// Each character literal below is cast to its ASCII code, so '.' gives 46 and '/' gives
        /// 47.
        /// </summary>
        public const byte urlInitialized = (byte)'.';
        public const byte generatorID = (byte)'/';
        public const byte rootManager = (byte)'0';
        public const byte versionCache = (byte)'1';
        public const byte previousLog = (byte)'2';
        public const byte generatorCollection = (byte)'5';
        public const byte optionsDisposed = (byte)'6';
        public const byte namesToken = (byte)'?';
        public const byte rootNode = (byte)'@';
        public const byte rootLock = (byte)'A';

        public const byte queryID = (byte)'E';
        public const byte sessionToken = (byte)'F';
        public const byte versionCollection = (byte)'I';
        public const byte categorySet = (byte)'J';
        public const byte managerInitialized = (byte)'L';
        public const byte firstName = (byte)'M';
        public const byte nextMessage = (byte)'O';
        public const byte addressToken = (byte)'P';
        public const byte generatorHeader = (byte)'Q';
        public const byte optionsEnabled = (byte)'R';
        public const byte currentLock = (byte)'S';
        public const byte nameCount = (byte)'V';
        public const byte fontHandle = (byte)'W';
        public const byte lastCancel = (byte)'X';
        public const byte captionInstance = (byte)'Y';

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionProviderAssistantService" /> class.
        /// </summary>
        public ConditionProviderAssistantService()
        {
        }
    }
}
