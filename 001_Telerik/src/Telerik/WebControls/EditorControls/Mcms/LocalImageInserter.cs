/*
 * Handles the local-image tab of an image dialog. OnLoad takes the allowed extensions, a byte size
 * limit and the tab strip from the grandparent browser control's dialog parameters. When the
 * upload button posts back, the image is checked against these settings, copied to the CMS
 * temporary upload folder, accepted as a binary file and committed, and the copy is then deleted.
 * A success registers client-side InsertLocal with the returned name and the tooltip box ID. A
 * failure emits a message key and selects the third tab.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using Telerik.WebControls.EditorDialogControls;
using System.Text;
using Telerik.WebControls.RadEditorUtils;

using Microsoft.ContentManagement.Publishing;
using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;

namespace Telerik.WebControls.EditorControls.Mcms
{
	/// <summary>
	///		Summary description for LocalImageInserter.
	/// </summary>
	public abstract class LocalImageInserter : BaseEditorControl
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile LocalImageFileUpload;
		protected System.Web.UI.WebControls.Label maxLocalImageSize;
		protected HtmlTableRow localImageMessageHolderRow;
		protected HtmlGenericControl localImageMessage;
		protected System.Web.UI.WebControls.TextBox localTooltip;
		protected System.Web.UI.WebControls.Label lblfileExtensionsHolder;
		protected System.Web.UI.WebControls.Label allowedLocalFileExtensions;
		protected System.Web.UI.WebControls.Literal javascriptHolder;
		protected System.Web.UI.HtmlControls.HtmlButton uploadButton;

		/// <summary>
		/// Filled only in OnLoad; it is compared with ContentLength, so it counts bytes.
		/// </summary>
		private int _maxFileSize;
		private string[] _fileFilters;
		private RadTab _tabHolder;
		/// <summary>
		/// Set to the name returned by AcceptBinaryFile when an upload succeeds; null otherwise.
		/// </summary>
		protected string newFileName;

		private int MaxFileSize
		{
			get { return _maxFileSize; }
			set { _maxFileSize = value; }
		}
		private string[] FileFilters
		{
			get { return _fileFilters; }
			set { _fileFilters = value; }
		}
		private RadTab TabHolder
		{
			get { return _tabHolder; }
			set { _tabHolder = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Relies on a BaseBrowserControl two parents up; if it has no dialog parameters, the
			// filters, limit and tab holder stay unset.
			BaseBrowserControl browser = this.Parent.Parent as BaseBrowserControl;
			if (browser.DialogParameters != null)
			{
				TabHolder = browser.TabHolder;
                FileFilters = (string[])browser.DialogParameters["FileFilters"];
				allowedLocalFileExtensions.Text = String.Join(", ", FileFilters);
				MaxFileSize = (int)browser.DialogParameters["MaxFileSize"];
				// Starts the client error flag at false; any error script is appended after it on
				// the same request, because ServerClick fires after Load.
				localImageMessage.InnerHtml = "<script language=\"javascript\">var isLocalErrorVisible=false;</script>";
				// Displays the limit divided by 1024 and rounded, so a MaxFileSize of 102400 shows
				// 100.
				maxLocalImageSize.Text = Math.Round(MaxFileSize/1024.0).ToString();

				// A false result from the client-side check returns from the click handler early.
				uploadButton.Attributes["onclick"] = "if(!checkLocalImageSubmissionConditions()) return;";

				javascriptHolder.Text = BuildJavaScript();
			}
		}

		protected override void OnInit(EventArgs e)
		{
			this.uploadButton.ServerClick += new EventHandler(uploadButton_ServerClick);
		}

		private string BuildJavaScript()
		{
			StringBuilder js = new System.Text.StringBuilder();

			js.Append("<script language='JavaScript'>");
			
			js.AppendFormat("var localImageFileUploadID = '{0}';", this.LocalImageFileUpload.ClientID);

			js.Append("</script>");

			return js.ToString();
		}
        
		private void PerformUpload()
		{
			// Users without modify rights get neither an upload nor an error message.
			if( CmsHttpContext.Current.UserCanModifySite )
			{
				string fileError = string.Empty;

				// Only the first failing check sets the key: emptiness, then extension, then size.
				if (this.LocalImageFileUpload.PostedFile.ContentLength ==0)
				{
					fileError = "MessageNothingPost";
				}
				else if(!CheckType(this.LocalImageFileUpload.PostedFile))
				{
					fileError = "MessageValid";
				}
				else if (this.LocalImageFileUpload.PostedFile.ContentLength > MaxFileSize)
				{
					fileError = "MessageSize";
				}
				else
				{
					string systemFileName= this.LocalImageFileUpload.PostedFile.FileName;
					// Drops any client directory after the last backslash, so D:\pics\logo.png
					// becomes logo.png.
					systemFileName = systemFileName.Substring(systemFileName.LastIndexOf("\\") + 1);
					systemFileName = Path.GetFileName(systemFileName);
					string fullFileName = Path.Combine(CmsHttpContext.Current.TemporaryUploadFolder, systemFileName);
					this.LocalImageFileUpload.PostedFile.SaveAs(fullFileName);
					
					#region Add image to mcms gallery.
					// The temporary file is deleted whether or not AcceptBinaryFile and CommitAll
					// succeed.
					try
					{
						this.newFileName = CmsHttpContext.Current.AcceptBinaryFile(fullFileName);
						// This code will commit the file to a resource gallery.
						CmsHttpContext.Current.CommitAll();
					}
					finally
					{
						// Delete the temporary file (it is no longer needed).
						File.Delete(fullFileName);
					}
					#endregion
					
					// A fixed key keeps the insert script to one registration per page, and single
					// quotes in the name are escaped for the JavaScript literal.
					if (!this.Page.IsStartupScriptRegistered("ImageInserter")) 
						this.Page.RegisterStartupScript
							("ImageInserter", string.Format("<script language=\"javascript\">InsertLocal('{0}', '{1}');</script>", newFileName.Replace("'", @"\'"), localTooltip.ClientID));
				}

				// If any of the conditions were met - show the message for this event.
				if(fileError!= string.Empty)
				{
					this.SetErrorMessage(fileError);
				}
			}
		}

		/// <summary>
		/// Reveals the message row, appends the script that shows the text for the key, and
		/// switches the selection from tab 0 to tab 2.
		/// </summary>
		private void SetErrorMessage(string errorMessageLabel)
		{
			localImageMessage.Visible = true;
			localImageMessageHolderRow.Visible = true;
			localImageMessage.InnerHtml += String.Format("<script language=\"javascript\">localization.showText('{0}');var isLocalErrorVisible=true;</script>", errorMessageLabel);
			this.TabHolder.Tabs[0].Selected = false;
			this.TabHolder.Tabs[2].Selected = true;
		}

		private bool CheckType(HttpPostedFile uploadedFile)
		{		
			string fileName = uploadedFile.FileName;
			// With the last dot, photo.Large.JPG yields *.jpg after lowering, and a name with no
			// dot yields *; a *.* filter accepts every file.
			int dotIndex = fileName.LastIndexOf(".");
			string fileExtension = "*" + (dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty);

			return Array.IndexOf(this.FileFilters, fileExtension.ToLower()) >= 0 ||
				Array.IndexOf(this.FileFilters, "*.*") >= 0;
		}

		private void uploadButton_ServerClick(object sender, EventArgs e)
		{
			PerformUpload();
		}
	}
}
