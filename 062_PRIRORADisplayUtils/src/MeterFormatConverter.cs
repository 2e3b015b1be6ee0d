/*
 * Turns the meter sources in a prepare event into bars for a meter display, each bar holding a
 * label and the meter entries it shows. ProcessPrepareData checks the event type. It then gives
 * one bar per source, or it hands the sources to CreateDisplayListWithAutomaticFormatting when
 * they outnumber the bars or the largest layout is requested. That method picks a mono, stereo,
 * four-bar or six-bar layout from the bar limit. Sources with a positive ZPos can be routed to a
 * separate secondary list with its own limit. Both outputs come back as non-null lists, possibly
 * empty.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class MeterFormatConverter
    {
        #region Public methods
        /// <summary>
        /// secondaryDisplayBars gets bars only when sources outnumber maxDisplayBars (or
        /// useLargestPossibleFormat is set) and maxSecondaryDisplayBars is above zero. Example: 8
        /// sources with maxDisplayBars 6 and maxSecondaryDisplayBars 0 go straight to automatic
        /// formatting and come back as six surround bars.
        /// </summary>
        public static void ProcessPrepareData(NetworkTypes.PrepareEventArgs prepareEventArgs, int maxDisplayBars, int maxSecondaryDisplayBars,
            out List<SingleMeterBarInfo> displayBars, out List<SingleMeterBarInfo> secondaryDisplayBars, bool useLargestPossibleFormat = false)
        {
            // Null marks an output as not produced; the checks at the end turn it into an empty
            // list, which also covers the invalid-type path.
            displayBars = secondaryDisplayBars = null;

            var meterPrepareEventArgs = prepareEventArgs as NetworkTypes.MeterPrepareEventArgs;
            if (meterPrepareEventArgs == null)
            {
                // @note: This should not happen.
                PriroraAssert.Assert(false, "MeterFormatConverter.ProcessPrepareData given invalid prepare data of type " + prepareEventArgs.GetType());
                // @note: The rest of the method execution will create blank display bar sets to avoid null reference exceptions later.
            }
            else
            {
                var sourceInfoList = meterPrepareEventArgs.SourceInfoList;
 
                // With enough bars and no forced largest format, every source gets its own bar and
                // the Z split is skipped, so the secondary output stays empty even when
                // maxSecondaryDisplayBars is positive.
                if (sourceInfoList.Count <= maxDisplayBars && !useLargestPossibleFormat)
                {
                    displayBars = CreateInSourceOrder(sourceInfoList);
                }
                else if (maxSecondaryDisplayBars > 0)
                {
                    // Split source list into two according to the Z-position - this will be either for primary or secondary display.
                    var primaryAndCenterSourceInfoList = new List<NetworkTypes.MeterPrepareEventArgs.SourceInfo>();
                    var secondarySourceInfoList = new List<NetworkTypes.MeterPrepareEventArgs.SourceInfo>();
                    foreach (var sourceInfo in sourceInfoList)
                    {
                        // A ZPos of exactly 0.0 or below counts as primary; only a strictly
                        // positive ZPos goes to the secondary display.
                        var secondary = sourceInfo.FormattingInfo.ZPos > 0.0;
                        if (!secondary)
                        {
                            primaryAndCenterSourceInfoList.Add(sourceInfo);
                        }
                        else
                        {
                            secondarySourceInfoList.Add(sourceInfo);
                        }
                    }
                    
                    // Format into display bars.
                    displayBars = CreateDisplayListWithAutomaticFormatting(primaryAndCenterSourceInfoList,
                                                                           maxDisplayBars,
                                                                           useLargestPossibleFormat);
                    // The last argument rules out the six-bar layout and switches labels to their
                    // secondary forms. An empty secondary list yields no bars unless
                    // useLargestPossibleFormat forces a layout, whose bars then exist with no
                    // entries.
                    secondaryDisplayBars = CreateDisplayListWithAutomaticFormatting(secondarySourceInfoList,
                                                                                    maxSecondaryDisplayBars,
                                                                                    useLargestPossibleFormat,
                                                                                    true);
                }
                else
                {
                    // Reached when there is no secondary display, so all sources share the primary
                    // bars whatever their ZPos.
                    displayBars = CreateDisplayListWithAutomaticFormatting(sourceInfoList,
                                                                           maxDisplayBars,
                                                                           useLargestPossibleFormat);
                }
            }

            // If we don't have the display bars by the end of this method then just create blank display bar sets to avoid null reference exceptions later.
            if (displayBars == null)
                displayBars = new List<SingleMeterBarInfo>();

            if (secondaryDisplayBars == null)
                secondaryDisplayBars = new List<SingleMeterBarInfo>();
        }

        /// <summary>
        /// Primary-only form: passing 0 for maxSecondaryDisplayBars means the Z split never runs,
        /// and the secondary list is dropped.
        /// </summary>
        public static List<SingleMeterBarInfo> ProcessPrepareData(int maxDisplayBars, NetworkTypes.PrepareEventArgs prepareEventArgs, bool useLargestPossibleFormat = false)
        {
            List<SingleMeterBarInfo> displayBars, secondaryDisplayBars;
            ProcessPrepareData(prepareEventArgs, maxDisplayBars, 0, out displayBars, out secondaryDisplayBars, useLargestPossibleFormat);
            return displayBars;
        }
        #endregion Public methods

        #region Public inner classes
        /// <summary>
        /// One bar of a meter display; a bar may merge entries from several sources, and one entry
        /// can sit in two bars when its source has XPos 0.0.
        /// </summary>
        public class SingleMeterBarInfo
        {
            private string _label;
            /// <summary>
            /// Created once per bar with no setter, so the layout methods add entries into this
            /// same list in place.
            /// </summary>
            private readonly List<NetworkTypes.MeterEntry> _meterEntries = new List<NetworkTypes.MeterEntry>();

            public string Label
            {
                get { return _label; }
                set { _label = value; }
            }

            public List<NetworkTypes.MeterEntry> MeterEntries
            {
                get { return _meterEntries; }
            }
        }
        #endregion Public inner classes

        #region Private methods
        /// <summary>
        /// Keeps source order when the counts match exactly, even with useLargestPossibleFormat
        /// set, or when there are fewer sources than bars and it is not set. Otherwise the bar
        /// limit is tested from largest down, and any limit below 2, including 0, gives one bar.
        /// </summary>
        private static List<SingleMeterBarInfo> CreateDisplayListWithAutomaticFormatting(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList, int maxDisplayBars, bool useLargestPossibleFormat, bool isSecondary = false)
        {
            List<SingleMeterBarInfo> retval;

            int sourceCount = sourceInfoList.Count;

            if (sourceCount == maxDisplayBars || (sourceCount < maxDisplayBars && !useLargestPossibleFormat))
            {
                retval = CreateInSourceOrder(sourceInfoList);
            }
            else if (maxDisplayBars >= 6 && !isSecondary)
            {
                retval = CreateActivitySurround(sourceInfoList);
            }
            else if (maxDisplayBars >= 4)
            {
                // Secondary lists come here even for limits of 6 or more: 7 secondary sources with
                // a limit of 6 match no earlier branch and get four bars.
                retval = CreateSuround(sourceInfoList, isSecondary);
            }
            else if (maxDisplayBars >= 2)
            {
                retval = CreateStereo(sourceInfoList, isSecondary);
            }
            else
            {
                retval = CreateMono(sourceInfoList, isSecondary);
            }
            
            return retval;
        }
        
        /// <summary>
        /// One bar per source in list order, labelled from its FormattingInfo.Label.
        /// </summary>
        private static List<SingleMeterBarInfo> CreateInSourceOrder(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList)
        {
            List<SingleMeterBarInfo> retval = new List<SingleMeterBarInfo>();

            foreach (var sourceInfo in sourceInfoList)
            {
                var barInfo = new SingleMeterBarInfo { Label = sourceInfo.FormattingInfo.Label };
                barInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                retval.Add(barInfo);
            }

            return retval;
        }

        /// <summary>
        /// Every source feeds the single bar; an empty list still gives one bar with no entries.
        /// </summary>
        private static List<SingleMeterBarInfo> CreateMono(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList, bool isSecondary = false)
        {
            // Create a mono meter.

            var mBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "T" : string.Empty };

            foreach (var sourceInfo in sourceInfoList)
            {
                mBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
            }

            return new List<SingleMeterBarInfo> { mBarInfo };
        }

        private static List<SingleMeterBarInfo> CreateStereo(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList, bool isSecondary = false)
        {
            // Create a stereo meter.

            var retval = new List<SingleMeterBarInfo>();
            var lBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Lt" : "L" };
            retval.Add(lBarInfo);
            var rBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Rt" : "R" };
            retval.Add(rBarInfo);

            foreach (var sourceInfo in sourceInfoList)
            {
                // XPos of exactly 0.0 passes both tests, so XPos -0.5 lands only in L, 0.3 only in
                // R, and 0.0 in both.
                if (sourceInfo.FormattingInfo.XPos <= 0.0)
                    lBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);

                if (sourceInfo.FormattingInfo.XPos >= 0.0)
                    rBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
            }

            return retval;
        }

        /// <summary>
        /// Four bars in the order left front, right front, left rear, right rear.
        /// </summary>
        private static List<SingleMeterBarInfo> CreateSuround(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList, bool isSecondary = false)
        {
            // Create a quadriphonic meter.

            var retval = new List<SingleMeterBarInfo>();
            var ltfBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Ltf" : "L" };
            retval.Add(ltfBarInfo);
            var rtfBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Rtf" : "R" };
            retval.Add(rtfBarInfo);
            var ltrBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Ltr" : "Ls" };
            retval.Add(ltrBarInfo);
            var rtrBarInfo = new SingleMeterBarInfo { Label = isSecondary ? "Rtr" : "Rs" };
            retval.Add(rtrBarInfo);

            foreach (var sourceInfo in sourceInfoList)
            {
                var formattingInfo = sourceInfo.FormattingInfo;
                // Only YPos exactly 0.0 counts as front; any other value, negative included, goes
                // to the rear pair.
                bool front = (formattingInfo.YPos == 0.0);

                if (formattingInfo.XPos <= 0.0)
                    (front ? ltfBarInfo : ltrBarInfo).MeterEntries.Add(sourceInfo.MeterEntry);

                if (formattingInfo.XPos >= 0.0)
                    (front ? rtfBarInfo : rtrBarInfo).MeterEntries.Add(sourceInfo.MeterEntry);
            }

            return retval;
        }

        /// <summary>
        /// Six bars in fixed order, whatever sources exist; bars no source maps to stay empty.
        /// </summary>
        private static List<SingleMeterBarInfo> CreateActivitySurround(List<NetworkTypes.MeterPrepareEventArgs.SourceInfo> sourceInfoList)
        {
            // Create a 5.1 or 7.1 surround sound meter.
            
            var retval = new List<SingleMeterBarInfo>();
            var lBarInfo = new SingleMeterBarInfo { Label = "L" };
            retval.Add(lBarInfo);
            var rBarInfo = new SingleMeterBarInfo { Label = "R" };
            retval.Add(rBarInfo);
            var cBarInfo = new SingleMeterBarInfo { Label = "C" };
            retval.Add(cBarInfo);
            var lfBarInfo = new SingleMeterBarInfo { Label = "LF" };
            retval.Add(lfBarInfo);
            var lsBarInfo = new SingleMeterBarInfo { Label = "Ls" };
            retval.Add(lsBarInfo);
            var rsBarInfo = new SingleMeterBarInfo { Label = "Rs" };
            retval.Add(rsBarInfo);

            foreach (var sourceInfo in sourceInfoList)
            {
                var formattingInfo = sourceInfo.FormattingInfo;
                // Sources whose ComponentType is neither Lfe nor Lcr match no branch and are left
                // out of all six bars.
                if (formattingInfo.ComponentType == NetworkTypes.FormatComponentType.Lfe)
                {
                    lfBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                }
                else if (formattingInfo.ComponentType == NetworkTypes.FormatComponentType.Lcr)
                {
                    if (formattingInfo.YPos == 0.0)
                    {
                        // The front row has its own centre bar: XPos below zero goes to L, above
                        // zero to R, exactly zero to C.
                        if (formattingInfo.XPos < 0.0)
                            lBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                        else if (formattingInfo.XPos > 0.0)
                            rBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                        else
                            cBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                    else
                    {
                        // The rear row has no centre bar, so a rear source at XPos 0.0 goes into
                        // both Ls and Rs.
                        if (formattingInfo.XPos <= 0.0)
                            lsBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);

                        if (formattingInfo.XPos >= 0.0)
                            rsBarInfo.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                }
            }

            return retval;
        }
        #endregion Private methods
    }
}
