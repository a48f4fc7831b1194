/*
 * Runs the local-attachment upload tab of an editor dialog hosted in a CMS. OnLoad reads the
 * allowed extensions, the byte limit and the tab strip from the grandparent browser control, and
 * writes labels and client script. OnInit wires the upload button; its server click runs after
 * Load, so PerformUpload finds those values already set. PerformUpload validates the posted file
 * and hands a temporary copy to the CMS. On success it registers a script that inserts the link;
 * on failure SetErrorMessage shows a localized message and switches tabs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.ContentManagement.Publishing;
using Telerik.WebControls.EditorUtils;
using Telerik.WebControls.EditorDialogControls;
using System.IO;
using System.Text;
namespace Telerik.WebControls.EditorControls.Mcms
{
	public abstract class LocalAttachmentInserter : BaseEditorControl
	{
		#region Controls

		protected HtmlInputFile LocalFileUpload;
		protected Label maxLocalFileSize;
		protected HtmlTableRow localFileMessageHolderRow;
		protected HtmlGenericControl localFileMessage;
		protected Label lblfileExtensionsHolder,
			allowedLocalFileExtensions;
		protected TextBox localTooltip,
			localLinkTarget;
		protected DropDownList ddlLocalLinkTarget;
		protected Literal javascriptHolder;
		protected HtmlButton uploadButton;

		#endregion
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
		/// <summary>
		/// Name returned by the CMS for the accepted file. It is set only on a successful upload
		/// and is passed to the client InsertLocal call.
		/// </summary>
		protected string newFileName;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The cast assumes this control sits two levels below a BaseBrowserControl, and it
			// throws otherwise.
			BaseBrowserControl browser = (BaseBrowserControl)this.Parent.Parent;
			// Initialization values here
			if (browser.DialogParameters != null)
			{
				this.TabHolder = browser.TabHolder;
				this.FileFilters = (string[])browser.DialogParameters["FileFilters"];
				this.allowedLocalFileExtensions.Text =
					String.Join(", ", this.FileFilters);
				this.MaxFileSize = (int)browser.DialogParameters["MaxFileSize"];
				// Resets the client error flag on every load. SetErrorMessage later appends a
				// script that sets it back to true.
				localFileMessage.InnerHtml = "<script language=\"javascript\">var isLocalErrorVisible=false;</script>";
				// The limit is shown in kilobytes with banker's rounding: 204800 bytes shows 200,
				// 1536 bytes (1.5) shows 2, and 2560 bytes (2.5) also shows 2.
				this.maxLocalFileSize.Text = Math.Round((double)this.MaxFileSize / 1024).ToString();
				// add javascript handlers here and registers the file field
				this.ddlLocalLinkTarget.Attributes["onchange"] =
					String.Format("changeLocalTarget(this, '{0}')", this.localLinkTarget.ClientID);
				this.uploadButton.Attributes["onclick"] = "if(!checkLocalAttachmentSubmissionConditions()) return;";
				this.javascriptHolder.Text = this.BuildJavaScript();
			}
		}

		protected override void OnInit(EventArgs e)
		{  
			// Wired in Init so the handler is attached before postback events are raised, and
			// those are raised only after OnLoad has filled FileFilters and MaxFileSize.
			this.uploadButton.ServerClick += new EventHandler(uploadButton_ServerClick);
		}

		/// <summary>
		/// Emits page globals: the file input's client ID and the target dropdown, whose first
		/// option text is replaced with localization.Target. A localization object must therefore
		/// already exist on the page.
		/// </summary>
		private String BuildJavaScript()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script language='JavaScript'>");
			sb.AppendFormat("var LocalFileUploadID = '{0}';", LocalFileUpload.ClientID);
			sb.AppendFormat("var theDropDown = document.getElementById('{0}');",
				ddlLocalLinkTarget.ClientID);
			sb.Append("theDropDown.options[0].text = localization.Target;");
			sb.Append("</script>");
			return sb.ToString();
		}

		private void PerformUpload()
		{
			CmsHttpContext context = CmsHttpContext.Current;
			// A user without modify rights gets no upload and no message.
			if (context.UserCanModifySite)
			{
				// The checks run in order and stop at the first failure: empty post, then
				// disallowed extension, then size above MaxFileSize in bytes. The label key that
				// is set picks the localized text.
				String errorMessageLabel = String.Empty;
				// Check there is a file
				if (LocalFileUpload.PostedFile.ContentLength == 0)
				{
					errorMessageLabel = "MessageNothingPost";
				}
				else
					if (!CheckType(LocalFileUpload.PostedFile))
					{
						errorMessageLabel = "MessageValid";
					}
					else
						if (LocalFileUpload.PostedFile.ContentLength > MaxFileSize)
						{
							errorMessageLabel = "MessageSize";
						}
						else
						{
							string fileName = this.LocalFileUpload.PostedFile.FileName;
							// Browsers may send a full client path. Dropping everything up to the
							// last backslash and then applying Path.GetFileName leaves the bare
							// name, so C:\docs\report.pdf becomes report.pdf.
							fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
							fileName = Path.GetFileName(fileName);
							var localTempFilePath = Path.Combine(context.TemporaryUploadFolder, fileName);
							LocalFileUpload.PostedFile.SaveAs(localTempFilePath);
							// The temporary copy is removed once the content store has taken the
							// file and committed it, or has failed.
							try
							{
								this.newFileName = context.AcceptBinaryFile(localTempFilePath);
								context.CommitAll();
							}
							finally
							{
								File.Delete(localTempFilePath);
							}

							// look for existence of startup script to prevent double insertion
							if (!Page.ClientScript.IsStartupScriptRegistered("AttachmentInserter"))
							{
								// Single quotes in the returned name are escaped so the JavaScript
								// string literal stays intact; for example, it's.pdf becomes
								// it\'s.pdf.
								Page.ClientScript.RegisterStartupScript(this.GetType(), "AttachmentInserter",
									String.Format("<script language=\"javascript\">InsertLocal('{0}', '{1}', '{2}');</script>",
										this.newFileName.Replace("'", "\\'"), this.localTooltip.ClientID, this.localLinkTarget.ClientID));
							}
						}

				if (errorMessageLabel != String.Empty)
					this.SetErrorMessage(errorMessageLabel);
                
			}
		}

		private void SetErrorMessage(String errorMessageLabel)
		{
			this.localFileMessage.Visible = true;
			this.localFileMessageHolderRow.Visible = true;
			// The script is appended rather than replacing the content, so the reset script
			// written in OnLoad runs first and this one then sets the flag to true.
			this.localFileMessage.InnerHtml += String.Format("<script language=\"javascript\">localization.showText('{0}');var isLocalErrorVisible=true;</script>", errorMessageLabel);
			// select the error tab
			TabHolder.Tabs[0].Selected = false;
			// TabHolder must hold at least three tabs.
			TabHolder.Tabs[2].Selected = true;
		}

		/// <summary>
		/// Checks if the currently uploaded file is allowed to be uploaded to the current folder.
		/// </summary>
		private bool CheckType(HttpPostedFile uploadedFile)
		{
			string fileName = uploadedFile.FileName;
			int dotIndex = fileName.LastIndexOf(".");
			// Builds a wildcard pattern from the last dot: Report.PDF gives *.pdf after
			// lower-casing, and a name with no dot gives *. Filters are compared exactly, so they
			// only match when stored in lower case, and a *.* entry admits any file.
			string ext = dotIndex >= 0 ? "*" + fileName.Substring(dotIndex) : "*";
			return Array.IndexOf(this.FileFilters, ext.ToLower()) >= 0 ||
				Array.IndexOf(this.FileFilters, "*.*") >= 0;
		}

		private void uploadButton_ServerClick(object sender, EventArgs e)
		{
			this.PerformUpload();
		}
	}
}
