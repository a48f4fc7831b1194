// Stand-in for the MCMS web controls (Microsoft.ContentManagement.WebControls and .Design): the
// placeholder control base and its life cycle, a small authoring console (Edit, Save, View) and the
// module that serves resource and attachment URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.ContentManagement.Publishing;

namespace Microsoft.ContentManagement.WebControls.Design
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class SupportedPlaceholderDefinitionTypeAttribute : Attribute
	{
		public SupportedPlaceholderDefinitionTypeAttribute(Type definitionType)
		{
			DefinitionType = definitionType;
		}

		public Type DefinitionType { get; }
	}
}

namespace Microsoft.ContentManagement.WebControls
{
	public class PlaceholderControlEventArgs : EventArgs
	{
	}

	public class PlaceholderControlSaveEventArgs : PlaceholderControlEventArgs
	{
	}

	public class PlaceholderControlCancelEventArgs : PlaceholderControlEventArgs
	{
		public bool Cancel { get; set; }
	}

	public class WebAuthorException : Exception
	{
		public WebAuthorException(string message) : base(message)
		{
		}
	}

	/// <summary>The container that holds a placeholder control's authoring or presentation controls.</summary>
	public class BaseModeContainer : Control, INamingContainer
	{
	}

	/// <summary>
	/// Binds to the current posting's placeholder named by PlaceholderToBind and builds its child
	/// controls in OnInit: in update mode the authoring controls, loaded on a first GET only (with the
	/// default content where the placeholder was never saved); else the presentation controls.
	/// </summary>
	public abstract class BasePlaceholderControl : WebControl, INamingContainer
	{
		public string PlaceholderToBind { get; set; }

		public Placeholder BoundPlaceholder { get; private set; }

		protected bool AuthoringChildControlsAreAvailable { get; private set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			CmsHttpContext cms = CmsHttpContext.Current;
			BoundPlaceholder = cms.Posting[PlaceholderToBind];
			BaseModeContainer container = new BaseModeContainer();
			Controls.Add(container);
			if (cms.IsUpdateMode)
			{
				AuthoringChildControlsAreAvailable = true;
				BoundControls(Context).Add(this);
				CreateAuthoringChildControls(container);
				if (!Page.IsPostBack)
				{
					if (BoundPlaceholder.WasSaved)
						LoadPlaceholderContentForAuthoring(new PlaceholderControlEventArgs());
					else
						OnPopulatingDefaultContent(new PlaceholderControlCancelEventArgs());
				}
			}
			else
			{
				CreatePresentationChildControls(container);
				LoadPlaceholderContentForPresentation(new PlaceholderControlEventArgs());
			}
		}

		internal static List<BasePlaceholderControl> BoundControls(HttpContext context)
		{
			List<BasePlaceholderControl> controls = (List<BasePlaceholderControl>)context.Items[typeof(BasePlaceholderControl)];
			if (controls == null)
				context.Items[typeof(BasePlaceholderControl)] = controls = new List<BasePlaceholderControl>();
			return controls;
		}

		internal void Save()
		{
			SavePlaceholderContent(new PlaceholderControlSaveEventArgs());
		}

		protected abstract void CreateAuthoringChildControls(BaseModeContainer authoringContainer);

		protected abstract void CreatePresentationChildControls(BaseModeContainer presentationContainer);

		protected abstract void LoadPlaceholderContentForAuthoring(PlaceholderControlEventArgs e);

		protected abstract void LoadPlaceholderContentForPresentation(PlaceholderControlEventArgs e);

		protected abstract void SavePlaceholderContent(PlaceholderControlSaveEventArgs e);

		protected virtual void OnPopulatingDefaultContent(PlaceholderControlCancelEventArgs e)
		{
		}
	}

	/// <summary>
	/// The authoring console: Edit (a link to update mode) in published mode; Save (each bound
	/// control saves its content, then CommitAll) and View (back to published mode) in update mode.
	/// </summary>
	public class AuthoringConsole : CompositeControl
	{
		protected override void CreateChildControls()
		{
			CmsHttpContext cms = CmsHttpContext.Current;
			string path = Page.Request.Path + "?posting=" + HttpUtility.UrlEncode(cms.PostingName);
			if (!cms.IsUpdateMode)
			{
				if (cms.UserCanModifySite)
					Controls.Add(new HyperLink { ID = "Edit", Text = "Edit", NavigateUrl = path + "&" + cms.RootChannel.QueryStringModeUpdate });
				return;
			}
			Button save = new Button { ID = "Save", Text = "Save" };
			save.Click += delegate
			{
				foreach (BasePlaceholderControl control in BasePlaceholderControl.BoundControls(Context))
					control.Save();
				cms.CommitAll();
			};
			Controls.Add(save);
			Controls.Add(new HyperLink { ID = "View", Text = "View", NavigateUrl = path });
		}
	}

	/// <summary>Serves resource URLs (/cms/res/guid/name) and attachment URLs (/cms/att/guid/name).</summary>
	public class ResourceModule : IHttpModule
	{
		public void Init(HttpApplication application)
		{
			application.BeginRequest += delegate
			{
				HttpContext context = application.Context;
				string[] parts = context.Request.Path.Split('/');
				Guid guid;
				if (parts.Length != 5 || parts[1] != "cms" || (parts[2] != "res" && parts[2] != "att") || !Guid.TryParse(parts[3], out guid))
					return;
				CmsHttpContext cms = CmsHttpContext.Current;
				string file = Path.Combine(cms.Folder, "Attachments", parts[3], parts[4]);
				if (parts[2] == "res")
				{
					Resource resource = cms.Searches.GetByGuid(guid.ToString("B")) as Resource;
					file = resource == null || resource.Name != parts[4] ? null : resource.DiskPath;
				}
				if (file == null || !File.Exists(file))
				{
					context.Response.StatusCode = 404;
				}
				else
				{
					context.Response.ContentType = MimeMapping.GetMimeMapping(file);
					context.Response.BinaryWrite(File.ReadAllBytes(file));
				}
				application.CompleteRequest();
			};
		}

		public void Dispose()
		{
		}
	}
}
