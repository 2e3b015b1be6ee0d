/*
 * Keeps five SNMPv3 credential settings (user name, authentication secret, privacy secret and the
 * two protocols) in private fields and builds a SharpSnmpLib User from them when asked. The
 * constructor creates one EventAssignerControl per setting, hooks its DisplayChanged event to a
 * handler, then binds it by name through the global assigner. Each handler stores the new value
 * and re-arms a one-shot timer, so the caller's callback runs 100 ms after the most recent change
 * rather than once per change. GetSnmpUserFromConfiguration reads whatever the fields hold at that
 * moment and picks no-auth, auth-only or auth-plus-privacy security.
 */
using System;
using System.Threading;
using Lextm.SharpSnmpLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Lextm.SharpSnmpLib.Security;
using TextValueEventArgs = PRIRORA.NetworkTypes.TextValueEventArgs;
using User = Lextm.SharpSnmpLib.Security.User;
using ValueEventArgs = PRIRORA.NetworkTypes.ValueEventArgs;

// ReSharper disable RedundantNameQualifier

namespace PRIRORA.Snmp
{
    /// <summary>
    /// Builds an SNMP <see cref="User"/> from the configured credentials and protocols.
    /// </summary>
    public class SnmpUser
    {
        #region Fields

        /// <summary>
        /// Storage for the Username property.
        /// </summary>
        private string _username;

        /// <summary>
        /// Storage for the Privacy property.
        /// </summary>
        private string _privacy;

        /// <summary>
        /// Storage for the Authentication property.
        /// </summary>
        private string _authentication;

        /// <summary>
        /// Storage for the AuthenticationProtocol property.
        /// </summary>
        private SnmpAuthenticationProtocol _authenticationProtocol;

        /// <summary>
        /// Storage for the PrivacyProtocol property.
        /// </summary>
        private SnmpPrivacyProtocol _privacyProtocol;

        /// <summary>
        /// Timer that invokes the update callback after a setting changes.
        /// </summary>
        private readonly Timer _updateTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="SnmpUser"/>.
        /// </summary>
        /// <param name="onUpdate">Method to invoke when the user is updated.</param>
        public SnmpUser(TimerCallback onUpdate)
        {
            PriroraAssert.Assert(onUpdate != null, "SnmpUser received null OnUpdate TimerCallback.");

            // Built with only a callback, the timer has an infinite due time and period, so it
            // stays idle until UnregisterConfig arms it; the callback's state argument is the
            // timer object itself.
            _updateTimer = new Timer(onUpdate);
            
            // The handler is attached before AssignByName, so if binding raises DisplayChanged
            // with the current value, that value already reaches the field.
            var username = new EventAssignerControl("SnmpManager.Username");
            username.DisplayChanged += UsernameChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(username, "Snmp.Username");

            var privacy = new EventAssignerControl("SnmpManager.Privacy");
            privacy.DisplayChanged += PrivacyChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(privacy, "Snmp.Privacy");

            var authentication = new EventAssignerControl("SnmpManager.Authentication");
            authentication.DisplayChanged += AuthenticationChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(authentication, "Snmp.Authentication");

            var authenticationProtocol = new EventAssignerControl("SnmpManager.AuthProtocol");
            authenticationProtocol.DisplayChanged += AuthenticationProtocolChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(authenticationProtocol, "Snmp.AuthProtocol");

            var privacyProtocol = new EventAssignerControl("SnmpManager.PrivProtocol");
            privacyProtocol.DisplayChanged += PrivacyProtocolChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(privacyProtocol, "Snmp.PrivProtocol");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Occurs when <see cref="EventAssignerControl.DisplayChanged"/>.
        /// </summary>
        private void UsernameChanged(object sender, ValueEventArgs e)
        {
            var username = e as TextValueEventArgs;
            // Event args of any other type are ignored: the field keeps its old value and the
            // timer is not re-armed.
            if (username == null) return;

            _username = username.TxtValue;
            UnregisterConfig();
        }

        /// <summary>
        /// Occurs when <see cref="EventAssignerControl.DisplayChanged"/>.
        /// </summary>
        private void AuthenticationChanged(object sender, ValueEventArgs e)
        {
            var authentication = e as TextValueEventArgs;
            if (authentication == null) return;

            _authentication = authentication.TxtValue;
            UnregisterConfig();
        }

        /// <summary>
        /// Occurs when <see cref="EventAssignerControl.DisplayChanged"/>.
        /// </summary>
        private void PrivacyChanged(object sender, ValueEventArgs e)
        {
            var privacy = e as TextValueEventArgs;
            if (privacy == null) return;

            _privacy = privacy.TxtValue;
            UnregisterConfig();
        }

        /// <summary>
        /// Occurs when <see cref="EventAssignerControl.DisplayChanged"/>.
        /// </summary>
        private void AuthenticationProtocolChanged(object sender, ValueEventArgs e)
        {
            // The protocol settings arrive as enum-typed event args rather than text; a mismatched
            // enum type fails the cast and is ignored like a wrong args type.
            EnumValueEventArgs<SnmpAuthenticationProtocol> authProt = 
                e as EnumValueEventArgs<SnmpAuthenticationProtocol>;
            if (authProt == null) return;

            _authenticationProtocol = authProt.EnumValue;
            UnregisterConfig();
        }

        /// <summary>
        /// Occurs when <see cref="EventAssignerControl.DisplayChanged"/>.
        /// </summary>
        private void PrivacyProtocolChanged(object sender, ValueEventArgs e)
        {
            EnumValueEventArgs<SnmpPrivacyProtocol> privProt = e as EnumValueEventArgs<SnmpPrivacyProtocol>;
            if (privProt == null) return;

            _privacyProtocol = privProt.EnumValue;
            UnregisterConfig();
        }


        /// <summary>
        /// Schedules the update callback after a short delay.
        /// </summary>
        private void UnregisterConfig()
        {
            // A due time of 100 ms with a period of -1 (infinite) makes the timer fire once. Each
            // call resets the due time, so three edits made 50 ms apart produce a single callback,
            // 100 ms after the third edit.
            if(_updateTimer != null)
                _updateTimer.Change(pendingKick, -1);
        }
        /// <summary>
        /// Delay in milliseconds between the last setting change and the update callback.
        /// </summary>
        private const int pendingKick = 100;


        /// <summary>
        /// Creates a user with the current information.
        /// </summary>
        /// <returns></returns>
        public User GetSnmpUserFromConfiguration()
        {
            // A null or empty authentication secret gives a no-auth, no-privacy user. The protocol
            // fields and the privacy secret are then ignored, so setting only a privacy secret
            // still yields an unsecured user.
            if (string.IsNullOrEmpty(_authentication))
                return new User(new OctetString(_username), DefaultPrivacyProvider.DefaultPair);

            IAuthenticationProvider authProvider;
            // Only Md5 and Sha1 are handled here; any other enum value throws
            // ArgumentOutOfRangeException, so the caller of this method sees the exception.
            switch (_authenticationProtocol)
            {
                case SnmpAuthenticationProtocol.Md5:
                    authProvider = new MD5AuthenticationProvider(
                        new OctetString(_authentication));
                    break;
                case SnmpAuthenticationProtocol.Sha1:
                    authProvider = new SHA1AuthenticationProvider(
                        new OctetString(_authentication));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // With an authentication secret but an empty privacy secret, the result authenticates
            // without encrypting: DefaultPrivacyProvider wraps the auth provider and the privacy
            // protocol is not consulted.
            if (string.IsNullOrEmpty(_privacy))
                return new User(new OctetString(_username), new DefaultPrivacyProvider(authProvider));

            // This initial provider is replaced by every case that does not throw, so it never
            // reaches the returned User.
            IPrivacyProvider getUser = new DefaultPrivacyProvider(authProvider);
            switch (_privacyProtocol)
            {
                case SnmpPrivacyProtocol.Des:
                    // Each privacy provider receives the privacy secret together with the
                    // authentication provider chosen above, so both secrets and both protocols
                    // shape the resulting user.
                    getUser = new DESPrivacyProvider(new OctetString(_privacy), authProvider);
                    break;
                case SnmpPrivacyProtocol.TripleDes:
                    getUser = new TripleDESPrivacyProvider(new OctetString(_privacy), authProvider);
                    break;
                case SnmpPrivacyProtocol.Aes128:
                    getUser = new AESPrivacyProvider(new OctetString(_privacy), authProvider);
                    break;
                case SnmpPrivacyProtocol.Aes192:
                    getUser = new AES192PrivacyProvider(new OctetString(_privacy), authProvider);
                    break;
                case SnmpPrivacyProtocol.Aes256:
                    getUser = new AES256PrivacyProvider(new OctetString(_privacy), authProvider);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return new User(new OctetString(_username), getUser);

        }

        #endregion

        
    }
}
