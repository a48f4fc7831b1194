/*
 * Exposes content-management resource galleries and resources to a file browser, turning galleries
 * into directory items and resources into file items with permissions taken from the gallery and
 * resource flags. When a tree is built, only galleries that lie on the path to the selected item
 * (SelectedItemTag, or the root gallery path) are expanded, so other branches come back with no
 * files or subfolders. Uploads and saved bitmaps are first written to the context's temporary
 * upload folder. They are then stored into the target gallery, either replacing a same-named
 * resource or creating a new one, followed by CommitAll and deletion of the temporary file. URLs
 * are resolved by a GUID taken from the sixth path segment when it parses, otherwise by path.
 */
using System;
using System.IO;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Reflection;
using Microsoft.ContentManagement.Publishing;
using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;
using Telerik.WebControls.RadEditorUtils;


namespace Telerik.WebControls.Mcms
{
    public class McmsContentProvider : FileBrowserContentProvider
    {

        /// <summary>
        /// Reads CmsHttpContext.Current on every access rather than using the HttpContext passed to
        /// the constructor.
        /// </summary>
        public CmsHttpContext Context
        {
            get { return CmsHttpContext.Current; }
        }

        /// <summary>
        /// This path drives every IsParentOf check that decides which galleries get their resources
        /// and subgalleries loaded.
        /// </summary>
        private string SelectedResourceGalleryItemPath
        {
            get
            {
                if (SelectedItemTag == null || SelectedItemTag == String.Empty)
                    return Context.RootResourceGallery.Path;

                return SelectedItemTag;
            }
        }
        /// <summary>
        /// Looked up once by reflection and may be null, in which case CanUseForAuthoring treats
        /// every resource as usable.
        /// </summary>
        private PropertyInfo _canUseForAuthoringProperty;

        private PropertyInfo CanUseForAuthoringProperty
        {
            get { return _canUseForAuthoringProperty; }
        }

        public McmsContentProvider(HttpContext context, string[] searchPatterns, string[] viewPaths, string[] uploadPaths, string[] deletePaths, string selectedUrl, string selectedItemTag)
            : base(context, searchPatterns, viewPaths, uploadPaths, deletePaths, selectedUrl, selectedItemTag)
        {
            //MCMS doesn't always return Resource.CanUseForAuthoring
            _canUseForAuthoringProperty = typeof(Resource).GetProperty("CanUseForAuthoring");

        }

        public override DirectoryItem ResolveRootDirectoryAsTree(string path)
        {
            return ResolveDirectory(path);
        }

        /// <summary>
        /// List mode returns one flat entry per user gallery, sorted by name and never with
        /// subgalleries. Only galleries whose path is a prefix of the selected path get their
        /// resources, e.g. "/R/Images" when "/R/Images/Logos" is selected.
        /// </summary>
        public override DirectoryItem[] ResolveRootDirectoryAsList(string path)
        {
            ResourceGalleryCollection roots = CmsHttpContext.Current.Searches.UserResourceGalleries();
            roots.SortByName();
            ArrayList results = new ArrayList();

            foreach (ResourceGallery gallery in roots)
            {
                FileItem[] resources = IsParentOf(gallery, SelectedResourceGalleryItemPath) ? GetResources(gallery) : new FileItem[] { };

                results.Add(GetDirectoryItem(gallery, resources, new DirectoryItem[] { }));
            }

            return (DirectoryItem[])results.ToArray(typeof(DirectoryItem));
        }

        public override DirectoryItem ResolveDirectory(string path)
        {
            ResourceGallery gallery = GetGallery(path);

            // IsParentOf is false for a null gallery, so neither lookup touches it before the null
            // check below.
            bool fetchSubfoldersMode = (DisplayMode != FileBrowserDisplayMode.OneDirectoryAtTime) && IsParentOf(gallery, SelectedResourceGalleryItemPath);
            bool shouldIncludeResources = IsParentOf(gallery, SelectedResourceGalleryItemPath);

            FileItem[] resources = shouldIncludeResources ? GetResources(gallery) : new FileItem[] { };
            DirectoryItem[] galleries = fetchSubfoldersMode ? GetGalleries(gallery) : new DirectoryItem[] { };

            if (gallery != null)
                return GetDirectoryItem(gallery, resources, galleries);
            // When the gallery lookup yields null, the browser still gets a read-only placeholder
            // directory at "/" that holds one placeholder file, instead of null.
            FileItem fileItemNoPermission = new FileItem("NO PERMISSION", "", 0, string.Empty, "/", "/", PathPermissions.Read);
            return new DirectoryItem("NO PERMISSION", string.Empty, "/", "/", PathPermissions.Read, new[] { fileItemNoPermission }, new DirectoryItem[0]);
        }

        /// <summary>
        /// Read is always granted. Upload follows CanCreateResources and Delete follows CanDelete,
        /// so a gallery allowing both gets Read|Upload|Delete.
        /// </summary>
        private PathPermissions GetPermissions(ResourceGallery gallery)
        {
            PathPermissions result = PathPermissions.Read;

            if (gallery.CanCreateResources)
                result |= PathPermissions.Upload;

            if (gallery.CanDelete)
                result |= PathPermissions.Delete;

            return result;
        }

        /// <summary>
        /// Resources never receive Upload, only Read plus Delete when CanDelete is set.
        /// </summary>
        private PathPermissions GetPermissions(Resource resource)
        {
            PathPermissions result = PathPermissions.Read;

            if (resource.CanDelete)
                result |= PathPermissions.Delete;

            return result;
        }

        /// <summary>
        /// Defaults to true: a missing property, a null value or any exception while reading it
        /// leaves the resource listed.
        /// </summary>
        private bool CanUseForAuthoring(Resource resource)
        {
            bool resultant = true;

            try
            {
                if (CanUseForAuthoringProperty != null)
                {
                    object value = CanUseForAuthoringProperty.GetValue(resource, null);

                    if (value != null)
                        resultant = (bool)value;
                }
            }
            catch (Exception)
            {
            }

            return resultant;
        }

        /// <summary>
        /// A prefix test on whole path segments, so the gallery's own path counts as a parent of
        /// itself and "/a/bc" is not below "/a/b".
        /// </summary>
        private bool IsParentOf(ResourceGallery gallery, string itemPath)
        {
            // Example: gallery "/a/b" with item "/a/b/c" compares "/a/b/c/" against "/a/b/" and
            // matches. With item "/a/bc", "/a/bc/" does not start with "/a/b/", so the result is
            // false.
            return gallery != null && (itemPath + "/").IndexOf(gallery.Path + "/") == 0;
        }

        /// <summary>
        /// Recurses only into children on the selected path, so recursion depth is bounded by that
        /// path's depth. Siblings become empty directory items. Unlike ResolveDirectory,
        /// DisplayMode is not consulted here.
        /// </summary>
        private DirectoryItem[] GetGalleries(ResourceGallery gallery)
        {
            ResourceGalleryCollection collection = gallery.ResourceGalleries;
            DirectoryItem[] resultant = new DirectoryItem[collection.Count];
            for (int i = 0; i < collection.Count; i++)
            {
                ResourceGallery currentGallery = collection[i];

                bool fetchSubfoldersMode = IsParentOf(currentGallery, SelectedResourceGalleryItemPath);

                DirectoryItem[] galleries = fetchSubfoldersMode ? GetGalleries(currentGallery) : new DirectoryItem[] { };
                FileItem[] resources = fetchSubfoldersMode ? GetResources(currentGallery) : new FileItem[] { };

                resultant[i] = GetDirectoryItem(currentGallery, resources, galleries);
            }
            return resultant;
        }

        private ResourceGallery GetGallery(string path)
        {
            return (ResourceGallery)Context.Searches.GetByPath(path);
        }

        private DirectoryItem GetDirectoryItem(ResourceGallery gallery, FileItem[] resources, DirectoryItem[] galleries)
        {
            return new DirectoryItem(gallery.Name, string.Empty, gallery.Path, gallery.Path, GetPermissions(gallery), resources, galleries);
        }

        private FileItem[] GetResources(ResourceGallery gallery)
        {
            ResourceCollection resources = gallery.Resources;
            ArrayList results = new ArrayList();

            foreach (Resource resource in resources)
            {
                if (CanUseForAuthoring(resource) && IsAllowed(resource))
                    results.Add(GetFileItem(resource));
            }

            return (FileItem[])results.ToArray(typeof(FileItem));
        }

        /// <summary>
        /// "Logo.PNG" yields "*.PNG", lowercased to "*.png", which must appear exactly in
        /// SearchPatterns unless "*.*" is present. Patterns themselves are not lowercased, and a
        /// name without an extension yields "*".
        /// </summary>
        private bool IsAllowed(Resource resource)
        {
            String searchPattern = "*" + Path.GetExtension(resource.Name);

            return Array.IndexOf(SearchPatterns, "*.*") >= 0 || (Array.IndexOf(SearchPatterns, searchPattern.ToLower()) >= 0);

        }

        private FileItem GetFileItem(Resource resource)
        {
            // The resource description is carried as the item's only attribute.
            return new FileItem(resource.Name, Path.GetExtension(resource.Name), resource.Size, string.Empty, resource.Url, resource.Path, GetPermissions(resource)) { Attributes = new[] { resource.Description } };
        }

        public override string GetFileName(string url)
        {
            return Path.GetFileName(url);
        }

        /// <summary>
        /// A gallery URL gives the gallery's own path and a resource URL gives its parent gallery's
        /// path. An unresolved URL or a missing parent gives an empty string.
        /// </summary>
        public override string GetPath(string url)
        {
            ResourceGalleryItem item = GetResourceGalleryItem(url);

            if (item == null)
                return string.Empty;

            if (item is ResourceGallery)
                return item.Path;

            return item.Parent == null ? string.Empty : item.Parent.Path;
        }

        public override Stream GetFile(string url)
        {
            // Assumes the URL resolves to a resource; an unresolved URL returns null.
            Resource resource = (Resource)GetResourceGalleryItem(url);

            if (resource != null)
                return resource.OpenReadStream();

            return null;
        }

        public override string StoreBitmap(Bitmap bitmap, string url, ImageFormat format)
        {
            string filename = Path.GetFileName(url);
            // For "/G/Images/pic.png" this gives filename "pic.png" and galleryPath "/G/Images/",
            // keeping the trailing slash.
            string galleryPath = url.Substring(0, url.Length - filename.Length);

            string temporaryFile = Path.Combine(Context.TemporaryUploadFolder, filename);

            bitmap.Save(temporaryFile, format);

            try
            {
                ResourceGallery gallery = (ResourceGallery)GetResourceGalleryItem(galleryPath);

                // Bitmaps are stored with an empty description and display name.
                return StoreTempFile(temporaryFile, filename, gallery, string.Empty, string.Empty);
            }
            finally
            {
                // The temporary copy is removed whether storing succeeds or throws.
                File.Delete(temporaryFile);
            }
        }

        private ResourceGalleryItem GetResourceGalleryItem(string url)
        {
             // A URL starting with "/" yields an empty first element, so index 5 is the sixth
             // segment. It is wrapped in braces before the GUID check.
             string[] splitUrl = url.Split('/');
             if (splitUrl.Length > 5)
             {
                 //First check if url contains guid
                 string guidString = string.Format("{{{0}}}", splitUrl[5]);

                 if (IsGuid(guidString))
                     return (ResourceGalleryItem)Context.Searches.GetByGuid(guidString);
             }
             
            // Only the path lookup is guarded; an exception from it returns null, while one from
            // the GUID lookup propagates.
            try
            {
                return (ResourceGalleryItem)Context.Searches.GetByPath(url);
             }
             catch (Exception)
             {
                 return null;
             }

        }

        /// <summary>
        /// Any exception from the Guid constructor is taken to mean the string is not a GUID.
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

        public override string StoreFile(HttpPostedFile file, string path, string name, params string[] arguments)
        {
            // GetFileName drops any directory part of the supplied name before it is used in the
            // temporary path.
            string fileName = Path.GetFileName(name);
            string temporaryFile = Path.Combine(Context.TemporaryUploadFolder, fileName);

            file.SaveAs(temporaryFile);

            try
            {
                ResourceGallery gallery = (ResourceGallery)Context.Searches.GetByPath(path);

                // arguments[0] is the description and arguments[1] the display name; passing fewer
                // than two arguments throws IndexOutOfRangeException.
                return StoreTempFile(temporaryFile, fileName, gallery, arguments[0], arguments[1]);
            }
            finally
            {
                File.Delete(temporaryFile);
            }
        }

        /// <summary>
        /// The temporary file must still exist here, which is why callers delete it only in their
        /// finally blocks. Names are compared with ordinal, case-sensitive ==. A match keeps its
        /// existing description and display name and only gets new content.
        /// </summary>
        private string StoreTempFile(string temporaryFile, string name, ResourceGallery targetGallery, string description, string displayName)
        {
            ResourceCollection resources = targetGallery.Resources;
            Resource resource = null;

            foreach (Resource existingResource in resources)
            {
                if (existingResource.Name == name)
                {
                    resource = existingResource;
                    resource.SetContentFromFile(temporaryFile);
                    break;
                }
            }

            if (resource == null)
            {
                resource = targetGallery.CreateResource(temporaryFile);
                resource.Description = description;
                resource.DisplayName = displayName;
            }

            // Nothing is persisted until CommitAll; the returned name is the stored resource's
            // name.
            Context.CommitAll();

            return resource.Name;
        }

        public override String DeleteFile(String path)
        {
            return DeleteItem(path);
        }

        public override String DeleteDirectory(String path)
        {
            return DeleteItem(path);
        }

        /// <summary>
        /// Serves both files and directories and returns an empty string once the delete is
        /// committed.
        /// </summary>
        private String DeleteItem(String path)
        {
            HierarchyItem item = (HierarchyItem)Context.Searches.GetByPath(path);
            item.Delete();

            Context.CommitAll();

            return String.Empty;
        }

        /// <summary>
        /// Galleries cannot be created through this provider; every call throws.
        /// </summary>
        public override String CreateDirectory(String path, String name)
        {
            throw new NotSupportedException();
        }
    }
}
