// Stand-in for the rich-text editor's utility API (Telerik.WebControls.RadEditorUtils and
// Telerik.RadEditorUtils), which is the maker's product and cannot be had here: the file browser
// content provider base and its items, toolbars and dialog parameters.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace Telerik.WebControls.RadEditorUtils
{
	[System.Flags]
	public enum PathPermissions
	{
		Read = 1,
		Upload = 2,
		Delete = 4
	}

	/// <summary>The 002 name OneDirectoryAtTime is an alias of the 001 name CurrentDirectoryOnly.</summary>
	public enum FileBrowserDisplayMode
	{
		Tree,
		List,
		CurrentDirectoryOnly,
		OneDirectoryAtTime = CurrentDirectoryOnly
	}

	public class FileItem
	{
		public FileItem(string name, string extension, long length, string location, string url, string tag, PathPermissions permissions)
		{
			Name = name;
			Url = url;
			Tag = tag;
			Permissions = permissions;
		}

		public string Name { get; }
		public string Url { get; }
		public string Tag { get; }
		public PathPermissions Permissions { get; }
		public string[] Attributes { get; set; } = new string[0];
	}

	public class DirectoryItem
	{
		public DirectoryItem(string name, string location, string fullPath, string tag, PathPermissions permissions, FileItem[] files, DirectoryItem[] directories)
		{
			Name = name;
			Tag = tag;
			Permissions = permissions;
			Files = files;
			Directories = directories;
		}

		public string Name { get; }
		public string Tag { get; }
		public PathPermissions Permissions { get; }
		public FileItem[] Files { get; }
		public DirectoryItem[] Directories { get; }
	}

	/// <summary>What the editor's file dialogs browse and change; created by the dialog from the type
	/// name the editor carries.</summary>
	public abstract class FileBrowserContentProvider
	{
		protected FileBrowserContentProvider(HttpContext context, string[] searchPatterns, string[] viewPaths, string[] uploadPaths, string[] deletePaths, string selectedUrl, string selectedItemTag)
		{
			SearchPatterns = searchPatterns;
			SelectedItemTag = selectedItemTag;
		}

		public string[] SearchPatterns { get; }
		public string SelectedItemTag { get; set; }
		public FileBrowserDisplayMode DisplayMode { get; set; }

		public abstract DirectoryItem ResolveRootDirectoryAsTree(string path);
		public abstract DirectoryItem[] ResolveRootDirectoryAsList(string path);
		public abstract DirectoryItem ResolveDirectory(string path);
		public abstract string GetFileName(string url);
		public abstract string GetPath(string url);
		public abstract Stream GetFile(string url);
		public abstract string StoreBitmap(Bitmap bitmap, string url, ImageFormat format);
		public abstract string StoreFile(HttpPostedFile file, string path, string name, params string[] arguments);
		public abstract string DeleteFile(string path);
		public abstract string DeleteDirectory(string path);
		public abstract string CreateDirectory(string path, string name);
	}

	public class Tool
	{
		public string CommandName { get; set; }
	}

	public class Toolbar
	{
		public List<Tool> Tools { get; } = new List<Tool>();
	}

	public class ToolbarCollection : List<Toolbar>
	{
	}

	public class Link
	{
	}

	public class InternalDialogParameters : Dictionary<string, object>
	{
	}

	/// <summary>The internal parameters of each dialog; reading a dialog's entry creates it.</summary>
	public class InternalDialogParametersTable : Dictionary<string, InternalDialogParameters>
	{
		public new InternalDialogParameters this[string dialog]
		{
			get
			{
				InternalDialogParameters parameters;
				if (!TryGetValue(dialog, out parameters))
					base[dialog] = parameters = new InternalDialogParameters();
				return parameters;
			}
			set { base[dialog] = value; }
		}
	}

	public class Parameter
	{
		public Parameter(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public string Value { get; }
	}

	public class ParameterCollection : List<Parameter>
	{
	}
}

namespace Telerik.RadEditorUtils
{
	public class RadControl
	{
		public static class Version
		{
			/// <summary>The stand-in's version, as the editor's script folder names it.</summary>
			public static string MajorMinorBuildAsUrl
			{
				get { return "1_0_0"; }
			}
		}
	}
}
