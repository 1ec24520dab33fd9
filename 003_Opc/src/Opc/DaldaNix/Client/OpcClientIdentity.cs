using System;
using Opc.Ua;

namespace Opc.DaldaNix.Client {

    /// <summary>Represents the <see cref="OpcUserIdentity"/> used for client authentication.</summary>
    public class OpcClientIdentity : OpcUserIdentity {

        private string m_password;
        private string m_userName;

        /// <summary>Creates a new <see cref="OpcClientIdentity"/> instance, using the specified user name and password.</summary>
        /// <param name="userName">
        /// <para>The user name for client authentication.</para>
        /// </param>
        /// <param name="password">
        /// <para>The password for client authentication.</para>
        /// </param>
        public OpcClientIdentity(string userName, string password)
            : this(new UserIdentity(new UserNameIdentityToken() { UserName = userName, DecryptedPassword = password })) {
        }

        internal OpcClientIdentity(UserNameIdentityToken token)
            : base(token) {

            m_userName = token.UserName;
            m_password = token.DecryptedPassword;
        }

        internal OpcClientIdentity(IUserIdentity userIdentity)
            : base(userIdentity) {

            // Tokens of other kinds leave user name and password null.
            if (Token is UserNameIdentityToken userNameToken) {
                m_userName = userNameToken.UserName;
                m_password = userNameToken.DecryptedPassword;
            }
        }

        public override string DisplayName => m_userName;

        /// <summary>Gets the password for client authentication.</summary>
        public string Password => m_password;

        /// <summary>Gets the user name for client authentication.</summary>
        public string UserName => m_userName;

        public override OpcImpersonationContext Impersonate() {
            return new OpcDefaultImpersonationContext();
        }

        /// <summary>Determines whether this instance has the given <paramref name="userName"/> and <paramref name="password"/>.</summary>
        /// <param name="userName">
        /// <para>The user name for client authentication.</para>
        /// </param>
        /// <param name="password">
        /// <para>The password for client authentication.</para>
        /// </param>
        /// <returns>
        /// <para><c>True</c> if the <paramref name="userName"/> and <paramref name="password"/> are equal with this instance.</para>
        /// <para><c>False</c> otherwise.</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="userName"/> is <c>null</c>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="password"/> is <c>null</c>.</para>
        /// </exception>
        public bool Matches(string userName, string password) {
            // An empty user name is rejected, while an empty password is allowed.
            Guard.ThrowIfNullOrEmpty(userName, "userName");
            Guard.ThrowIfNullDeep(password, "password", false);

            // The user name is compared ordinally and case-sensitively; the password is only
            // checked when the name matches.
            return m_userName == userName && PasswordEquals(password);
        }

        /// <summary>
        /// Optimization is disabled so the loop always visits every character, keeping the time
        /// independent of where the first mismatch lies.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        bool PasswordEquals(string password) {
            bool flag = false;

            // Passwords of different length return false without entering the loop, e.g. "abc"
            // against "abcd".
            if (m_password.Length == password.Length) {
                flag = true;

                for (int i = 0; i < password.Length; i++) {
                    if (m_password[i] == password[i]) {
                        // Once flag is false it stays false, so one mismatched character decides
                        // the result even though the loop continues.
                        flag &= true;
                    }
                    else {
                        flag &= false;
                    }
                }
            }

            return flag;
        }
    }
}
