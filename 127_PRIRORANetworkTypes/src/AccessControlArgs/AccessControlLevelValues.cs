/*
 * Describes one access level by id, name, password, password flag and a private feature-to-enabled
 * map, and answers whether a feature is enabled. The string overload first resolves a display name
 * through AccessControlFeatures, then does the enum lookup.
 */
using ProtoBuf;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    [DataContract]
    public class AccessControlLevelValues
    {
        public AccessControlLevelValues(Guid id, string name, string pwd, bool pwdRequired, Dictionary<AccessControlledFeature, bool> features)
        {
            Id = id;
            Name = name;
            // A null password is stored as an empty string, so Password is never null after this
            // constructor.
            Password = pwd ?? string.Empty;
            RequiresPassword = pwdRequired;
            // The dictionary is kept by reference, not copied, so later changes by the caller show
            // here.
            Features = features;
        }

        public AccessControlLevelValues()
        {
            Features = new Dictionary<AccessControlledFeature, bool>();
        }

        [ProtoMember(1)]
        [DataMember()]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        [DataMember()]
        public string Name { get; private set; }

        [DataMember()]
        [ProtoMember(3)]
        public string Password { get; private set; }

        [ProtoMember(4)]
        [DataMember()]
        public bool RequiresPassword { get; private set; }

        [ProtoMember(5)]
        [DataMember()]
        private Dictionary<AccessControlledFeature, bool> Features { get; }

        public bool IsFeatureEnabled(AccessControlledFeature feature)
        {
            // Passes false as the fallback value for a feature that is absent from the map.
            return Features.TryGetValueOrDefault(feature, false);
        }

        public bool IsFeatureEnabled(string feature)
        {
            AccessControlledFeature accessControlledFeature;
            // The out value is ConfigLoadExport on a failed lookup, so the return value gates the
            // check. An unknown display name gives false instead of ConfigLoadExport's setting.
            if(AccessControlFeatures.GetAccessControlledFeature(feature, out accessControlledFeature))
            {
                return IsFeatureEnabled(accessControlledFeature);
            }
            return false;
        }

        public override string ToString()
        {
            var toStr = new StringBuilder();
            toStr.Append($"Unique ID: {Id}, ");
            // The password is never written out, only a placeholder.
            toStr.Append($"Name: {Name}, Password: <Hidden>, RequiresPassword : {RequiresPassword}");
            return toStr.ToString();
        }
    }
}
