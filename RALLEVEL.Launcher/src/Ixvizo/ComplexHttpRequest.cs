using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Ixvizo
{
	/// <summary>
	/// A class that represents and performs an HTTP POST request with support for adding files and other form
	/// data as a multipart/form-data MIME.
	/// </summary>
	/// <example>
	/// Simple sending of a HTTP POST request:
	/// <code>var r = new ComplexHttpRequest();
	/// r.Uri = "http://www.example.com/path/upload/";
	/// r.PostData["description"] = "A wonderful image";
	/// r.PostData["keywords"] = "server, image, upload";
	/// r.Files["file1"] = "C:\funny_people.jpg";
	/// r.Files["file2"] = "C:\people_with_dogs.png";
	/// r.Send();
	/// MessageBox.Show("Response from the server: " + r.ResponseText);
	/// </code>
	/// </example>
	public class ComplexHttpRequest
	{
		/// <summary>
		/// Gets or sets the URI of the request.
		/// </summary>
		/// <remarks>This should be the full URL including the scheme (HTTP).</remarks>
		public string Uri { get; set; }

		/// <summary>
		/// A dictionary of file ID -> file path that specifieds the files to put into the request.
		/// </summary>
		/// <remarks>The file IDs are specified as the HTML form names.</remarks>
		public IDictionary<string, string> Files { get; private set; }

		/// <summary>
		/// A dictionary of form name -> form value that specifies the data to put into the request.
		/// </summary>
		public IDictionary<string, object> PostData
		{
			get;
			private set;
		}

		/// <summary>
		/// A reference to the <see cref="WebResponse"/> object that is the result of the request.
		/// </summary>
		/// <remarks>If the request has not been performed yet, this is <c>null</c>.</remarks>
		public WebResponse Response { get; private set; }

		/// <summary>
		/// The response string of the <see cref="ComplexHttpRequest.Response"/> web response object.
		/// </summary>
		/// <remarks>If the request has not been performed yet, this is <c>null</c>.</remarks>
		public string ResponseText { get; private set; }
		
		/// <summary>
		/// Gets a value denoting whether this request has been sent and returned a response.
		/// </summary>
		public bool IsSent
		{
			// True once a response arrived; a WebException from GetResponse leaves it false. The
			// response is already closed by then, so only its status and headers remain useful.
			get { return Response != null; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ComplexHttpRequest"/> class.
		/// </summary>
		public ComplexHttpRequest()
			: this(null)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ComplexHttpRequest"/> class.
		/// </summary>
		/// <param name="uri">The URI to open the request to.</param>
		public ComplexHttpRequest(string uri)
		{
			Uri = uri;
			Files = new Dictionary<string, string>();
			PostData = new Dictionary<string, object>();
		}

		/// <summary>
		/// Sends the HTTP request and stores the response.
		/// </summary>
		/// <remarks>To send a new request with other data, create a new instance of this class or call <see cref="ComplexHttpRequest.Reset"/> first.</remarks>
		/// <exception cref="System.InvalidOperationException">The request URI has not been set.</exception>
		public void Send()
		{
			if (Uri == null)
				throw new InvalidOperationException("The HTTP POST request URI must be set to perform this operation.");

			// Generate post objects
			String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
			// The boundary comes from the current tick count in hex, changes with every Send and
			// must not occur inside any field or file content.
			var webRequest = (HttpWebRequest) HttpWebRequest.Create(Uri);
			webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
			webRequest.Method = "POST";
			webRequest.KeepAlive = true;
			// No proxy is used, so the request goes straight to the host.
			webRequest.Proxy = null;
			// The current Windows user's credentials are offered if the server asks for
			// authentication.
			webRequest.Credentials = CredentialCache.DefaultCredentials;

			//Build up the post message header
			// .. We use a memory stream because it could potentially perform better and have less locks from the OS
			using (var postData = new MemoryStream())
			{
				byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
				// Each field is CRLF, "--boundary", CRLF, the disposition header, a blank line and
				// the value, so the CRLF before the next boundary ends the previous value.
				string formdataTemplate = "\r\n--" + boundary
					+ "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
				foreach (string key in PostData.Keys)
				{
					// Values go through string.Format, so any object is sent by its ToString and a
					// null value as empty text.
					string formitem = string.Format(formdataTemplate, key, PostData[key]);
					byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
					postData.Write(formitembytes, 0, formitembytes.Length);
				}
				// This boundary closes the last field and opens the first file part. Each file is
				// followed by the same boundary, and the last one written becomes the closing one.
				postData.Write(boundaryBytes, 0, boundaryBytes.Length);

				// Put all the files
				foreach (KeyValuePair<string, string> file in Files)
				{
					const string headerTemplate = "Content-Disposition: form-data; "
					                              + "name=\"{0}\"; filename=\"{1}\"\r\n"
					                              + "Content-Type: application/octet-stream\r\n\r\n";
					// The filename attribute carries the full local path given in Files.
					string header = string.Format(headerTemplate, file.Key, file.Value);
					byte[] headerbytes = Encoding.UTF8.GetBytes(header);
					postData.Write(headerbytes, 0, headerbytes.Length);

					using (var fileStream = new FileStream(file.Value, FileMode.Open, FileAccess.Read,
						FileShare.Read))
					{
						byte[] buffer = new byte[1024];
						int bytesRead = 0;
						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							postData.Write(buffer, 0, bytesRead);
						}
						postData.Write(boundaryBytes, 0, boundaryBytes.Length);
					}
				}

				postData.SetLength(postData.Length - 2);
				byte[] closingBytes = Encoding.ASCII.GetBytes("--\r\n");
				postData.Write(closingBytes, 0, closingBytes.Length);

				// Set the content length of the request
				webRequest.ContentLength = postData.Length;

				// Perform the POST request
				using (Stream requestStream = webRequest.GetRequestStream())
				{
					postData.Position = 0;
					byte[] tempReqBuffer = new byte[postData.Length];
					postData.Read(tempReqBuffer, 0, tempReqBuffer.Length);
					requestStream.Write(tempReqBuffer, 0, tempReqBuffer.Length);
				}
			}

			// Set the response object and response string
			Response = webRequest.GetResponse();
			try
			{
				ResponseText = new StreamReader(Response.GetResponseStream()).ReadToEnd();
			}
			finally
			{
				// The body is already in ResponseText, or its reading failed, so the stream can be
				// closed here.
				Response.Close();
			}
		}

		/// <summary>
		/// Resets this request class to be able to make a new request.
		/// </summary>
		/// <remarks>After you call this method, the response will not be accessible to you thru this class anymore.
		/// This also clears any already set files and post data.</remarks>
		public void Reset()
		{
			// Uri becomes null, so Send throws until a new one is set.
			Uri = null;
			Files.Clear();
			PostData.Clear();
			Response = null;
			ResponseText = null;
		}
	}
}
