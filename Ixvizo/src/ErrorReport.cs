using System;
using System.Collections.Generic;
using System.IO;
using Ixvizo.Net;

namespace Ixvizo
{
    /// <summary>
    /// An error report posted as a form to a report service: the Data entries and the exception
    /// text or the user's comments.
    /// </summary>
    public class ErrorReport
    {
        private readonly HttpRequest request;

        public IDictionary<string, object> Data { get { return request.PostData; } }

        public event EventHandler<ErrorReportSentEventArgs> Sent;
        public event EventHandler<ErrorEventArgs> Error;


        private ErrorReport(string serviceUri)
        {
            request = new HttpRequest(serviceUri);
        }
        public ErrorReport(string serviceUri, Exception exception) : this(serviceUri)
        {
            Data.Add("exception", exception.ToString());
        }
        public ErrorReport(string serviceUri, string userComments) : this(serviceUri)
        {
            Data.Add("comments", userComments);
        }


        /// <summary>
        /// Sends the report and raises Sent, or Error when it could not be sent; it never throws,
        /// so it is safe in a crash handler.
        /// </summary>
        public void SendReport()
        {
            try
            {
                request.Send();
            }
            catch (Exception ex)
            {
                Log.Error("Could not send the error report to '{0}': {1}", request.Uri, ex.Message);
                Error.RaiseEvent(this, new ErrorEventArgs(ex));
                return;
            }
            Sent.RaiseEvent(this, new ErrorReportSentEventArgs(request.ResponseText));
        }
    }
}
