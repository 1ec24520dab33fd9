using System;

using Opc.Ua;
using Opc.DaldaNix;

/// <summary>
/// Holds connection settings for one endpoint; only the locale list is initialised, so name and
/// identity start as null and timeout at zero.
/// </summary>
internal sealed class SessionSettings
{
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="SessionSettings" /> Klasse.
    /// </summary>
#nullable disable

    public SessionSettings(ConfiguredEndpoint endpoint)
    {
        // The endpoint is required and fixed for the object's lifetime; all other settings can
        // change through the setters.
        Guard.ThrowIfNullDeep(endpoint, nameof(endpoint), false);

        this.endpoint = endpoint;
        // Starts with an empty locale collection so GetLocales never returns null.
        this.localeIds = new OpcLocaleCollection();
    }

#nullable restore

    private readonly ConfiguredEndpoint endpoint;
    private OpcLocaleCollection localeIds;
    private String sessionName;
    private Int32 timeout;
    private Boolean keepAlive;
    private IUserIdentity userIdentity;

    /// <summary>
    /// Gibt die Konfiguration des selektierten Endpunkts zurück.
    /// </summary>
    public ConfiguredEndpoint GetEndpoint()
    {
        return this.endpoint;
    }

    /// <summary>
    /// Gibt die während der Lokalisierung verwendete Sprachregion zurück.
    /// </summary>
    public OpcLocaleCollection GetLocales()
    {
        return this.localeIds;
    }

    /// <summary>
    /// Gibt den Namen der Sitzung zurück.
    /// </summary>
    public String GetSessionName()
    {
        return this.sessionName;
    }

    /// <summary>
    /// Gibt den Auszeitwert für Anforderungen zum Server in Millisekunden zurück.
    /// </summary>
    public Int32 GetTimeout()
    {
        return this.timeout;
    }

    /// <summary>
    /// Gibt zurück, ob die Sitzung aufrecht erhalten werden soll.
    /// </summary>
    public Boolean IsKeepAlive()
    {
        return this.keepAlive;
    }

    /// <summary>
    /// Gibt den für die Sitzung verwendeten Benutzer zurück.
    /// </summary>
    public IUserIdentity GetUserIdentity()
    {
        return this.userIdentity;
    }

    /// <summary>
    /// Legt den Namen der Sitzung fest.
    /// </summary>
    public void SetSessionName(String sessionName)
    {
        this.sessionName = sessionName;
    }

    /// <summary>
    /// Legt den Auszeitwert für Anforderungen zum Server in Millisekunden fest.
    /// </summary>
    public void SetTimeout(Int32 timeout)
    {
        this.timeout = timeout;
    }

    /// <summary>
    /// Legt den für die Sitzung verwendeten Benutzer fest.
    /// </summary>
    public void SetUserIdentity(IUserIdentity userIdentity)
    {
        this.userIdentity = userIdentity;
    }

    /// <summary>
    /// Legt fest, ob die Sitzung aufrecht erhalten werden soll.
    /// </summary>
    public void SetKeepAlive(Boolean keepAlive)
    {
        this.keepAlive = keepAlive;
    }
}
