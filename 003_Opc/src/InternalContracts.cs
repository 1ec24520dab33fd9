/*
 * Declares internal contracts for change notification, pattern matching and per-request header
 * objects. A ContextualHeader carries an OpcContext and an endpoint. The two derived interfaces
 * add the OPC service request, or the request and the response.
 */
using System;
using System.Net;
using Opc.DaldaNix;
using Opc.DaldaNix.Services;

/// <summary>
/// Disposable, so registered handlers can be dropped together with the notifier.
/// </summary>
internal interface IChangeNotifier : IDisposable
{
    void AddChangeHandler(EventHandler handler);

    void RemoveChangeHandler(EventHandler handler);
}

[System.Reflection.Preserve]
internal interface IPatternMatcher
{
    void MatchPattern(Func<string, bool> predicate, string pattern, string value);
}

internal interface ContextualHeader
{
    void Attach(OpcContext context);

    EndPoint GetEndPoint();

    OpcContext GetContext();

    void SetContext(OpcContext context);
}

internal interface OwnedRequestHeader : ContextualHeader
{
    void ProcessRequest(OpcServiceRequest request);

    EndPoint LocalEndpoint { get; }

    EndPoint RemoteEndpoint { get; }

    OpcContext Context { get; set; }

    OpcServiceRequest Request { get; set; }
}

[System.Reflection.Preserve]
internal delegate Exception ExceptionCallback(LicenseInfo license, FilterResult result);

internal interface IHeaderRequestResponseHolder : ContextualHeader
{
    void HandleRequest(OpcServiceRequest request);

    void HandleResponse(OpcServiceResponse response);

    OpcServiceRequest GetRequest();

    void SetRequest(OpcServiceRequest request);

    OpcServiceResponse GetResponse();

    void SetResponse(OpcServiceResponse response);
}
