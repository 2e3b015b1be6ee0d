/*
 * Empty MADI format view model that adds nothing to its base.
 */
namespace PRIRORA.ViewModel.IO
{
	public class MadiFormatViewModel : PRIRORA.UIFramework.ViewModel
	{
		public MadiFormatViewModel() {
		}
	}
}
