/*
 * Declares enums with explicit numeric values for access policies, device capabilities, result
 * codes and per-channel receive statuses, so each casts to and from a plain integer. It also has a
 * helper that turns the Stopwatch timestamp into milliseconds.
 */
using System.Runtime.InteropServices;

namespace DanteFacade
{
	/// <summary>
	/// Undefined is zero, so it is the value a default-initialised field of this type holds.
	/// </summary>
	public enum DanteAccessPolicy : int
	{
		Undefined = 0,
		NoAccess = 1,
		ReadOnly = 2,
		ReadWrite = 3,
	}

	/// <summary>
	/// The values run without gaps from 0 to 26, one per capability.
	/// </summary>
	public enum DanteCapability : int
	{
		Name = 0,
		InterfaceRedundancy = 1,
		SwitchVLAN = 2,
		PreferredMasterClock = 3,
		ExternalWordClock = 4,
		SampleRatePullUp = 5,
		SampleRate = 6,
		Encoding = 7,
		DeviceLatency = 8,
		HARemoteBridgeMode = 9,
		InterfaceIPv4Addresses = 10,
		TxChannelLabels = 11,
		TxFlow = 12,
		RxChannelNames = 13,
		RxChannelSubscriptions = 14,
		Aes67Interoperability = 15,
		DeviceUpgrade = 16,
		ClockUnicastDelayRequests = 17,
		ClearConfig = 18,
		InterfaceClearErrorCounter = 19,
		PdkBaseboardConfig = 20,
		InterfaceLinkLocal = 21,
		IgmpVersion = 22,
		SerialPortConfig = 23,
		AudioRxErrorThreshold = 24,
		GpioConfig = 25,
		Reboot = 26,
	}

	/// <summary>
	/// The codes fall into bands. 0 is success, 1 to 48 are general errors, and AUD_NUM_ERRORS
	/// equals the count of codes 0 to 48. 50 and 51 are cancellations, and the AUD_DR_ codes start
	/// at 256.
	/// </summary>
	public enum Result : int
	{
		AUD_SUCCESS = 0,
		AUD_ERR_DONE = 1,
		AUD_ERR_SYSTEM = 2,
		AUD_ERR_INVALIDPARAMETER = 3,
		AUD_ERR_INVALIDDATA = 4,
		AUD_ERR_INVALIDSTATE = 5,
		AUD_ERR_NOMEMORY = 6,
		AUD_ERR_INTERRUPTED = 7,
		AUD_ERR_TRUNCATED = 8,
		AUD_ERR_NOTSUPPORTED = 9,
		AUD_ERR_TIMEDOUT = 10,
		AUD_ERR_NOTFOUND = 11,
		AUD_ERR_DNSSDFAIL = 12,
		AUD_ERR_RANGE = 13,
		AUD_ERR_POLICY = 14,
		AUD_ERR_VERSION = 15,
		AUD_ERR_ACCES = 16,
		AUD_ERR_ADDRINUSE = 17,
		AUD_ERR_ADDRNOTAVAIL = 18,
		AUD_ERR_AFNOSUPPORT = 19,
		AUD_ERR_ALREADY = 20,
		AUD_ERR_BADF = 21,
		AUD_ERR_CONNABORTED = 22,
		AUD_ERR_CONNREFUSED = 23,
		AUD_ERR_CONNRESET = 24,
		AUD_ERR_DESTADDRREQ = 25,
		AUD_ERR_FAULT = 26,
		AUD_ERR_HOSTUNREACH = 27,
		AUD_ERR_INPROGRESS = 28,
		AUD_ERR_ISCONN = 29,
		AUD_ERR_MFILE = 30,
		AUD_ERR_MSGSIZE = 31,
		AUD_ERR_NETDOWN = 32,
		AUD_ERR_NETRESET = 33,
		AUD_ERR_NETUNREACH = 34,
		AUD_ERR_NOBUFS = 35,
		AUD_ERR_NODATA = 36,
		AUD_ERR_NODEV = 37,
		AUD_ERR_NOPROTOOPT = 38,
		AUD_ERR_NORECOVERY = 39,
		AUD_ERR_NOTCONN = 40,
		AUD_ERR_NOTINITIALISED = 41,
		AUD_ERR_NOTSOCK = 42,
		AUD_ERR_PROTONOSUPPORT = 43,
		AUD_ERR_PROTOTYPE = 44,
		AUD_ERR_SHUTDOWN = 45,
		AUD_ERR_SOCKTNOSUPPORT = 46,
		AUD_ERR_TRYAGAIN = 47,
		AUD_ERR_NOTRUNNING = 48,
		AUD_NUM_ERRORS = 49,
		PRIRORA_ERR_CANCELLED = 50,
		PRIRORA_ERR_CANCELLED_TIMEDOUT = 51,
		/// <summary>
		/// These start at 256, above every lower code, and leave gaps at 258 to 319 and 321 to 335.
		/// </summary>
		AUD_DR_ERR_INVALID_HANDLE = 256,
		AUD_DR_ERR_NO_MORE_HANDLES = 257,
		AUD_DR_ERR_CAPABILITIES_CHANGED = 320,
		AUD_DR_ERR_OWN_CANONICAL_NAME = 336,
		AUD_DR_ERR_OTHER_CANONICAL_NAME = 337,
		AUD_DR_ERR_LABEL_EXISTS = 338,
		AUD_DR_ERR_LABEL_DOESNT_EXIST = 339,
		/// <summary>
		/// What is asked for is there already, so the request needs no retry.
		/// </summary>
		AlreadyExists = AUD_ERR_ALREADY,
	}

	/// <summary>
	/// It is byte-backed, so each value must fit in 0 to 255, and SystemFail takes the top value.
	/// Inside DanteFacade.ConMon, the plain name RxStatus resolves to that namespace's int-backed
	/// enum, not this one.
	/// </summary>
	public enum RxStatus : byte
	{
		None = 0,
		Unresolved = 1,
		Resolved = 2,
		ResolveFail = 3,
		SubscribeSelf = 4,
		ResolvedNone = 5,
		Idle = 7,
		InProgress = 8,
		Dynamic = 9,
		Static = 10,
		Manual = 14,
		NoConnection = 15,
		ChannelFormat = 16,
		BundleFormat = 17,
		NoRx = 18,
		RxFail = 19,
		NoTx = 20,
		TxFail = 21,
		QosFailRx = 22,
		QosFailTx = 23,
		TxRejectedAddr = 24,
		InvalidMsg = 25,
		ChannelLatency = 26,
		ClockDomain = 27,
		Unsupported = 28,
		RxLinkDown = 29,
		TxLinkDown = 30,
		DynamicProtocol = 31,
		InvalidChannel = 32,
		TxSchedulerFailure = 33,
		/// <summary>
		/// Template and mode mismatches start at 64 and access-control states at 96, which leaves
		/// gaps after 33 and after 70.
		/// </summary>
		TemplateMismatchDevice = 64,
		TemplateMismatchFormat = 65,
		TemplateMissingChannel = 66,
		MismatchConfig = 67,
		TemplateFull = 68,
		RxUnsupportedSubMode = 69,
		TxUnsupportedSubMode = 70,
		TxAccessControlDenied = 96,
		TxAccessControlPending = 97,
		SystemFail = 255,
	}

	/// <summary>
	/// GetTickCount64 gives milliseconds since system start as a 64-bit count, so it does not wrap
	/// after about 49.7 days as the 32-bit count does. It reads the system's monotonic clock, which
	/// kernel32's GetTickCount64 also counts from, so it runs where kernel32 is not there.
	/// </summary>
	internal struct Win32
	{
		/// <summary>
		/// This divides by ticks per millisecond. With a Frequency of 10,000,000 the divisor is
		/// 10,000, so a timestamp of 50,000,000 gives 5,000 ms, and integer division drops any
		/// fraction.
		/// </summary>
		public static ulong GetTickCount64()
		{
			return (ulong)(System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000));
		}
	}
}
