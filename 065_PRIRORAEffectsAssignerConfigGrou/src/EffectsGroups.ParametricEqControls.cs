/*
 * Builds the assigner control group for a parametric EQ rack effect from a caption, a control path
 * prefix, the rack type and a location. The root group gets two nested subgroups: the filter
 * picker switches, and the selected band's frequency, gain and Q selectors. It then gets high-pass
 * and low-pass filter controls, one set of controls for each remaining EQ band, and finally FFT
 * overlay controls. Every control name is the path prefix, a dot and a fixed suffix.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
		private ControlGroup FreeQueue(string captionSet, string urlInitialized, EffectsRackType generatorID, AssignerControlLocation rootManager)
		{
		ControlGroup returnValue = new ControlGroup(GetControlGroupId(captionSet, 0), rootManager);

		// The trailing dot separates the prefix from each suffix, so a prefix "Eq1" gives names
		// such as "Eq1.HPFIn".
		string urlPath = urlInitialized + ".";

		// This band count includes the high-pass and low-pass filters, which get their own fixed
		// controls below.
		int numBands = GetParametricEQNumBands(generatorID);

		// The subgroup id strings wrap the caption in "Fx" and a role suffix, so they differ from
		// the root group's plain caption.
		ControlGroup filterPicker = new ControlGroup(GetControlGroupId("Fx" + captionSet + "FilterPicker", 0), rootManager);
		returnValue.AddControlGroup(filterPicker);
		filterPicker.AddControl(urlPath + "FilterButtonLabel");
		filterPicker.AddControl(urlPath + "FilterButtonSwitch1");
		filterPicker.AddControl(urlPath + "FilterButtonSwitch2");
		filterPicker.AddControl(urlPath + "FilterButtonSwitch3");

		ControlGroup bandParams = new ControlGroup(GetControlGroupId("Fx" + captionSet + "BandParams", 0), rootManager);
		returnValue.AddControlGroup(bandParams);
		bandParams.AddControl(urlPath + "EQFreqLabel");
		bandParams.AddControl(urlPath + "SelectFreq");
		bandParams.AddControl(urlPath + "SelectGain");
		bandParams.AddControl(urlPath + "EQGainLabel");
		bandParams.AddControl(urlPath + "SelectQ");
		bandParams.AddControl(urlPath + "EQQLabel");

		returnValue.AddControl(urlPath + "EQInLed");
		returnValue.AddControl(urlPath + "FilterInLed");

		returnValue.AddControl(urlPath + "DisplayHPFGraph");
		returnValue.AddControl(urlPath + "HPFSelect");
		returnValue.AddControl(urlPath + "HPFFrequency");
		returnValue.AddControl(urlPath + "HPFIn");

		returnValue.AddControl(urlPath + "DisplayLPFGraph");
		returnValue.AddControl(urlPath + "LPFSelect");
		returnValue.AddControl(urlPath + "LPFFrequency");
		returnValue.AddControl(urlPath + "LPFIn");

		// With numBands 6 the loop covers bands 1 to 4. With 2 or fewer it adds no band controls.
		for (int bandNum = 1; bandNum <= (numBands - 2); bandNum++) // Don't include HPF and LPF as bands
		{
			returnValue.AddControl(urlPath + "DisplayBand" + bandNum.ToString() + "Graph");
			returnValue.AddControl(urlPath + "BandSelect" + bandNum.ToString());

			// Frequency, gain and Q reuse one name per kind and pass the band number as an extra
			// argument. The graph, select and in controls carry the number in their names instead.
			returnValue.AddControl(urlPath + "BandFrequency", null, null, bandNum);
			returnValue.AddControl(urlPath + "BandGain", null, null, bandNum);
			returnValue.AddControl(urlPath + "BandQ", null, null, bandNum);

			returnValue.AddControl(urlPath + "BandIn" + bandNum.ToString());
		}
		// The FFT overlay controls go directly on the root group, after all the band controls.
		returnValue.AddControl(urlPath + "FFTOverlaySelect");
		returnValue.AddControl(urlPath + "FFTOverlayFeedPointPre");
		returnValue.AddControl(urlPath + "FFTOverlayFeedPointPost");

		returnValue.AddControl(urlPath + "FFTOverlayOffset");
		returnValue.AddControl(urlPath + "SelectFFTOverlayOffset");

		returnValue.AddControl(urlPath + "FFTOverlayMeterGraph");
		returnValue.AddControl(urlPath + "FFTOverlaySlotFreqs");

		returnValue.AddControl(urlPath + "FFTOverlaySpeedSlow");
		returnValue.AddControl(urlPath + "FFTOverlaySpeedFast");

		returnValue.AddControl(urlPath + "FFTOverlayId");
		returnValue.AddControl(urlPath + "FFTOverlayEnableCtrl");
		returnValue.AddControl(urlPath + "FFTOverlayFollowSelectedCtrl");

		return returnValue;
		}

	}
}
