/*
 * Checks the provider behind the editor's file dialogs against a repository that is created for
 * each test instance and deleted in Dispose. Provider sets up a request on that repository, then
 * builds the provider from the type name an editor control reports, so the tests run whatever
 * class the control names. Several tests call Provider again only to start a fresh request before
 * they read back what the repository kept.
 */
using System;
using System.Linq;
using System.Web;
using Microsoft.ContentManagement.Publishing;
using Telerik.WebControls;
using Telerik.WebControls.RadEditorUtils;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>The rules of McmsContentProvider that the file dialogs rest on, through the
	/// provider created from the control's type name as the editor creates it.</summary>
	public class ProviderTests : IDisposable
	{
		private readonly string _repository = Cms.NewRepository();

		public void Dispose()
		{
			System.IO.Directory.Delete(_repository, true);
		}

		/// <summary>
		/// Without filters only *.png and *.jpg show; userCanModifySite goes to the request and
		/// decides the upload and delete rights checked below.
		/// </summary>
		private FileBrowserContentProvider Provider(string selectedTag = null, bool userCanModifySite = true, params string[] filters)
		{
			Cms.Request(_repository, userCanModifySite);
			string typeName = new RadEditorPlaceHolderControl().HtmlEditor.FileBrowserContentProviderTypeName;
			string[] paths = { "/Resources" };
			// The root /Resources serves for all three path lists, and selectedTag decides which
			// gallery the tree and list modes fill with files.
			return (FileBrowserContentProvider)Activator.CreateInstance(Type.GetType(typeName, true), HttpContext.Current,
				filters.Length == 0 ? new[] { "*.png", "*.jpg" } : filters, paths, paths, paths, "", selectedTag);
		}

		private static DirectoryItem Child(DirectoryItem directory, string name)
		{
			return directory.Directories.Single(item => item.Name == name);
		}

		[Fact]
		public void TreeExpandsOnlyTheSelectedBranch()
		{
			// Selecting Icons fills Images and Icons with their files, while the sibling Documents
			// gets none.
			DirectoryItem root = Provider("/Resources/Images/Icons").ResolveRootDirectoryAsTree("/Resources");
			DirectoryItem images = Child(root, "Images");
			Assert.Equal(new[] { "logo.png", "photo.JPG" }, images.Files.Select(file => file.Name));
			Assert.Equal(new[] { "icon.png" }, Child(images, "Icons").Files.Select(file => file.Name));
			Assert.Empty(Child(root, "Documents").Files);
			Assert.Equal("The logo", images.Files[0].Attributes[0]);
		}

		[Fact]
		public void OneDirectoryModeAndListModeGiveNoSubgalleries()
		{
			FileBrowserContentProvider provider = Provider("/Resources/Images");
			// In CurrentDirectoryOnly mode a gallery lists its files but no subgalleries.
			provider.DisplayMode = FileBrowserDisplayMode.CurrentDirectoryOnly;
			DirectoryItem images = provider.ResolveDirectory("/Resources/Images");
			Assert.Empty(images.Directories);
			Assert.Equal(2, images.Files.Length);
			DirectoryItem[] list = Provider("/Resources/Images").ResolveRootDirectoryAsList("/Resources");
			// The list is flat and includes the root gallery itself, and only the selected Images
			// gallery gets files, so Icons stays empty even though it holds icon.png.
			Assert.Equal(new[] { "Documents", "Icons", "Images", "Resources" }, list.Select(item => item.Name));
			Assert.All(list, item => Assert.Empty(item.Directories));
			Assert.Equal(2, list.Single(item => item.Name == "Images").Files.Length);
			Assert.Empty(list.Single(item => item.Name == "Icons").Files);
		}

		[Fact]
		public void FiltersMatchLowerCaseExtensionsOrEverything()
		{
			Assert.Equal(new[] { "logo.png", "notes.txt", "photo.JPG" },
				Provider("/Resources/Images", true, "*.*").ResolveDirectory("/Resources/Images").Files.Select(file => file.Name));
			// Extensions are compared in lower case, so photo.JPG passes the default *.jpg but
			// fails *.JPG here, while *.* also lets notes.txt through.
			Assert.Equal(new[] { "logo.png" },
				Provider("/Resources/Images", true, "*.png", "*.JPG").ResolveDirectory("/Resources/Images").Files.Select(file => file.Name));
		}

		[Fact]
		public void UploadAndDeleteFollowTheRights()
		{
			DirectoryItem images = Provider("/Resources/Images").ResolveDirectory("/Resources/Images");
			// Galleries add upload and delete to read, and files add delete; without the right to
			// modify the site, both fall back to read.
			Assert.Equal(PathPermissions.Read | PathPermissions.Upload | PathPermissions.Delete, images.Permissions);
			Assert.Equal(PathPermissions.Read | PathPermissions.Delete, images.Files[0].Permissions);
			images = Provider("/Resources/Images", false).ResolveDirectory("/Resources/Images");
			Assert.Equal(PathPermissions.Read, images.Permissions);
			Assert.Equal(PathPermissions.Read, images.Files[0].Permissions);
		}

		[Fact]
		public void UnknownPathGivesTheNoPermissionItem()
		{
			// An unknown path yields a read-only item named NO PERMISSION that holds one file of
			// that name.
			DirectoryItem item = Provider().ResolveDirectory("/Resources/Missing");
			Assert.Equal("NO PERMISSION", item.Name);
			Assert.Equal(PathPermissions.Read, item.Permissions);
			Assert.Equal("NO PERMISSION", item.Files.Single().Name);
		}

		[Fact]
		public void ItemsAreFoundByAbsoluteUrlWithGuidOrByPath()
		{
			FileBrowserContentProvider provider = Provider();
			Resource logo = (Resource)CmsHttpContext.Current.Searches.GetByPath("/Resources/Images/logo.png");
			// GetPath maps the absolute URL, a file path, or a gallery path with a trailing slash
			// to the gallery path, and maps an unknown path to an empty string.
			string url = "http://localhost" + logo.Url;
			Assert.Equal("/Resources/Images", provider.GetPath(url));
			Assert.Equal("/Resources/Images", provider.GetPath("/Resources/Images/logo.png"));
			Assert.Equal("/Resources/Images", provider.GetPath("/Resources/Images/"));
			Assert.Equal(string.Empty, provider.GetPath("/Resources/Nothing.png"));
			using (System.IO.Stream content = provider.GetFile(url))
				Assert.Equal(logo.Size, content.Length);
			Assert.Null(provider.GetFile("/Resources/Images/missing.png"));
		}

		[Fact]
		public void StoreBitmapStoresIntoTheGalleryOfItsUrlInTheGivenFormat()
		{
			FileBrowserContentProvider provider = Provider();
			// StoreBitmap returns the bare file name and stores the image in the gallery given by
			// the URL, in the requested format.
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(10, 4))
				Assert.Equal("small.jpg", provider.StoreBitmap(bitmap, "/Resources/Images/Icons/small.jpg", System.Drawing.Imaging.ImageFormat.Jpeg));
			Provider();
			Resource stored = (Resource)CmsHttpContext.Current.Searches.GetByPath("/Resources/Images/Icons/small.jpg");
			Assert.Equal("/Resources/Images/Icons", stored.Parent.Path);
			using (System.IO.Stream content = stored.OpenReadStream())
			using (System.Drawing.Image image = System.Drawing.Image.FromStream(content))
				Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, image.RawFormat);
		}

		[Fact]
		public void DeletionIsKeptOnlyAfterCommit()
		{
			Provider();
			// A direct Delete is undone by the next request, while DeleteFile and DeleteDirectory
			// answer with an empty string and their deletions stay.
			CmsHttpContext.Current.Searches.GetByPath("/Resources/Images/logo.png").Delete();
			Provider();
			Assert.NotNull(CmsHttpContext.Current.Searches.GetByPath("/Resources/Images/logo.png"));
			Assert.Equal(string.Empty, Provider().DeleteFile("/Resources/Images/logo.png"));
			Assert.Equal(string.Empty, Provider().DeleteDirectory("/Resources/Documents"));
			Provider();
			Assert.Null(CmsHttpContext.Current.Searches.GetByPath("/Resources/Images/logo.png"));
			Assert.Null(CmsHttpContext.Current.Searches.GetByPath("/Resources/Documents"));
		}

		[Fact]
		public void CreatingADirectoryIsRefused()
		{
			// Creating galleries through the provider is refused.
			Assert.Throws<NotSupportedException>(() => Provider().CreateDirectory("/Resources", "New"));
		}
	}
}
