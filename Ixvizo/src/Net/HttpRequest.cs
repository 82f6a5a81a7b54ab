using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Ixvizo.Net
{
    /// <summary>
    /// Implements a HTTP POST request supporting file uploads.
    /// </summary>
    public class HttpRequest
    {
        private string requestStreamBoundary;



        /// <summary>
        /// Gets or sets the URL that shall be sent a HTTP POST request.
        /// </summary>
        public string Uri
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the String of the URL that has been sent a HTTP POST request.
        /// </summary>
        public string RequestUri
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets a <see cref="IDictionary{TKey,TValue}"/> used to upload files.
        /// The first value provides the part name while the second value is the fully qualified path
        /// pointing to the file.
        /// </summary>
        public IDictionary<string, string> Files
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets a <see cref="IDictionary{TKey,TValue}"/> used to post data.
        /// Both values are used to populate a multipart form entry where the first values provides
        /// the part name set with the Content-Disposition header attribute and the second value is written
        /// to the form entries body.
        /// Files may also be added to the dictionary as long as they shall be sent as form-data, using
        /// octet-stream as their Content-Type.
        /// </summary>
        /// <remarks>
        /// If you prefer client file streaming, use the <see cref="Files"/> property instead.
        /// </remarks>
        public IDictionary<string, object> PostData
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets the <see cref="HttpWebResponse"/> received from the HTTP POST request. The value is null
        /// until a responce has been received.
        /// </summary>
        public HttpWebResponse Response
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets the response text received from the HTTP POST request. The value is null until a responce
        /// has been received.
        /// </summary>
        public string ResponseText
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets a value indicating whether the HTTP POST request has been sent.
        /// </summary>
        public bool IsSent
        {
            get
            {
                return Response != null;
            }
        }



        /// <summary>
        /// Initializes a new instance of type <see cref="HttpRequest"/>.
        /// </summary>
        public HttpRequest()
            : this(null)
        {

        }


        /// <summary>
        /// Initializes a new instance of type <see cref="HttpRequest"/> and sets the URL to the specified
        /// value.
        /// </summary>
        /// <param name="uri">
        ///     The request URI.
        /// </param>
        public HttpRequest(string uri)
        {
            Uri = uri;
            Files = new Dictionary<string, string>();
            PostData = new Dictionary<string, object>();
        }



        /// <summary>
        /// Creates the <see cref="HttpWebRequest"/> to be used for all future HTTP POST requests for
        /// the specified URI.
        /// </summary>
        /// <param name="uri">
        ///     The URI.
        /// </param>
        /// <returns>
        ///     The created <see cref="HttpWebRequest"/>.
        /// </returns>
        protected virtual HttpWebRequest CreateRequest(string uri)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "multipart/form-data; boundary=" + requestStreamBoundary;
            request.Method = "POST";
            request.KeepAlive = true;
            request.Proxy = null;
            request.Credentials = CredentialCache.DefaultCredentials;
            return request;
        }



        /// <summary>
        /// Sends the HTTP POST request to the URI specified by the <see cref="Uri"/> property.
        /// </summary>
        public void Send()
        {
            if (Uri == null)
                throw new InvalidOperationException("The HTTP POST request URI must be set to perform this operation.");

            Send(Uri);
        }


        /// <summary>
        /// Sends the HTTP POST request to the specified URI.
        /// </summary>
        /// <param name="uri">
        ///     The HTTP POST request URI.
        /// </param>
        public virtual void Send(string uri)
        {
            RequestUri = uri;

            requestStreamBoundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");


            var request = CreateRequest(uri);



            /// string and file tranfers
            using (var requestStream = new MemoryStream())
            {
                #region Upload strings and files using multipart/form-data
                /*
                Prepare the upload request

                Boundary based multipart/form-data Content-Type headers are used to handle multipart form-data
                form uploads.
                */
                #endregion
                byte[] requestBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + requestStreamBoundary + "\r\n");

                string formDataHeaderTemplate =
                    "\r\n--" + requestStreamBoundary +
                    "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";



                /// do strings
                foreach (var varName in PostData.Keys)
                {
                    string formData = string.Format(formDataHeaderTemplate, varName, PostData[varName]);
                    var formDataBytes = Encoding.UTF8.GetBytes(formData);
                    requestStream.Write(formDataBytes, 0, formDataBytes.Length);
                }



                /// do files
                requestStream.Write(requestBoundaryBytes, 0, requestBoundaryBytes.Length);

                foreach (var file in Files)
                {
                    string headerTemplate =
                        "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                        "Content-Type: application/octet-stream\r\n\r\n";

                    string fileHeader = string.Format(headerTemplate, file.Key, file.Value);
                    var fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
                    requestStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);


                    using (var fileStream = new FileStream(file.Value, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var buf = new byte[1024];
                        int bytesRead = 0;

                        while ((bytesRead = fileStream.Read(buf, 0, buf.Length)) != 0)
                            requestStream.Write(buf, 0, bytesRead);


                        requestStream.Write(requestBoundaryBytes, 0, requestBoundaryBytes.Length);
                    }
                }

                /// the last boundary written becomes the closing one
                requestStream.SetLength(requestStream.Length - 2);
                var closingBytes = Encoding.ASCII.GetBytes("--\r\n");
                requestStream.Write(closingBytes, 0, closingBytes.Length);

                request.ContentLength = requestStream.Length;


                using (var responseStream = request.GetRequestStream())
                {
                    requestStream.Position = 0;
                    var tempBuffer = new byte[requestStream.Length];
                    requestStream.Read(tempBuffer, 0, tempBuffer.Length);

                    responseStream.Write(tempBuffer, 0, tempBuffer.Length);
                }
            }



            Response = (HttpWebResponse)request.GetResponse();
            try
            {
                var reader = new StreamReader(Response.GetResponseStream());
                ResponseText = reader.ReadToEnd();
            }
            finally
            {
                Response.Close();
            }
        }


        /// <summary>
        /// Resets the state of the <see cref="HttpRequest"/> instance. Allows more than one request to be sent.
        /// </summary>
        public void Reset()
        {
            Uri = null;
            Files.Clear();
            PostData.Clear();
            Response = null;
            ResponseText = null;
        }
    }
}
