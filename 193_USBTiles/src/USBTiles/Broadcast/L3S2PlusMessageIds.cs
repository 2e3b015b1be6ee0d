namespace USBTiles.Broadcast
{
	/// <summary>
	/// Numeric message IDs (for messages targeting L3-S2plus devices).
	/// </summary>
	internal class L3S2PlusMessageIds
	{
		/// <summary>
		/// The "erase file(s)" confirmation.
		/// </summary>
		public const byte valuesDisposed = 0x1F;

		/// <summary>
		/// The "restore default configuration" request.
		/// </summary>
		public const byte currentPath = 0x2E;

		/// <summary>
		/// The "restart device after specifying vertical refresh rate" command.
		/// </summary>
		public const byte currentWindow = 0x2F;


		/// <summary>
		/// The "enable (or disable) OSD" request.
		/// </summary>
		public const byte parentNames = 0x30;

		/// <summary>
		/// The "listen to port" request.
		/// </summary>
		public const byte versionSet = 0x31;

		/// <summary>
		/// The "send responses to port" request.
		/// </summary>
		public const byte wrapperToken = 0x32;


		/// <summary>
		/// The L3 "graphics mode activated" response.
		/// </summary>
		public const byte rootWindow = 0x35;

		/// <summary>
		/// The "Initialze Bitmap" Command
		/// </summary>
		public const byte outputToken = 0x36;


		/// <summary>
		/// The LUT update command.
		/// </summary>
		public const byte queryEnabled = 0x3F;

		/// <summary>
		/// The "update shared pixel" command.
		/// </summary>
		public const byte dataInstance = 0x40;

		/// <summary>
		/// The "fast update shared pixel" command.
		/// </summary>
		public const byte cancelHeader = 0x41;


		/// <summary>
		/// The "List all files on file system" request.
		/// </summary>
		public const byte nameCount = 0x45;

		/// <summary>
		/// The "download a file" request.
		/// </summary>
		public const byte nodeCollection = 0x46;


		/// <summary>
		/// The "PlayAndCount" command (static use only).
		/// </summary>
		public const byte firstMessage = 0x49;

		/// <summary>
		/// The "DrawString" command.
		/// </summary>
		public const byte rootFont = 0x4A;


		/// <summary>
		/// The "EnableBurnIn" command.
		/// </summary>
		public const byte firstManager = 0x4C;

		/// <summary>
		/// The Start Address Map Command
		/// </summary>
		public const byte addressMap = 0x4D;

		/// <summary>
		/// The "DisableBurnIn" command.
		/// </summary>
		public const byte nextMessage = 0x4F;

		/// <summary>
		/// The "Send" command.
		/// </summary>
		public const byte nameHeader = 0x50;

		/// <summary>
		/// The "DrawLine" command.
		/// </summary>
		public const byte userDataID = 0x51;

		/// <summary>
		/// The "DrawRectangle" command.
		/// </summary>
		public const byte optionsID = 0x52;

		/// <summary>
		/// The "FillRectangle" command.
		/// </summary>
		public const byte firstFilter = 0x53;


		/// <summary>
		/// The "Draw Source Bitmpap" command.
		/// </summary>
		public const byte idCache = 0x56;

		/// <summary>
		/// The "Set Fill Color" Command
		/// </summary>
		public const byte previousCategory = 0x57;

		/// <summary>
		/// The "Set Pen Color" Command
		/// </summary>
		public const byte timerPosition = 0x58;

		/// <summary>
		/// The "Disable Clearing Screen after Draw" Command
		/// </summary>
		public const byte messageEnabled = 0x59;
	}
}
