/*
 * Holds the fixed catalogue of access-controlled features and the preset feature maps for named
 * access levels. GetAccessLevelFeatures picks a shared static dictionary by exact level name.
 * GetProductFeatureList builds a feature-to-display-name map in the s_featureOrder sequence, and
 * GetAccessControlledFeature searches that map to turn a display name back into the enum value.
 * The static constructor fills the Admin and all-disabled maps from every AccessControlledFeature
 * enum value. The Default and Operator maps are only aliases of those two, so a change to one
 * shows in its partner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    public sealed class AccessControlFeatures
    {
        /// <summary>
        /// These are the level names GetAccessLevelFeatures matches, case-sensitively. The senior
        /// level's name contains a space, so "SeniorOperator" falls through to the default branch.
        /// </summary>
        public const string Admin = "Admin";
        public const string Default = "Default";
        public const string SeniorOperator = "Senior Operator";
        public const string Operator = "Operator";

        /// <summary>
        /// The Guid is parsed from the hex string on every read, so each access builds a new Guid
        /// value; callers compare it by value equality.
        /// </summary>
        public static Guid AdminId => new Guid(@"{ 0xbea1966b, 0x158f, 0x479d, { 0xa4, 0x3b, 0xdb, 0x8d, 0x35, 0x91, 0xe1, 0x17 } }");
        public static Guid DefaultId => new Guid(@"{ 0xfe36f32d, 0x98be, 0x4141, { 0x8f, 0xef, 0xcc, 0x66, 0x49, 0x1, 0xbd, 0xde } }");

        /// <summary>
        /// Returns the shared static dictionary for the level, not a copy. Any name other than the
        /// four constants gets the every-feature-false map; this includes null, so "admin" in the
        /// wrong case gets the same object as an unknown level.
        /// </summary>
        public static IDictionary<AccessControlledFeature, bool> GetAccessLevelFeatures(string accessName)
        {
            switch (accessName)
            {
                case Admin:
                    return s_adminLevelFeatures;
                case Default:
                    return s_defaultLevelFeatures;
                case SeniorOperator:
                    return s_seniorOperatorLevelFeatures;
                case Operator:
                    return s_operatorLevelFeatures;
                default:
                    return s_allAccessControlFeaturesDisabled;
            }
        }
        /// <summary>
        /// Despite the name, this returns the all-disabled map. It is the same instance that
        /// Operator and unknown level names receive.
        /// </summary>
        public static IDictionary<AccessControlledFeature, bool> AllAccessLevelFeatures => s_allAccessControlFeaturesDisabled;

        public static IDictionary<AccessControlledFeature, string> GetProductFeatureList()
        {
            // Builds a new dictionary on each call by walking s_featureOrder and looking up each
            // feature's display name in s_allAccessControllableFeatures. A feature in the order
            // array with no name throws KeyNotFoundException, and a feature listed twice makes
            // ToDictionary throw ArgumentException.
            return s_featureOrder.ToDictionary(
                (AccessControlledFeature feature) =>
                {
                    return feature;
                },
                (AccessControlledFeature feature) =>
                {
                    return s_allAccessControllableFeatures[feature];
                }
            );
        }

        public static bool GetAccessControlledFeature(string feature, out AccessControlledFeature accessControlledFeature)
        {
            // The out value is ConfigLoadExport when no name matches, so callers must rely on the
            // return value, not the out parameter. IsFeatureEnabled(string) in
            // AccessControlLevelValues does exactly this.
            accessControlledFeature = AccessControlledFeature.ConfigLoadExport;
            foreach (KeyValuePair<AccessControlledFeature, string> f in GetProductFeatureList())
            {
                // This is an exact ordinal match on the display name. "IO Setup" yields IoSetup
                // and true, while "io setup" or "IoSetup" returns false. The feature list is
                // rebuilt on every call.
                if(f.Value.Equals(feature, StringComparison.Ordinal))
                {
                    accessControlledFeature = f.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These are the display names GetAccessControlledFeature matches against. Editing a name
        /// changes which string resolves to that feature.
        /// </summary>
        private static readonly IDictionary<AccessControlledFeature, string> s_allAccessControllableFeatures =
                    new Dictionary<AccessControlledFeature, string>()
            {
                { AccessControlledFeature.ConfigLoadExport, "Config Import/Export" },
                { AccessControlledFeature.ConsoleConfiguration, "Console Configuration" },
                { AccessControlledFeature.EventManager, "Event Manager" },
                { AccessControlledFeature.IoManagement, "IO Management" },
                { AccessControlledFeature.IoSetup, "IO Setup" },
                { AccessControlledFeature.LoadWithoutExternalRoutes, "Load Without External Routes" },
                { AccessControlledFeature.LoadWithOwnershipOverride, "Load With Ownership Override" },
                { AccessControlledFeature.MeterBridgeConfig, "Meter Bridge Config" },
                { AccessControlledFeature.MonitorSetup, "Monitoring" },
                { AccessControlledFeature.OptionsDanteDomainManagerConfig, "Options - Dante Domain Manager Config" },
                { AccessControlledFeature.OptionsDormantSurfaceModeConfig, "Options - Dormant Surface Mode Config" },
                { AccessControlledFeature.OptionsHcCardConfig, "Options - HC Card Config" },
                { AccessControlledFeature.OptionsNetworkIpSetup, "Service - Network IP Setup" },
                { AccessControlledFeature.OptionsPa, "Options - PA" },
                { AccessControlledFeature.PatchRouting, "Patch Manager" },
                { AccessControlledFeature.PowerOff, "Power Off" },
                { AccessControlledFeature.RemoteWithoutDiscoverySettings, "Options - Remote without discovery settings" },
                { AccessControlledFeature.RoutingAccess, "Routing Access" },
                { AccessControlledFeature.RoutingPhysicalView, "Routing Physical View" },
                { AccessControlledFeature.ServicePages, "Service Pages" },
                { AccessControlledFeature.SystemTime, "System Time Update" },
                { AccessControlledFeature.SystemModelId, "System - Console Model" },
                { AccessControlledFeature.SystemSampleRate, "System - Sample Rate" },
                { AccessControlledFeature.TemplateManagerMode, "Template Manager Mode" },
            };

        /// <summary>
        /// This is the sequence GetProductFeatureList follows. Each entry needs a name in
        /// s_allAccessControllableFeatures and may appear only once; both collections list the same
        /// 24 features.
        /// </summary>
        private static readonly AccessControlledFeature[] s_featureOrder
            = new AccessControlledFeature[]
            {
                AccessControlledFeature.TemplateManagerMode,
                AccessControlledFeature.RoutingPhysicalView,
                AccessControlledFeature.RoutingAccess,
                AccessControlledFeature.SystemTime,
                AccessControlledFeature.OptionsNetworkIpSetup,
                AccessControlledFeature.RemoteWithoutDiscoverySettings,
                AccessControlledFeature.OptionsDormantSurfaceModeConfig,
                AccessControlledFeature.OptionsHcCardConfig,
                AccessControlledFeature.ConsoleConfiguration,
                AccessControlledFeature.IoSetup,
                AccessControlledFeature.IoManagement,
                AccessControlledFeature.ConfigLoadExport,
                AccessControlledFeature.OptionsPa,
                AccessControlledFeature.ServicePages,
                AccessControlledFeature.PowerOff,
                AccessControlledFeature.EventManager,
                AccessControlledFeature.MeterBridgeConfig,
                AccessControlledFeature.MonitorSetup,
                AccessControlledFeature.LoadWithoutExternalRoutes,
                AccessControlledFeature.LoadWithOwnershipOverride,
                AccessControlledFeature.PatchRouting,
                AccessControlledFeature.OptionsDanteDomainManagerConfig,
                AccessControlledFeature.SystemModelId,
                AccessControlledFeature.SystemSampleRate,
            };

        /// <summary>
        /// Preset for the Senior Operator level. It lists the 24 named features with four enabled:
        /// RoutingAccess, ConsoleConfiguration, LoadWithoutExternalRoutes and
        /// LoadWithOwnershipOverride. It is written out by hand, so a new enum member is not added
        /// here automatically, unlike the Admin map.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_seniorOperatorLevelFeatures = new Dictionary<AccessControlledFeature, bool>
            {
                { AccessControlledFeature.TemplateManagerMode, false },
                { AccessControlledFeature.RoutingPhysicalView, false },
                { AccessControlledFeature.RoutingAccess, true },
                { AccessControlledFeature.SystemTime, false },
                { AccessControlledFeature.OptionsNetworkIpSetup, false },
                { AccessControlledFeature.RemoteWithoutDiscoverySettings, false },
                { AccessControlledFeature.OptionsDormantSurfaceModeConfig, false },
                { AccessControlledFeature.ConsoleConfiguration, true },
                { AccessControlledFeature.IoManagement, false },
                { AccessControlledFeature.ConfigLoadExport, false },
                { AccessControlledFeature.OptionsPa, false },
                { AccessControlledFeature.ServicePages, false },
                { AccessControlledFeature.EventManager, false },
                { AccessControlledFeature.MeterBridgeConfig, false },
                { AccessControlledFeature.MonitorSetup, false },
                { AccessControlledFeature.LoadWithoutExternalRoutes, true },
                { AccessControlledFeature.LoadWithOwnershipOverride, true },
                { AccessControlledFeature.PatchRouting, false },
                { AccessControlledFeature.OptionsDanteDomainManagerConfig, false },
                { AccessControlledFeature.IoSetup, false },
                { AccessControlledFeature.PowerOff, false },
                { AccessControlledFeature.OptionsHcCardConfig, false },
                { AccessControlledFeature.SystemModelId, false },
                { AccessControlledFeature.SystemSampleRate, false }
            };

        /// <summary>
        /// Filled with false for every enum value in the static constructor. It also serves as the
        /// Operator map and as the fallback for unknown level names.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_allAccessControlFeaturesDisabled = new Dictionary<AccessControlledFeature, bool>();
        /// <summary>
        /// Filled with true for every enum value in the static constructor, and shared as the
        /// Default map.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_adminLevelFeatures = new Dictionary<AccessControlledFeature, bool>();
        private static readonly Dictionary<AccessControlledFeature, bool> s_defaultLevelFeatures;
        private static readonly Dictionary<AccessControlledFeature, bool> s_operatorLevelFeatures;


        /// <summary>
        /// Static field initialisers run before this body, so both dictionaries already exist when
        /// the loop adds to them. The readonly Default and Operator fields can only be assigned
        /// here.
        /// </summary>
        static AccessControlFeatures()
        {
            // Enum.GetValues covers every member of AccessControlledFeature, so these two maps
            // pick up a new enum value without edits. The hand-written senior map and the name
            // table do not.
            foreach(AccessControlledFeature feature in Enum.GetValues(typeof(AccessControlledFeature)))
            {
                s_allAccessControlFeaturesDisabled.Add(feature, false);
                s_adminLevelFeatures.Add(feature, true);
            }

            // Admin and Default are the same for now
            s_defaultLevelFeatures = s_adminLevelFeatures;

            // Operators have nothing enabled
            s_operatorLevelFeatures = s_allAccessControlFeaturesDisabled;
        }
    }
}
