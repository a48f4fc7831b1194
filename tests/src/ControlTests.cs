/*
 * Tests three rules of the editor placeholder control, the file uploader and the local upload
 * tabs, each run directly against a stub MCMS request rather than a served page. One rule is how
 * the placeholder control's Fonts, Paragraphs and CssClasses lists become editor drop-downs.
 * Another is how the uploader reacts when its content provider refuses a store for want of rights.
 * The third is how the local image and attachment tabs behave with and without the right to modify
 * the site. Protected and private members are reached by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.ContentManagement.Publishing;
using Microsoft.ContentManagement.WebControls;
using Telerik.WebControls;
using Telerik.WebControls.EditorControls;
using Telerik.WebControls.EditorControls.Mcms;
using Telerik.WebControls.RadEditorUtils;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>Rules of the control, the uploader and the local tabs that the site tests do not reach.</summary>
	public class ControlTests
	{
		/// <summary>
		/// GetMethod and GetField return null for protected or private instance members unless
		/// NonPublic is included.
		/// </summary>
		private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

		[Fact]
		public void DropDownsTakeNameValuePairsAndDropAnUnpairedLastEntry()
		{
			// The repository folder need not exist, because the stub context reads resources.xml
			// only when it is there. Update mode comes from the default query.
			Cms.Request("no-repository", true);
			RadEditorPlaceHolderControl control = new RadEditorPlaceHolderControl
			{
				Fonts = new[] { "Georgia" },
				Paragraphs = new[] { "Title", "<h2>", "Odd" },
				CssClasses = new[] { "Note", "note", "Odd" }
			};
			// The method is protected, so it is invoked by reflection with a container made here.
			typeof(RadEditorPlaceHolderControl).GetMethod("CreateAuthoringChildControls", Hidden).Invoke(control, new object[] { new BaseModeContainer { ID = "container", ClientIDMode = System.Web.UI.ClientIDMode.Static } });
			Assert.Equal(new[] { "Georgia" }, control.HtmlEditor.FontNames.Cast<string>());
			// Paragraphs {"Title", "<h2>", "Odd"} gives one pair, Title → <h2>, and the unpaired
			// "Odd" is dropped. CssClasses {"Note", "note", "Odd"} likewise gives only Note →
			// note.
			Assert.Equal(new[] { "Title" }, control.HtmlEditor.Paragraphs.AllKeys);
			Assert.Equal("<h2>", control.HtmlEditor.Paragraphs["Title"]);
			Assert.Equal(new[] { "Note" }, control.HtmlEditor.CssClasses.AllKeys);
		}

		/// <summary>
		/// StoreFile fails as it would for a user without rights. Every other member throws
		/// NotSupportedException, so any other call is an error rather than a silent default.
		/// </summary>
		private class RefusingProvider : FileBrowserContentProvider
		{
			public RefusingProvider() : base(null, null, null, null, null, null, null) { }
			public override string StoreFile(HttpPostedFile file, string path, string name, params string[] arguments) { throw new CmsInsufficientRightsException(); }
			public override DirectoryItem ResolveRootDirectoryAsTree(string path) { throw new NotSupportedException(); }
			public override DirectoryItem[] ResolveRootDirectoryAsList(string path) { throw new NotSupportedException(); }
			public override DirectoryItem ResolveDirectory(string path) { throw new NotSupportedException(); }
			public override string GetFileName(string url) { throw new NotSupportedException(); }
			public override string GetPath(string url) { throw new NotSupportedException(); }
			public override System.IO.Stream GetFile(string url) { throw new NotSupportedException(); }
			public override string StoreBitmap(System.Drawing.Bitmap bitmap, string url, System.Drawing.Imaging.ImageFormat format) { throw new NotSupportedException(); }
			public override string DeleteFile(string path) { throw new NotSupportedException(); }
			public override string DeleteDirectory(string path) { throw new NotSupportedException(); }
			public override string CreateDirectory(string path, string name) { throw new NotSupportedException(); }
		}

		[Fact]
		public void UploaderSwallowsMissingRightsAndRaisesPreRender()
		{
			MCMSFileUploader uploader = new MCMSFileUploader { ContentProvider = new RefusingProvider() };
			typeof(MCMSFileUploader).GetField("txtDisplayName", Hidden).SetValue(uploader, new TextBox());
			typeof(MCMSFileUploader).GetField("txtDescription", Hidden).SetValue(uploader, new TextBox());
			// The call passes a null posted file, a gallery path and a name, and the provider
			// throws CmsInsufficientRightsException. An exception escaping the method would arrive
			// as TargetInvocationException and fail the test, so the invoke must return normally.
			typeof(MCMSFileUploader).GetMethod("StoreFile", Hidden).Invoke(uploader, new object[] { null, "/Resources", "a.png" });
			bool preRendered = false;
			uploader.PreRender += delegate { preRendered = true; };
			// The flag proves that the uploader's OnPreRender override still raises PreRender
			// after the refused store.
			typeof(MCMSFileUploader).GetMethod("OnPreRender", Hidden).Invoke(uploader, new object[] { EventArgs.Empty });
			Assert.True(preRendered);
		}

		private class ImageTab : LocalImageInserter
		{
		}

		private class AttachmentTab : LocalAttachmentInserter
		{
		}

		/// <summary>The tabs' views are missing here, so any upload step would throw.</summary>
		[Fact]
		public void LocalTabsDoNothingWithoutRightsToModifyTheSite()
		{
			// Without the right to modify the site, both tabs' upload handlers must return without
			// throwing.
			Cms.Request("no-repository", false);
			foreach (object tab in new object[] { new ImageTab(), new AttachmentTab() })
				tab.GetType().BaseType.GetMethod("uploadButton_ServerClick", Hidden).Invoke(tab, new object[] { null, EventArgs.Empty });
			Cms.Request("no-repository", true);
			// With the right granted, the same handler goes on into the upload and throws. That
			// shows the earlier calls returned only because of the rights check.
			Assert.Throws<TargetInvocationException>(() => typeof(LocalImageInserter).GetMethod("uploadButton_ServerClick", Hidden).Invoke(new ImageTab(), new object[] { null, EventArgs.Empty }));
		}
	}
}
