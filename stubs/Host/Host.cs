// Stand-in for IIS: serves an ASP.NET site on 127.0.0.1 (Debian's xsp4 fails on this Mono).
// Usage: mono <site>/bin/McmsHost.exe <site folder> <port>. The exe must sit in the site's bin/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace McmsHost
{
	[Serializable]
	public class Reply
	{
		public int Status;
		public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
		public byte[] Body;
	}

	public class Host : MarshalByRefObject
	{
		public static void Main(string[] args)
		{
			Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Path.GetFullPath(args[0]));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
			listener.Start();
			Console.WriteLine("Listening on http://127.0.0.1:{0}/", args[1]);
			// Requests are taken one at a time on this single loop, and only on 127.0.0.1. IIS
			// serves requests concurrently.
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					MemoryStream body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					Reply reply = host.Process(context.Request.HttpMethod, context.Request.Url.AbsolutePath.TrimStart('/'),
						context.Request.Url.Query.TrimStart('?'), context.Request.ContentType, body.ToArray());
					context.Response.StatusCode = reply.Status;
					foreach (KeyValuePair<string, string> header in reply.Headers)
						if (header.Key != "Content-Length" && header.Key != "Transfer-Encoding")
							context.Response.AddHeader(header.Key, header.Value);
					context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				}
				catch (Exception e)
				{
					// A failed request gets a bare status 500 with no body.
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public Reply Process(string verb, string page, string query, string contentType, byte[] body)
		{
			WorkerRequest request = new WorkerRequest(page, query, verb, contentType, body);
			HttpRuntime.ProcessRequest(request);
			request.Done.WaitOne();
			request.Reply.Body = request.Output.ToArray();
			return request.Reply;
		}
	}

	internal class WorkerRequest : SimpleWorkerRequest
	{
		private readonly string _page;
		private readonly string _verb;
		private readonly string _contentType;
		private readonly byte[] _body;
		internal readonly ManualResetEvent Done = new ManualResetEvent(false);
		internal readonly MemoryStream Output = new MemoryStream();
		internal readonly Reply Reply = new Reply { Status = 200 };

		internal WorkerRequest(string page, string query, string verb, string contentType, byte[] body)
			: base(page, query, TextWriter.Null)
		{
			_page = page;
			_verb = verb;
			_contentType = contentType;
			_body = body;
		}

		public override string GetHttpVerbName() { return _verb; }
		public override string GetUriPath() { return "/" + _page; }
		public override string GetFilePath() { return "/" + _page; }
		public override string GetPathInfo() { return ""; }
		public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, _page); }
		public override byte[] GetPreloadedEntityBody() { return _body; }
		public override int GetPreloadedEntityBodyLength() { return _body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }

		public override string GetKnownRequestHeader(int index)
		{
			if (index == HeaderContentType)
				return _contentType;
			if (index == HeaderContentLength)
				return _body.Length.ToString();
			return base.GetKnownRequestHeader(index);
		}

		public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			Reply.Headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
			{
				file.Seek(offset, SeekOrigin.Begin);
				byte[] data = new byte[length < 0 ? file.Length - offset : length];
				file.Read(data, 0, data.Length);
				Output.Write(data, 0, data.Length);
			}
		}

		public override void EndOfRequest() { Done.Set(); }
	}
}
