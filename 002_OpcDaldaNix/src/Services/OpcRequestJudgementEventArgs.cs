/*
 * Event data carrying a service request, an impeachment value and the OpcResult that describes it.
 * The constructor requires the request and the result. Dismiss is the only member a handler can
 * change, and it starts false.
 */
using System;

namespace Opc.DaldaNix.Services
{
    public class OpcRequestJudgementEventArgs : EventArgs
    {
        /// <summary>
        /// This is the only mutable field; the others are fixed at construction.
        /// </summary>
        private bool dismissCore;
        private readonly OpcRequestImpeachment impeachmentCore;
        private readonly OpcResult impeachmentInfoCore;
        private readonly OpcServiceRequest impeachedRequestCore;

        public OpcRequestJudgementEventArgs(OpcServiceRequest impeachedRequest, OpcRequestImpeachment impeachment, OpcResult impeachmentInfo)
        {
            ArgumentValidator.NotNull(impeachedRequest, "impeachedRequest", false);
            // Impeachment is not checked, so only the request and the result are required.
            ArgumentValidator.NotNull(impeachmentInfo, "impeachmentInfo", false);

            this.impeachedRequestCore = impeachedRequest;
            this.impeachmentCore = impeachment;
            this.impeachmentInfoCore = impeachmentInfo;
        }

        /// <summary>
        /// Handlers set this flag; the object only stores it and does not act on it itself.
        /// </summary>
        public bool Dismiss
        {
            get { return this.dismissCore; }
            set { this.dismissCore = value; }
        }

        public OpcRequestImpeachment Impeachment
        {
            get { return this.impeachmentCore; }
        }

        public OpcResult ImpeachmentInfo
        {
            get { return this.impeachmentInfoCore; }
        }

        public OpcServiceRequest ImpeachedRequest
        {
            get { return this.impeachedRequestCore; }
        }

        /// <summary>
        /// Uses the impeachment info's text when it exists and otherwise the impeachment's own
        /// text.
        /// </summary>
        public override string ToString()
        {
            OpcResult value = ImpeachmentInfo;

            if (value == null)
                return Impeachment.ToString();

            return value.ToString();
        }
    }
}
