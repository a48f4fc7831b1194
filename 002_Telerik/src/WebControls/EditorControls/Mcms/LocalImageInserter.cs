/*
 * Runs the local-image upload tab of an editor dialog in a CMS. OnLoad pulls the extension
 * filters, the byte limit and the tab strip from the grandparent browser control, and fills the
 * labels and client script. The upload button is wired in OnInit, and its server click runs after
 * Load, so PerformUpload sees those values. A valid image is saved to a temporary file, accepted
 * and committed by the CMS, and then inserted through a registered client script. An invalid one
 * gets a localized message and a tab switch.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls.EditorUtils;
using Telerik.WebControls.EditorDialogControls;
using Microsoft.ContentManagement.Publishing;
using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;
using System.IO;
using System.Text;

namespace Telerik.WebControls.EditorControls.Mcms
{
	public abstract class LocalImageInserter : BaseEditorControl
	{
		#region Controls

		/// <summary>
		/// Posted image input; its client ID is published to script as localImageFileUploadID.
		/// </summary>
		protected HtmlInputFile LocalImageFileUpload;
		protected Label maxLocalImageSize;
		protected HtmlTableRow localImageMessageHolderRow;
		protected HtmlGenericControl localImageMessage;
		protected TextBox localTooltip;
		protected Label lblfileExtensionsHolder,
			allowedLocalFileExtensions;
		protected Literal javascriptHolder;
		protected HtmlButton uploadButton;

		#endregion

		#region Fields

		private int _maxFileSize;
		private int MaxFileSize
		{
			get { return _maxFileSize; }
			set { _maxFileSize = value; }
		}

		// local variable to store all allowed files extensions for the current folder
		private String[] _fileFilters;
		private String[] FileFilters
		{
			get { return _fileFilters; }
			set { _fileFilters = value; }
		}

		// local variable to the main dialog tab
		private RadTab _tabHolder;
		private RadTab TabHolder
		{
			get { return _tabHolder; }
			set { _tabHolder = value; }
		}
		#endregion

		/// <summary>
		/// CMS-assigned name of the accepted image. It is filled only after AcceptBinaryFile
		/// succeeds and is used in the InsertLocal script.
		/// </summary>
		protected string newFileName;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Requires a BaseBrowserControl exactly two parents up; any other parent type makes
			// the cast throw.
			BaseBrowserControl browser = (BaseBrowserControl)this.Parent.Parent;
			// Initialization values here
			if (browser.DialogParameters != null)
			{
				this.TabHolder = browser.TabHolder;
				this.FileFilters = (string[])browser.DialogParameters["FileFilters"];
				this.allowedLocalFileExtensions.Text = String.Join(", ", this.FileFilters);
				this.MaxFileSize = (int)browser.DialogParameters["MaxFileSize"];
				// Starts each load with the error flag false; a later SetErrorMessage appends
				// script that sets it true.
				this.localImageMessage.InnerHtml = "<script language=\"javascript\">var isLocalErrorVisible=false;</script>";
				// Kilobytes for display, rounded half to even: 102400 bytes shows 100, and 2560
				// bytes (2.5) shows 2.
				this.maxLocalImageSize.Text = Math.Round((double)this.MaxFileSize / 1024).ToString();
				this.uploadButton.Attributes["onclick"] = "if(!checkLocalImageSubmissionConditions()) return;";
				this.javascriptHolder.Text = this.BuildJavaScript();
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// Attaching here means the click is handled during postback event processing, which
			// follows OnLoad, so the filters and limit are ready.
			this.uploadButton.ServerClick += new EventHandler(uploadButton_ServerClick);
		}

		private String BuildJavaScript()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script language='JavaScript'>");
			sb.AppendFormat("var localImageFileUploadID = '{0}';", this.LocalImageFileUpload.ClientID);
			sb.Append("</script>");
			return sb.ToString();
		}

		private void PerformUpload()
		{
			CmsHttpContext context = CmsHttpContext.Current;
			// Nothing runs, and no message is shown, unless the current CMS user can modify the
			// site.
			if (context.UserCanModifySite)
			{
				String errorMessageLabel = String.Empty;
				// Check there is a file
				if (LocalImageFileUpload.PostedFile.ContentLength == 0)
				{
					errorMessageLabel = "MessageNothingPost";
				}
				else if (!CheckType(LocalImageFileUpload.PostedFile))
				{
					errorMessageLabel = "MessageValid";
				}
				else if (LocalImageFileUpload.PostedFile.ContentLength > MaxFileSize)
				{
					errorMessageLabel = "MessageSize";
				}
				else
				{
					string fileName = this.LocalImageFileUpload.PostedFile.FileName;
					// Strips a client path up to the last backslash, then Path.GetFileName removes
					// any remaining directory part: C:\pics\logo.png gives logo.png.
					fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
					fileName = Path.GetFileName(fileName);
					var localTempFilePath = Path.Combine(context.TemporaryUploadFolder, fileName);
					LocalImageFileUpload.PostedFile.SaveAs(localTempFilePath);
					// The temporary file is deleted after the accept and commit, whether or not they succeed.
					try
					{
						// AcceptBinaryFile takes the saved temporary file, and its returned name
						// becomes newFileName.
						this.newFileName = context.AcceptBinaryFile(localTempFilePath);
						context.CommitAll();
					}
					finally
					{
						File.Delete(localTempFilePath);
					}

					// look for existence of startup script to prevent double insertion
					if (!Page.ClientScript.IsStartupScriptRegistered("ImageInserter"))
					{
						// The image name is quote-escaped for the JavaScript literal, so it's.png
						// becomes it\'s.png, and the registration key keeps the insert to one per
						// page.
						Page.ClientScript.RegisterStartupScript(this.GetType(), "ImageInserter",
							String.Format("<script language=\"javascript\">InsertLocal('{0}', '{1}');</script>",
								this.newFileName.Replace("'", "\\'"), this.localTooltip.ClientID));
					}
				}
				if (errorMessageLabel != String.Empty)
					this.SetErrorMessage(errorMessageLabel);
			}
		}

		private void SetErrorMessage(String errorMessageLabel)
		{
			this.localImageMessage.Visible = true;
			this.localImageMessageHolderRow.Visible = true;
			// Appending keeps the OnLoad reset script ahead of this one, so the client ends with
			// isLocalErrorVisible set to true and the localized text shown.
			this.localImageMessage.InnerHtml += String.Format("<script language=\"javascript\">localization.showText('{0}');var isLocalErrorVisible=true;</script>", errorMessageLabel);
			// select the error tab
			TabHolder.Tabs[0].Selected = false;
			// Indexes 0 and 2, so TabHolder needs at least three tabs.
			TabHolder.Tabs[2].Selected = true;
		}

		/// <summary>
		/// Checks if the currently uploaded image is allowed to be uploaded to the current folder.
		/// </summary>
		private bool CheckType(HttpPostedFile uploadedFile)
		{
			string fileName = uploadedFile.FileName;
			int dotIndex = fileName.LastIndexOf(".");
			// Photo.JPG gives the pattern *.jpg, and a name without a dot gives *. Because only
			// the pattern is lower-cased, filters must be lower case to match, and a *.* filter
			// accepts everything.
			string ext = dotIndex >= 0 ? "*" + fileName.Substring(dotIndex) : "*";
			return Array.IndexOf(FileFilters, ext.ToLower()) >= 0 ||
				Array.IndexOf(FileFilters, "*.*") >= 0;
		}

		private void uploadButton_ServerClick(object sender, EventArgs e)
		{
			this.PerformUpload();
		}
	}
}
