using System.Windows.Forms;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Holds a single shared FrontPanelApp for the whole process; it is built when the type is
    /// first used, before DeleteImage runs, so no instance of Program is ever needed.
    /// </summary>
    class Program
    {
		public Program()
		{
		}

		/// <summary>
		/// Static readonly, so every call reaches the same helper and the field can't be swapped
		/// afterwards.
		/// </summary>
		private static readonly FrontPanelApp captionSet = new FrontPanelApp();

		static void Main(string[] args) => DeleteImage(args);

		/// <summary>
		/// The parameter shadows the static field of the same name, so the field must be qualified
		/// with Program to reach it.
		/// </summary>
		static private void DeleteImage(string[] captionSet)
		{
			// Hands the start-up arguments on unchanged; an empty or null array goes straight
			// through to Main.
			Program.captionSet.Main(captionSet);
		}
	}
}
