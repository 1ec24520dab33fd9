using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Represents the endpoint and operation access configurations of an <see cref="OpcServer"/>.
	/// </summary>
	public class OpcSecurity
	{
		List<OpcAccessControlList> m_accessControls;
		OpcAccessControlListReadOnlyCollection m_readOnlyAccessControls;
		OpcAnonymousAcl m_anonymous;
		OpcCertificateAcl m_certificate;
		OpcIssuedTokenAcl m_issuedToken;
		OpcServer m_owner;
		OpcSecurityPolicyCollection m_policies;
		OpcUserNameAcl m_userName;

		/// <summary>
		/// Builds the four built-in lists; their order in m_accessControls sets the order every
		/// check below walks them.
		/// </summary>
		internal OpcSecurity(OpcServer owner)
		{
			// Throws on a null owner, since every list and the policy collection are bound to it.
			OpcValidate.Begin()
				.Argument(owner, nameof(owner)).IsNotNull()
				.OkayIfTrue(false);

			m_owner = owner;
			m_accessControls = new List<OpcAccessControlList>();
			// The read-only wrapper is over the same list, so callers see the lists but cannot add
			// or remove any.
			m_readOnlyAccessControls = new OpcAccessControlListReadOnlyCollection(m_accessControls);

			m_anonymous = new OpcAnonymousAcl(m_owner);
			// Anonymous is checked first, then user name, certificate and issued token; changing
			// the Add order changes which list authenticates a token first.
			m_accessControls.Add(m_anonymous);

			m_userName = new OpcUserNameAcl(m_owner);
			m_accessControls.Add(m_userName);

			m_certificate = new OpcCertificateAcl(m_owner);
			m_accessControls.Add(m_certificate);

			m_issuedToken = new OpcIssuedTokenAcl(m_owner);
			m_accessControls.Add(m_issuedToken);

			m_policies = new OpcSecurityPolicyCollection(m_owner);
		}

		/// <summary>
		/// Gets the read-only collection of security access control lists.
		/// </summary>
		public OpcAccessControlListReadOnlyCollection AccessControlLists
		{
			get { return m_readOnlyAccessControls; }
		}

		/// <summary>
		/// Gets the anonymous user access control list container.
		/// </summary>
		public OpcAnonymousAcl Anonymous
		{
			get { return m_anonymous; }
		}

		/// <summary>
		/// Gets the certificate user access control list container.
		/// </summary>
		public OpcCertificateAcl Certificate
		{
			get { return m_certificate; }
		}

		/// <summary>
		/// Gets the issued token user access control list container.
		/// </summary>
		public OpcIssuedTokenAcl IssuedToken
		{
			get { return m_issuedToken; }
		}

		/// <summary>
		/// Gets the owning server hosting this instance.
		/// </summary>
		public OpcServer Owner
		{
			get { return m_owner; }
		}

		/// <summary>
		/// Gets the collection of all security policies.
		/// </summary>
		public OpcSecurityPolicyCollection Policies
		{
			get { return m_policies; }
		}
		
		/// <summary>
		/// Gets the user name/password user access control list container.
		/// </summary>
		public OpcUserNameAcl UserName
		{
			get { return m_userName; }
		}

		/// <summary>
		/// Authenticates the specified identity token and returns the <see cref="OpcPrincipal"/> instance representing the authenticated user.
		/// </summary>
		/// <param name="identityToken">The identity token to authenticate.</param>
		/// <returns>
		/// The authenticated user principal if the <paramref name="identityToken" /> was successfully authenticated; otherwise, <c>null</c>.
		/// </returns>
		public OpcPrincipal Authenticate(object identityToken)
		{
			// Stays null when no list is enabled or none accepts the token, and null is what
			// callers get on failure.
			OpcPrincipal authenticated = null;
			foreach (var accessControl in m_accessControls)
			{
				if (!accessControl.IsEnabled)
					continue;
				
				// The first enabled list that returns a principal wins; later lists are not asked.
				authenticated = accessControl.Authenticate(identityToken);
				if (authenticated != null)
					break;
			}
			return authenticated;
		}

		/// <summary>
		/// Determines whether the endpoint of the current security context is enabled based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose endpoint access to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list allows connecting to the endpoint of the current security context; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		public bool IsEndpointEnabled(OpcPrincipal principal)
		{
			return IsEndpointEnabled(principal, OpcEndpointIdentity.GetCurrent());
		}

		/// <summary>
		/// Determines whether the specified endpoint is enabled based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose endpoint access to verify.</param>
		/// <param name="endpoint">The endpoint to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list allows connecting to the specified endpoint; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="endpoint"/> is <c>null</c>.</exception>
		public bool IsEndpointEnabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
		{
			// Both arguments are checked before any list is asked, so a null throws even when
			// every list is disabled.
			OpcValidate.Begin()
				.Argument(principal, nameof(principal)).IsNotNull()
				.OkayIfTrue(false)
				.Argument(endpoint, nameof(endpoint)).IsNotNull()
				.OkayIfTrue(false);

			// Any single enabled list granting access is enough; disabled lists are skipped and
			// never deny.
			foreach (var accessControl in m_accessControls)
			{
				if(!accessControl.IsEnabled)
					continue;
				
				if (accessControl.IsEndpointEnabled(principal, endpoint))
					return true;
			}
			// With every list disabled the endpoint counts as not enabled.
			return false;
		}

		/// <summary>
		/// Determines whether the endpoint of the current security context is denied based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose endpoint access to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list denies connecting to the endpoint of the current security context; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		public bool IsEndpointDisabled(OpcPrincipal principal)
		{
			return IsEndpointDisabled(principal, OpcEndpointIdentity.GetCurrent());
		}

		/// <summary>
		/// Determines whether the specified endpoint is denied based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose endpoint access to verify.</param>
		/// <param name="endpoint">The endpoint to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list denies connecting to the specified endpoint; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="endpoint"/> is <c>null</c>.</exception>
		public bool IsEndpointDisabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
		{
			OpcValidate.Begin()
				.Argument(principal, nameof(principal)).IsNotNull()
				.OkayIfTrue(false)
				.Argument(endpoint, nameof(endpoint)).IsNotNull()
				.OkayIfTrue(false);

			// Checked apart from IsEndpointEnabled, so a caller may get true from both; each
			// method only answers its own question.
			foreach (var accessControl in m_accessControls)
			{
				if (!accessControl.IsEnabled)
					continue;

				if (accessControl.IsEndpointDisabled(principal, endpoint))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified operation is allowed based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose operation permissions to verify.</param>
		/// <param name="operation">The operation to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list allows performing the specified operation; 
		/// otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="operation"/> is <c>null</c>.</exception>
		public bool IsOperationAllowed(OpcPrincipal principal, OpcOperationType operation)
		{
			OpcValidate.Begin()
				.Argument(principal, nameof(principal)).IsNotNull()
				.OkayIfTrue(false)
				.Argument(operation, nameof(operation)).IsNotNull()
				.OkayIfTrue(false);

			// Allowed as soon as one enabled list allows it; no list's deny is weighed here.
			foreach (var accessControl in m_accessControls)
			{
				if(!accessControl.IsEnabled)
					continue;
				
				if (accessControl.IsOperationAllowed(principal, operation))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified operation is allowed based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose operation permissions to verify.</param>
		/// <param name="operation">The operation to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list allows performing the specified operation; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		public bool IsOperationAllowed(OpcPrincipal principal, OpcRequestType operation)
		{
			// Wraps the request type so it goes through the same operation check as other
			// operation types.
			return IsOperationAllowed(principal, new OpcRequestOperationType(operation));
		}

		/// <summary>
		/// Determines whether the specified operation is denied based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose operation permissions to verify.</param>
		/// <param name="operation">The operation to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list denies performing the specified operation; 
		/// otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="operation"/> is <c>null</c>.</exception>
		public bool IsOperationDenied(OpcPrincipal principal, OpcOperationType operation)
		{
			OpcValidate.Begin()
				.Argument(principal, nameof(principal)).IsNotNull()
				.OkayIfTrue(false)
				.Argument(operation, nameof(operation)).IsNotNull()
				.OkayIfTrue(false);

			// Denied as soon as one enabled list denies it; with none enabled the result is false.
			foreach (var accessControl in m_accessControls)
			{
				if(!accessControl.IsEnabled)
					continue;
				
				if (accessControl.IsOperationDenied(principal, operation))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified operation is denied based on the enabled access control lists.
		/// </summary>
		/// <param name="principal">The principal whose operation permissions to verify.</param>
		/// <param name="operation">The operation to verify.</param>
		/// <returns>
		/// <c>true</c> if any enabled access control list denies performing the specified operation; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="principal"/> is <c>null</c>.</exception>
		public bool IsOperationDenied(OpcPrincipal principal, OpcRequestType operation)
		{
			return IsOperationDenied(principal, new OpcRequestOperationType(operation));
		}

		/// <summary>
		/// Initializes every list, disabled ones too, so one enabled later is ready.
		/// </summary>
		internal void Initialize()
		{
			foreach (var accessControl in m_accessControls)
			{
				accessControl.Configure();
			}
		}
	}
}
