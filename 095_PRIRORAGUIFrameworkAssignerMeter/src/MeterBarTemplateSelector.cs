/*
 * Returns the DAW meter template when the item is a bar info whose first meter entry is a DAW
 * meter and that template is set. Otherwise it returns the plain signal template, and falls back
 * to the base selector when neither applies.
 */
using System.Windows;
using System.Windows.Controls;

using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Meters;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public class MeterBarTemplateSelector : DataTemplateSelector
	{
		public DataTemplate SignalMeterTemplate { get; set; }

		public DataTemplate DawSignalMeterTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The Count check guards the index-0 access when a bar info has no entries.
			if (item is MeterFormatConverter.SingleMeterBarInfo meterBarInfo &&
				meterBarInfo.MeterEntries.Count > 0 &&
				meterBarInfo.MeterEntries[0].IsDawMeter() &&
				DawSignalMeterTemplate != null)
			{
				return DawSignalMeterTemplate;
			}

			if (SignalMeterTemplate != null)
			{
				return SignalMeterTemplate;
			}

			return base.SelectTemplate(item, container);
		}
	}
}
