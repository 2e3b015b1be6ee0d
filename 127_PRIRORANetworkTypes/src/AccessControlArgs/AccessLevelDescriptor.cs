/*
 * Models an editable access level that raises AccessLevelChanged when its name, password or
 * enabled feature set changes through its public members. Name and Password are serialized through
 * their backing fields, so deserialization fills them without raising the event. The Id and the
 * flags raise no notification at all. Feature edits take effect only while
 * CanChangeEnabledFeatures is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    public class AccessLevelDescriptor
    {
        /**************************************************************************/

        #region Constructors

        public AccessLevelDescriptor()
        {
            // Each new instance gets a fresh random Id. The Password assignment below calls
            // OnAccessLevelChanged, which has no subscribers yet at this point.
            Id = Guid.NewGuid();
            EnabledAccessControlledFeatures = new HashSet<AccessControlledFeature>();
            Password = "";
        }

        public AccessLevelDescriptor(string name)
            : this()
        {
            Name = name;
        }

        #endregion

        /**************************************************************************/

        #region ProtoMembers

        /// <summary>
        ///   Unique ID of the access level.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; set; }

        /// <summary>
        ///   The name of the access level
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                // The event is raised on every assignment, even when the new name equals the old
                // one.
                OnAccessLevelChanged();
            }
        }
        /// <summary>
        /// Serialized as member 2 on the field itself, so protobuf writes the field directly and
        /// skips the setter's event.
        /// </summary>
        [ProtoMember(2)] private string m_name; 

        public string Password
        {
            get { return m_password; }
            set
            {
                m_password = value;
                OnAccessLevelChanged();
            }
        }
        [ProtoMember(3)] private string m_password;

        [ProtoMember(4)]
        public bool CanBeDeleted { get; set; }

        [ProtoMember(5)]
        public bool CanBeRenamed { get; set; }

        [ProtoMember(6)]
        public bool CanBeReorderedInList { get; set; }

        [ProtoMember(7)]
        public bool CanChangeEnabledFeatures { get; set; }

        [ProtoMember(8)]
        public HashSet<AccessControlledFeature> EnabledAccessControlledFeatures { get; set; }

        [ProtoMember(9)]
        public bool RequiresPassword { get; set; }

        #endregion

        /**************************************************************************/

        public event EventHandler AccessLevelChanged;

        /**************************************************************************/

        public void AddFeature(AccessControlledFeature newFeature)
        {
            // CanChangeEnabledFeatures defaults to false, so on a newly constructed descriptor
            // this call does nothing until the flag is set.
            if (!CanChangeEnabledFeatures)
            {
                return;
            }

            EnabledAccessControlledFeatures.Add(newFeature);
            // The event is raised even if the feature was already in the set and nothing changed.
            OnAccessLevelChanged();
        }

        /**************************************************************************/

        public void RemoveFeature(AccessControlledFeature featureToRemove)
        {
            if (!CanChangeEnabledFeatures)
            {
                return;
            }

            EnabledAccessControlledFeatures.Remove(featureToRemove);
            // The event is raised even when the feature was not in the set.
            OnAccessLevelChanged();
        }

        /**************************************************************************/
        protected virtual void OnAccessLevelChanged()
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = AccessLevelChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        /**************************************************************************/
        /// <summary>
        /// ToString override that prints the details of an access level
        /// </summary>
        /// <returns>string containing all details of an access level</returns>
        public override string ToString()
        {
            var header = "Id: " + Id + Environment.NewLine;
            var name = "Name: " + Name + Environment.NewLine;
            var password = "Pswd:" + "<Hidden>" + Environment.NewLine;
            var isDeletable = "CanBeDeleted: " + CanBeDeleted + Environment.NewLine;
            var isRenamable = "CanBeRenamed: " + CanBeRenamed + Environment.NewLine;
            var isReorderable = "CanBeReorderedInList: " + CanBeReorderedInList + Environment.NewLine;
            var changeableFeatures = "CanChangeEnabledFeatures: " + CanChangeEnabledFeatures + Environment.NewLine;
            // Joins the features with a trailing space, for example {RoutingAccess PowerOff }.
            // HashSet order is not defined, so the listed order may vary between runs.
            var features = EnabledAccessControlledFeatures.Aggregate("", (current, enabledFeature) => current + (enabledFeature + " "));
            features = "EnabledAccessControlledFeatures = {" + features + "}" + Environment.NewLine;

            // base.ToString() gives the type's full name, which comes before the bracketed block
            // of indented lines.
            return base.ToString() + "[" + Environment.NewLine
                   + "    " + header
                   + "    " + name
                   + "    " + password
                   + "    " + isDeletable
                   + "    " + isRenamable
                   + "    " + isReorderable
                   + "    " + changeableFeatures
                   + "    " + features
                   + "]" + Environment.NewLine;
        }
    }
}
