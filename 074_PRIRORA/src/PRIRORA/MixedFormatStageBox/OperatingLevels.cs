/*
 * Defines the allowed operating levels 15, 18, 20, 22 and 24, with 24 as the default, as an
 * integer-set attribute and as a plain static class.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.MixedFormatStageBox
{
	namespace Annotations
	{
		public sealed class OperatingLevelsAttribute : IntegerSetAttribute
		{
			#region Constructor

			public OperatingLevelsAttribute() : base( s_levels ) { }

			#endregion Constructor

			#region Data

			private static readonly int[] s_levels = { 15, 18, 20, 22, 24 };
			/// <summary>
			/// Returns a copy, so callers cannot alter the shared array the attribute is built
			/// from.
			/// </summary>
			public static int[] Levels => (int[]) s_levels.Clone();

			#endregion Data

			#region IntegerSetAttribute Overrides

			public override int? DefaultInt
			{
				get { return 24; }
			}

			#endregion IntegerSetAttribute Overrides
		}
	}

    public static class OperatingLevels
    {
        public static int DefaultValue = 24;

        public static int[] Values => (int[])Levels.Clone();

        private static readonly int[] Levels = new[] {15,18,20,22,24};
    }
}
