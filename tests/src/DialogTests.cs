/*
 * Drives the editor's image and document dialogs over HTTP against the shared site. Each test
 * loads the posting in update mode, takes a dialog URL from a named editor's links, and then gets
 * or posts back to that dialog. It checks both the returned HTML and the repository folder on
 * disk. Helpers pull file names out of the listing markup, build disk paths under Resources and
 * make PNG bytes of a given width.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>The editor's file dialogs, opened from the editor's links.</summary>
	[Collection("site")]
	public class DialogTests
	{
		private readonly Site _site;

		/// <summary>
		/// The class implements no fixture interface, so xUnit supplies the Site as the fixture of
		/// the "site" collection, one instance shared by that collection's tests.
		/// </summary>
		public DialogTests(Site site)
		{
			_site = site;
		}

		private string Dialog(string control, string dialog)
		{
			// Update mode makes the placeholder controls build their authoring controls, which
			// carry the dialog links.
			string page = _site.Get("Template.aspx?posting=home&NRMODE=Update");
			return SiteTests.DialogUrl(SiteTests.Control(page, control), dialog);
		}

		private static string[] Files(string dialogPage)
		{
			// A listed file's item starts with its name followed by a space, so the capture stops
			// at the first space, and a name containing a space would be cut there.
			return Regex.Matches(dialogPage, "<ul class=\"file\"><li>([^ ]*) ").Cast<Match>().Select(file => file.Groups[1].Value).ToArray();
		}

		private string Resource(params string[] path)
		{
			return Path.Combine(new[] { _site.Repository, "Resources" }.Concat(path).ToArray());
		}

		private static byte[] Png(int width)
		{
			// Saves a width×10 bitmap as PNG. The upload test compares two calls with the same
			// width, so it relies on equal bitmaps giving equal bytes.
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, 10))
			using (MemoryStream content = new MemoryStream())
			{
				bitmap.Save(content, System.Drawing.Imaging.ImageFormat.Png);
				return content.ToArray();
			}
		}

		[Fact]
		public void BrowsingListsTheFilteredFilesOfTheOpenedBranch()
		{
			string images = Dialog("Body", "ImageManager");
			string page = _site.Get(images);
			Assert.Contains("banner.png", Files(page));
			// old.png sits in the Archive gallery below Images, so it appears only once that
			// branch is opened with the tag parameter.
			Assert.DoesNotContain("old.png", Files(page));
			Assert.DoesNotContain("guide.txt", Files(page));
			Assert.Contains("The company logo", page);
			// The description also appears HTML-encoded inside an escaped script string, as a
			// title attribute.
			Assert.Contains("title=\\&quot;The company logo", page);
			page = _site.Get(images + "&tag=%2fResources%2fImages%2fArchive");
			Assert.Contains("old.png", Files(page));
			Assert.DoesNotContain("readme.txt", Files(page));
			string oldUrl = Regex.Match(page, "/cms/res/[0-9a-f-]+/old.png").Value;
			// selectedUrl carries the absolute URL of old.png, and the Summary editor's dialog
			// must then open on the gallery that holds that file.
			Assert.Contains("old.png", Files(_site.Get(Dialog("Summary", "ImageManager") + "&selectedUrl=" + Uri.EscapeDataString(new Uri(_site.BaseAddress, oldUrl).AbsoluteUri))));
			// The /cms/res URL must return exactly the bytes of the resource's file on disk.
			Assert.Equal(File.ReadAllBytes(Resource("Images", "Archive", "old.png")), _site.GetBytes(oldUrl));
		}

		[Fact]
		public void UploadStoresDisplayNameAndDescriptionAndReplacesContentOfTheSameName()
		{
			string images = Dialog("Body", "ImageManager");
			string page = _site.PostBack(images, ("uploader$FileToUpload", ("chart.png", Png(30))),
				("uploader$txtDisplayName", "Chart"), ("uploader$txtDescription", "Sales chart"), ("uploader$UploadButton", "Upload"));
			Assert.Contains("chart.png <span class=\"description\">Sales chart</span>", page);
			// A second upload under the same name replaces the bytes but keeps the first display
			// name and description, with a single metadata entry for the path.
			_site.PostBack(images, ("uploader$FileToUpload", ("chart.png", Png(40))),
				("uploader$txtDisplayName", "Other"), ("uploader$txtDescription", "Other text"), ("uploader$UploadButton", "Upload"));
			Assert.Equal(Png(40), File.ReadAllBytes(Resource("Images", "chart.png")));
			XElement metadata = XDocument.Load(Path.Combine(_site.Repository, "resources.xml")).Root.Elements()
				.Single(resource => (string)resource.Attribute("path") == "/Resources/Images/chart.png");
			Assert.Equal("Sales chart", (string)metadata.Attribute("description"));
			Assert.Equal("Chart", (string)metadata.Attribute("displayName"));
		}

		[Fact]
		public void ThumbnailIsStoredBesideTheImage()
		{
			// Posting the thumbnail field with a resource path stores a 100-pixel-wide thumb_ copy
			// in the same gallery.
			string page = _site.PostBack(Dialog("Body", "ImageManager"), ("thumbnail", "/Resources/Images/logo.png"));
			Assert.Contains("thumb_logo.png", Files(page));
			using (System.Drawing.Image thumbnail = System.Drawing.Image.FromFile(Resource("Images", "thumb_logo.png")))
				Assert.Equal(100, thumbnail.Width);
		}

		[Fact]
		public void DeletedFilesAndGalleriesAreGone()
		{
			string documents = Dialog("Summary", "DocumentManager") + "&tag=%2fResources%2fDocuments";
			Assert.Contains("guide.txt", Files(_site.Get(documents)));
			// After each delete the test checks the disk as well, so the change must have been
			// committed and not only dropped from the listing.
			Assert.DoesNotContain("guide.txt", Files(_site.PostBack(documents, ("deleteFile", "/Resources/Documents/guide.txt"))));
			Assert.False(File.Exists(Resource("Documents", "guide.txt")));
			Assert.DoesNotContain(">Documents</a>", _site.PostBack(documents, ("deleteDirectory", "/Resources/Documents")));
			Assert.False(Directory.Exists(Resource("Documents")));
		}

		[Fact]
		public void LocalAttachmentIsStoredAndLinkedOrRefused()
		{
			string documents = Dialog("Summary", "DocumentManager");
			// __EVENTTARGET names the local view's upload button, so the postback runs that
			// button's server click.
			string page = _site.PostBack(documents, ("__EVENTTARGET", "localView$uploadButton"),
				("localView$LocalFileUpload", ("notes.txt", Encoding.UTF8.GetBytes("my notes"))));
			Match insert = Regex.Match(page, "InsertLocal\\('(/cms/att/[0-9a-f-]+/notes.txt)', 'localView_localTooltip', 'localView_localLinkTarget'\\);");
			Assert.True(insert.Success, page);
			Assert.Equal("my notes", Encoding.UTF8.GetString(_site.GetBytes(insert.Groups[1].Value)));
			// An .exe is refused with the validity message and the Local tab stays selected. A
			// zero-byte file then gets the nothing-posted message.
			page = _site.PostBack(documents, ("__EVENTTARGET", "localView$uploadButton"), ("localView$LocalFileUpload", ("tool.exe", new byte[] { 1 })));
			Assert.Contains("localization.showText('MessageValid')", page);
			Assert.Contains("<span class=\"tab selected\">Local</span>", page);
			page = _site.PostBack(documents, ("__EVENTTARGET", "localView$uploadButton"), ("localView$LocalFileUpload", ("empty.txt", new byte[0])));
			Assert.Contains("localization.showText('MessageNothingPost')", page);
		}

		[Fact]
		public void LocalImageIsStoredAndInsertedOrRefused()
		{
			string images = Dialog("Body", "ImageManager");
			string page = _site.PostBack(images, ("__EVENTTARGET", "localView$uploadButton"), ("localView$LocalImageFileUpload", ("photo.png", Png(20))));
			Assert.Matches("InsertLocal\\('/cms/att/[0-9a-f-]+/photo.png', 'localView_localTooltip'\\);", page);
			// 204801 bytes is one byte over 200 KiB, and the page must answer with the size
			// message and keep the Local tab selected.
			page = _site.PostBack(images, ("__EVENTTARGET", "localView$uploadButton"), ("localView$LocalImageFileUpload", ("huge.png", new byte[204801])));
			Assert.Contains("localization.showText('MessageSize')", page);
			Assert.Contains("<span class=\"tab selected\">Local</span>", page);
		}
	}
}
