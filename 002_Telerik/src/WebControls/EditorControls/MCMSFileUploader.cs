/*
 * Stores an uploaded file through the content provider, passing the description and display name
 * typed into two text boxes as extra data. Both boxes are blanked before each render, so they
 * start empty after every postback.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.ContentManagement.Publishing;
using Telerik.WebControls.EditorUtils;

namespace Telerik.WebControls.EditorControls
{
	public class MCMSFileUploader : FileUploader
	{
		protected TextBox txtDisplayName,
			txtDescription;


		protected override void StoreFile(System.Web.HttpPostedFile temporaryFile, string targetFolder, string fileName)
		{
			// If the CMS refuses the store for lack of rights, the exception is caught and
			// discarded: nothing is stored and the call returns normally.
			try
			{
				this.ContentProvider.StoreFile(
					temporaryFile,
					targetFolder,
					fileName,
					new string[] { this.txtDescription.Text, this.txtDisplayName.Text });
			}
			catch (CmsInsufficientRightsException)
			{ }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			this.txtDisplayName.Text = string.Empty;
			this.txtDescription.Text = string.Empty;
		}
	}
}
