/*
 * Gathers the external-communications settings: SNMP controls, an MIB export switch, and the
 * Ember+, TSL UMD and Dante domain sub-panels. The constructor creates all ten children and
 * attaches one shared length rule to the two SNMP password fields. It also listens to the SNMP
 * switch, so that two derived button states stay in step with it. LoadInScope loads scoped
 * children and then binds the SNMP and MIB controls under "Snmp." keys. Dispose clears every
 * reference before the base container disposes.
 */
using System.Windows.Controls;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class ExternalCommsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel _snmpEnabled;
        private StringAssignerControlViewModel _snmpUsername;
        private ValueDisplayStringViewModel _snmpPrivacy;
        private ValueDisplayStringViewModel _snmpAuthentication;
        private GenericEnumValueNameAssignerControlViewModel _snmpPrivProtocol;
        private GenericEnumValueNameAssignerControlViewModel _snmpAuthProtocol;
        private LedSwitchAssignerControlViewModel _exportMibFile;
        private EmberPlusNetworkOptionsViewModel _emberPlusNetworkOptions;
        private TslUmdNetworkOptionsViewModel _tslUmdNetworkOptions;
        private DanteDomainsViewModel _danteDomainsViewModel;

        public ExternalCommsViewModel()
        {
            AddChildren
                (
                SnmpEnabled = new LedSwitchAssignerControlViewModel(),
                SnmpUsername = new StringAssignerControlViewModel(),
                SnmpPrivacy = new ValueDisplayStringViewModel(),
                SnmpAuthentication = new ValueDisplayStringViewModel(),
                SnmpPrivProtocol = new GenericEnumValueNameAssignerControlViewModel(),
                SnmpAuthProtocol = new GenericEnumValueNameAssignerControlViewModel(),
                ExportMibFile = new LedSwitchAssignerControlViewModel(),
                EmberPlusNetworkOptions = new EmberPlusNetworkOptionsViewModel(),
                TslUmdNetworkOptions = new TslUmdNetworkOptionsViewModel(),
                DanteDomainsViewModel = new DanteDomainsViewModel()
                );

            //add a rule for passwords to either be empty or at least 8 characters long
            var rule = new MinCharsOrBlankValidationRule
            {
                MinChars = 8,
                ValidatesOnTargetUpdated = true
            };

            // One rule instance is shared by both password fields. With MinChars 8, an empty value
            // passes, "abc" (3 characters) fails, and any value of 8 or more characters passes.
            // ValidatesOnTargetUpdated makes the check also run when a value is pushed into the
            // field, not only when the user edits it.
            SnmpAuthentication.ValidationRules.Add(rule);
            SnmpPrivacy.ValidationRules.Add(rule);
            
            // SnmpEnabledButtonState and SnmpDisabledButtonState have no backing fields and are
            // computed from SnmpEnabled. Without this handler raising notifications for them,
            // bound views would not refresh when the switch changes.
            SnmpEnabled.BoolLedStateChanged += SnmpEnabledStateChanged;
        }

        public LedSwitchAssignerControlViewModel SnmpEnabled
        {
            get { return _snmpEnabled; }
            private set { _snmpEnabled = value; }
        }

        public StringAssignerControlViewModel SnmpUsername
        {
            get { return _snmpUsername; }
            private set { _snmpUsername = value; }
        }

        public ValueDisplayStringViewModel SnmpPrivacy
        {
            get { return _snmpPrivacy; }
            private set { _snmpPrivacy = value; }
        }

        public ValueDisplayStringViewModel SnmpAuthentication
        {
            get { return _snmpAuthentication; }
            private set { _snmpAuthentication = value; }
        }

        public GenericEnumValueNameAssignerControlViewModel SnmpPrivProtocol
        {
            get { return _snmpPrivProtocol; }
            private set { _snmpPrivProtocol = value; }
        }

        public GenericEnumValueNameAssignerControlViewModel SnmpAuthProtocol
        {
            get { return _snmpAuthProtocol; }
            private set { _snmpAuthProtocol = value; }
        }

        /// <summary>
        /// This is read straight from the switch's BoolLedState on every get.
        /// SnmpDisabledButtonState is always its negation, so exactly one of the two is true at any
        /// time.
        /// </summary>
        public bool SnmpEnabledButtonState
        {
            get { return SnmpEnabled.BoolLedState; }
        }

        public bool SnmpDisabledButtonState
        {
            get { return !SnmpEnabled.BoolLedState; }
        }

        public LedSwitchAssignerControlViewModel ExportMibFile
        {
            get { return _exportMibFile; }
            private set { _exportMibFile = value; }
        }

        /// <summary>
        /// Both names are raised together because both getters depend on the same LED state.
        /// </summary>
        private void SnmpEnabledStateChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged("SnmpEnabledButtonState");
            OnPropertyChanged("SnmpDisabledButtonState");
        }

        public EmberPlusNetworkOptionsViewModel EmberPlusNetworkOptions
        {
            get { return _emberPlusNetworkOptions; }
            private set { _emberPlusNetworkOptions = value; }
        }

        public TslUmdNetworkOptionsViewModel TslUmdNetworkOptions
        {
            get { return _tslUmdNetworkOptions; }
            private set { _tslUmdNetworkOptions = value; }
        }

        public DanteDomainsViewModel DanteDomainsViewModel
        {
            get { return _danteDomainsViewModel; }
            private set { _danteDomainsViewModel = value; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Sub-panels are handled by LoadAllScopedChildren before this container binds its own
            // seven controls. The keys below are written in full, each starting with "Snmp.".
            // ExportMibFile also uses an "Snmp." key even though its property name does not say
            // so.
            LoadAllScopedChildren(assignerScope);
            
            assignerScope.BuildAssignerControls(
                new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                    {
                        {SnmpEnabled, "Snmp.Enabled"},
                        {SnmpUsername, "Snmp.Username"},
                        {SnmpPrivacy, "Snmp.Privacy"},
                        {SnmpAuthentication, "Snmp.Authentication"},
                        {SnmpPrivProtocol, "Snmp.PrivProtocol"},
                        {SnmpAuthProtocol, "Snmp.AuthProtocol"},
                        {ExportMibFile, "Snmp.ExportMibFile"},
                    }
                );
        }

        #endregion

        /// <summary>
        /// Only explicit disposal clears the ten references. base.Dispose runs in the finally block
        /// either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SnmpEnabled = null;
                    SnmpUsername = null;
                    SnmpPrivacy = null;
                    SnmpAuthentication = null;
                    SnmpPrivProtocol = null;
                    SnmpAuthProtocol = null;
                    ExportMibFile = null;
                    EmberPlusNetworkOptions = null;
                    TslUmdNetworkOptions = null;
                    DanteDomainsViewModel = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
