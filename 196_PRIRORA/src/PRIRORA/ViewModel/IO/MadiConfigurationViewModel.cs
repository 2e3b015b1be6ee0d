/*
 * Exposes one shared MADI configuration view model that holds every MADI buffer card as a child
 * and, for each matrix model, reports which cards apply. Usable cards are always a leading run of
 * MadiBufferCardViewModel.All.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO
{
	/// <summary>
	///     MADI configuration; the number of MADI cards available depends on the matrix model.
	/// </summary>
	public sealed class MadiConfigurationViewModel : BulkIoConfigurationViewModel
	{
		private static readonly SeverityTraceSource Log = new SeverityTraceSource("MadiConfigurationViewModel");
		/// <summary>
		/// Created during static initialization, and the private constructor means Instance is the
		/// only object.
		/// </summary>
		private static readonly MadiConfigurationViewModel instance = new MadiConfigurationViewModel();
		private MadiConfigurationViewModel()
			: base(true)
		{
			// All cards are attached whatever the model; GetAvailableCards only narrows which ones
			// apply.
			AddChildren(MadiBufferCardViewModel.All.Cast<UIFramework.ViewModel>());
			FinishInit();
		}
		public static MadiConfigurationViewModel Instance
		{
			get
			{
				return instance;
			}
		}
		public override string Classification
		{
			get
			{
				return @"MADI";
			}
		}
		/// <summary>
		/// Example: x48SyncPrime yields the first three cards, while an unlisted model logs a
		/// warning and yields none.
		/// </summary>
		protected override IEnumerable<MadiPortRangeViewModel> GetAvailableCards(Model model)
		{
			switch (model)
			{
				case Model.x64Sync:
					return MadiBufferCardViewModel.All.Take(1);
				case Model.x32Sync:
				case Model.x32SyncPrime:
				case Model.x32FullDanteVe:
					return MadiBufferCardViewModel.All.Take(2);
				case Model.x48Sync:
				case Model.x48SyncPrime:
					return MadiBufferCardViewModel.All.Take(3);
				case Model.xUfcXt:
					return MadiBufferCardViewModel.All;
				default:
					Log.TraceEvent(TraceEventType.Warning, 0, @"Unsupported model ""{0}""", model);
					return Enumerable.Empty<MadiPortRangeViewModel>();
			}
		}
		/// <summary>
		/// Only xUfcXt has grouped cards; any other model logs a warning and gets an empty set.
		/// </summary>
		protected override IEnumerable<GroupedMadiBufferCardViewModel> GetAvailableGroupedCards(Model model)
		{
			if (model == Model.xUfcXt)
				return MadiBufferCardViewModel.AllGrouped;
			Log.TraceEvent(TraceEventType.Warning, 0, @"Unsupported model ""{0}""", model);
			return Enumerable.Empty<GroupedMadiBufferCardViewModel>();
		}
	}
}
