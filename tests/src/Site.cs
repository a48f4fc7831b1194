/*
 * Builds a throwaway copy of the example site in the temp folder, starts a host process that
 * serves it on a free loopback port, and wraps an HttpClient for requests against it. The
 * constructor must finish before any request is made, since it waits for the host's first output
 * line. Dispose stops the host before it removes the folder the host serves.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Telerik.WebControls;

namespace RadEditorMcms.Tests
{
	/// <summary>A copy of the example site for the part under test, served by the host on 127.0.0.1.</summary>
	public sealed class Site : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "mcms-site-" + Guid.NewGuid().ToString("N"));
		private readonly Process _host;
		private readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromMinutes(3) };

		public Site()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test output folder until a parent holds example; the web folder is
			// taken from that same parent.
			while (!Directory.Exists(Path.Combine(root, "example")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			Copy(Path.Combine(root, "example"), Folder);
			// Files from web overwrite same-named files that were copied from example.
			Copy(Path.Combine(root, "web"), Folder);
			string part = typeof(RadEditorPlaceHolderControl).Assembly.GetName().Name;
			string bin = Directory.CreateDirectory(Path.Combine(Folder, "bin")).FullName;
			foreach (string file in new[] { part + ".dll", "McmsEditorStubs.dll", "HtmlAgilityPack.dll", "McmsHost.exe" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(bin, file));
			string config = Path.Combine(Folder, "Web.config");
			// The config's placeholder token is replaced with the name of the assembly under test,
			// which is copied into bin just above.
			File.WriteAllText(config, File.ReadAllText(config).Replace("RadEditorMcmsPlaceholder001", part));

			// Binding to port 0 lets the system pick a free port, which is then released and
			// handed to the host.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_host = Process.Start(new ProcessStartInfo("mono", $"\"{bin}/McmsHost.exe\" \"{Folder}\" {port}")
				{ UseShellExecute = false, RedirectStandardOutput = true });
			// Blocks until the host writes its first line.
			_host.StandardOutput.ReadLine();
			_client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
		}

		public string Repository
		{
			get { return Path.Combine(Folder, "App_Data", "repository"); }
		}

		public Uri BaseAddress
		{
			get { return _client.BaseAddress; }
		}

		private static void Copy(string from, string to)
		{
			// Subfolders are created by swapping the source prefix for the target, and the target
			// itself is created in case the source has no subfolders.
			foreach (string folder in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(folder.Replace(from, to));
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				File.Copy(file, file.Replace(from, to), true);
		}

		public string Get(string url)
		{
			// Blocks on the result; a failing status throws with the URL and the response body.
			HttpResponseMessage response = _client.GetAsync(url).Result;
			string body = response.Content.ReadAsStringAsync().Result;
			if (!response.IsSuccessStatusCode)
				throw new InvalidOperationException(url + ": " + body);
			return body;
		}

		public byte[] GetBytes(string url)
		{
			return _client.GetByteArrayAsync(url).Result;
		}

		/// <summary>Posts the page back with its hidden fields and the given fields; a field whose value
		/// is a (file name, content) pair is a file.</summary>
		public string PostBack(string url, params (string Name, object Value)[] fields)
		{
			// The page is fetched first so that its view state and event validation fields,
			// matched by id and then value, are sent back with the post.
			string page = Get(url);
			MultipartFormDataContent form = new MultipartFormDataContent();
			foreach (Match hidden in Regex.Matches(page, "id=\"(__VIEWSTATE|__EVENTVALIDATION)\" value=\"([^\"]*)\""))
				form.Add(new StringContent(hidden.Groups[2].Value), hidden.Groups[1].Value);
			foreach ((string name, object value) in fields)
			{
				// A (string, byte[]) value becomes a file part named by its first item; any other
				// value must be a string.
				if (value is ValueTuple<string, byte[]> file)
					form.Add(new ByteArrayContent(file.Item2), name, file.Item1);
				else
					form.Add(new StringContent((string)value), name);
			}
			HttpResponseMessage response = _client.PostAsync(url, form).Result;
			string body = response.Content.ReadAsStringAsync().Result;
			if (!response.IsSuccessStatusCode)
				throw new InvalidOperationException(url + ": " + body);
			return body;
		}

		public void Dispose()
		{
			_host.Kill();
			_host.WaitForExit();
			_client.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
