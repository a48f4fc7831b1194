/*
 * Exposes the resource galleries of a Microsoft CMS site to the Telerik file browser, turning
 * galleries into DirectoryItem nodes and resources into FileItem entries. Only galleries on the
 * path to the selected item (SelectedItemTag, or the root gallery when that is empty) are filled
 * with their resources and subgalleries; every other gallery is returned empty. Uploaded files and
 * edited bitmaps are first written to the CMS temporary upload folder, then stored in the target
 * gallery. Changes are committed with CommitAll, and the temporary file is then deleted. Items are
 * looked up by a GUID segment in the URL or else by path.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.ContentManagement.Publishing;
using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;
using Telerik.WebControls.RadEditorUtils;
using System.Reflection;

namespace Telerik.WebControls.Mcms
{
	/// <summary>
	/// Provides CMS content for the Telerik FileBrowser
	/// </summary>
	public class McmsContentProvider : FileBrowserContentProvider
	{
		/// <summary>
		/// Creates an instance of McmsContentProvider.
		/// </summary>
		public McmsContentProvider(HttpContext context, string[] searchPatterns, string[] viewPaths, string[] uploadPaths, string[] deletePaths, string selectedUrl, string selectedItemTag) : base(context, searchPatterns, viewPaths, uploadPaths, deletePaths, selectedUrl, selectedItemTag)
		{
			// GetProperty returns null when Resource has no CanUseForAuthoring property, and
			// CanUseForAuthoring then treats every resource as usable.
			_canUseForAuthoringProperty = typeof(Resource).GetProperty("CanUseForAuthoring");
		}

		private PropertyInfo _canUseForAuthoringProperty;
		#region CMS AO Initialization Properties & Methods
		/// <summary>
		/// Gets the CMS Context for the current request.
		/// </summary>
		public CmsHttpContext Context
		{
			get { return CmsHttpContext.Current; }
		}

		private string SelectedResourceGalleryItemPath
		{
            get
            {
                // With the root path as the selected path, IsParentOf matches only the root
                // gallery itself, so only the root gets expanded.
                if ((SelectedItemTag == null) || (SelectedItemTag == String.Empty))
                    return Context.RootResourceGallery.Path;
                return SelectedItemTag;
            }
		}

		private PropertyInfo CanUseForAuthoringProperty
		{
			get { return _canUseForAuthoringProperty; }
		}


		#endregion

		#region FileBrowserContentProvider Implementation
		/// <summary>
		/// Gets the root <see cref="Telerik.WebControls.RadEditorUtils.DirectoryItem"/> passed from RadEditor when in Tree view mode.
		/// </summary>
		/// <param name="path">The virtual site-relative path which must point to a resource gallery.</param>
		/// <returns>A <see cref="DirectoryItem"/> object.</returns>
		public override DirectoryItem ResolveRootDirectoryAsTree(string path)
		{
			return ResolveDirectory(path);
		}

		/// <summary>
		/// Gets the root <see cref="Telerik.WebControls.RadEditorUtils.DirectoryItem"/> passed from RadEditor when in List view mode.
		/// </summary>
		/// <param name="path">The virtual site-relative path which must point to a resource gallery.</param>
		/// <returns>An array of <see cref="DirectoryItem"/> objects.</returns>
		public override DirectoryItem[] ResolveRootDirectoryAsList(string path)
		{
			// The list view shows the user's galleries sorted by name; a gallery gets its
			// resources only when it lies on the selected path, and it never gets subgalleries.
			ResourceGalleryCollection galleries = Context.Searches.UserResourceGalleries();
			galleries.SortByName();
		
			ArrayList directoryItems = new ArrayList();
			
			foreach(ResourceGallery gallery in galleries)
			{
				FileItem[] resources = IsParentOf(gallery, SelectedResourceGalleryItemPath) ? GetResources(gallery) : new FileItem[0];
				directoryItems.Add(GetDirectoryItem(gallery, resources, new DirectoryItem[0]));
			}
		
			return (DirectoryItem[])directoryItems.ToArray(typeof(DirectoryItem));
		}

		/// <summary>
		/// Gets the <see cref="Telerik.WebControls.RadEditorUtils.DirectoryItem"/> with the corresponding path.
		/// </summary>
		/// <param name="path">The site-relative path which must point to a resource gallery.</param>
		/// <returns>A <see cref="DirectoryItem"/> object.</returns>
		public override DirectoryItem ResolveDirectory(string path)
		{
			ResourceGallery gallery = GetGallery(path);
			// Subgalleries also depend on the display mode, so CurrentDirectoryOnly yields
			// resources without any child galleries.
			bool hasSubGalleries = DisplayMode != FileBrowserDisplayMode.CurrentDirectoryOnly && IsParentOf(gallery, SelectedResourceGalleryItemPath);
			bool hasResources = IsParentOf(gallery, SelectedResourceGalleryItemPath);
			FileItem[] resources = hasResources ? GetResources(gallery) : new FileItem[0];
			DirectoryItem[] galleries = hasSubGalleries ? GetGalleries(gallery) : new DirectoryItem[0];

			// When the path resolves to no gallery, IsParentOf returned false above, and a
			// placeholder "NO PERMISSION" directory holding one placeholder file is returned
			// instead.
			if (gallery != null)
				return GetDirectoryItem(gallery, resources, galleries);

			FileItem fi = new FileItem("NO PERMISSION", "", 0, String.Empty, "/", "/", PathPermissions.Read);

			return new DirectoryItem("NO PERMISSION", String.Empty, "/", "/", PathPermissions.Read, new FileItem[]{fi}, new DirectoryItem[0]);
		}
		private PathPermissions GetPermissions(ResourceGallery gallery)
		{
			// Read is always granted; Upload and Delete are added as flags from the gallery's CMS
			// rights.
			PathPermissions permissions = PathPermissions.Read;
			
			if (gallery.CanCreateResources)
				permissions |= PathPermissions.Upload;
			
			if (gallery.CanDelete)
				permissions |= PathPermissions.Delete;
     		return permissions;
		}

		private PathPermissions GetPermissions(Resource resource)
		{
			PathPermissions permissions = PathPermissions.Read;
			
			if (resource.CanDelete)
				permissions |= PathPermissions.Delete;

			return permissions;
		}

		/// <summary>
		/// Defaults to true, and any exception while reading the property is swallowed, so a failed
		/// read still lists the resource.
		/// </summary>
		private bool CanUseForAuthoring(Resource resource)
		{
			bool useForAuthoring = true;
			try
			{
				if (CanUseForAuthoringProperty != null)
				{
					Object value = CanUseForAuthoringProperty.GetValue(resource, null);
					if (value != null) useForAuthoring = (bool)value;
				}
			}	
			catch (Exception) {}
			return useForAuthoring;
		}

		private bool IsParentOf(ResourceGallery gallery, string itemPath)
		{
            // True when the item is the gallery or lies below it, e.g. gallery
            // "/Resources/Images" and item "/Resources/Images/Logos" (but not
            // "/Resources/ImagesOld"). This is what limits expansion to galleries along the
            // selected item's path.
            return (gallery != null) && ((itemPath + "/").IndexOf(gallery.Path + "/") == 0);
		}

		/// <summary>
		/// Recurses only into children on the selected path, so the tree depth follows that path
		/// and sibling branches stay collapsed.
		/// </summary>
		private DirectoryItem[] GetGalleries(ResourceGallery gallery)
		{
			ResourceGalleryCollection galleries = gallery.ResourceGalleries;
			DirectoryItem[] result = new DirectoryItem[galleries.Count];

			for (int i = 0; i <  galleries.Count; i++)
			{
				ResourceGallery g = galleries[i];
				bool isParent = IsParentOf(g, SelectedResourceGalleryItemPath);

				DirectoryItem[] subgalleries = isParent ?  GetGalleries(g) : new DirectoryItem[0] ;
				FileItem[] resources = isParent ? GetResources(g) : new FileItem[0];

				result[i] = GetDirectoryItem(g, resources, subgalleries); 
			}

			return result;
		}

		private ResourceGallery GetGallery(string path)
		{
			return (ResourceGallery)Context.Searches.GetByPath(path);
		}

		private DirectoryItem GetDirectoryItem(ResourceGallery gallery, FileItem[] resources, DirectoryItem[] galleries)
		{
			return new DirectoryItem(gallery.Name, String.Empty, gallery.Path, gallery.Path, GetPermissions(gallery), resources, galleries); 
		}
		/// <summary>
		/// Keeps only resources that pass both the authoring check and the extension filter.
		/// </summary>
		private FileItem[] GetResources(ResourceGallery gallery)
		{
			ResourceCollection resources = gallery.Resources;
			ArrayList list = new ArrayList();
			foreach (Resource resource in resources)
			{
				if (CanUseForAuthoring(resource) && IsAllowed(resource))
				{
					list.Add(GetFileItem(resource));
				}
			}

			return (FileItem[])list.ToArray(typeof(FileItem));
		}

		private bool IsAllowed(Resource resource)
		{
			// The pattern is built from the extension, e.g. "Photo.JPG" gives "*.JPG", lowered to
			// "*.jpg"; it matches only an exact entry in SearchPatterns, unless "*.*" is present.
			// A name without an extension gives "*".
			string pattern = "*" + Path.GetExtension(resource.Name);
			return Array.IndexOf(SearchPatterns, "*.*") >= 0 || Array.IndexOf(SearchPatterns, pattern.ToLower()) >= 0;
		}

		private FileItem GetFileItem(Resource resource)
		{
            // The CMS size is converted to Int64, and the resource description is passed to the
            // browser through Attributes.
            FileItem fi = new FileItem(resource.Name, Path.GetExtension(resource.Name), Convert.ToInt64(resource.Size), String.Empty, resource.Url, resource.Path, GetPermissions(resource));
            fi.Attributes = new string[] { resource.Description };
			return fi;
		}
		public override string GetFileName(string url)
		{
			return Path.GetFileName(url);
		}

		/// <summary>
		/// A gallery returns its own path and a resource returns its parent gallery's path; a URL
		/// that resolves to nothing returns an empty string.
		/// </summary>
		public override string GetPath(string url)
		{
			ResourceGalleryItem item = GetResourceGalleryItem(url);
			if (item == null)
				return String.Empty;
			
			if (item is ResourceGallery)
				return item.Path;

			if (item.Parent == null)
				return String.Empty;

			return item.Parent.Path;
		}

		public override Stream GetFile(string url)
		{
			Resource resource = (Resource)GetResourceGalleryItem(url);
			if (resource != null)
				return resource.OpenReadStream();

			return null;
		}

		public override string StoreBitmap(Bitmap bitmap, string url, ImageFormat format)
		{
			string fileName = Path.GetFileName(url);
			// Strips the file name but keeps the trailing slash, e.g. "/G/Images/logo.png" gives
			// the gallery path "/G/Images/".
			string path = url.Substring(0, url.Length - fileName.Length);

			string tempFile = Path.Combine(Context.TemporaryUploadFolder, fileName);
			bitmap.Save(tempFile, format);

			try
			{
				ResourceGallery gallery = (ResourceGallery)GetResourceGalleryItem(path);
				// A bitmap is stored with an empty description and display name, and these are
				// applied only if no resource of that name exists yet.
				return StoreTempFile(tempFile, fileName, gallery, String.Empty, String.Empty);
			}
			finally
			{
				// Removed once StoreTempFile has taken the content, or has failed.
				File.Delete(tempFile);
			}
		}


		private ResourceGalleryItem GetResourceGalleryItem(string url)
		{
			// For "/a/b/c/d/X/file.gif", Split gives "", "a", "b", "c", "d", "X", so index 5 is
			// the segment tried as a GUID, wrapped in braces.
			string[] parts = url.Split('/');
			
			if (parts.Length > 5)
			{	
				string guid = String.Format("{{{0}}}",parts[5]);
				if (IsGuid(guid))
					return (ResourceGalleryItem)Context.Searches.GetByGuid(guid); 	
			}
			
			// If the segment is not a GUID, the whole URL is tried as a path; any exception from
			// the lookup is swallowed and null is returned.
			try
			{
				return (ResourceGalleryItem)Context.Searches.GetByPath(url);
			}
			catch (Exception)
			{}

			return null;
		}

		/// <summary>
		/// A string is a GUID here exactly when the Guid constructor accepts it without throwing.
		/// </summary>
		private bool IsGuid(string guidString)
		{
			try
			{
				new Guid(guidString);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
		public override string StoreFile(System.Web.HttpPostedFile file, string path, string name, params string[] arguments)
		{
			string fileName = Path.GetFileName(name);
			string tempFile = Path.Combine(Context.TemporaryUploadFolder, fileName);
			file.SaveAs(tempFile);

			try
			{
				ResourceGallery gallery =  (ResourceGallery)Context.Searches.GetByPath(path);

				// arguments must hold at least two values: the first becomes the description and
				// the second the display name of a newly created resource.
				return StoreTempFile(tempFile, fileName, gallery, arguments[0], arguments[1]);
			}
			finally
			{
				File.Delete(tempFile);
			}
		}

		private string StoreTempFile(string temporaryFile, string name, ResourceGallery targetGallery, string description, string displayName)
		{
			// The name comparison is ordinal. The first resource with the same name has its
			// content replaced, and its description and display name are left unchanged.
			ResourceCollection resources = targetGallery.Resources;
			Resource existing = null;
			foreach(Resource resource in resources)
			{
				if (resource.Name == name)
				{
					existing = resource;
					existing.SetContentFromFile(temporaryFile);
					break;
				}
			}
			
			if (existing == null)
			{
				existing = targetGallery.CreateResource(temporaryFile);
				existing.Description = description;
				existing.DisplayName = displayName;
			}

			// Nothing is persisted until CommitAll, which covers both the replaced content and the
			// new resource.
			Context.CommitAll();

			// Returns the stored resource's Name, which the browser uses to refer to the result.
			return existing.Name;
		}

		public override string DeleteFile(string path)
		{
			return DeleteItem(path);
		}

		public override string DeleteDirectory(string path)
		{
			return DeleteItem(path);
		}
		
		/// <summary>
		/// Serves both file and directory deletion, since galleries and resources are both
		/// HierarchyItems; it always returns an empty string, and the change is persisted by
		/// CommitAll.
		/// </summary>
		private string DeleteItem(string path)
		{
			HierarchyItem item = (HierarchyItem)Context.Searches.GetByPath(path);
			item.Delete();
			Context.CommitAll();

			return String.Empty;
		}

		public override string CreateDirectory(string path, string name)
		{
			// Galleries cannot be created through this provider, so every call throws.
			throw new NotSupportedException();
		}
		#endregion

	}
}
