// Stand-in for the editor's file dialogs (Image, Document, Media, Flash and Template Manager), which
// are the maker's product and cannot be had here. A page mapped in Web.config: it creates the content
// provider named by the editor's link and lists each path's galleries and files, where each file can
// be inserted, deleted and (images) given a thumbnail; its upload tab holds the uploader view and its
// local tab the local image or attachment view. Posted fields: deleteFile, deleteDirectory, thumbnail.
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls.EditorControls;
using Telerik.WebControls.EditorUtils;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.WebControls.EditorDialogControls
{
	/// <summary>
	/// Lists the galleries and files as plain nested links with Insert, Delete and Thumbnail submit
	/// buttons, all built on the server. The editor's own dialogs are an interactive browser run in
	/// the page's script.
	/// </summary>
	public class FileBrowserDialog : Page
	{
		private const string Views = "~/CMS/RadControls/Editor/Dialogs/";
		private FileBrowserContentProvider _provider;
		private BaseBrowserControl _browser;
		private Panel[] _panels;
		private Literal _listing;
		private string _dialog;
		private string _current;
		private string[] _paths;

		public FileBrowserDialog()
		{
			EnableEventValidation = false;
		}

		private string Query(string name)
		{
			return Request.QueryString[name] ?? "";
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			_dialog = Query("dialog");
			_paths = Request.QueryString.GetValues("path") ?? new string[0];
			string[] filters = Request.QueryString.GetValues("filter") ?? new string[0];
			_provider = (FileBrowserContentProvider)Activator.CreateInstance(Type.GetType(Query("provider"), true),
				Context, filters, _paths, _paths, _paths, Query("selectedUrl"), Query("tag"));
			_provider.DisplayMode = Query("mode") == "" ? FileBrowserDisplayMode.Tree : (FileBrowserDisplayMode)Enum.Parse(typeof(FileBrowserDisplayMode), Query("mode"));
			if (Query("tag") == "")
				_provider.SelectedItemTag = Query("selectedUrl") != "" ? _provider.GetPath(Query("selectedUrl")) : Query("PrenavigatedDirectory");
			_current = string.IsNullOrEmpty(_provider.SelectedItemTag) ? _paths.FirstOrDefault() ?? "" : _provider.SelectedItemTag;

			_browser = new BaseBrowserControl { ID = "browser", TabHolder = new RadTab { ID = "tabs" } };
			_browser.DialogParameters = new DialogParameters { { "FileFilters", filters }, { "MaxFileSize", int.Parse(Query("maxSize")) } };
			_browser.TabHolder.Tabs.Add(new Tab { Text = "Browse", Selected = true });
			_browser.TabHolder.Tabs.Add(new Tab { Text = "Upload" });
			_browser.TabHolder.Tabs.Add(new Tab { Text = "Local" });
			_browser.Controls.Add(_browser.TabHolder);
			_panels = new[] { new Panel { ID = "browse" }, new Panel { ID = "upload" }, new Panel { ID = "local" } };
			foreach (Panel panel in _panels)
				_browser.Controls.Add(panel);
			_panels[0].Controls.Add(_listing = new Literal());
			if ((_provider.ResolveDirectory(_current).Permissions & PathPermissions.Upload) != 0)
			{
				FileUploader uploader = (FileUploader)LoadControl(Views + "MCMSFileUploader.ascx");
				uploader.ID = "uploader";
				uploader.ContentProvider = _provider;
				uploader.TargetFolder = _current;
				uploader.FileFilters = filters;
				uploader.MaxFileSize = (int)_browser.DialogParameters["MaxFileSize"];
				_panels[1].Controls.Add(uploader);
			}
			string localView = _dialog == "ImageManager" ? "LocalImageInserter.ascx" : _dialog == "DocumentManager" ? "LocalAttachmentInserter.ascx" : null;
			if (localView != null && Query("AllowLocalTab") == "True")
			{
				Control view = LoadControl(Views + localView);
				view.ID = "localView";
				_panels[2].Controls.Add(view);
			}

			HtmlForm form = new HtmlForm { ID = "dialog" };
			form.Controls.Add(_browser);
			Controls.Add(new LiteralControl("<html><head><title>" + _dialog + "</title>" + DialogScript() + "</head><body>"));
			Controls.Add(form);
			Controls.Add(new LiteralControl("</body></html>"));
		}

		/// <summary>The localization object the views call and the way a dialog hands HTML back to the
		/// editor's textarea.</summary>
		private string DialogScript()
		{
			// insertToEditor appends the HTML to the end of the textarea's value and then closes
			// the window. The editor itself inserts at the current cursor or selection.
			return "<script type=\"text/javascript\">" +
			       "var localization = { Target: '[Select a target]', MessageNothingPost: 'No file was posted.', " +
			       "MessageValid: 'This file type is not allowed.', MessageSize: 'The file is too big.', " +
			       "showText: function (key) { document.write('<span class=\"message\">' + this[key] + '</span>'); } };" +
			       "function insertToEditor(html) { var editor = window.opener && window.opener.document.getElementById('" +
			       HttpUtility.JavaScriptStringEncode(Query("editor")) + "'); if (editor) editor.value += html; window.close(); }" +
			       "</script>";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Request.Form["deleteFile"] != null)
				_provider.DeleteFile(Request.Form["deleteFile"]);
			if (Request.Form["deleteDirectory"] != null)
				_provider.DeleteDirectory(Request.Form["deleteDirectory"]);
			if (Request.Form["thumbnail"] != null)
				MakeThumbnail(Request.Form["thumbnail"]);
		}

		/// <summary>Stores a copy of the image at most 100 pixels wide as thumb_name in its gallery.</summary>
		private void MakeThumbnail(string resourcePath)
		{
			string name = _provider.GetFileName(resourcePath);
			using (System.IO.Stream content = _provider.GetFile(resourcePath))
			using (System.Drawing.Image image = System.Drawing.Image.FromStream(content))
			{
				int width = Math.Min(100, image.Width);
				using (Bitmap thumbnail = new Bitmap(image, width, Math.Max(1, image.Height * width / image.Width)))
					_provider.StoreBitmap(thumbnail, resourcePath.Substring(0, resourcePath.Length - name.Length) + "thumb_" + name, image.RawFormat);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Only the Browse tab is ever Selected, and nothing here changes that. So the upload
			// and local panels always render with display none, whereas the editor's dialogs
			// switch tabs on click.
			for (int i = 0; i < _panels.Length; i++)
				_panels[i].Style["display"] = _browser.TabHolder.Tabs[i].Selected ? "block" : "none";
			StringBuilder html = new StringBuilder();
			if (_provider.DisplayMode == FileBrowserDisplayMode.CurrentDirectoryOnly)
				AppendDirectory(html, _provider.ResolveDirectory(_current));
			else if (_provider.DisplayMode == FileBrowserDisplayMode.List)
				foreach (DirectoryItem directory in _paths.SelectMany(path => _provider.ResolveRootDirectoryAsList(path)))
					AppendDirectory(html, directory);
			else
				foreach (string path in _paths)
					AppendDirectory(html, _provider.ResolveRootDirectoryAsTree(path));
			_listing.Text = html.ToString();
		}

		private void AppendDirectory(StringBuilder html, DirectoryItem directory)
		{
			string link = Request.Path + "?" + string.Join("&", Request.QueryString.AllKeys.Where(key => key != "tag" && key != "selectedUrl")
				.SelectMany(key => Request.QueryString.GetValues(key).Select(value => key + "=" + HttpUtility.UrlEncode(value))));
			html.AppendFormat("<ul class=\"directory\"><li><a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(link + "&tag=" + HttpUtility.UrlEncode(directory.Tag)), HttpUtility.HtmlEncode(directory.Name));
			if ((directory.Permissions & PathPermissions.Delete) != 0)
				AppendButton(html, "deleteDirectory", directory.Tag, "Delete");
			foreach (FileItem file in directory.Files)
			{
				string description = file.Attributes.FirstOrDefault() ?? "";
				string tooltip = Query("UseDescriptionAsDefaultTooltip") == "True" ? description : "";
				string insert = _dialog == "ImageManager"
					? string.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" />", file.Url, HttpUtility.HtmlAttributeEncode(tooltip))
					: string.Format("<a href=\"{0}\" title=\"{1}\">{2}</a>", file.Url, HttpUtility.HtmlAttributeEncode(tooltip), HttpUtility.HtmlEncode(file.Name));
				html.AppendFormat("<ul class=\"file\"><li>{0} <span class=\"description\">{1}</span> <a class=\"insert\" href=\"#\" onclick=\"{2}\">Insert</a>",
					HttpUtility.HtmlEncode(file.Name), HttpUtility.HtmlEncode(description),
					HttpUtility.HtmlAttributeEncode("insertToEditor('" + HttpUtility.JavaScriptStringEncode(insert) + "'); return false;"));
				if ((file.Permissions & PathPermissions.Delete) != 0)
					AppendButton(html, "deleteFile", file.Tag, "Delete");
				if (_dialog == "ImageManager" && Query("AllowThumbGeneration") == "True")
					AppendButton(html, "thumbnail", file.Tag, "Thumbnail");
				html.Append("</li></ul>");
			}
			foreach (DirectoryItem child in directory.Directories)
				AppendDirectory(html, child);
			html.Append("</li></ul>");
		}

		private static void AppendButton(StringBuilder html, string name, string value, string text)
		{
			html.AppendFormat(" <button type=\"submit\" name=\"{0}\" value=\"{1}\">{2}</button>", name, HttpUtility.HtmlAttributeEncode(value), text);
		}
	}
}
