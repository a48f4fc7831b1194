using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

// The repository and rights settings are process-wide, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RadEditorMcms.Tests
{
	/// <summary>An MCMS request inside the test process, over a repository made by the test.</summary>
	internal static class Cms
	{
		/// <summary>Resources: Images (logo.png, photo.JPG, notes.txt, Icons/icon.png), Documents (guide.pdf).</summary>
		public static string NewRepository()
		{
			string folder = Path.Combine(Path.GetTempPath(), "mcms-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "Resources", "Images", "Icons"));
			Directory.CreateDirectory(Path.Combine(folder, "Resources", "Documents"));
			SaveImage(Path.Combine(folder, "Resources", "Images", "logo.png"), 200, 80);
			SaveImage(Path.Combine(folder, "Resources", "Images", "photo.JPG"), 20, 20);
			SaveImage(Path.Combine(folder, "Resources", "Images", "Icons", "icon.png"), 16, 16);
			File.WriteAllText(Path.Combine(folder, "Resources", "Images", "notes.txt"), "notes");
			File.WriteAllText(Path.Combine(folder, "Resources", "Documents", "guide.pdf"), "guide");
			File.WriteAllText(Path.Combine(folder, "resources.xml"), "<resources><resource path=\"/Resources/Images/logo.png\" description=\"The logo\" /></resources>");
			return folder;
		}

		private static void SaveImage(string file, int width, int height)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
				bitmap.Save(file, ImageFormat.Png);
		}

		/// <summary>Starts a new request (update mode unless told) with the repository and rights set.</summary>
		public static void Request(string repository, bool userCanModifySite, string query = "NRMODE=Update")
		{
			AppDomain.CurrentDomain.SetData("McmsRepository", repository);
			AppDomain.CurrentDomain.SetData("McmsUserCanModifySite", userCanModifySite ? "true" : "false");
			HttpContext.Current = new HttpContext(new HttpRequest("Template.aspx", "http://localhost/Template.aspx?" + query, query),
				new HttpResponse(TextWriter.Null));
		}
	}
}
