using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ComponentModel;

namespace Ixvizo.Net
{
    /// <summary>
    /// Provides methods for sending and receiving data from a parallel WebClient object.
    /// </summary>
    public class ParallelWebClient : IDisposable
    {
        /// <summary>
        /// Clients are kept for reuse and only created when every pooled client is busy; the pool
        /// never shrinks until Dispose.
        /// </summary>
        private readonly List<WebClient> webClientPool = new List<WebClient>();
        /// <summary>
        /// Clients handed out by GetWebClient and not yet released; guarded by the pool lock.
        /// </summary>
        private readonly HashSet<WebClient> handedOutClients = new HashSet<WebClient>();
        private readonly object webClientLock = new object();

        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;


        /// <summary>
        /// Called under the pool lock whenever no idle client exists, so it should be quick and
        /// must not call back into this instance.
        /// </summary>
        private readonly Func<WebClient> webClientFactory;


        public bool IsDisposed
        {
            get;
            private set;
        }


        /// <summary>
        /// Lets callers swap in a WebClient subclass, for example one that sets its own request
        /// options, without writing a factory lambda.
        /// </summary>
        public static ParallelWebClient CreateUsing<TWebClient>() where TWebClient : WebClient, new()
        {
            return new ParallelWebClient(() => new TWebClient());
        }


        public ParallelWebClient()
            : this(() => new WebClient())
        {
        }

        public ParallelWebClient(Func<WebClient> webClientFactory)
        {
            if (webClientFactory == null) throw new ArgumentNullException("webClientFactory");

            this.webClientFactory = webClientFactory;
        }



        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadProgressChanged(e);
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnDownloadCompleted(e);
        }


        /// <summary>
        /// A client handed out here is not handed out again until ReleaseWebClient, which the
        /// callers run once an async call has started (and made it busy) or a synchronous one has
        /// ended.
        /// </summary>
        protected WebClient GetWebClient()
        {
            lock (webClientLock)
            {
                WebClient result = webClientPool.FirstOrDefault(w => !w.IsBusy && !handedOutClients.Contains(w));

                if (result == null)
                {
                    result = webClientFactory();
                    webClientPool.Add(result);
                }

                handedOutClients.Add(result);
                return result;
            }
        }

        protected void ReleaseWebClient(WebClient wc)
        {
            lock (webClientLock)
            {
                handedOutClients.Remove(wc);
            }
        }

        protected virtual void OnDownloadCompleted(AsyncCompletedEventArgs args)
        {
            var handler = DownloadFileCompleted;
            if (handler != null) handler(this, args);
        }

        protected virtual void OnDownloadProgressChanged(DownloadProgressChangedEventArgs args)
        {
            var handler = DownloadProgressChanged;
            if (handler != null) handler(this, args);
        }



        /// <summary>
        /// Downloads the resource with the specified URI to a local file.
        /// </summary>
        public IDisposable DownloadFileAsync(string fileUri, string localPath)
        {
            // The URI string doubles as the user token, so completion handlers can tell which
            // download finished.
            return DownloadFileAsync(fileUri, localPath, fileUri);
        }

        /// <summary>
        /// Downloads the resource with the specified URI to a local file. This method does not block the calling thread.
        /// </summary>
        public IDisposable DownloadFileAsync(string fileUri, string localPath, object userToken)
        {
            return DownloadFileAsync(new Uri(fileUri), localPath, userToken);
        }

        /// <summary>
        /// Downloads the resource with the specified URI to a local file. This method does not block the calling thread.
        /// </summary>
        public IDisposable DownloadFileAsync(Uri fileUri, string localPath, object userToken)
        {
            var wc = GetWebClient();

            // Removing before adding keeps exactly one subscription per handler on a reused
            // client, so events are not raised twice for the second and later downloads.
            wc.DownloadFileCompleted -= wc_DownloadFileCompleted;
            wc.DownloadProgressChanged -= wc_DownloadProgressChanged;
            wc.DownloadFileCompleted += wc_DownloadFileCompleted;
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            // Disposing the returned token cancels this download while it runs; it does not return
            // the client to the pool or dispose it.
            var token = new TaskToken(wc);
            try
            {
                wc.DownloadFileAsync(fileUri, localPath, userToken);
            }
            finally
            {
                ReleaseWebClient(wc);
            }

            return token;
        }



        /// <summary>
        /// Downloads the resource with the specified URI to a local file.
        /// </summary>
        public void DownloadFile(string fileUri, string localPath)
        {
            DownloadFile(new Uri(fileUri), localPath);
        }

        /// <summary>
        /// Downloads the resource with the specified URI to a local file.
        /// </summary>
        public void DownloadFile(Uri fileUri, string localPath)
        {
            var wc = GetWebClient();
            // This setting stays on the pooled client and carries over to later operations that
            // reuse it.
            wc.UseDefaultCredentials = true;
            try
            {
                wc.DownloadFile(fileUri, localPath);
            }
            finally
            {
                ReleaseWebClient(wc);
            }
        }


        /// <summary>
        /// Uploads the specified local file to the specified Uniform Resource Identifier (URI) using the specified network credentials.
        /// </summary>
        public void UploadFile(string sourceFilePath, string targetUri, ICredentials credentials)
        {
            UploadFile(sourceFilePath, new Uri(targetUri), credentials);
        }

        /// <summary>
        /// Uploads the specified local file to the specified Uniform Resource Identifier (URI) using the specified network credentials.
        /// </summary>
        public void UploadFile(string sourceFilePath, Uri targetUri, ICredentials credentials)
        {
            var wc = GetWebClient();
            // The credentials are taken off the pooled client again, so a later operation on it
            // does not send them to another host.
            wc.Credentials = credentials;
            try
            {
                wc.UploadFile(targetUri, sourceFilePath);
            }
            finally
            {
                wc.Credentials = null;
                ReleaseWebClient(wc);
            }
        }


        /// <summary>
        /// Cancels all pending asynchronous operations.
        /// </summary>
        public void CancelAllAsync()
        {
            lock (webClientLock)
            {
                // Only clients currently running an async operation are cancelled; each one then
                // raises its own completion event with Cancelled set.
                foreach (var wc in webClientPool.Where(wc => wc.IsBusy))
                {
                    wc.CancelAsync();
                }
            }
        }


        public virtual void Dispose()
        {
            // A second call returns at once, so clients are disposed only once.
            if (IsDisposed) return;

            lock (webClientLock)
            {
                foreach (var wc in webClientPool)
                {
                    wc.DownloadProgressChanged -= wc_DownloadProgressChanged;
                    wc.DownloadFileCompleted -= wc_DownloadFileCompleted;
                    wc.Dispose();
                }
            }

            IsDisposed = true;
        }


        /// <summary>
        /// Holds the client a single async download was started on, so that download can be
        /// cancelled without touching the others.
        /// </summary>
        protected class TaskToken : IDisposable
        {
            public WebClient WebClient
            {
                get;
                private set;
            }

            public TaskToken(WebClient wc)
            {
                WebClient = wc;
                // Once its download has finished, the token lets go of the client, which may
                // already run another download.
                AsyncCompletedEventHandler onCompleted = null;
                onCompleted = (s, e) =>
                {
                    wc.DownloadFileCompleted -= onCompleted;
                    WebClient = null;
                };
                wc.DownloadFileCompleted += onCompleted;
            }


            public void Dispose()
            {
                var wc = WebClient;
                if (wc != null) wc.CancelAsync();
            }
        }
    }
}
