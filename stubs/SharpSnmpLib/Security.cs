// Stand-in for the SNMP library's v3 security (not served by NuGet): a user with its authentication and privacy
// providers, holding the passwords the agent is configured with. The stand-in agent reads v1 and v2c only, so no
// message is authenticated or encrypted with them.
namespace Lextm.SharpSnmpLib.Security
{
    public interface IAuthenticationProvider
    {
        OctetString Password { get; }
    }

    public interface IPrivacyProvider
    {
        IAuthenticationProvider AuthenticationProvider { get; }
    }

    public sealed class MD5AuthenticationProvider : IAuthenticationProvider
    {
        public MD5AuthenticationProvider(OctetString password) { Password = password; }

        public OctetString Password { get; }
    }

    public sealed class SHA1AuthenticationProvider : IAuthenticationProvider
    {
        public SHA1AuthenticationProvider(OctetString password) { Password = password; }

        public OctetString Password { get; }
    }

    /// <summary>No authentication.</summary>
    public sealed class DefaultAuthenticationProvider : IAuthenticationProvider
    {
        public OctetString Password => null;
    }

    /// <summary>No privacy: messages go unencrypted.</summary>
    public sealed class DefaultPrivacyProvider : IPrivacyProvider
    {
        /// <summary>Neither authentication nor privacy.</summary>
        public static readonly IPrivacyProvider DefaultPair = new DefaultPrivacyProvider(new DefaultAuthenticationProvider());

        public DefaultPrivacyProvider(IAuthenticationProvider authenticationProvider) { AuthenticationProvider = authenticationProvider; }

        public IAuthenticationProvider AuthenticationProvider { get; }
    }

    /// <summary>Privacy by a cipher keyed from a password; the cipher is the subclass's name.</summary>
    public abstract class PasswordPrivacyProvider : IPrivacyProvider
    {
        protected PasswordPrivacyProvider(OctetString password, IAuthenticationProvider authenticationProvider)
        {
            Password = password;
            AuthenticationProvider = authenticationProvider;
        }

        public OctetString Password { get; }

        public IAuthenticationProvider AuthenticationProvider { get; }
    }

    public sealed class DESPrivacyProvider : PasswordPrivacyProvider
    {
        public DESPrivacyProvider(OctetString password, IAuthenticationProvider auth) : base(password, auth) { }
    }

    public sealed class TripleDESPrivacyProvider : PasswordPrivacyProvider
    {
        public TripleDESPrivacyProvider(OctetString password, IAuthenticationProvider auth) : base(password, auth) { }
    }

    public sealed class AESPrivacyProvider : PasswordPrivacyProvider
    {
        public AESPrivacyProvider(OctetString password, IAuthenticationProvider auth) : base(password, auth) { }
    }

    public sealed class AES192PrivacyProvider : PasswordPrivacyProvider
    {
        public AES192PrivacyProvider(OctetString password, IAuthenticationProvider auth) : base(password, auth) { }
    }

    public sealed class AES256PrivacyProvider : PasswordPrivacyProvider
    {
        public AES256PrivacyProvider(OctetString password, IAuthenticationProvider auth) : base(password, auth) { }
    }

    public sealed class User
    {
        public User(OctetString name, IPrivacyProvider privacy)
        {
            Name = name;
            Privacy = privacy;
        }

        public OctetString Name { get; }

        public IPrivacyProvider Privacy { get; }
    }
}
