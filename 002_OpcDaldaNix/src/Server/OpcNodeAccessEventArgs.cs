/*
 * Event data listing the node access tokens of one call together with its context; both are
 * required, and handlers work on the token collection passed in.
 */
using Opc.Ua.Server;

using System;

namespace Opc.DaldaNix.Server
{
    public class OpcNodeAccessEventArgs : EventArgs
    {
        private readonly OpcContext               _context;
        private readonly OpcNodeAccessTokenCollection _tokens;

        public OpcContext Context { get => _context; }
        public OpcNodeAccessTokenCollection Tokens { get => _tokens; }

        public OpcNodeAccessEventArgs(OpcContext context, OpcNodeAccessTokenCollection tokens)
        {
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            ArgumentValidator.ThrowIfNull(tokens,  nameof(tokens),  false);

            _context = context;
            _tokens  = tokens;
        }
    }
}
