using System.Drawing;

using PRIRORA.DeviceManagement;
using PRIRORA.USBTiles;
using PRIRORA.UtilsLib.Ranges;


namespace USBTiles.Broadcast
{
	/// <summary>
	/// Displays progress of some activity as a percentage.
	/// </summary>
	internal class ToolboxOptionsRegistryStream : TileBitmapDisplay
	{
		private const int windowID = 96;
		private const int valuesPosition = 64;
		private const int syncObjectPosition = 255;
		private const int uriPosition = 200;

		private readonly Pen lockAvailable = new Pen(Brushes.Black, 5);

		/// <summary>
		/// Starts at 200 (78%) rather than 0, matching what DeployForm resets to.
		/// </summary>
		private int idHandle = uriPosition;


		/// <summary>
		/// Constructor.
		/// </summary>
		public ToolboxOptionsRegistryStream(VectorScopeRegistryStream valuesDisposed, int currentPath)
			: base(valuesDisposed, currentPath, windowID, valuesPosition)
		{
			valuesDisposed.AttachImageAndSplitFunction((byte)currentPath);
		}

		/// <summary>
		/// Returns the current progress.
		/// </summary>
		public int GenerateTreeNode()
		{
			return idHandle;
		}

		/// <summary>
		/// Sets progress to _progress + increment.
		/// </summary>
		public void ExtractDialog(int valuesDisposed)
		{
			// A large increment can overflow int before the clamp, wrapping to a negative value
			// that then clamps to 1.
			HideVector(idHandle + valuesDisposed);
		}

		/// <summary>
		/// Resets progress to its initial value.
		/// </summary>
		public void DeployForm()
		{
			HideVector(uriPosition);
		}

		/// <summary>
		/// Sets progress to the given value (maximum value is 255).
		/// </summary>
		public void HideVector(int valuesDisposed)
		{
			idHandle = valuesDisposed;
			// Clamps to 1..255, so zero or a negative value becomes 1 and anything above 255
			// becomes 255; the display never reaches 0%.
			idHandle = RangeLimitHelper.RangeLimit(idHandle, 1, syncObjectPosition);
		}


		/// <summary>
		/// Draws the current progress as a percentage, optionally with a border.
		/// </summary>
		public void FormatSolution(bool valuesDisposed)
		{
			var bitmap = new TileBitmap(windowID, valuesPosition);

			// Integer division truncates toward zero: 200 gives 78%, 1 gives 0%, 255 gives 100%.
			var currentPath = string.Format("{0}%", idHandle * 100 / syncObjectPosition);

			bitmap.ClearScreen();
			bitmap.DrawString(currentPath, true, TileBitmapDisplayFonts.FontList.System3x5);

			if (valuesDisposed)
			{
				// The rectangle spans 2..93 by 2..61, inside the 96 by 64 bitmap.
				bitmap.DrawRectangle(lockAvailable, 2, 2, 91, 59);
			}

			Send(bitmap);
		}


		//free allocated resources
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// The pen is managed, so it is released only on explicit disposal.
				if (canDisposeManagedResources)
				{
					lockAvailable.Dispose();
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
