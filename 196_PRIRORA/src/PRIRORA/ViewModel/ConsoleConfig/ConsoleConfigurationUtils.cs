/*
 * Holds the shared lookup tables that tie each PathTypeName to path pools, collection blocks,
 * display names, HPF counters, restricted formats and AssignerRegularity values. There is one set
 * of tables for the Live family and one for the Broadcast family. PathTypesToPathPoolMap and
 * AllPathTypeNames read Options.Options.IsLiveFamily on every call to choose a set. The Other
 * collection block, by contrast, reads SupportsOscControl only once, when the class's static
 * fields are initialized. The tables are static instances that are handed out directly, so a
 * change made through any reference is seen by every caller. The helpers at the end classify a
 * regularity or path type through PathRegularityConfig.IsFormattedPath and the console options.
 */
using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.ConfigImportExport;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public static class ConsoleConfigurationUtils
    {
        #region Enum definitions

        /// <summary>
        /// Total through TotalMaster are the keys of the Live pool map, and All, Bus, Stem and
        /// ListenBus are the keys of the Broadcast map. Only the four Total* members carry a
        /// Description text with a space in it.
        /// </summary>
        public enum PathPoolName
        {
            /// <summary>
            /// The explicit zero makes Total the value of default(PathPoolName). Later members
            /// number on from it in declaration order, so inserting a member shifts the numeric
            /// value of every member after it.
            /// </summary>
            Total = 0,
            Full,
            Dry,
            [Description("Total Channel")] TotalChannel,
            [Description("Total Stem")] TotalStem,
            [Description("Total Aux")] TotalAux,
            [Description("Total Master")] TotalMaster,
            All,
            Bus,
            Stem,
            ListenBus,
        }

        /// <summary>
        /// Chooses which of the three count regularities CollectionTypeToCounterTypeMap yields for
        /// a path type. Total = 0 is the default.
        /// </summary>
        public enum CounterType
        {
            Total = 0,
            Pre,
            Post
        }

        /// <summary>
        /// Full, Dry, Other, Matrix and Solo are keys of the Live block map. Channel, Monitoring
        /// and Tone are keys of the Broadcast block map. No map shown here uses the same block name
        /// in both families.
        /// </summary>
        public enum PathCollectionsBlockName
        {
            Full,
            Dry,
            Other,
            Solo,
            Matrix,
            Channel,
            Monitoring,
            Tone
        }

        /// <summary>
        /// The name by which a PathType is referred to in the ConsoleConfiguration
        /// </summary>
        public enum PathTypeName
        {
            /// <summary>
            /// Values follow declaration order starting from zero. Inserting a member anywhere but
            /// the end changes the number of every later member, which matters wherever these
            /// values are kept as integers.
            /// </summary>
            Channel = 0,
            Stem,
            Aux,
            Master,
            DryChannel,
            DryStem,
            DryAux,
            DryMaster,
            VCA,
            Osc,
            SoloChannel,
            MixMinus,
            Track,
            AFL,
            PFL,
            ToneBus,
            StudioMonitorOutputs,
            ControlRoomMonitorOutputs,
            MatrixOutputs,
        }

        #endregion

        #region CCExt

        /// <summary>
        /// Holds exactly the seven keys of LivePathTypesToPathPoolMap, so every Live pool that has
        /// a mapping is displayed.
        /// </summary>
        public static HashSet<PathPoolName> LiveDisplayedPathPools = new HashSet<PathPoolName>
        {
            PathPoolName.Total,
            PathPoolName.Full,
            PathPoolName.Dry,
            PathPoolName.TotalChannel,
            PathPoolName.TotalStem,
            PathPoolName.TotalAux,
            PathPoolName.TotalMaster,
        };

        /// <summary>
        /// Holds three of the four Broadcast pool keys. ListenBus has a mapping in
        /// BroadcastPathTypesToPathPoolMap but is not in this set.
        /// </summary>
        public static HashSet<PathPoolName> BroadcastDisplayedPathPools = new HashSet<PathPoolName>
        {
            PathPoolName.All,
            PathPoolName.Bus,
            PathPoolName.Stem,
        };

        /// <summary>
        /// Has an entry for every one of the 19 declared PathTypeName members, which is why the
        /// TryGetValue in ResolveTreeNode succeeds for any declared member. A new PathTypeName
        /// member added without an entry here makes that lookup fail, and the method then returns
        /// false.
        /// </summary>
        public static Dictionary<PathTypeName, AssignerRegularity> PathTypeRegularityByName = new Dictionary
            <PathTypeName, AssignerRegularity>
        {
            {PathTypeName.Channel, AssignerRegularity.NonDryInputChannel},
            {PathTypeName.Stem, AssignerRegularity.NonDryStem},
            {PathTypeName.Aux, AssignerRegularity.NonDryAux},
            {PathTypeName.Master, AssignerRegularity.NonDryMixMaster},
            {PathTypeName.DryChannel, AssignerRegularity.DryInputChannel},
            {PathTypeName.DryStem, AssignerRegularity.DryStem},
            {PathTypeName.DryAux, AssignerRegularity.DryAux},
            {PathTypeName.DryMaster, AssignerRegularity.DryMixMaster},
            {PathTypeName.VCA, AssignerRegularity.VcaGroups},
            {PathTypeName.Osc, AssignerRegularity.Osc},
            {PathTypeName.SoloChannel, AssignerRegularity.SoloInputChannel},
            {PathTypeName.MixMinus, AssignerRegularity.MixMinusOutput},
            {PathTypeName.Track, AssignerRegularity.TrackInputs},
            {PathTypeName.AFL, AssignerRegularity.AflListen},
            {PathTypeName.PFL, AssignerRegularity.PflListen},
            {PathTypeName.StudioMonitorOutputs, AssignerRegularity.StudioMonitorOutputs},
            {PathTypeName.ControlRoomMonitorOutputs, AssignerRegularity.ControlRoomMonitorOutputs},
            {PathTypeName.ToneBus, AssignerRegularity.ToneBusBlock}, {PathTypeName.MatrixOutputs,AssignerRegularity.MatrixOutput }
        };

        /// <summary>
        /// Conversion for the path pools.
        /// </summary>
        public static Dictionary<PathPoolName, PathTypeName[]>
            LivePathTypesToPathPoolMap = new Dictionary<PathPoolName, PathTypeName[]>
            {
                {
                    PathPoolName.Total, new[]
                    {
                        PathTypeName.Channel, PathTypeName.Stem, PathTypeName.Aux, PathTypeName.Master,
                        PathTypeName.DryChannel, PathTypeName.DryStem, PathTypeName.DryAux, PathTypeName.DryMaster,
                    }
                },
                {
                    PathPoolName.Full, new[]
                    {
                        PathTypeName.Channel, PathTypeName.Stem, PathTypeName.Aux, PathTypeName.Master,
                    }
                },
                {
                    PathPoolName.Dry, new[]
                    {
                        PathTypeName.DryChannel, PathTypeName.DryStem, PathTypeName.DryAux, PathTypeName.DryMaster,
                    }
                },
                {PathPoolName.TotalChannel, new[] {PathTypeName.Channel, PathTypeName.DryChannel}},
                {PathPoolName.TotalStem, new[] {PathTypeName.Stem, PathTypeName.DryStem}},
                {PathPoolName.TotalAux, new[] {PathTypeName.Aux, PathTypeName.DryAux}},
                {PathPoolName.TotalMaster, new[] {PathTypeName.Master, PathTypeName.DryMaster}},
            };

        /// <summary>
        /// Bus is All without Channel: All holds 6 types and Bus holds 5. Stem holds only Stem, and
        /// ListenBus holds the two listen buses AFL and PFL. The type order here (Channel, Master,
        /// Stem, Aux) differs from the Live map's order.
        /// </summary>
        public static Dictionary<PathPoolName, PathTypeName[]>
            BroadcastPathTypesToPathPoolMap = new Dictionary<PathPoolName, PathTypeName[]>
            {
                {
                    PathPoolName.All, new[]
                    {
                        PathTypeName.Channel, PathTypeName.Master, PathTypeName.Stem, PathTypeName.Aux,
                        PathTypeName.MixMinus, PathTypeName.Track,
                    }
                },
                {
                    PathPoolName.Bus, new[]
                    {
                        PathTypeName.Master, PathTypeName.Stem, PathTypeName.Aux, PathTypeName.MixMinus,
                        PathTypeName.Track,
                    }
                },
                {
                    PathPoolName.Stem, new[]
                    {
                        PathTypeName.Stem,
                    }
                },
                {
                    PathPoolName.ListenBus, new[]
                    {
                        PathTypeName.AFL, PathTypeName.PFL,
                    }
                },
            };

        /// <summary>
        /// The Other entry is built once, during static initialization. It holds VCA, followed by
        /// Osc only if SupportsOscControl was true at that moment. With the option false, Other is
        /// just {VCA}, and the entry does not change if the option changes later.
        /// </summary>
        public static Dictionary<PathCollectionsBlockName, PathTypeName[]> LivePathTypesToCollectionBlockMap =
            new Dictionary<PathCollectionsBlockName, PathTypeName[]>
            {
                {
                    PathCollectionsBlockName.Full, new[]
                    {
                        PathTypeName.Channel, PathTypeName.Stem, PathTypeName.Aux, PathTypeName.Master,
                    }
                },
                {
                    PathCollectionsBlockName.Dry, new[]
                    {
                        PathTypeName.DryChannel, PathTypeName.DryStem, PathTypeName.DryAux, PathTypeName.DryMaster,
                    }
                },
                {
                    PathCollectionsBlockName.Other,
                    new[] {PathTypeName.VCA}
                        .Concat(Options.Options.SupportsOscControl
                            ? new[] {PathTypeName.Osc}
                            : new PathTypeName[] { })
                        .ToArray()
                },
                {
                    PathCollectionsBlockName.Matrix,
                    new[]
                    {
                        PathTypeName.MatrixOutputs
                    }
                },
                {
                    PathCollectionsBlockName.Solo, new[] {PathTypeName.SoloChannel}
                },
            };

        /// <summary>
        /// Contains 13 regularities. It leaves out VcaGroups, Osc, AflListen, PflListen and both
        /// monitor output regularities, even though PathTypeRegularityByName maps path types to
        /// those.
        /// </summary>
        public static HashSet<PRIRORA.NetworkTypes.AssignerRegularity> StandardConfigurablePaths = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.NonDryInputChannel,
            AssignerRegularity.DryInputChannel,
            AssignerRegularity.NonDryStem,
            AssignerRegularity.DryStem,
            AssignerRegularity.NonDryAux,
            AssignerRegularity.DryAux,
            AssignerRegularity.NonDryMixMaster,
            AssignerRegularity.DryMixMaster,
            AssignerRegularity.SoloInputChannel,
            AssignerRegularity.MixMinusOutput,
            AssignerRegularity.TrackInputs,
            AssignerRegularity.ToneBusBlock,
            AssignerRegularity.MatrixOutput
        };

        /// <summary>
        /// The Channel block lists the same six types as the All pool, in the same order.
        /// Monitoring groups the two listen buses with both kinds of monitor output.
        /// </summary>
        public static Dictionary<PathCollectionsBlockName, PathTypeName[]> BroadcastPathTypesToCollectionBlockMap =
            new Dictionary<PathCollectionsBlockName, PathTypeName[]>
            {
                {
                    PathCollectionsBlockName.Channel, new[]
                    {
                        PathTypeName.Channel, PathTypeName.Master, PathTypeName.Stem, PathTypeName.Aux,
                        PathTypeName.MixMinus, PathTypeName.Track,
                    }
                },
                {
                    PathCollectionsBlockName.Monitoring, new[]
                    {
                        PathTypeName.AFL, PathTypeName.PFL, PathTypeName.StudioMonitorOutputs,
                        PathTypeName.ControlRoomMonitorOutputs
                    }
                },
                {PathCollectionsBlockName.Tone, new[] {PathTypeName.ToneBus}},
            };

        /// <summary>
        /// Conversion for the path names.
        /// </summary>
        public static Dictionary<PathTypeName, string> LivePathTypesByNameToDisplayNameMap =
            new Dictionary<PathTypeName, string>
            {
                {PathTypeName.Channel, "Channels"},
                {PathTypeName.Stem, "Stems"},
                {PathTypeName.Aux, "Auxiliaries"},
                {PathTypeName.Master, "Masters"},
                {PathTypeName.DryChannel, "Dry Channels"},
                {PathTypeName.DryStem, "Dry Stems"},
                {PathTypeName.DryAux, "Dry Auxiliaries"},
                {PathTypeName.DryMaster, "Dry Masters"},
                {PathTypeName.VCA, "VCAs"},
                {PathTypeName.Osc, "OSC Paths"},
                {PathTypeName.SoloChannel, "Solo/Monitor Channels"},
                {PathTypeName.MatrixOutputs, "Matrix Outputs"},
            };

        /// <summary>
        /// Has the same twelve keys as LivePathTypesByNameToDisplayNameMap, so a type with a plural
        /// name also has a singular one. Broadcast-only types such as MixMinus and Track have
        /// neither.
        /// </summary>
        public static Dictionary<PathTypeName, string> LivePathTypesByNameToDisplayNameSingularMap =
            new Dictionary<PathTypeName, string>
            {
                {PathTypeName.Channel, "Channel"},
                {PathTypeName.Stem, "Stem"},
                {PathTypeName.Aux, "Aux"},
                {PathTypeName.Master, "Master"},
                {PathTypeName.DryChannel, "Dry Channel"},
                {PathTypeName.DryStem, "Dry Stem"},
                {PathTypeName.DryAux, "Dry Aux"},
                {PathTypeName.DryMaster, "Dry Master"},
                {PathTypeName.VCA, "VCA"},
                {PathTypeName.Osc, "OSC"},
                {PathTypeName.SoloChannel, "Solo/Monitor Channel"},
                {PathTypeName.MatrixOutputs, "Matrix Output"},
            };

        /// <summary>
        /// The only Broadcast name map, with eleven keys. On non-Live consoles AllPathTypeNames
        /// returns exactly these keys, so a Broadcast type without an entry here is not listed.
        /// </summary>
        public static Dictionary<PathTypeName, string> BroadcastPathTypesByNameToDisplayNameMap =
            new Dictionary<PathTypeName, string>
            {
                {PathTypeName.Channel, "Channel"},
                {PathTypeName.Master, "Master"},
                {PathTypeName.Stem, "Stem"},
                {PathTypeName.Aux, "Aux"},
                {PathTypeName.MixMinus, "Mix Minus"},
                {PathTypeName.Track, "Track"},
                {PathTypeName.AFL, "AFL"},
                {PathTypeName.PFL, "PFL"},
                {PathTypeName.StudioMonitorOutputs, "Studio Monitor Outputs"},
                {PathTypeName.ControlRoomMonitorOutputs, "Control Room Monitor Outputs"},
                {PathTypeName.ToneBus, "Tone Bus"},
            };

        /// <summary>
        /// For each path type, gives the count regularity for all paths, pre-HPF paths and post-HPF
        /// paths. For example, DryStem with Pre gives DryPreHpfStemCount. Only the eight full and
        /// dry types plus SoloChannel have entries, so an indexer lookup for a type such as VCA or
        /// Track throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<PathTypeName, Dictionary<CounterType, AssignerRegularity>>
            CollectionTypeToCounterTypeMap =
                new Dictionary<PathTypeName, Dictionary<CounterType, AssignerRegularity>>
                {
                    {
                        PathTypeName.Channel, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.InputChannelCount},
                            {CounterType.Pre, AssignerRegularity.PreHpfInputChannelCount},
                            {CounterType.Post, AssignerRegularity.PostHpfInputChannelCount},
                        }
                    },
                    {
                        PathTypeName.Stem, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.StemCount},
                            {CounterType.Pre, AssignerRegularity.PreHpfStemCount},
                            {CounterType.Post, AssignerRegularity.PostHpfStemCount},
                        }
                    },
                    {
                        PathTypeName.Aux, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.AuxCount},
                            {CounterType.Pre, AssignerRegularity.PreHpfAuxCount},
                            {CounterType.Post, AssignerRegularity.PostHpfAuxCount},
                        }
                    },
                    {
                        PathTypeName.Master, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.MixMasterCount},
                            {CounterType.Pre, AssignerRegularity.PreHpfMixMasterCount},
                            {CounterType.Post, AssignerRegularity.PostHpfMixMasterCount},
                        }
                    },
                    {
                        PathTypeName.DryChannel, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.DryInputChannelCount},
                            {CounterType.Pre, AssignerRegularity.DryPreHpfInputChannelCount},
                            {CounterType.Post, AssignerRegularity.DryPostHpfInputChannelCount},
                        }
                    },
                    {
                        PathTypeName.DryStem, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.DryStemCount},
                            {CounterType.Pre, AssignerRegularity.DryPreHpfStemCount},
                            {CounterType.Post, AssignerRegularity.DryPostHpfStemCount},
                        }
                    },
                    {
                        PathTypeName.DryAux, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.DryAuxCount},
                            {CounterType.Pre, AssignerRegularity.DryPreHpfAuxCount},
                            {CounterType.Post, AssignerRegularity.DryPostHpfAuxCount},
                        }
                    },
                    {
                        PathTypeName.DryMaster, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.DryMixMasterCount},
                            {CounterType.Pre, AssignerRegularity.DryPreHpfMixMasterCount},
                            {CounterType.Post, AssignerRegularity.DryPostHpfMixMasterCount},
                        }
                    },
                    {
                        PathTypeName.SoloChannel, new Dictionary<CounterType, AssignerRegularity>
                        {
                            {CounterType.Total, AssignerRegularity.SoloInputChannelCount},
                            {CounterType.Pre, AssignerRegularity.PreHpfSoloInputChannelCount},
                            {CounterType.Post, AssignerRegularity.PostHpfSoloInputChannelCount},
                        }
                    }
                };

        /// <summary>
        /// The path types for which the GUI allows online creation and editing of pathsets and names.
        /// </summary>
        public static HashSet<PathTypeName> TypeCollectionsCanCreatePaths = new HashSet<PathTypeName>
        {
            PathTypeName.Channel,
            PathTypeName.Stem,
            PathTypeName.Aux,
            PathTypeName.Master,
            PathTypeName.DryChannel,
            PathTypeName.DryStem,
            PathTypeName.DryAux,
            PathTypeName.DryMaster,
            PathTypeName.MixMinus,
            PathTypeName.Track,
            PathTypeName.ToneBus,
        };

        /// <summary>
        /// The path types for which the GUI allows editing of naming and pathsets as separate paths,
        /// but does not allow the creation of paths the same way as the paths above.
        /// </summary>
        public static HashSet<PathTypeName> TypeCollectionsCanEditSeparatePaths = new HashSet<PathTypeName>
        {
            PathTypeName.Channel,
            PathTypeName.Stem,
            PathTypeName.Aux,
            PathTypeName.Master,
            PathTypeName.DryChannel,
            PathTypeName.DryStem,
            PathTypeName.DryAux,
            PathTypeName.DryMaster,
            PathTypeName.MixMinus,
            PathTypeName.Track,
            PathTypeName.ToneBus,
        };

        /// <summary>
        /// The path types for which DSP is applicable
        /// </summary>
        public static HashSet<PathTypeName> TypesDspIsApplicable = new HashSet<PathTypeName>
        {
            PathTypeName.Channel,
            PathTypeName.Stem,
            PathTypeName.Aux,
            PathTypeName.Master,
            PathTypeName.DryChannel,
            PathTypeName.DryStem,
            PathTypeName.DryAux,
            PathTypeName.DryMaster,
            PathTypeName.SoloChannel,
            PathTypeName.MixMinus,
            PathTypeName.Track,
            PathTypeName.AFL,
            PathTypeName.PFL,
            PathTypeName.MatrixOutputs,
        };

        /// <summary>
        /// Formats that require official unicode group names and can't have their channels renamed
        /// </summary>
        public static readonly Dictionary<PathTypeName, FormatName[]> TypesWithRestrictedFormatting =
            new Dictionary<PathTypeName, FormatName[]>
            {
                {PathTypeName.PFL, new[] {FormatName.Pandora}},
                {
                    PathTypeName.StudioMonitorOutputs,
                    new[] {FormatName.QMaster, FormatName.Pandora, FormatName.Studer_NMOS}
                },
                {
                    PathTypeName.MatrixOutputs,
                    new[]
                        {FormatName.QMaster}
                }
            };
        #endregion

        /// <summary>
        /// Broadcast and Large Live
        /// </summary>
        public static Dictionary<PathPoolName, PathTypeName[]> PathTypesToPathPoolMap()
        {
            // Returns the static dictionary instance itself, not a copy. The family option is read
            // on each call, so a change in the option shows up on the next call.
            if (Options.Options.IsLiveFamily)
                return LivePathTypesToPathPoolMap;
            else
                return BroadcastPathTypesToPathPoolMap;
        }

        public static IEnumerable<PathTypeName> AllPathTypeNames()
        {
            // Only types with a display name in the chosen family are listed: twelve on Live and
            // eleven on Broadcast. On Live, Osc is among them whatever SupportsOscControl is set
            // to.
            if (!Options.Options.IsLiveFamily)
                return BroadcastPathTypesByNameToDisplayNameMap.Keys;
            else
                return LivePathTypesByNameToDisplayNameMap.Keys;
        }

        /// <summary>
        /// Returns a list of FormatNames which are restricted for use with this PathType.
        /// </summary>
        public static FormatName[] GetRestrictedFormatsForPathTypeName(PathTypeName ptn)
        {
            // For example, PFL yields {Pandora}, StudioMonitorOutputs yields QMaster, Pandora and
            // Studer_NMOS, and Channel yields an empty array.
            if (TypesWithRestrictedFormatting.ContainsKey(ptn))
            {
                // Returns the stored array instance, so writing into the result changes the shared
                // table for every later caller.
                return TypesWithRestrictedFormatting[ptn];
            }
            else
            {
                // Allocates a new empty array on each call and never returns null, so callers can
                // iterate the result without a null check.
                return new FormatName[0];
            }
        }

        #region Path Selection Extensions

        /// <summary>
        /// Returns if any path can be deleted.
        /// </summary>
        internal static bool IsDeletablePath(this AssignerRegularity regularity)
        {
            // True for any formatted regularity, and also for the two monitor output regularities
            // whatever IsFormattedPath says about them. Any other regularity that is not formatted
            // gives false.
            return PathRegularityConfig.IsFormattedPath(regularity) || regularity == AssignerRegularity.StudioMonitorOutputs ||
                   regularity == AssignerRegularity.ControlRoomMonitorOutputs;
        }

        /// <summary>
        /// Whether paths of the regularity have a format (PathTypeDetailsViewModel.HasFormat): the
        /// formatted paths.
        /// </summary>
        internal static bool DeleteImage(AssignerRegularity regularity)
        {
            // Uses the same test as IsDeletablePath, except that the two monitor output
            // regularities are not accepted on their own. Their result therefore rests entirely on
            // IsFormattedPath.
            return PathRegularityConfig.IsFormattedPath(regularity);
        }

        /// <summary>
        /// Whether the path type's paths take a numbering scheme (PathCollectionViewModel); the other
        /// types always use NoNumbers. Numbering by formatted path or by path legs needs formatted
        /// paths, so these are the types of formatted paths.
        /// </summary>
        internal static bool ResolveTreeNode(PathTypeName pathTypeName)
        {
            // The map covers every declared member, so the guard fails only for an integer cast
            // outside the enum, and that case yields false. For example, Channel maps to
            // NonDryInputChannel, and the result is IsFormattedPath(NonDryInputChannel).
            return PathTypeRegularityByName.TryGetValue(pathTypeName, out var regularity) &&
                   PathRegularityConfig.IsFormattedPath(regularity);
        }

        internal static bool UsesAlternativeInputChannelNumbering(PathTypeName pathTypeName)
        {
            // All three conditions must hold. DryChannel on a Live console with the numbering
            // option off gives false, and Stem gives false on any console because it is not in the
            // set.
            return Options.Options.IsLiveFamily && Options.Options.CanUseAlternativeInputChannelPathNumbering &&
                   ConsoleConfigurationUtils.AlternativeNumberingPathTypes.Contains(pathTypeName);
        }

        /// <summary>
        /// The set of types UsesAlternativeInputChannelNumbering checks. A type added here gets
        /// alternative numbering only when both console options also allow it.
        /// </summary>
        internal static HashSet<PathTypeName> AlternativeNumberingPathTypes = new HashSet<PathTypeName>
        {
            PathTypeName.Channel, PathTypeName.DryChannel,
        };

        #endregion
    }
}
