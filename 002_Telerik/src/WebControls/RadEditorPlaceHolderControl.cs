/*
 * An MCMS placeholder control that edits a bound HTML or XML placeholder with a RadEditor while
 * authoring, and shows the same content through a LiteralControl while presenting. The constructor
 * builds the editor with fixed defaults and the root resource gallery. In authoring mode,
 * CreateAuthoringChildControls adds the editor, fills its dropdowns and can trim its tools to
 * match the placeholder definition. OnLoad then registers the editor script, and OnPreRender fills
 * the dialog parameters. Content moves through the Html property: the load overrides read
 * PlaceholderDefinitionContent into Html, and SavePlaceholderContent writes Html back through it.
 * Most public properties forward to the editor, and a few are kept in ViewState so they survive
 * postbacks.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;

using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Telerik.WebControls
{
	#region Usings

	using Microsoft.ContentManagement.Publishing;
	using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;
	using Microsoft.ContentManagement.WebControls;
	using Microsoft.ContentManagement.WebControls.Design;
	using Telerik.WebControls.Spell;
	using Telerik.WebControls.RadEditorUtils;

	#endregion

	/// <summary>
	/// MCMS Placholder control for R.A.D Editor
	/// </summary>
	[SupportedPlaceholderDefinitionType(typeof(HtmlPlaceholderDefinition))]
	[SupportedPlaceholderDefinitionType(typeof(XmlPlaceholderDefinition))]
	public class RadEditorPlaceHolderControl : BasePlaceholderControl, IPostBackEventHandler
	{
		#region Constants

		/// <summary>
		/// Thrown by PlaceholderDefinitionContent when the bound placeholder is neither an
		/// HtmlPlaceholder nor an XmlPlaceholder.
		/// </summary>
		private const string MESSAGE_INVALID_DEFINITION_TYPE =
			"Invalid placeholder definition type. RadEditorPlaceholderControl can be bound to either a HtmlPlaceholder Definition or a XmlPlaceholder Definition";

		#endregion

		#region Private Instance Fields

		/// <summary>
		/// Created in the constructor, so every property that forwards to the editor can use it
		/// before child controls exist.
		/// </summary>
		private RadEditor htmlEditControl;
		/// <summary>
		/// Presentation-mode output. The Html setter keeps its Text in step with the editor's
		/// content.
		/// </summary>
		private LiteralControl literal;
		/// <summary>
		/// Caches the content for one request. It stays null until Html is set or first read from
		/// the editor.
		/// </summary>
		private string _html;
		/// <summary>
		/// Plain-text form of Html, built once by the Text getter and then reused.
		/// </summary>
		private string _text;
		/// <summary>
		/// The arrays start empty rather than null, so the Length checks in SetDropDowns work even
		/// when nothing was configured.
		/// </summary>
		private string[] _fonts = new string[0];
		private string[] _paragraphs = new string[0];
		private string[] _cssClasses = new string[0];
		/// <summary>
		/// The _renderAsXhtml, _allowLocalTabs, _allowSpecialTags and _inheritDefinitionFormatting
		/// fields only supply values until the matching ViewState entry is written; the property
		/// getters read ViewState first.
		/// </summary>
		private bool _renderAsXhtml = true;
		private bool _allowLocalTabs = true;
		private bool _allowSpecialTags ;
		private bool _inheritDefinitionFormatting;
		/// <summary>
		/// Only kept in this field and never written to ViewState, so it must be set again on each
		/// request, for example from markup.
		/// </summary>
		private bool _useWordDictionary;

		/// <summary>
		/// Galleries that the file dialogs open on. The constructor sets each one to the root
		/// resource gallery, and SetPrenavigatedResourceGallery acts only on those that differ from
		/// it.
		/// </summary>
		private ResourceGallery _defaultImageResourceGallery;
		private ResourceGallery _defaultMediaResourceGallery;
		private ResourceGallery _defaultDocumentResourceGallery;
		private ResourceGallery _defaultFlashResourceGallery;
		private ResourceGallery _defaultTemplateResourceGallery;
		/// <summary>
		/// Set only in CreateAuthoringChildControls. OnPreRender uses it being non-null to tell
		/// that the editor was added to the page.
		/// </summary>
		private BaseModeContainer _authoringContainer;

		#endregion

		#region Protected Properties

		/// <summary>
		/// The placeholder renders as a div wrapping whichever mode container is active.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		#endregion

		#region Public Instance Properties

		#region Property Browser

		/// <summary>
		/// This property and the other plain pass-throughs below store nothing here: they read and
		/// write the editor created in the constructor.
		/// </summary>
		[Bindable(true)]
		[Browsable(true)]
		[Category("Toolbar")]
		[DefaultValue(true)]
		[Description("Gets or sets the value indicating whether the user should be allowed to add custom colors to any color picker palette.")]
		public bool AllowCustomColors
		{
			get { return htmlEditControl.AllowCustomColors; }
			set { htmlEditControl.AllowCustomColors = value; }
		}

		[Description("Gets or sets the value indicating whether the user can rearrange the editor toolbars.")]
		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool EnableDocking
		{
			get { return htmlEditControl.EnableDocking; }
			set { htmlEditControl.EnableDocking = value; }
		}

		[Description("Gets or sets the value indicating whether the user can indent the HTML code while in HTML view.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Behavior")]
		public bool EnableHtmlIndentation
		{
			get { return htmlEditControl.EnableHtmlIndentation; }
			set { htmlEditControl.EnableHtmlIndentation = value; }
		}

		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether script tags will be allowed in the RadEditor content.")]
		[Bindable(true)]
		[Category("Behavior")]
		[Browsable(true)]
		public bool AllowScripts
		{
			get { return htmlEditControl.AllowScripts; }
			set { htmlEditControl.AllowScripts = value; }
		}

		[Browsable(true)]
		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Gets or sets the value indicating whether Local Image and Local Attachment tabs will be allowed in the FileBrowser dialogs of r.a.d.editor when RadEditorPlaceHolderControl is bound to an XmlPlaceholderDefitniion.")]
		public bool AllowLocalTabs
		{
			get
			{
				// For an HTML placeholder the definition decides: local tabs are allowed exactly
				// when MustUseResourceGallery is false, and the set value is ignored. For any
				// other placeholder the stored field is returned.
				return (!(base.BoundPlaceholder is HtmlPlaceholder))
					? _allowLocalTabs
					: !((HtmlPlaceholderDefinition) base.BoundPlaceholder.Definition).MustUseResourceGallery;
			}
			// Not written to ViewState, unlike AllowSpecialTags.
			set { _allowLocalTabs = value; }
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether RadEditorPlaceholderControl will escape the < and > characters in its content, thus allowing the use of the forbidden by the MCMS engine tags like <SCRIPT>, <OBJECT>, <IFRAME> etc.")]
		public bool AllowSpecialTags
		{
			get
			{
				// ViewState wins over the field, so a value set on an earlier request survives a
				// postback.
				return (ViewState["AllowSpecialTags"] != null)
					? (bool) ViewState["AllowSpecialTags"]
					: _allowSpecialTags;
			}
			set
			{
				// When true, PlaceholderDefinitionContent escapes angle brackets on save and
				// restores them on load. Changing it after content has been saved changes how the
				// stored text is read back.
				_allowSpecialTags = value;
				ViewState["AllowSpecialTags"] = _allowSpecialTags;
			}
		}

		[Category("Setup")]
		[DefaultValue("")]
		[Description("Gets or sets the part of the absolute anchor URLs which will be removed when StripAbsoluteAnchorPaths is set to true")]
		public string AnchorPathToStrip
		{
			get { return htmlEditControl.AnchorPathToStrip; }
			set { htmlEditControl.AnchorPathToStrip = value; }
		}


		[DefaultValue(EditorStripFormattingOptions.None)]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Behavior")]
		[Description("Gets or sets the value indicating how the editor should clear the HTML formatting when the user pastes data into the content area.")]
		public EditorStripFormattingOptions CleanFormattingOnPaste
		{
			get { return htmlEditControl.StripFormattingOnPaste; }
			set { htmlEditControl.StripFormattingOnPaste = value; }
		}

		[Browsable(false)]
		public string ClientObjectID
		{
			// Reflects the ID that CreateAuthoringChildControls gives the editor, so before that
			// call it will not match the rendered editor.
			get { return htmlEditControl.ClientID; }
		}

		[Description("Gets the collection containing the colors to put in the Foreground and Background color dropdowns")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StringCollection Colors
		{
			// The editor's own live collection: adding to it changes the editor directly.
			get { return htmlEditControl.Colors; }
		}

		[Category("Behavior")]
		[Bindable(true)]
		[Description("Gets or sets a string containing the path to a valid XML configuration file.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string ConfigFile
		{
			get { return htmlEditControl.ConfigFile; }
			set { htmlEditControl.ConfigFile = value; }
		}

		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Gets or sets the value indicating whether RadEditor should convert the FONT tags to SPAN tags.")]
		[Browsable(true)]
		[Bindable(true)]
		public bool ConvertFontToSpan
		{
			get { return htmlEditControl.ConvertFontToSpan; }
			set { htmlEditControl.ConvertFontToSpan = value; }
		}

		[DefaultValue("false")]
		[Category("Setup")]
		[Description("Gets or sets the value indicating whether the client-side filter that converts the RadEditor content to XHTML is enabled.")]
		public bool ConvertToXhtml
		{
			get { return htmlEditControl.ConvertToXhtml; }
			set { htmlEditControl.ConvertToXhtml = value; }
		}

		[Description("Gets the collection containing the CSS classes to put in the Apply CSS Class dropdown.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string[] CssClasses
		{
			get
			{
				// A cast is safe here only because the setter is the one place that writes this
				// key.
				return (ViewState["CssClasses"] != null)
					? (string[]) ViewState["CssClasses"]
					: _cssClasses;
			}
			set
			{
				// A flat list read two items at a time by SetDropDowns.
				_cssClasses = value;
				ViewState["CssClasses"] = _cssClasses;
			}
		}

		
		[Bindable(true)]
		[PersistenceMode(PersistenceMode.Attribute)]
		[Description("Gets or sets the list of external CSS files that should be made available in the editor's content area.")]
		[TypeConverter(typeof(RadEditorPlaceHolderConvert.ListConverter))]
		[Category("Appearance")]
		public string[] CssFiles
		{
			get { return htmlEditControl.CssFiles; }
			set { htmlEditControl.CssFiles = value; }
		}

		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceGallery DefaultImageResourceGallery
		{
			// DefaultImageResourceGallery and the similar properties below only hold the gallery.
			// It reaches the dialogs when OnPreRender calls SetPrenavigatedParameters.
			get { return _defaultImageResourceGallery; }
			set { _defaultImageResourceGallery = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ResourceGallery DefaultMediaResourceGallery
		{
			get { return _defaultMediaResourceGallery; }
			set { _defaultMediaResourceGallery = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ResourceGallery DefaultFlashResourceGallery
		{
			get { return _defaultFlashResourceGallery; }
			set { _defaultFlashResourceGallery = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceGallery DefaultAttachmentResourceGallery
		{
			// Backs the DocumentManager dialog through _defaultDocumentResourceGallery.
			get { return _defaultDocumentResourceGallery; }
			set { _defaultDocumentResourceGallery = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ResourceGallery DefaultTemplateResourceGallery
		{
			get { return _defaultTemplateResourceGallery; }
			set { _defaultTemplateResourceGallery = value; }
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue("en-US")]
		[Description("Gets or sets the dictionary language of the spell checker")]
		public string DictionaryLanguage
		{
			// Goes through the editor's RadSpell object, which has to exist when this is set.
			get { return htmlEditControl.RadSpell.DictionaryLanguage; }
			set { htmlEditControl.RadSpell.DictionaryLanguage = value; }
		}

		[PersistenceMode(PersistenceMode.Attribute)]
		[Bindable(true)]
		[TypeConverter(typeof(RadEditorPlaceHolderConvert.ListConverter))]
		[Category("Documents")]
		[Description("Gets or sets the file extension filters that control which files are shown in the Document Manager dialog.")]
		public string[] DocumentsFilters
		{
			get { return htmlEditControl.DocumentsFilters; }
			set { htmlEditControl.DocumentsFilters = value; }
		}

		[Category("Setup")]
		[DefaultValue("True")]
		[Description("Gets or sets the value indicating whether RadEditor will save the state and positions of its toolbars and modules into a cookie.")]
		public bool EnableClientSerialize
		{
			get { return htmlEditControl.EnableClientSerialize; }
			set { htmlEditControl.EnableClientSerialize = value; }
		}

		[DefaultValue("True")]
		[Category("Setup")]
		[Description("Gets or sets the value indicating whether the RadEditor will insert four empty spaces when the user presses the [Tab] key.")]
		public bool EnableTab
		{
			get { return htmlEditControl.EnableTab; }
			set { htmlEditControl.EnableTab = value; }
		}

		[DefaultValue("True")]
		[Category("Setup")]
		[Description("Gets or sets the value indicating whether RadEditor will receive focus when the page is loaded.")]
		public bool FocusOnLoad
		{
			get { return htmlEditControl.FocusOnLoad; }
			set { htmlEditControl.FocusOnLoad = value; }
		}

		
		[PersistenceMode(PersistenceMode.Attribute)]
		[TypeConverter(typeof(RadEditorPlaceHolderConvert.ListConverter))]
		[Description("Specifies the fonts that will appear in the editor's Fonts Dropdown.")]
		[Bindable(true)]
		[Category("Toolbar")]
		public string[] Fonts
		{
			get
			{
				// Font names for the editor's font dropdown. SetDropDowns adds them one per entry
				// and replaces the editor's list only when this array is non-empty.
				return (ViewState["Fonts"] != null)
					? (string[]) ViewState["Fonts"]
					: _fonts;
			}
			set
			{
				_fonts = value;
				ViewState["Fonts"] = _fonts;
			}
		}

		[TypeConverter(typeof(UnitConverter))]
		[NotifyParentProperty(true)]
		[Description("Gets or sets the height of the RadEditor box.")]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue(typeof(Unit), "400px")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public override Unit Height
		{
			// Sizes the inner editor rather than the outer div this control renders.
			get { return htmlEditControl.Height; }
			set { htmlEditControl.Height = value; }
		}

		
		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		[Description("Gets or sets the text content of the RadEditor control inlcuding the HTML markup.")]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[Bindable(true)]
		public string Html
		{
			get
			{
				// Makes sure the mode containers are built before the editor or literal is used.
				EnsureChildControls();
				// Reads from the editor only once per request. A value from the setter, or from an
				// earlier read, is returned as is.
				if (_html == null)
				{
					_html = String.Empty;
					// XML placeholders always take the editor's XHTML output; HTML placeholders
					// take it only when RenderAsXhtml is on, and otherwise take raw Html. Any
					// other placeholder type leaves the empty string.
					if (base.BoundPlaceholder is XmlPlaceholder || RenderAsXhtml)
					{
						_html = htmlEditControl.Xhtml;
					}
					else if (base.BoundPlaceholder is HtmlPlaceholder)
					{
						_html = htmlEditControl.Html;
					}
				}

				return _html;
			}
			set
			{
				EnsureChildControls();
				// Pushing the value into both the editor and the literal lets whichever mode
				// renders show the same content.
				_html = value;
				htmlEditControl.Html = _html;
				literal.Text = _html;
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[Description("Specifies whether the Placeholder should read the formatting properties from the Placeholder definition.")]
		[Bindable(true)]
		[DefaultValue(false)]
		public bool InheritDefinitionFormatting
		{
			get
			{
				// The check is the reverse of the other ViewState getters but gives the same
				// result: the ViewState value, else the field.
				return
					(ViewState["InheritDefinitionFormatting"] == null)
						? _inheritDefinitionFormatting
						: (bool) ViewState["InheritDefinitionFormatting"];
			}
			set
			{
				_inheritDefinitionFormatting = value;
				ViewState["InheritDefinitionFormatting"] = _inheritDefinitionFormatting;
			}
		}

		[DefaultValue("")]
		[Description(
			"Gets or sets the part of the absolute IMG URLs which will be removed when StripAbsoluteImagesPaths is set to true."
			)]
		[Category("Setup")]
		public string ImagesPathToStrip
		{
			get { return htmlEditControl.ImagesPathToStrip; }
			set { htmlEditControl.ImagesPathToStrip = value; }
		}

		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue("en-US")]
		[Description("Gets or sets the localization language for the RadEditor user interface.")]
		[Browsable(true)]
		public string Language
		{
			get { return htmlEditControl.Language; }
			set { htmlEditControl.Language = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets the collection containing the links to put in the Custom Links dropdown.")]
		[Browsable(false)]
		public RadEditorUtils.Link Links
		{
			get { return htmlEditControl.Links; }
		}

		[Description("Gets or sets the maximum file size in bytes allowed for uploading with the Document Manager dialog.")]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Documents")]
		[DefaultValue(512000)]
		public int MaxDocumentSize
		{
			// The designer default of 512000 bytes is 500 × 1024, that is 500 KB. The other size
			// limits follow the same pattern, for example 5242880 is 5 × 1024 × 1024.
			get { return htmlEditControl.MaxDocumentSize; }
			set { htmlEditControl.MaxDocumentSize = value; }
		}

		[Browsable(true)]
		[Description("Gets or sets the maximum file size in bytes allowed for uploading with the Flash Manager dialog.")]
		[Bindable(true)]
		[Category("Flash")]
		[DefaultValue(102400)]
		public int MaxFlashSize
		{
			get { return htmlEditControl.MaxFlashSize; }
			set { htmlEditControl.MaxFlashSize = value; }
		}

		[Browsable(true)]
		[DefaultValue(204800)]
		[Description("Gets or sets the maximum file size in bytes allowed for uploading with the Image Manager dialog.")]
		[Bindable(true)]
		[Category("Images")]
		public int MaxImageSize
		{
			get { return htmlEditControl.MaxImageSize; }
			set { htmlEditControl.MaxImageSize = value; }
		}

		[DefaultValue(5242880)]
		[Description("Gets or sets the maximum file size in bytes allowed for uploading with the Media Manager dialog.")]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Media")]
		public int MaxMediaSize
		{
			get { return htmlEditControl.MaxMediaSize; }
			set { htmlEditControl.MaxMediaSize = value; }
		}

		[DefaultValue(204800)]
		[Bindable(true)]
		[Category("Templates")]
		[Browsable(true)]
		[Description("Gets or sets the maximum file size in bytes allowed for uploading with the Template Manager dialog.")]
		public int MaxTemplateSize
		{
			get { return htmlEditControl.MaxTemplateSize; }
			set { htmlEditControl.MaxTemplateSize = value; }
		}

		
		[PersistenceMode(PersistenceMode.Attribute)]
		[TypeConverter(typeof(RadEditorPlaceHolderConvert.ListConverter))]
		[Description("Specifies the paragraphs that will appear in the editor's Paragraphs Dropdown.")]
		[Bindable(true)]
		[Category("Toolbar")]
		public string[] Paragraphs
		{
			get
			{
				// Read two items at a time by SetDropDowns. An odd last item is dropped.
				return (ViewState["Paragraphs"] != null)
					? (string[]) ViewState["Paragraphs"]
					: _paragraphs;
			}
			set
			{
				_paragraphs = value;
				ViewState["Paragraphs"] = _paragraphs;
			}
		}

		
		[Browsable(true)]
		[DefaultValue("~/CMS/RadControls/")]
		[Description("Specifies the relative path to the RadControls folder location.")]
		[Bindable(true)]
		[Category("Behavior")]
		public string RadControlsDir
		{
			get { return htmlEditControl.RadControlsDir; }
			set { htmlEditControl.RadControlsDir = value; }
		}

		[DefaultValue(true)]
		[Description("Specifies whether RadEditor should render its HTML content as XHTML or HTML.")]
		[Bindable(true)]
		[Category("Behavior")]
		[Browsable(true)]
		public bool RenderAsXhtml
		{
			get
			{
				// Html reads this to choose between the editor's Xhtml and Html output for HTML
				// placeholders.
				return (ViewState["RenderAsXhtml"] != null)
					? (bool) ViewState["RenderAsXhtml"]
					: _renderAsXhtml;
			}
			set
			{
				_renderAsXhtml = value;
				ViewState["RenderAsXhtml"] = _renderAsXhtml;
			}
		}

		
		[DefaultValue("Default")]
		[TypeConverter(typeof(RadEditorPlaceHolderConvert.SkinConverter))]
		[Browsable(true)]
		[Bindable(true)]
		[Category("Appearance")]
		[Description("Gets or sets the name of the skin that is used by all editor components - toolbars, dialogs, etc.")]
		public string Skin
		{
			get { return htmlEditControl.Skin; }
			set { htmlEditControl.Skin = value; }
		}

		[Browsable(true)]
		[Description("Gets or sets the value indicating whether the [Html Mode] icon will be displayed.")]
		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool ShowHtmlMode
		{
			get { return htmlEditControl.ShowHtmlMode; }
			set { htmlEditControl.ShowHtmlMode = value; }
		}

		[Browsable(true)]
		[DefaultValue(true)]
		[Description("Gets or sets the value indicating whether the [Preview Mode] icon will be displayed")]
		[Bindable(true)]
		[Category("Behavior")]
		public bool ShowPreviewMode
		{
			get { return htmlEditControl.ShowPreviewMode; }
			set { htmlEditControl.ShowPreviewMode = value; }
		}

		[DefaultValue(true)]
		[Description("Gets or sets the value indicating whether RadEditor should make the absolute images paths relative.")]
		[Bindable(true)]
		[Category("Images")]
		[Browsable(true)]
		public bool StripAbsoluteImagesPaths
		{
			get { return htmlEditControl.StripAbsoluteImagesPaths; }
			set { htmlEditControl.StripAbsoluteImagesPaths = value; }
		}

		[Description("Gets or sets the value indicating whether RadEditor should make the absolute anchor paths relative.")]
		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool StripAbsoluteAnchorPaths
		{
			get { return htmlEditControl.StripAbsoluteAnchorPaths; }
			set { htmlEditControl.StripAbsoluteAnchorPaths = value; }
		}

		[Browsable(false)]
		[Description("Gets the text content of the RadEditor control without the HTML markup.")]
		public string Text
		{
			get
			{
				// Built from Html by stripping markup and cached in _text. Example:
				// "<p>Hi<br>there</p>" becomes "Hi" and "there" on separate lines, with a blank
				// line before and after.
				EnsureChildControls();
				if (_text == null)
				{
					_text = Html;
					// Spaces and newlines are collapsed first, so content split over several lines
					// can still be matched by the script and comment patterns (their "." does not
					// match a newline). The newlines added by the later steps also survive this
					// way.
					_text = Regex.Replace(_text, "[ \n]+", " ",
					                      RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "<script[^>]*>.*?</script>",
					                      string.Empty, RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "<br[^>]*>", "\n",
					                      RegexOptions.IgnoreCase | RegexOptions.Compiled);
					// This pattern needs a space after "p", so bare "<p>" tags are handled
					// separately below.
					_text = Regex.Replace(_text, "<p [^>]*>", "\n\n",
					                      RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "</p [^>]*>", "\n\n",
					                      RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "<p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "</p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "<hr>", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					// Comments are removed non-greedily, so two comments with text between them do
					// not swallow that text.
					_text = Regex.Replace(_text, "<!--.*?-->", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "</h2>", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "</h3>", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "</h4>", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					// Any tag not handled above is removed with nothing put in its place.
					_text = Regex.Replace(_text, "<[^>]*>", string.Empty,
					                      RegexOptions.IgnoreCase | RegexOptions.Compiled);
					// Removes the single space left at the start of a line after the whitespace
					// collapse.
					_text = Regex.Replace(_text, "\n ", "\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					_text = Regex.Replace(_text, "<p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				}
				return _text;
			}
		}

		
		[Browsable(true)]
		[Category("Toolbar")]
		[Bindable(true)]
		[DefaultValue("~/RadControls/Editor/ToolsFile.xml")]
		[Description("Gets or sets a string containing the path to the XML toolbar configuration file.")]
		public string ToolsFile
		{
			get { return htmlEditControl.ToolsFile; }
			set { htmlEditControl.ToolsFile = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ToolbarCollection Toolbars
		{
			get { return htmlEditControl.Toolbars; }
		}

		[Category("Toolbar")]
		[Bindable(true)]
		[DefaultValue(typeof (Unit), "130px")]
		[Description("Specifies the height of the RadEditor toolbar.")]
		[TypeConverter(typeof (UnitConverter))]
		[Browsable(true)]
		public Unit ToolsHeight
		{
			get { return htmlEditControl.ToolsHeight; }
			set { htmlEditControl.ToolsHeight = value; }
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("Toolbar")]
		[Description("Gets or sets the width of the RadEditor toolbar.")]
		[TypeConverter(typeof (UnitConverter))]
		public Unit ToolsWidth
		{
			get { return htmlEditControl.ToolsWidth; }
			set { htmlEditControl.ToolsWidth = value; }
		}

		[DefaultValue(false)]
		[Description("Gets or sets the value indicating whether the RadEditor will use RadWindow windows or popup windows for its toolbars and dialogs.")]
		[Browsable(true)]
		[Category("Appearance")]
		public bool UseClassicDialogs
		{
			get { return htmlEditControl.UseClassicDialogs; }
			set { htmlEditControl.UseClassicDialogs = value; }
		}

		[Bindable(true)]
		[Description("Gets or sets a value specifying if the resource description in Image Manager and Document (Attachment) manager will be used as a default tooltip")]
		[DefaultValue(false)]
		[PersistenceMode(PersistenceMode.Attribute)]
		[Category("Behavior")]
		public bool UseDescriptionAsDefaultTooltip
		{
			get
			{
				// No field backs this property, so it is false unless set, and the value lives
				// only in ViewState.
				return ViewState["UseDescriptionAsDefaultTooltip"] != null &&
				       ((bool) ViewState["UseDescriptionAsDefaultTooltip"]);
			}
			set { ViewState["UseDescriptionAsDefaultTooltip"] = value; }
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Specifies whether the spell check should use MS Word dictionary.")]
		public bool UseWordDictionary
		{
			// Read in OnPreRender to choose the Microsoft Word spell-check provider.
			get { return _useWordDictionary; }
			set { _useWordDictionary = value; }
		}

		[DefaultValue(typeof (Unit), "630px")]
		[PersistenceMode(PersistenceMode.Attribute)]
		[TypeConverter(typeof (UnitConverter))]
		[Description("Sepecifies the width of the RadEditor box.")]
		[Bindable(true)]
		[Category("Appearance")]
		[Browsable(true)]
		[NotifyParentProperty(true)]
		public override Unit Width
		{
			// Sizes the inner editor rather than the outer div.
			get { return htmlEditControl.Width; }
			set { htmlEditControl.Width = value; }
		}

		[Description("Gets or sets the value indicating whether the RadEditor toolbar will be docked at the top of the page.")]
		[Category("Setup")]
		[DefaultValue("Default")]
		public EditorToolbarMode ToolbarMode
		{
			get { return htmlEditControl.ToolbarMode; }
			set { htmlEditControl.ToolbarMode = value; }
		}

		#endregion

		#region Non-browsable

		[Description("Gets a reference to the underlying r.a.d.editor instance. This property is for internal use only.")]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public RadEditor HtmlEditor
		{
			// Exposes the live editor. Changes made through it affect what renders, and can be
			// overwritten later by CreateAuthoringChildControls or OnPreRender.
			get { return htmlEditControl; }
		}

		#endregion

		#endregion

		#region R.A.D.Editor Client-Side Events

		/// <summary>
		/// The OnClient properties forward the names of client-side handlers to the editor
		/// unchanged.
		/// </summary>
		public string OnClientLoad
		{
			get { return htmlEditControl.OnClientLoad; }
			set { htmlEditControl.OnClientLoad = value; }
		}

		public string OnClientCommandExecuting
		{
			get { return htmlEditControl.OnClientCommandExecuting; }
			set { htmlEditControl.OnClientCommandExecuting = value; }
		}

		public string OnClientCommandExecuted
		{
			get { return htmlEditControl.OnClientCommandExecuted; }
			set { htmlEditControl.OnClientCommandExecuted = value; }
		}

		public string OnClientModeChange
		{
			get { return htmlEditControl.OnClientModeChange; }
			set { htmlEditControl.OnClientModeChange = value; }
		}

		public string OnClientSubmit
		{
			get { return htmlEditControl.OnClientSubmit; }
			set { htmlEditControl.OnClientSubmit = value; }
		}

		public string OnClientCancel
		{
			get { return htmlEditControl.OnClientCancel; }
			set { htmlEditControl.OnClientCancel = value; }
		}

		#endregion

		#region Placeholder Content

		protected virtual string PlaceholderDefinitionContent
		{
			get
			{
				// The getter returns what the editor should show, and the setter takes what it
				// produced, converting each way for the bound placeholder type.
				if (base.BoundPlaceholder is HtmlPlaceholder)
				{
					// UnEscape runs only while AllowSpecialTags is set, so tokens typed as text
					// without it stay text.
					string html = ((HtmlPlaceholder) base.BoundPlaceholder).Html;
					return AllowSpecialTags ? UnEscape(html) : html;
				}
				if (base.BoundPlaceholder is XmlPlaceholder)
				{
					// Strips the "<html>" wrapper (6 characters) and the closing "</html>" (7
					// characters, 13 in all). For example, "<html>ab</html>" has length 15, and
					// Substring(6, 2) gives "ab". Stored XML shorter than 13 characters makes
					// Substring throw.
					string xml = ((XmlPlaceholder) base.BoundPlaceholder).XmlAsString;
					return xml.Substring(6, xml.Length - 13);
				}
				// Both the getter and the setter throw for any other placeholder type.
				throw new WebAuthorException(MESSAGE_INVALID_DEFINITION_TYPE);
			}
			set
			{
				// For an HTML placeholder with AllowSpecialTags on, "<script>" is stored as
				// "~LT~script~GT~", and the getter turns it back.
				if (base.BoundPlaceholder is HtmlPlaceholder)
				{
					((HtmlPlaceholder) base.BoundPlaceholder).Html = AllowSpecialTags ? Escape(value) : value;
					return;
				}
				if (base.BoundPlaceholder is XmlPlaceholder)
				{
					((XmlPlaceholder) base.BoundPlaceholder).XmlAsString = String.Format("<html>{0}</html>", value);
					return;
				}
				throw new Exception(MESSAGE_INVALID_DEFINITION_TYPE);
			}
		}

		#endregion

		#region Webcontrol Constructors

		public RadEditorPlaceHolderControl()
		{
			//Placeholder Control
			literal = new LiteralControl();
			// A fixed ID for the presentation literal.
			literal.ID = "LitPresentationControlControl";
			htmlEditControl = new RadEditor();
			// Default paths under ~/CMS/RadControls/. The editor edits in place and keeps content
			// in memory rather than writing it to a file.
			htmlEditControl.ToolsFile = "~/CMS/RadControls/Editor/ToolsFile.xml";
			htmlEditControl.RadControlsDir = "~/CMS/RadControls/";
			htmlEditControl.ConfigFile = "~/CMS/RadControls/Editor/ConfigFile.xml";
			htmlEditControl.Editable = true;
			htmlEditControl.SaveInFile = false;
			htmlEditControl.AllowThumbGeneration = true;
			htmlEditControl.PassSessionData = false;

			// Every dialog starts at the root resource gallery. Any failure, such as no current
			// CMS context, is swallowed: assignments made before it stay, and the rest keep their
			// defaults.
			try
			{
				htmlEditControl.DocumentsPaths = new string[] {CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.FlashPaths = new string[] {CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.ImagesPaths = new string[] {CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.MediaPaths = new string[] {CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.TemplatePaths = new string[] {CmsHttpContext.Current.RootResourceGallery.Path};

				DefaultImageResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultMediaResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultAttachmentResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultFlashResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultTemplateResourceGallery = CmsHttpContext.Current.RootResourceGallery;
			}
			catch
			{
			}

			// The editor's own submit and cancel buttons are hidden, so content is saved only
			// through SavePlaceholderContent.
			htmlEditControl.EnableClientSerialize = false;
			htmlEditControl.ShowSubmitCancelButtons = false;
			// The assembly-qualified name uses this assembly's full name, so the file-browser
			// provider type is loaded from the same assembly as this control.
			htmlEditControl.FileBrowserContentProviderTypeName = "Telerik.WebControls.Mcms.McmsContentProvider, " +
			                                                     Assembly.GetExecutingAssembly().FullName;
		}

		#endregion

		#region Base Overrides

		protected override void CreateAuthoringChildControls(BaseModeContainer authoringContainer)
		{
			// Stores a fixed domain string in the request's Items under TelerikSiteDomain before
			// the editor is set up.
			Context.Items["TelerikSiteDomain"] = "www.editor-site.example";
			
			//store the authoring container
			_authoringContainer = authoringContainer;

			// Set up the Editor control instance
			htmlEditControl.ID = "Editor" + authoringContainer.ClientID;

			// Add Editor control to the Editcontrol's container
			authoringContainer.Controls.Add(htmlEditControl);

			// Dropdowns are always refilled from Fonts, Paragraphs and CssClasses. Tools are
			// trimmed only for HTML placeholders, and only when InheritDefinitionFormatting is on.
			SetDropDowns();
			if (InheritDefinitionFormatting)
			{
				if (base.BoundPlaceholder is HtmlPlaceholder)
				{
					SetEditorTools();
				}
			}
		}

		private void SetEditorTools()
		{
			// Each array lists the tool command names to remove for one formatting mode of the
			// definition. Removing a name that no toolbar holds does nothing.
			string[] formattedHtmlTools = new string[] {
				"Bold", "Italic","Underline","StrikeThrough","Superscript","Subscript","InsertTable","ToggleTableBorder","BackColor", "ForeColor", "FlashManager", "ModuleManager","MediaManager", "TemplateManager", "FormatStripper", "InsertFormElement"};
			string[] unformattedHtmlTools = new string[] {
				"Bold", "Italic","Underline","StrikeThrough","Superscript","Subscript","JustifyLeft", "JustifyCenter", 
				"JustifyRight", "JustifyFull", "InsertOrderedList", "InsertUnorderedList", "Outdent", "Indent", "InsertCustomLink", 
				"InsertHorizontalRule","InsertTable","ToggleTableBorder","FormatBlock","ApplyClass","FontName","FontSize","BackColor", "ForeColor", "FlashManager", "ModuleManager", "InsertFormElement", "MediaManager", "TemplateManager","FormatStripper","InsertParagraph"};
			string[] authoringFormattingTools = new string[] {
				"JustifyLeft", "JustifyCenter", "JustifyRight", "JustifyFull", "InsertOrderedList", "InsertUnorderedList", "InsertFormElement","InsertHorizontalRule","InsertTable","ToggleTableBorder","FormatBlock", "ApplyClass","FontName","FontSize","BackColor", "ForeColor", "FlashManager", "TemplateManager", "MediaManager", "FormatStripper", "InsertParagraph"
				};
			string[] noAuthoringFormattingTools = new string[] {
				"InsertTable","ToggleTableBorder","BackColor", "ForeColor", "FlashManager", "MediaManager", "TemplateManager", "FormatStripper", "InsertFormElement"};

			HtmlPlaceholderDefinition placeholderDefinition = ((HtmlPlaceholderDefinition) base.BoundPlaceholder.Definition);
			// Picks the removal list from the definition's formatting mode. NoFormatting also
			// hides HTML mode, so the source cannot be edited directly.
			switch (placeholderDefinition.Formatting)
			{
				case HtmlPlaceholderDefinition.SourceFormatting.PresentationAndAuthoringFormatting:
					RemoveTools(formattedHtmlTools);
					break;
				case HtmlPlaceholderDefinition.SourceFormatting.NoFormatting:
					htmlEditControl.ShowHtmlMode = false;
					RemoveTools(unformattedHtmlTools);
					break;
				case HtmlPlaceholderDefinition.SourceFormatting.AuthoringFormatting:
					RemoveTools(authoringFormattingTools);
					break;
				case HtmlPlaceholderDefinition.SourceFormatting.NoAuthoringFormatting:
					RemoveTools(noAuthoringFormattingTools);
					break;
			}
			// These checks run after the mode-based removal and apply whatever the formatting mode
			// is.
			if (!placeholderDefinition.AllowHyperlinks)
			{
				RemoveTool(htmlEditControl, "InsertCustomLink");
				RemoveTool(htmlEditControl, "LinkManager");
				RemoveTool(htmlEditControl, "Unlink");
			}
			if (!placeholderDefinition.AllowImages)
			{
				RemoveTool(htmlEditControl, "ImageManager");
				RemoveTool(htmlEditControl, "AbsolutePosition");
				RemoveTool(htmlEditControl, "ImageMapDialog");
			}
			if (!placeholderDefinition.AllowAttachments)
			{
				RemoveTool(htmlEditControl, "DocumentManager");
			}
		}

		private void SetDropDowns()
		{
			int i;

			// An empty array leaves the editor's own font list untouched.
			if (this.Fonts.Length > 0)
			{
				htmlEditControl.FontNames.Clear();
				for (i = 0; i < this.Fonts.Length; i++)
				{
					htmlEditControl.FontNames.Add(this.Fonts[i]);
				}
			}

			if (this.Paragraphs.Length > 0)
			{
				htmlEditControl.Paragraphs.Clear();
				// Entries are read as pairs: items i and i+1 go to Add. For example,
				// {"A","a","B","b","C"} adds two entries and drops "C", because the break fires
				// when i + 1 equals the length.
				for (i = 0; i < this.Paragraphs.Length; i = i + 2)
				{
					if ((i + 1) == this.Paragraphs.Length)
					{
						break;
					}

					htmlEditControl.Paragraphs.Add(this.Paragraphs[i], this.Paragraphs[i + 1]);
				}
			}

			if (this.CssClasses.Length > 0)
			{
				htmlEditControl.CssClasses.Clear();
				// Uses the same pairing and the same handling of an odd last item as Paragraphs.
				for (i = 0; i < this.CssClasses.Length; i = i + 2)
				{
					if ((i + 1) == this.CssClasses.Length)
					{
						break;
					}

					htmlEditControl.CssClasses.Add(this.CssClasses[i], this.CssClasses[i + 1]);
				}
			}
		}

		private void RemoveTools(string[] toolsNames)
		{
			foreach (string toolName in toolsNames)
			{
				RemoveTool(htmlEditControl, toolName);
			}
		}

		private void RemoveTool(RadEditor editor, string toolName)
		{
			// Removes every tool with that command name from every toolbar, duplicates included.
			foreach (Toolbar toolbar in editor.Toolbars)
			{
				// Walking backwards keeps RemoveAt from shifting an unvisited tool into the index
				// just checked.
				for (int j = toolbar.Tools.Count - 1; j >= 0; j--)
				{
					Tool tool = toolbar.Tools[j];
					if (tool.CommandName == toolName)
					{
						toolbar.Tools.RemoveAt(j);
					}
				}
			}
		}

		/// <summary>
		/// Sets the root channel's update-mode query string as extra dialog parameters. It returns
		/// the same object so callers can assign it in one expression.
		/// </summary>
		private InternalDialogParameters FillImageDialogCallerRelatedParameters(InternalDialogParameters parameters)
		{
			parameters["AdditionalDialogParameters"] = CmsHttpContext.Current.RootChannel.QueryStringModeUpdate;
			return parameters;
		}

		private void SetPrenavigatedParameters()
		{
			SetPrenavigatedResourceGallery("DocumentManager", _defaultDocumentResourceGallery);
			SetPrenavigatedResourceGallery("FlashManager", _defaultFlashResourceGallery);
			SetPrenavigatedResourceGallery("ImageManager", _defaultImageResourceGallery);
			SetPrenavigatedResourceGallery("MediaManager", _defaultMediaResourceGallery);
			SetPrenavigatedResourceGallery("TemplateManager", _defaultTemplateResourceGallery);
		}

		private void SetPrenavigatedResourceGallery(string dialog, ResourceGallery defaultResourceGallery)
		{
			// A gallery equal to the root one is skipped, so that dialog keeps the root paths set
			// in the constructor. Any other gallery's path becomes the directory the dialog opens
			// on.
			if (defaultResourceGallery != CmsHttpContext.Current.RootResourceGallery)
			{
				InternalDialogParameters parameters = htmlEditControl.InternalParameters[dialog];
				parameters["PrenavigatedDirectory"] = defaultResourceGallery.Path;
			}
		}

		private void SetLocalTabParameters()
		{
			SetLocalTabParameter("DocumentManager");
			SetLocalTabParameter("ImageManager");
		}

		private void SetLocalTabParameter(string dialog)
		{
			InternalDialogParameters parameters = htmlEditControl.InternalParameters[dialog];
			// Only the document and image dialogs get these flags. AllowLocalTab follows
			// AllowLocalTabs, so for HTML placeholders the definition decides.
			parameters["AllowLocalTab"] = AllowLocalTabs;
			// UseDescriptionAsDefaultTooltip is also passed to the document and image dialogs.
			parameters["UseDescriptionAsDefaultTooltip"] = UseDescriptionAsDefaultTooltip;
		}

		private void AddMcmsUpdateModeParameter(string dialogName)
		{
			// Each call replaces that dialog's parameter collection with a new one, so calling it
			// again for the same dialog just rewrites the same value.
			ParameterCollection parameters = new ParameterCollection();
			parameters.Add(new Parameter("MCMSUpdateMode", CmsHttpContext.Current.RootChannel.QueryStringModeUpdate));
			htmlEditControl.DialogParameters[dialogName] = parameters;
		}

		private void AddSpecialToolParameters()
		{
			// Called from OnPreRender, after tools may have been removed, so only manager tools
			// still on a toolbar get the update-mode parameter. SetImageProperties always gets it.
			SetPrenavigatedParameters();
			SetLocalTabParameters();
			AddMcmsUpdateModeParameter("SetImageProperties");

			//add them to every toolbar of the editor
			foreach (Toolbar toolbar in htmlEditControl.Toolbars)
			{
				foreach (Tool tool in toolbar.Tools)
				{
					switch (tool.CommandName)
					{
						case "ImageManager":
						case "DocumentManager":
						case "MediaManager":
						case "TemplateManager":
						case "FlashManager":
							AddMcmsUpdateModeParameter(tool.CommandName);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// The reverse of Escape. Text that already contained the tokens before escaping cannot be
		/// told apart and is turned into brackets too.
		/// </summary>
		private string UnEscape(string input)
		{
			return input.Replace("~LT~", "<").Replace("~GT~", ">");
		}

		private string Escape(string input)
		{
			return input.Replace("<", "~LT~").Replace(">", "~GT~");
		}

		/// <summary>
		/// Postback events aimed at this control are accepted and ignored.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
		}

		protected override void CreatePresentationChildControls(BaseModeContainer presentationContainer)
		{
			// The literal already holds the content that the presentation load override pushed in
			// through Html.
			presentationContainer.Controls.Add(literal);
		}

		protected override void SavePlaceholderContent(PlaceholderControlSaveEventArgs e)
		{
			// Child controls must exist before Html reads the editor's posted content. The
			// PlaceholderDefinitionContent setter then escapes or wraps it.
			EnsureChildControls();
			PlaceholderDefinitionContent = Html;
		}

		protected override void LoadPlaceholderContentForAuthoring(PlaceholderControlEventArgs e)
		{
			// Pushes stored content into both the editor and the literal.
			Html = PlaceholderDefinitionContent;
		}

		protected override void LoadPlaceholderContentForPresentation(PlaceholderControlEventArgs e)
		{
			Html = PlaceholderDefinitionContent;
		}

		protected override void OnPopulatingDefaultContent(PlaceholderControlCancelEventArgs e)
		{
			//This method is called when the placeholder control is asked to populate itself with the default content of the placeholder
			//definition object to which it is bound
			base.OnPopulatingDefaultContent(e);

			// The definition's Description becomes the starting content unless a handler cancelled
			// default population.
			if (!e.Cancel)
			{
				Html = BoundPlaceholder.Definition.Description;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Runs only when CreateAuthoringChildControls has stored the container, that is, when
			// the editor is actually on the page.
			if (AuthoringChildControlsAreAvailable && _authoringContainer != null)
			{
				// The table and image-map dialogs get fresh parameter sets carrying the
				// update-mode value. SetImageProperties is filled in place, so the values already
				// on its entry are kept.
				htmlEditControl.InternalParameters["TableWizard"] =
					FillImageDialogCallerRelatedParameters(new InternalDialogParameters());
				htmlEditControl.InternalParameters["ImageMapDialog"] =
					FillImageDialogCallerRelatedParameters(new InternalDialogParameters());
				htmlEditControl.InternalParameters["SetTableProperties"] =
					FillImageDialogCallerRelatedParameters(new InternalDialogParameters());
				htmlEditControl.InternalParameters["SetCellProperties"] =
					FillImageDialogCallerRelatedParameters(new InternalDialogParameters());
				htmlEditControl.InternalParameters["InsertTable"] =
					FillImageDialogCallerRelatedParameters(new InternalDialogParameters());
				FillImageDialogCallerRelatedParameters(htmlEditControl.InternalParameters["SetImageProperties"]);
				if (this.htmlEditControl.RadSpell != null)
				{
					if (_useWordDictionary)
					{
						htmlEditControl.RadSpell.SpellCheckProvider = SpellCheckProvider.MicrosoftWord;
					}
					// The spell dialog's parameters are appended to a new set. When
					// UseWordDictionary is true the Word provider is chosen; otherwise the
					// provider is not changed here.
					htmlEditControl.RadSpell.DialogParametersMode = DialogParametersMode.AppendToNew;
				}

				AddSpecialToolParameters();
			}
			base.OnPreRender(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (AuthoringChildControlsAreAvailable)
			{
				// Builds an application-rooted URL. For example, appPath "/site" and
				// RadControlsDir "~/CMS/RadControls/" give "/site/CMS/RadControls/"; a root
				// appPath "/" gives "/CMS/RadControls/". A directory without "~/" is appended as
				// it is.
				string appPath = Context.Request.ApplicationPath;
				if (!appPath.EndsWith("/"))
				{
					appPath += "/";
				}
				string radControlsPath = htmlEditControl.RadControlsDir;
				if (radControlsPath.StartsWith("~/"))
				{
					radControlsPath = radControlsPath.Substring(2);
				}
				radControlsPath = appPath + radControlsPath;

				// The script folder is versioned, so the include points at scripts matching the
				// editor build.
				string bundledFilesPath = string.Format("{0}Editor/Scripts/{1}/", radControlsPath, Telerik.RadEditorUtils.RadControl.Version.MajorMinorBuildAsUrl);
				
				//register RadEditor javaScript
				string scriptIncludeTemplate = "<script type=\"text/javascript\" src=\"{0}{1}\"></script>";
				if (!this.IsEditorScriptBlockRegistered("RadEditorMCMSScriptOverride"))
				{
					// Registered as a startup script under this type and key. ASP.NET keeps only
					// the first registration of a type and key pair, so several placeholders on a
					// page add one include.
					RegisterEditorStartupScript("RadEditorMCMSScriptOverride3",
					                       String.Format(scriptIncludeTemplate, bundledFilesPath, "radEditorMCMS.js"));
				}
			}

			base.OnLoad(e);
		}
		
		
		private void RegisterEditorScriptBlock(string blockName, string blockValue)
		{
			// A client script block is emitted near the start of the form, unlike startup scripts,
			// which are emitted near its end.
			Page.ClientScript.RegisterClientScriptBlock(GetType(), blockName, blockValue);
		}

		private void RegisterEditorStartupScript(string blockName, string blockValue)
		{
			Page.ClientScript.RegisterStartupScript(GetType(), blockName, blockValue);
		}
		
		private bool IsEditorScriptBlockRegistered(string blockName)
		{
			// True if the key is registered as either a client script block or a startup script.
			return (Page.ClientScript.IsClientScriptBlockRegistered(blockName)
					|| Page.ClientScript.IsStartupScriptRegistered(blockName));
		}

		#endregion
	}
}
