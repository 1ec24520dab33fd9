namespace Opc.Ua {
    
    
    /// <summary>
    /// <para xml:lang="it">Specifica il tipo di controllo di accesso.</para>
    /// <para xml:lang="nl">Geeft het type toegangscontrole.</para>
    /// <para>Specifies the type of the access control.</para>
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/SDK/Configuration.xsd")]
    public enum AccessControlType {
        
        /// <summary>
        /// <para xml:lang="it">Permetti l'accesso.</para>
        /// <para xml:lang="nl">Geef toegang.</para>
        /// <para>Permit the access.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Allow = 0,
        
        /// <summary>
        /// <para xml:lang="it">Rifiuta l'accesso.</para>
        /// <para xml:lang="nl">Negeer toegang.</para>
        /// <para>Deny the access.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deny = 1,
    }
    
    /// <summary>
    /// <para xml:lang="it">Elenco dei diritti di accesso all'applicazione.</para>
    /// <para xml:lang="nl">Toegangsrechten voor de toepassing.</para>
    /// <para>List of application access rights.</para>
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/SDK/Configuration.xsd")]
    public enum ApplicationAccessRight {
        
        /// <summary>
        /// <para xml:lang="it">Elenco dei diritti di accesso all'applicazione.</para>
        /// <para xml:lang="nl">Toegangsrechten voor de toepassing.</para>
        /// <para>List of application access rights.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        /// <summary>
        /// <para xml:lang="it">Elenco dei diritti di accesso all'applicazione.</para>
        /// <para xml:lang="nl">Toegangsrechten voor de toepassing.</para>
        /// <para>List of application access rights.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Run = 1,
        
        /// <summary>
        /// <para xml:lang="it">Elenco dei diritti di accesso all'applicazione.</para>
        /// <para xml:lang="nl">Toegangsrechten voor de toepassing.</para>
        /// <para>List of application access rights.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Update = 2,
        
        /// <summary>
        /// <para xml:lang="it">Elenco dei diritti di accesso all'applicazione.</para>
        /// <para xml:lang="nl">Toegangsrechten voor de toepassing.</para>
        /// <para>List of application access rights.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Configure = 3,
    }
    
    /// <summary>
    /// <para xml:lang="it">Specifica su quale server COM di destinazione l'applicazione punta.</para>
    /// <para xml:lang="nl">Specificeert op welke COM-server de applicatie is gericht.</para>
    /// <para>Specifies on which target COM server the application points to.</para>
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/SDK/Configuration.xsd")]
    public enum ComSpecification {
        
        /// <summary>
        /// <para xml:lang="it">Specifica il server DA Comunication.</para>
        /// <para xml:lang="nl">Geeft de DA-communicatieserver aan.</para>
        /// <para>Specifies the DA communication server.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DA = 0,
        
        /// <summary>
        /// <para xml:lang="it">Specifica il server di comunicazione AE.</para>
        /// <para xml:lang="nl">Geeft de AE-communicatieserver aan.</para>
        /// <para>Specifies the AE communication server.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AE = 1,
        
        /// <summary>
        /// <para xml:lang="it">Specifica il server di comunicazione HDA.</para>
        /// <para xml:lang="nl">Geeft de HDA-communicatieserver aan.</para>
        /// <para>Specifies the HDA communication server.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HDA = 2,
    }
    
    /// <summary>
    /// <para xml:lang="it">Definisce l'id della colonna nella tabella degli eventi se sono presenti.</para>
    /// <para xml:lang="nl">Definieert het ID van de kolom in de gebeurtenistabel of die er is.</para>
    /// <para>Defines the id of the column in the events table if present.</para>
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [System.FlagsAttribute()]
    [PK]
    public enum AlarmMask : ushort {
        
        /// <summary>
        /// <para xml:lang="it">Definisce l'id della colonna nella tabella degli eventi se sono presenti.</para>
        /// <para xml:lang="nl">Definieert het ID van de kolom in de gebeurtenistabel of die er is.</para>
        /// <para>Defines the id of the column in the events table if present.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="None_0")]
        None = 0,
        
        /// <summary>
        /// <para xml:lang="it">Definisce l'id della colonna nella tabella degli eventi se sono presenti.</para>
        /// <para xml:lang="nl">Definieert het ID van de kolom in de gebeurtenistabel of die er is.</para>
        /// <para>Defines the id of the column in the events table if present.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Active_1")]
        Active = 1,
        
        /// <summary>
        /// <para xml:lang="it">Definisce l'id della colonna nella tabella degli eventi se sono presenti.</para>
        /// <para xml:lang="nl">Definieert het ID van de kolom in de gebeurtenistabel of die er is.</para>
        /// <para>Defines the id of the column in the events table if present.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Unacknowledged_2")]
        Unacknowledged = 2,
        
        /// <summary>
        /// <para xml:lang="it">Definisce l'id della colonna nella tabella degli eventi se sono presenti.</para>
        /// <para xml:lang="nl">Definieert het ID van de kolom in de gebeurtenistabel of die er is.</para>
        /// <para>Defines the id of the column in the events table if present.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Unconfirmed_4")]
        Unconfirmed = 4,
    }
    
    /// <summary>
    /// <para xml:lang="it">Definisce se il modo dell'interfaccia di rete utilizza una comunicazione full o half duplex.</para>
    /// <para xml:lang="nl">Definieert of de modus van de netwerkinterface volledige of halve duplex-communicatie gebruikt.</para>
    /// <para>Defines if the modus of the network interface uses a full or half duplex communication.</para>
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [PK]
    public enum Duplex {
        
        /// <summary>
        /// <para xml:lang="it">Definisce se il modo dell'interfaccia di rete utilizza una comunicazione full o half duplex.</para>
        /// <para xml:lang="nl">Definieert of de modus van de netwerkinterface volledige of halve duplex-communicatie gebruikt.</para>
        /// <para>Defines if the modus of the network interface uses a full or half duplex communication.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Full_0")]
        Full = 0,
        
        /// <summary>
        /// <para xml:lang="it">Definisce se il modo dell'interfaccia di rete utilizza una comunicazione full o half duplex.</para>
        /// <para xml:lang="nl">Definieert of de modus van de netwerkinterface volledige of halve duplex-communicatie gebruikt.</para>
        /// <para>Defines if the modus of the network interface uses a full or half duplex communication.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Half_1")]
        Half = 1,
        
        /// <summary>
        /// <para xml:lang="it">Definisce se il modo dell'interfaccia di rete utilizza una comunicazione full o half duplex.</para>
        /// <para xml:lang="nl">Definieert of de modus van de netwerkinterface volledige of halve duplex-communicatie gebruikt.</para>
        /// <para>Defines if the modus of the network interface uses a full or half duplex communication.</para>
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Unknown_2")]
        Unknown = 2,
    }
    
    /// <summary>
    /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
    /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
    /// <para>Specifies the feedback on the condition branch retention.</para>
    /// </summary>
    internal enum ConditionRetainPolicy {
        
        /// <summary>
        /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
        /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
        /// <para>Specifies the feedback on the condition branch retention.</para>
        /// </summary>
        Manual,
        
        /// <summary>
        /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
        /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
        /// <para>Specifies the feedback on the condition branch retention.</para>
        /// </summary>
        EnabledOnly,
        
        /// <summary>
        /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
        /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
        /// <para>Specifies the feedback on the condition branch retention.</para>
        /// </summary>
        ActiveOnly,
        
        /// <summary>
        /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
        /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
        /// <para>Specifies the feedback on the condition branch retention.</para>
        /// </summary>
        ActiveOrUnacknowledged,
        
        /// <summary>
        /// <para xml:lang="it">Specifica la retroazione sulla conservazione del ramo di condizione.</para>
        /// <para xml:lang="nl">Geeft feedback over de brancheconditie.</para>
        /// <para>Specifies the feedback on the condition branch retention.</para>
        /// </summary>
        ActiveOrUnconfirmed,
    }
    
    /// <summary>
    /// <para xml:lang="it">Definisce un metodo in modo asincrono.</para>
    /// <para xml:lang="nl">Definieert een methode op een asynchrone manier.</para>
    /// <para>Defines a method in an asynchronous way.</para>
    /// </summary>
    /// <remarks>
    /// <para xml:lang="it">Metodi che vengono definiti come asincroni, devono essere eseguiti da un thread di lavoro per evitare il blocco dell'elaborazione dei servizi.</para>
    /// <para xml:lang="nl">Methoden die zijn gedefinieerd als asynchroon, moeten worden uitgevoerd door een werk-thread om te voorkomen dat de servicesverwerking wordt geblokkeerd.</para>
    /// <para>Methods that are defined as async, must be executed by a worker thread to avoid blocking the service processing.</para>
    /// </remarks>
    internal interface IAsyncMethodState {
        
        /// <summary>
        /// <para xml:lang="it">Definisce un metodo in modo asincrono.</para>
        /// <para xml:lang="nl">Definieert een methode op een asynchrone manier.</para>
        /// <para>Defines a method in an asynchronous way.</para>
        /// </summary>
        /// <remarks>
        /// <para xml:lang="it">Le operazioni chiamate su un elemento del server dai client OPC Unified Architecture utilizzano un modello sincrono per fornire risposte alle chiamate.
        /// Queste operazioni possono impiegare un tempo significativo per il completamento, il che rende facile il superamento dei timeout.
        /// Pertanto il server deve essere in grado di gestire più chiamate da parte dello stesso client, questa volta solo in modo asincrono.
        /// Se il client non può eseguire chiamate asincrone o se il server non supporta chiamate asincrone a un determinato metodo,
        /// queste verranno chiamate sincronamente.</para>
        /// <para xml:lang="nl">De bewerkingen aangeroepen op een serverobject door OPC Unified Architecture-clients gebruiken een synchroon model om antwoorden op de aanroepen te bieden.
        /// Deze bewerkingen kunnen een aanzienlijke tijd nodig hebben om te voltooien, wat het gemakkelijk maakt om time-outs te overschrijden.
        /// De server moet daarom meerdere aanroepen van dezelfde client kunnen verwerken, maar dan alleen op een asynchrone manier.
        /// Als de client geen asynchrone aanroepen kan doen of als de server geen asynchrone aanroepen ondersteunt voor een bepaalde methode,
        /// deze worden synchroon aangeroepen.</para>
        /// <para>Operations called on a server object by OPC Unified Architecture clients use a synchronous model to provide responses to the calls.
        /// These operations can take a significant time to complete, which makes it easy to exceed timeouts.
        /// Therefore the server must be able to process multiple calls from the same client, but this time only in an asynchronous way.
        /// If the client cannot make asynchronous calls or if the server does not support asynchronous calls to a certain method,
        /// these will be called synchronously.</para>
        /// </remarks>
        /// <param name="context">
        /// <para xml:lang="it">Il contesto di sistema nel quale la chiamata è stata fatta.</para>
        /// <para xml:lang="nl">De systeemcontext waarin de beller is gebeld.</para>
        /// <para>The system context in which the caller is made.</para>
        /// </param>
        /// <param name="objectId">
        /// <para xml:lang="it">Un identificativo per la chiamata.</para>
        /// <para xml:lang="nl">Een ID voor de oproep.</para>
        /// <para>An id for the call.</para>
        /// </param>
        /// <param name="inputArguments">
        /// <para xml:lang="it">Gli argomenti di input.</para>
        /// <para xml:lang="nl">De invoerargumenten.</para>
        /// <para>The input arguments.</para>
        /// </param>
        /// <param name="argumentErrors">
        /// <para xml:lang="it">Gli errori di argomento.</para>
        /// <para xml:lang="nl">De argumentfouten.</para>
        /// <para>The argument errors.</para>
        /// </param>
        /// <param name="outputArguments">
        /// <para xml:lang="it">Gli argomenti di uscita.</para>
        /// <para xml:lang="nl">De uitvoerargumenten.</para>
        /// <para>The output arguments.</para>
        /// </param>
        /// <returns>
        /// <para xml:lang="it">Restituisce lo stato del servizio.</para>
        /// <para xml:lang="nl">Retourneert de service-status.</para>
        /// <para>Returns the service status.</para>
        /// </returns>
        System.Threading.Tasks.Task<ServiceResult> CallAsync(ISystemContext context, NodeId objectId, System.Collections.Generic.IList<Variant> inputArguments, System.Collections.Generic.IList<ServiceResult> argumentErrors, System.Collections.Generic.IList<Variant> outputArguments);
    }
}
