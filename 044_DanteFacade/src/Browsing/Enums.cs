/*
 * Defines browse kinds as distinct single-bit values, and the SDP stream directions.
 */
namespace DanteFacade.Browsing
{
	public enum BrowseTypes : uint
	{
		Device = 1u,
		ConMonDevice = 4u,
		SafeModeDevice = 8u,
		SdpDescriptor = 128u,
	}

	public enum SdpStreamDirection : uint
	{
		Undefined = 0u,
		ReceiveOnly = 1u,
		SendAndReceive = 2u,
		SendOnly = 3u,
	}
}
