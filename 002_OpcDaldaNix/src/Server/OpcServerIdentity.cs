namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.DaldaNix;
    using System;
    using System.Text;

    /// <summary>Represents the identity of a server user.</summary>
    public class OpcServerIdentity : OpcUserIdentity
    {
        /// <summary>Initializes a new instance of the <see cref="OpcServerIdentity"/> class.</summary>
        public OpcServerIdentity(String userName)
            : this(userName, new Byte[0])
        {

        }

        /// <summary>Initializes a new instance of the <see cref="OpcServerIdentity"/> class.</summary>
        public OpcServerIdentity(String userName, String password)
            : this(new UserIdentity(new UserNameIdentityToken { UserName = userName, DecryptedPassword = password }))
        {
            // These checks run only after the base constructor has built the token, so a null user
            // name is reported here, not earlier.
            ArgumentGuard.NotNull(userName, "userName");
            ArgumentGuard.NotNull(password, "password", false);
            // Recomputes Password from TransformPassword so that Matches, which compares the
            // encoded bytes, works for this identity.
            ChangePassword(password);
        }

        /// <summary>Initializes a new instance of the <see cref="OpcServerIdentity"/> class.</summary>
        public OpcServerIdentity(String userName, Byte[] password)
            : this(new UserIdentity(new UserNameIdentityToken { UserName = userName, Password = password }))
        {
            ArgumentGuard.NotNull(userName, "userName");
            // The byte array is stored as given, not copied, so later changes by the caller show
            // through.
            ArgumentGuard.NotNull(password, "password", false);
        }

        /// <summary>Initializes a new instance of the <see cref="OpcServerIdentity"/> class.</summary>
        internal OpcServerIdentity(UserNameIdentityToken token)
            : base(token)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="OpcServerIdentity"/> class.</summary>
        internal OpcServerIdentity(IUserIdentity identity)
            : base(identity)
        {
        }

        /// <summary>Gets the display name of the user identity.</summary>
        public override String DisplayName
        {
            get { return this.UserName; }
        }

        /// <summary>Gets the user name.</summary>
        public String UserName
        {
            get { return (this.Token as UserNameIdentityToken)?.UserName; }
        }

        /// <summary>Changes the password of the user identity.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="password"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void ChangePassword(String password)
        {
            ArgumentGuard.NotNull(password, "password", false);
            // A null transform result is stored as an empty array, so Password is never null after
            // this call.
            Byte[] encryptedPassword = this.TransformPassword(password) ?? new Byte[0];

            if (this.Token is UserNameIdentityToken token)
            {
                token.Password = encryptedPassword;
                token.DecryptedPassword = password;

                return;
            }

            // Reached when the token is not a user name token, e.g. for identities wrapped from
            // other token types.
            throw new InvalidOperationException();
        }

        /// <summary>Changes the encrypted password of the user identity.</summary>
        /// <remarks>The method <see cref="ChangePassword(Byte[])"/> resets the underlying decrypted password value to <b>null</b> and copies the specified <paramref name="password"/>.</remarks>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="password"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void ChangePassword(Byte[] password)
        {
            ArgumentGuard.NotNull(password, "password", false);
            Byte[] encryptedPassword = new Byte[password.Length];
            // A copy is stored, so later changes to the caller's array do not alter the token.
            Array.Copy(password, encryptedPassword, password.Length);

            if (this.Token is UserNameIdentityToken token)
            {
                token.Password = encryptedPassword;
                // Cleared so that a stale plain-text password cannot disagree with the new bytes.
                token.DecryptedPassword = null;

                return;
            }

            throw new InvalidOperationException();
        }

        /// <summary>Impersonates the user identity.</summary>
        public override OpcImpersonationContext Impersonate()
        {
            return new OpcDefaultImpersonationContext();
        }

        /// <summary>Determines whether the specified user identity represents the same object as this instance.</summary>
        public virtual Boolean Matches(String userName, String password)
        {
            ArgumentGuard.NotNull(userName, "userName");
            ArgumentGuard.NotNull(password, "password", false);

            // User names compare ordinally, so case matters.
            if (String.Equals(this.UserName, userName, StringComparison.Ordinal))
            {
                Byte[] leftValue = this.GetEncryptedPassword();
                Byte[] rightValue = this.TransformPassword(password);

                // Both sides are encoded with TransformPassword, so an override must be
                // deterministic for stored and supplied passwords to match.
                return CryptoProvider.AreEqual(new ArraySegment<Byte>(leftValue), new ArraySegment<Byte>(rightValue));
            }

            return false;
        }

        /// <summary>Encrypts the password using the native encryption.</summary>
        protected virtual Byte[] TransformPassword(String password)
        {
            // Encodes as UTF-16 little-endian: "ab" becomes the four bytes 61 00 62 00.
            return Encoding.Unicode.GetBytes(password);
        }

        /// <summary>Gets the encrypted password without using a decrypted password.</summary>
        private Byte[] GetEncryptedPassword()
        {
            return (this.Token as UserNameIdentityToken)?.Password;
        }
    }
}
