// Stand-in for the MCMS publishing API (Microsoft.ContentManagement.Publishing), which cannot be had
// here. A repository folder, named by the appSettings key "McmsRepository", holds the root resource
// gallery "Resources" as a folder tree (folder = gallery, file = resource), resource metadata in
// resources.xml, local attachments in Attachments/ and the postings in Postings/<name>.xml.
// Changes made through this API are pending and reach the folder at CommitAll.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.ContentManagement.Publishing
{
	/// <summary>The MCMS context of one request: published mode, or update mode when the query
	/// string carries <see cref="Channel.QueryStringModeUpdate"/>.</summary>
	public class CmsHttpContext
	{
		private readonly string _folder;
		private readonly List<Action> _pending = new List<Action>();
		private readonly Dictionary<string, XElement> _metadata;
		private ResourceGallery _root;
		private Posting _posting;

		private CmsHttpContext(HttpContext context)
		{
			_folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("McmsRepository"));
			string query = HttpUtility.UrlDecode(context.Request.Url.Query);
			IsUpdateMode = query.Contains(RootChannel.QueryStringModeUpdate);
			PostingName = context.Request.QueryString["posting"] ?? "home";
			_metadata = File.Exists(MetadataFile)
				? XDocument.Load(MetadataFile).Root.Elements().ToDictionary(e => (string)e.Attribute("path"))
				: new Dictionary<string, XElement>();
		}

		public static CmsHttpContext Current
		{
			get
			{
				HttpContext context = HttpContext.Current;
				CmsHttpContext current = (CmsHttpContext)context.Items[typeof(CmsHttpContext)];
				if (current == null)
					context.Items[typeof(CmsHttpContext)] = current = new CmsHttpContext(context);
				return current;
			}
		}

		internal bool IsUpdateMode { get; }
		internal string PostingName { get; }
		internal string Folder { get { return _folder; } }
		private string MetadataFile { get { return Path.Combine(_folder, "resources.xml"); } }

		public Channel RootChannel { get; } = new Channel();

		public Searches Searches { get { return new Searches(this); } }

		public bool UserCanModifySite
		{
			// In this stub the value comes from the McmsUserCanModifySite setting, or from the
			// AppDomain datum of that name, so it is the same for every user. In MCMS it reflects
			// the current user's rights on the site.
			get { return string.Equals(Setting("McmsUserCanModifySite"), "true", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>The appSettings value, unless a host that runs this API in its own process set
		/// an AppDomain datum of the same name.</summary>
		private static string Setting(string name)
		{
			return (string)AppDomain.CurrentDomain.GetData(name) ?? ConfigurationManager.AppSettings[name];
		}

		public string TemporaryUploadFolder
		{
			get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mcms-upload")).FullName; }
		}

		/// <summary>The same object for the whole request.</summary>
		public ResourceGallery RootResourceGallery
		{
			get { return _root ?? (_root = new ResourceGallery(this, null, Path.Combine(_folder, "Resources"))); }
		}

		internal Posting Posting
		{
			get { return _posting ?? (_posting = new Posting(this, Path.Combine(_folder, "Postings", PostingName + ".xml"))); }
		}

		/// <summary>Stores a local attachment and returns its URL.</summary>
		public string AcceptBinaryFile(string filePath)
		{
			EnsureWritable();
			string guid = Guid.NewGuid().ToString("D");
			string name = Path.GetFileName(filePath);
			byte[] content = File.ReadAllBytes(filePath);
			string target = Path.Combine(_folder, "Attachments", guid, name);
			Pend(() => { Directory.CreateDirectory(Path.GetDirectoryName(target)); File.WriteAllBytes(target, content); });
			return "/cms/att/" + guid + "/" + name;
		}

		public void CommitAll()
		{
			foreach (Action change in _pending)
				change();
			_pending.Clear();
		}

		internal void EnsureWritable()
		{
			if (!IsUpdateMode)
				throw new InvalidOperationException("Changes can be made only in update mode.");
			if (!UserCanModifySite)
				throw new CmsInsufficientRightsException();
		}

		internal void Pend(Action change)
		{
			_pending.Add(change);
		}

		internal string Metadata(string path, string name)
		{
			XElement entry;
			return _metadata.TryGetValue(path, out entry) ? (string)entry.Attribute(name) : null;
		}

		internal void SetMetadata(string path, string name, string value)
		{
			EnsureWritable();
			XElement entry;
			if (!_metadata.TryGetValue(path, out entry))
				_metadata[path] = entry = new XElement("resource", new XAttribute("path", path));
			entry.SetAttributeValue(name, value);
			PendMetadata();
		}

		internal void ForgetMetadata(string path)
		{
			_metadata.Remove(path);
			PendMetadata();
		}

		private void PendMetadata()
		{
			Pend(() => new XDocument(new XElement("resources", _metadata.Values)).Save(MetadataFile));
		}

		/// <summary>
		/// Derives a GUID from the MD5 hash of the path, so an item gets the same GUID in every
		/// request and a new one if its path changes. MCMS instead keeps a fixed GUID for each
		/// item.
		/// </summary>
		internal static Guid GuidOf(string path)
		{
			using (MD5 md5 = MD5.Create())
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
		}

		/// <summary>The items of the request's tree, root gallery first.</summary>
		internal IEnumerable<ResourceGalleryItem> AllItems(ResourceGallery gallery)
		{
			yield return gallery;
			foreach (Resource resource in gallery.Resources)
				yield return resource;
			foreach (ResourceGallery child in gallery.ResourceGalleries)
				foreach (ResourceGalleryItem item in AllItems(child))
					yield return item;
		}
	}

	public class Channel
	{
		public string QueryStringModeUpdate
		{
			get { return "NRMODE=Update"; }
		}
	}

	public class Searches
	{
		private readonly CmsHttpContext _context;

		internal Searches(CmsHttpContext context)
		{
			_context = context;
		}

		/// <summary>Every gallery the user can see, as a flat list.</summary>
		public ResourceGalleryCollection UserResourceGalleries()
		{
			ResourceGalleryCollection galleries = new ResourceGalleryCollection();
			galleries.AddRange(_context.AllItems(_context.RootResourceGallery).OfType<ResourceGallery>());
			return galleries;
		}

		/// <summary>The gallery or resource at the path (a trailing "/" is allowed), or null.</summary>
		public HierarchyItem GetByPath(string path)
		{
			string wanted = path.Length > 1 ? path.TrimEnd('/') : path;
			return _context.AllItems(_context.RootResourceGallery).FirstOrDefault(item => item.Path == wanted);
		}

		/// <summary>The item whose GUID is given in the "{...}" form, or null.</summary>
		public HierarchyItem GetByGuid(string guid)
		{
			Guid wanted = new Guid(guid);
			return _context.AllItems(_context.RootResourceGallery).FirstOrDefault(item => item.Guid == wanted);
		}
	}

	public abstract class HierarchyItem
	{
		internal readonly CmsHttpContext Context;

		internal HierarchyItem(CmsHttpContext context)
		{
			Context = context;
		}

		public abstract string Name { get; }
		public abstract string Path { get; }

		internal Guid Guid
		{
			get { return CmsHttpContext.GuidOf(Path); }
		}

		public abstract void Delete();
	}

	public abstract class ResourceGalleryItem : HierarchyItem
	{
		internal readonly string DiskPath;

		internal ResourceGalleryItem(CmsHttpContext context, ResourceGallery parent, string diskPath) : base(context)
		{
			Parent = parent;
			DiskPath = diskPath;
		}

		public ResourceGallery Parent { get; }

		/// <summary>Every item but the root gallery, for a user who can modify the site.</summary>
		public bool CanDelete
		{
			get { return Context.UserCanModifySite && Parent != null; }
		}

		public override string Name
		{
			get { return System.IO.Path.GetFileName(DiskPath); }
		}

		public override string Path
		{
			get { return (Parent == null ? "" : Parent.Path) + "/" + Name; }
		}
	}

	public class ResourceGallery : ResourceGalleryItem
	{
		private ResourceCollection _resources;
		private ResourceGalleryCollection _galleries;

		internal ResourceGallery(CmsHttpContext context, ResourceGallery parent, string diskPath)
			: base(context, parent, diskPath)
		{
		}

		public ResourceCollection Resources
		{
			get
			{
				if (_resources == null)
				{
					_resources = new ResourceCollection();
					foreach (string file in Directory.GetFiles(DiskPath).OrderBy(f => f, StringComparer.Ordinal))
						_resources.Add(new Resource(Context, this, file));
				}
				return _resources;
			}
		}

		public ResourceGalleryCollection ResourceGalleries
		{
			get
			{
				if (_galleries == null)
				{
					_galleries = new ResourceGalleryCollection();
					foreach (string folder in Directory.GetDirectories(DiskPath).OrderBy(f => f, StringComparer.Ordinal))
						_galleries.Add(new ResourceGallery(Context, this, folder));
				}
				return _galleries;
			}
		}

		public bool CanCreateResources
		{
			get { return Context.UserCanModifySite; }
		}

		/// <summary>Creates a resource named as the file, holding the file's content.</summary>
		public Resource CreateResource(string filePath)
		{
			Context.EnsureWritable();
			Resource resource = new Resource(Context, this, System.IO.Path.Combine(DiskPath, System.IO.Path.GetFileName(filePath)));
			resource.SetContentFromFile(filePath);
			Resources.Add(resource);
			return resource;
		}

		public override void Delete()
		{
			Context.EnsureWritable();
			Parent.ResourceGalleries.Remove(this);
			Context.Pend(() => Directory.Delete(DiskPath, true));
		}
	}

	public class Resource : ResourceGalleryItem
	{
		private byte[] _content;

		internal Resource(CmsHttpContext context, ResourceGallery parent, string diskPath)
			: base(context, parent, diskPath)
		{
		}

		public long Size
		{
			get { return _content != null ? _content.Length : new FileInfo(DiskPath).Length; }
		}

		/// <summary>Site-relative URL: the GUID is the third part after the host.</summary>
		public string Url
		{
			get { return "/cms/res/" + Guid.ToString("D") + "/" + Name; }
		}

		public string Description
		{
			get { return Context.Metadata(Path, "description") ?? string.Empty; }
			set { Context.SetMetadata(Path, "description", value); }
		}

		public string DisplayName
		{
			get { return Context.Metadata(Path, "displayName") ?? Name; }
			set { Context.SetMetadata(Path, "displayName", value); }
		}

		public Stream OpenReadStream()
		{
			return _content != null ? new MemoryStream(_content, false) : (Stream)File.OpenRead(DiskPath);
		}

		public void SetContentFromFile(string filePath)
		{
			Context.EnsureWritable();
			byte[] content = _content = File.ReadAllBytes(filePath);
			Context.Pend(() => File.WriteAllBytes(DiskPath, content));
		}

		public override void Delete()
		{
			Context.EnsureWritable();
			Parent.Resources.Remove(this);
			Context.Pend(() => File.Delete(DiskPath));
			Context.ForgetMetadata(Path);
		}
	}

	public class ResourceCollection : List<Resource>
	{
	}

	public class ResourceGalleryCollection : List<ResourceGallery>
	{
		public void SortByName()
		{
			Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class CmsInsufficientRightsException : Exception
	{
		public CmsInsufficientRightsException() : base("The current user has insufficient rights for this change.")
		{
		}
	}
}
