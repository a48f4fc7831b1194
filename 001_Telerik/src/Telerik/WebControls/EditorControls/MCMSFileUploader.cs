/*
 * Extends the base file uploader so that each stored file also carries the description and the
 * display name typed into two text boxes, passed to the content provider as a string array in that
 * order. A CmsInsufficientRightsException is caught, so a lack of rights ends the store without an
 * error, and both boxes are blanked before every render.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.WebControls.EditorDialogControls;
using Telerik.WebControls.EditorControls;

using Microsoft.ContentManagement.Publishing;

namespace Telerik.WebControls.EditorControls
{
	/// <summary>
	///		Summary description for MCMSFileUploader.
	/// </summary>
	public class MCMSFileUploader : FileUploader
	{
		protected System.Web.UI.WebControls.TextBox txtDisplayName;
		protected System.Web.UI.WebControls.TextBox txtDescription;

		protected override void StoreFile(HttpPostedFile temporaryFile, string targetFolder, string fileName)
		{
            try
            {
                base.ContentProvider.StoreFile(temporaryFile, targetFolder, fileName,
                    new string[] { txtDescription.Text, txtDisplayName.Text });
            }
            catch (CmsInsufficientRightsException)
            {
                // Do nothing.
            }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			txtDisplayName.Text = String.Empty;
			txtDescription.Text = String.Empty;
		}
	}
}
