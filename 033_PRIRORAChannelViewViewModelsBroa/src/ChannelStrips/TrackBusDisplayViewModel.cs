/*
 * Track bus display that adds nothing to the base bus display.
 */
namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class TrackBusDisplayViewModel : BusDisplayViewModel
	{
		public TrackBusDisplayViewModel (int index) : base(index)
		{
		}
	}
}
