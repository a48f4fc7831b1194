// Stand-in for the editor's dialog controls (Telerik.WebControls tabs, .EditorUtils,
// .EditorDialogControls and .EditorControls), which are the maker's product and cannot be had here:
// the file dialog page, its browser control and tabs, and the file uploader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls.EditorUtils;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.WebControls
{
	public class Tab
	{
		public string Text { get; set; }
		public bool Selected { get; set; }
	}

	public class RadTab : WebControl
	{
		public List<Tab> Tabs { get; } = new List<Tab>();

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (Tab tab in Tabs)
				writer.Write("<span class=\"{0}\">{1}</span> ", tab.Selected ? "tab selected" : "tab", tab.Text);
		}
	}
}

namespace Telerik.WebControls.EditorUtils
{
	/// <summary>The parameters a dialog hands to its views, such as "FileFilters" and "MaxFileSize".</summary>
	public class DialogParameters : Dictionary<string, object>
	{
	}
}

namespace Telerik.WebControls.EditorDialogControls
{
	public class BaseEditorControl : UserControl
	{
	}

	/// <summary>The browser part of a file dialog: its tabs ([0] browse, [1] upload, [2] local) and the
	/// parameters its views read.</summary>
	public class BaseBrowserControl : WebControl
	{
		public RadTab TabHolder { get; set; }
		public DialogParameters DialogParameters { get; set; }
	}
}

namespace Telerik.WebControls.EditorControls
{
	using Telerik.WebControls.EditorDialogControls;

	/// <summary>The upload tab. Its view declares FileToUpload, UploadButton and UploadMessage.</summary>
	public class FileUploader : BaseEditorControl
	{
		protected HtmlInputFile FileToUpload;
		protected Button UploadButton;
		protected Label UploadMessage;

		public FileBrowserContentProvider ContentProvider { get; set; }
		public string TargetFolder { get; set; }
		public string[] FileFilters { get; set; }
		public int MaxFileSize { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UploadButton.Click += delegate { Upload(FileToUpload.PostedFile); };
		}

		/// <summary>Stores a posted file that is not empty, has an allowed extension and is within the
		/// maximum size.</summary>
		private void Upload(HttpPostedFile file)
		{
			string fileName = Path.GetFileName(file == null ? "" : file.FileName);
			string pattern = "*" + Path.GetExtension(fileName).ToLowerInvariant();
			if (file == null || file.ContentLength == 0)
				UploadMessage.Text = "No file was posted.";
			else if (Array.IndexOf(FileFilters, pattern) < 0 && Array.IndexOf(FileFilters, "*.*") < 0)
				UploadMessage.Text = "This file type is not allowed.";
			else if (file.ContentLength > MaxFileSize)
				UploadMessage.Text = "The file is too big.";
			else
				StoreFile(file, TargetFolder, fileName);
		}

		protected virtual void StoreFile(HttpPostedFile temporaryFile, string targetFolder, string fileName)
		{
			ContentProvider.StoreFile(temporaryFile, targetFolder, fileName);
		}
	}
}
