// Stand-in for the rich-text editor control (Telerik.WebControls.RadEditor and its spell checker),
// which is the maker's product and cannot be had here. It renders a textarea holding Html (the
// posted text comes back into Html), the toolbars' tool names, the font, paragraph and class lists,
// and a link to the file dialog of each manager tool still on a toolbar. Toolbars come from the XML
// ToolsFile: <tools><toolbar><tool name="Bold" />...</toolbar></tools>.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using HtmlAgilityPack;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.WebControls
{
	public enum EditorStripFormattingOptions
	{
		None
	}

	public enum EditorToolbarMode
	{
		Default
	}

	/// <summary>The 002 name MicrosoftWord is an alias of the 001 name MicrosoftWordProvider.</summary>
	public enum SpellCheckProvider
	{
		Default,
		MicrosoftWordProvider,
		MicrosoftWord = MicrosoftWordProvider
	}

	/// <summary>
	/// These spell-check settings are only stored: no spell checking is offered here, unlike the
	/// editor, whose spell checker uses them.
	/// </summary>
	public class RadSpell
	{
		public string DictionaryLanguage { get; set; } = "en-US";
		public SpellCheckProvider SpellCheckProvider { get; set; }
		public Spell.DialogParametersMode DialogParametersMode { get; set; }
	}

	/// <summary>
	/// Renders a plain textarea with lists of tool, font, paragraph and class names and links to
	/// the dialog page. The editor renders an interactive rich-text editing area with working
	/// toolbar buttons.
	/// </summary>
	public class RadEditor : WebControl, IPostBackDataHandler
	{
		private static readonly string[] Managers = { "ImageManager", "DocumentManager", "MediaManager", "FlashManager", "TemplateManager" };
		private ToolbarCollection _toolbars;

		public RadEditor()
		{
			Width = Unit.Pixel(630);
			Height = Unit.Pixel(400);
		}

		public bool AllowCustomColors { get; set; } = true;
		public bool EnableDocking { get; set; } = true;
		public bool EnableHtmlIndentation { get; set; } = true;
		public bool AllowScripts { get; set; }
		public string AnchorPathToStrip { get; set; } = "";
		public EditorStripFormattingOptions StripFormattingOnPaste { get; set; }
		public StringCollection Colors { get; } = new StringCollection();
		public string ConfigFile { get; set; } = "";
		public bool ConvertFontToSpan { get; set; }
		/// <summary>
		/// Not read here, so Html keeps the text exactly as posted. The editor converts its content
		/// to XHTML when this is set; here only the Xhtml property does a conversion.
		/// </summary>
		public bool ConvertToXhtml { get; set; }
		public string[] CssFiles { get; set; } = new string[0];
		public string[] DocumentsFilters { get; set; } = { "*.doc", "*.pdf", "*.txt", "*.zip" };
		public bool EnableClientSerialize { get; set; } = true;
		public bool EnableTab { get; set; } = true;
		public bool FocusOnLoad { get; set; } = true;
		public string Html { get; set; } = "";
		public string ImagesPathToStrip { get; set; } = "";
		public string Language { get; set; } = "en-US";
		public Link Links { get; } = new Link();
		public int MaxDocumentSize { get; set; } = 512000;
		public int MaxFlashSize { get; set; } = 102400;
		public int MaxImageSize { get; set; } = 204800;
		public int MaxMediaSize { get; set; } = 5242880;
		public int MaxTemplateSize { get; set; } = 204800;
		public string RadControlsDir { get; set; } = "~/RadControls/";
		public string Skin { get; set; } = "Default";
		public bool ShowHtmlMode { get; set; } = true;
		public bool ShowPreviewMode { get; set; } = true;
		public bool StripAbsoluteImagesPaths { get; set; } = true;
		public bool StripAbsoluteAnchorPaths { get; set; } = true;
		public string ToolsFile { get; set; } = "~/RadControls/Editor/ToolsFile.xml";
		public Unit ToolsHeight { get; set; } = Unit.Pixel(130);
		public Unit ToolsWidth { get; set; }
		public bool UseClassicDialogs { get; set; }
		public EditorToolbarMode ToolbarMode { get; set; }
		/// <summary>
		/// These client event handler names are stored but never rendered, so no script function is
		/// ever called. The editor calls them on its client-side events.
		/// </summary>
		public string OnClientLoad { get; set; }
		public string OnClientCommandExecuting { get; set; }
		public string OnClientCommandExecuted { get; set; }
		public string OnClientModeChange { get; set; }
		public string OnClientSubmit { get; set; }
		public string OnClientCancel { get; set; }
		public RadSpell RadSpell { get; } = new RadSpell();
		/// <summary>
		/// Not read here, so the textarea stays editable when this is false. The editor then shows
		/// its content without letting it be edited.
		/// </summary>
		public bool Editable { get; set; } = true;
		public bool SaveInFile { get; set; }
		public bool AllowThumbGeneration { get; set; }
		public bool PassSessionData { get; set; }
		public bool ShowSubmitCancelButtons { get; set; } = true;
		public string[] DocumentsPaths { get; set; } = new string[0];
		public string[] FlashPaths { get; set; } = new string[0];
		public string[] ImagesPaths { get; set; } = new string[0];
		public string[] MediaPaths { get; set; } = new string[0];
		public string[] TemplatePaths { get; set; } = new string[0];
		public string FileBrowserContentProviderTypeName { get; set; }
		public StringCollection FontNames { get; } = new StringCollection { "Arial", "Times New Roman", "Verdana" };
		public NameValueCollection Paragraphs { get; } = new NameValueCollection { { "Normal", "<p>" }, { "Heading 1", "<h1>" } };
		public NameValueCollection CssClasses { get; } = new NameValueCollection();
		public InternalDialogParametersTable InternalParameters { get; } = new InternalDialogParametersTable();
		public Dictionary<string, RadEditorUtils.ParameterCollection> DialogParameters { get; } = new Dictionary<string, RadEditorUtils.ParameterCollection>();

		/// <summary>The content made well-formed (XHTML).</summary>
		public string Xhtml
		{
			get
			{
				HtmlDocument document = new HtmlDocument { OptionWriteEmptyNodes = true, OptionAutoCloseOnEnd = true };
				document.LoadHtml(Html ?? "");
				foreach (HtmlNode node in document.DocumentNode.Descendants())
					foreach (HtmlAttribute attribute in node.Attributes)
						attribute.QuoteType = AttributeValueQuote.DoubleQuote;
				return document.DocumentNode.OuterHtml;
			}
		}

		/// <summary>The toolbars of the ToolsFile, loaded on first use.</summary>
		public ToolbarCollection Toolbars
		{
			get
			{
				if (_toolbars == null)
				{
					_toolbars = new ToolbarCollection();
					foreach (XElement element in XDocument.Load(HttpContext.Current.Server.MapPath(ToolsFile)).Root.Elements("toolbar"))
					{
						Toolbar toolbar = new Toolbar();
						toolbar.Tools.AddRange(element.Elements("tool").Select(tool => new Tool { CommandName = (string)tool.Attribute("name") }));
						_toolbars.Add(toolbar);
					}
				}
				return _toolbars;
			}
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			Html = postCollection[postDataKey];
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (string cssFile in CssFiles)
				writer.Write("<link rel=\"stylesheet\" href=\"{0}\" />", HttpUtility.HtmlAttributeEncode(ResolveUrl(cssFile)));
			foreach (Toolbar toolbar in Toolbars)
				RenderList(writer, "toolbar", toolbar.Tools.Select(tool => tool.CommandName));
			RenderList(writer, "fonts", FontNames.Cast<string>());
			RenderList(writer, "paragraphs", Paragraphs.AllKeys.Select(name => name + " = " + Paragraphs[name]));
			RenderList(writer, "cssClasses", CssClasses.AllKeys.Select(name => name + " = " + CssClasses[name]));
			writer.Write("<textarea name=\"{0}\" id=\"{1}\" rows=\"15\" cols=\"80\">{2}</textarea>", UniqueID, ClientID, HttpUtility.HtmlEncode(Html));
			// The manager dialogs open from plain links in a new window. The editor opens them
			// from their toolbar buttons.
			foreach (string dialog in Managers.Where(name => Toolbars.Any(toolbar => toolbar.Tools.Any(tool => tool.CommandName == name))))
				writer.Write("<a class=\"dialog\" href=\"{0}\" target=\"_blank\">{1}</a> ", HttpUtility.HtmlAttributeEncode(DialogUrl(dialog)), dialog);
		}

		private static void RenderList(HtmlTextWriter writer, string cssClass, IEnumerable<string> items)
		{
			writer.Write("<ul class=\"{0}\">", cssClass);
			foreach (string item in items)
				writer.Write("<li>{0}</li>", HttpUtility.HtmlEncode(item));
			writer.Write("</ul>");
		}

		/// <summary>The dialog page's URL carrying the dialog's paths, filters, maximum size, content
		/// provider and its internal and dialog parameters.</summary>
		private string DialogUrl(string dialog)
		{
			string[] paths = ImagesPaths, filters = { "*.gif", "*.jpg", "*.jpeg", "*.png" };
			int maxSize = MaxImageSize;
			switch (dialog)
			{
				case "DocumentManager":
					paths = DocumentsPaths; filters = DocumentsFilters; maxSize = MaxDocumentSize;
					break;
				case "MediaManager":
					paths = MediaPaths; filters = new[] { "*.avi", "*.mp3", "*.mpg", "*.wav", "*.wmv" }; maxSize = MaxMediaSize;
					break;
				case "FlashManager":
					paths = FlashPaths; filters = new[] { "*.swf" }; maxSize = MaxFlashSize;
					break;
				case "TemplateManager":
					paths = TemplatePaths; filters = new[] { "*.htm", "*.html" }; maxSize = MaxTemplateSize;
					break;
			}
			List<KeyValuePair<string, object>> query = new List<KeyValuePair<string, object>>
			{
				Pair("dialog", dialog), Pair("editor", ClientID), Pair("provider", FileBrowserContentProviderTypeName),
				Pair("maxSize", maxSize), Pair("AllowThumbGeneration", AllowThumbGeneration)
			};
			query.AddRange(paths.Select(path => Pair("path", path)));
			query.AddRange(filters.Select(filter => Pair("filter", filter)));
			InternalDialogParameters internalParameters;
			if (InternalParameters.TryGetValue(dialog, out internalParameters))
				query.AddRange(internalParameters);
			RadEditorUtils.ParameterCollection dialogParameters;
			if (DialogParameters.TryGetValue(dialog, out dialogParameters))
				query.AddRange(dialogParameters.Select(parameter => Pair(parameter.Name, parameter.Value)));
			return ResolveUrl(RadControlsDir + "Editor/Dialogs/FileBrowser.aspx") + "?" +
			       string.Join("&", query.Select(item => item.Key + "=" + HttpUtility.UrlEncode(Convert.ToString(item.Value))));
		}

		private static KeyValuePair<string, object> Pair(string name, object value)
		{
			return new KeyValuePair<string, object>(name, value);
		}
	}
}

namespace Telerik.WebControls.Spell
{
	/// <summary>The 002 name AppendToNew is an alias of the 001 name CallerPassedNothing.</summary>
	public enum DialogParametersMode
	{
		Default,
		CallerPassedNothing,
		AppendToNew = CallerPassedNothing
	}
}
