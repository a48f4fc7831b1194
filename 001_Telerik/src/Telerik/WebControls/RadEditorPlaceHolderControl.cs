/*
 * Hosts a rich-text editor inside a Content Management Server placeholder: in authoring mode the
 * page shows the inner RadEditor, and in presentation mode it shows a LiteralControl carrying the
 * same HTML. The constructor builds both children up front, and most public properties pass
 * straight through to the editor; a few list and flag properties are kept in ViewState on this
 * control instead. Content flows in through LoadPlaceholderContentForAuthoring/ForPresentation,
 * which read PlaceholderDefinitionContent into Html and so fill both editor and literal. Content
 * flows back out through SavePlaceholderContent, which writes Html to the bound Html or Xml
 * placeholder. CreateAuthoringChildControls must run before OnPreRender, because it sets
 * _authoringContainer, which OnPreRender needs before it will fill in the dialog parameters;
 * OnLoad separately registers the extra editor script include.
 */
namespace Telerik.WebControls
{
	#region 

	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using System.Reflection;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Text.RegularExpressions;

	using Microsoft.ContentManagement.Publishing;
	using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;
	using Microsoft.ContentManagement.WebControls;
	using Microsoft.ContentManagement.WebControls.Design;
	using Microsoft.ContentManagement;


	using System.Security.Permissions;





	[
	SupportedPlaceholderDefinitionTypeAttribute(typeof(Microsoft.ContentManagement.Publishing.Extensions.Placeholders.XmlPlaceholderDefinition)), 
	SupportedPlaceholderDefinitionTypeAttribute(typeof(Microsoft.ContentManagement.Publishing.Extensions.Placeholders.HtmlPlaceholderDefinition))
	]
	public class RadEditorPlaceHolderControl : 
		BasePlaceholderControl, 
		IPostBackEventHandler
	{
		#region Constants

		/// <summary>
		/// Non-localized error message.
		/// </summary>
		private const string MESSAGE_INVALID_DEFINITION_TYPE = "Invalid placeholder definition type. RadEditorPlaceholderControl " +
															   "can be bound to either a HtmlPlaceholder Definition or a XmlPlaceholder Definition";

		#endregion

		# region Fields

		/// <summary>
		/// The RadEditor instance used on the server side
		/// the editor's functionality is not supported by the MCMScontent provider
		/// </summary>
		private RadEditor htmlEditControl;

		/// <summary>
		/// A simple LiteralControl used during the Presentation phase to render the HTML value of the RadEditor placeholder
		/// </summary>
		private LiteralControl literal;

		/// <summary>
		/// cached copy of the Html property
		/// </summary>
		private string _html;

		/// <summary>
		/// cached copy of the text property
		/// </summary>
		private string _text;

		/// <summary>
		/// Constructor defaults for the ViewState-backed list properties; their getters fall back
		/// to these arrays only until a value has been stored in ViewState.
		/// </summary>
		private string[] _fonts;
		private string[] _paragraphs;
		private string[] _cssClasses;




		/// <summary>
		/// default value of RenderAsXhtml Property
		/// </summary>
		private bool _renderAsXhtml;
		/// <summary>
		/// Defaults for the ViewState-backed flags, except _useWordDictionary, which is a plain
		/// field read directly in OnPreRender, and _allowLocalTabs, which AllowLocalTabs consults
		/// only when the bound placeholder is not an Html placeholder.
		/// </summary>
		private bool _allowSpecialTags;
		private bool _inheritDefinitionFormatting;
		private bool _useWordDictionary;
		private bool _allowLocalTabs;
		
		
		/// <summary>
		/// Starting folders for the file dialogs; SetPrenavigatedParameters hands each gallery's
		/// path to its dialog, but only when it differs from the root gallery.
		/// </summary>
		private ResourceGallery _defaultImageResourceGallery;
		private ResourceGallery _defaultMediaResourceGallery;
		private ResourceGallery _defaultDocumentResourceGallery;
		private ResourceGallery _defaultFlashResourceGallery;
		private ResourceGallery _defaultTemplateResourceGallery;



		/// <summary>
		/// Set only in CreateAuthoringChildControls; OnPreRender treats a non-null value as proof
		/// that the editor was added to an authoring container in this request.
		/// </summary>
		private BaseModeContainer _authoringContainer;

		#endregion



		#region Properties: Rebinded RadEditor Properties

		/// <summary>
		/// Returns the HTML tag that will be used as a wrapping container.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				// Both the authoring editor and the presentation literal are rendered inside this
				// single DIV wrapper.
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether allow to add custom color is enabled.
		/// </summary>
		[
			Category("Toolbar"),
			Bindable(true),
			Browsable(true),
			Description("Gets or sets the value indicating whether the user should be allowed to add custom colors to any color picker palette."),
			DefaultValue(true),

		]
		public bool AllowCustomColors
		{
			// Like most properties in this region, the value lives only on the inner RadEditor,
			// which the constructor creates, so it can be set from markup before any child
			// controls are built.
			set { htmlEditControl.AllowCustomColors = value; }
			get { return htmlEditControl.AllowCustomColors; }
		}

		/// <summary>
		/// Gets or sets value indicating whether enable dock is enabled.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether the user can rearrange the editor toolbars.")
		]
		public bool EnableDocking
		{
			set
			{
				htmlEditControl.EnableDocking = value;
			}
			get
			{
				return htmlEditControl.EnableDocking;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether enable html indentation is enabled.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether the user can indent the HTML code while in HTML view.")
		]
		public bool EnableHtmlIndentation
		{
			set
			{
				htmlEditControl.EnableHtmlIndentation = value;
			}
			get
			{
				return htmlEditControl.EnableHtmlIndentation;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether to allow scripts in the content area.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(false),
			Description("Gets or sets the value indicating whether script tags will be allowed in the RadEditor content.")
		]

		public bool AllowScripts
		{
			set { htmlEditControl.AllowScripts = value; }
			get { return htmlEditControl.AllowScripts; }
		}

		/// <summary>
		/// Gets or sets value indicating whether allow local tabs is enabled.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether Local Image and Local Attachment tabs will be allowed in the FileBrowser dialogs of r.a.d.editor when RadEditorPlaceHolderControl is bound to an XmlPlaceholderDefitniion.")
		]
		public bool AllowLocalTabs
		{
			set
			{
				_allowLocalTabs = value;
			}
			get
			{
				// For an Html placeholder the assigned value is ignored and the answer comes from
				// the definition: local tabs are allowed exactly when MustUseResourceGallery is
				// false. Only for other placeholder types does the assigned value apply, and it
				// defaults to true.
				if (BoundPlaceholder is HtmlPlaceholder)
				{
					return !(((HtmlPlaceholderDefinition)BoundPlaceholder.Definition).MustUseResourceGallery);
				}
				else
				{
					return _allowLocalTabs;
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether to allow special tags (like SCRIPT, OBJECT or IFRAME) in the RadEditor content.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(false),
			Description("Gets or sets the value indicating whether RadEditorPlaceholderControl will escape the < and > characters in its content, thus allowing the use of the forbidden by the MCMS engine tags like <SCRIPT>, <OBJECT>, <IFRAME> etc.")
		]
		public bool AllowSpecialTags
		{
			set
			{
				// The value is written to both the field and ViewState; the getter prefers
				// ViewState.
				_allowSpecialTags = value;
				ViewState["AllowSpecialTags"] = _allowSpecialTags;
			}
			get
			{
				// ViewState is checked first so a value assigned on an earlier request survives
				// the postback; the field supplies only the constructor default (false) until
				// something is assigned.
				if (ViewState["AllowSpecialTags"] != null)
				{
					return (bool)ViewState["AllowSpecialTags"];
				}
				else
				{
					return _allowSpecialTags;
				}
			}
		}

		/// <summary>
		/// Gets or sets AnchorPathToStrip property of the RadEditor instance.
		/// </summary>
		[
			Category("Setup"),
			DefaultValue(""),
			Description("Gets or sets the part of the absolute anchor URLs which will be removed when StripAbsoluteAnchorPaths is set to true")
		]
		public string AnchorPathToStrip
		{
			set
			{
				htmlEditControl.AnchorPathToStrip = value;
			}
			get
			{
				return htmlEditControl.AnchorPathToStrip;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating how the editor should clear the HTML formatting when the user
		/// pastes data into the content area.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(EditorStripFormattingOptions.None),
			Description("Gets or sets the value indicating how the editor should clear the HTML formatting when the user pastes data into the content area.")
		]
		public EditorStripFormattingOptions CleanFormattingOnPaste
		{
			set
			{
				htmlEditControl.StripFormattingOnPaste = value;
			}
			get
			{
				return htmlEditControl.StripFormattingOnPaste;
			}
		}

		/// <summary>
		/// Gets property used to take the client object of RadEditor
		/// </summary>
		[Browsable(false)]
		public string ClientObjectID
		{

			get
			{
				// The editor's ClientID depends on the ID that CreateAuthoringChildControls gives
				// it, so this is meaningful only after that method has run.
				return htmlEditControl.ClientID;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets the collection containing the colors to put in the Foreground and Background color dropdowns")]
		public StringCollection Colors
		{
			// Returns the object the editor's Colors property returns; no copy is made here, so
			// additions go straight to the editor.
			get { return htmlEditControl.Colors; }
		}

		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(""),
			Description("Gets or sets a string containing the path to a valid XML configuration file.")
		]
		public string ConfigFile
		{
			set
			{
				htmlEditControl.ConfigFile = value;
			}
			get
			{
				return htmlEditControl.ConfigFile;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether RadEditor should convert the FONT tags to SPAN tags.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(false),
			Description("Gets or sets the value indicating whether RadEditor should convert the FONT tags to SPAN tags.")
		]
		public bool ConvertFontToSpan
		{
			set
			{
				htmlEditControl.ConvertFontToSpan = value;
			}
			get
			{
				return htmlEditControl.ConvertFontToSpan;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the client-side XHTML filter is enabled.
		/// </summary>
		[
			Category("Setup"),
			DefaultValue("false"),
			Description("Gets or sets the value indicating whether the client-side filter that converts the RadEditor content to XHTML is enabled.")
		]
		public bool ConvertToXhtml
		{
			set
			{
				htmlEditControl.ConvertToXhtml = value;
			}
			get
			{
				return htmlEditControl.ConvertToXhtml;
			}
		}

		/// <summary>
		/// Gets property used to set a string with comma-separated CSS classes.
		/// </summary>
		[
			Browsable(false),
			Description("Gets the collection containing the CSS classes to put in the Apply CSS Class dropdown."),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string[] CssClasses
		{
			set
			{
				_cssClasses = value;
				ViewState["CssClasses"] = _cssClasses;
			}
			get
			{
				// Same ViewState-first lookup as AllowSpecialTags. The value is a flat list read
				// in pairs by SetDropDowns, and the constructor's empty array leaves the editor's
				// own class list untouched.
				if (ViewState["CssClasses"] != null)
				{
					return (string[])ViewState["CssClasses"];
				}
				else
				{
					return _cssClasses;
				}
			}
		}


		/// <summary>
		/// Gets or sets the CSS files URLs.
		/// </summary>
		[
			TypeConverter(typeof(Telerik.RadEditorPlaceHolderConvert.ListConverter)),
			PersistenceMode(PersistenceMode.Attribute),
			Category("Appearance"),
			Bindable(true),
			Description("Gets or sets the list of external CSS files that should be made available in the editor's content area.")
		]
		public string[] CssFiles
		{
			set
			{
				htmlEditControl.CssFiles = value;
			}
			get
			{
				// The list converter on this property lets markup give the files as a single
				// attribute; the array itself is stored on the editor.
				return htmlEditControl.CssFiles;
			}
		}


		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ResourceGallery DefaultImageResourceGallery
		{
			get
			{
				// These gallery properties hold plain fields, not ViewState, so they must be
				// assigned again on every request; the constructor gives them the root gallery
				// when a CMS context exists.
				return _defaultImageResourceGallery;
			}
			set
			{
				_defaultImageResourceGallery = value;
			}
		}
		
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ResourceGallery DefaultMediaResourceGallery
		{
			get
			{
				return _defaultMediaResourceGallery;
			}
			set
			{
				_defaultMediaResourceGallery = value;
			}
		}
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ResourceGallery DefaultFlashResourceGallery
		{
			get
			{
				return _defaultFlashResourceGallery;
			}
			set
			{
				_defaultFlashResourceGallery = value;
			}
		}

		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ResourceGallery DefaultAttachmentResourceGallery
		{
			get
			{
				return _defaultDocumentResourceGallery;
			}
			set
			{
				_defaultDocumentResourceGallery = value;
			}
		}

		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ResourceGallery DefaultTemplateResourceGallery
		{
			get
			{
				return _defaultTemplateResourceGallery;
			}
			set
			{
				_defaultTemplateResourceGallery = value;
			}
		}

		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue("en-US"),
			Description("Gets or sets the dictionary language of the spell checker")
		]
		public string DictionaryLanguage
		{
			set
			{
				// Stored on the editor's spell-check component rather than on the editor itself.
				htmlEditControl.RadSpell.DictionaryLanguage = value;
			}
			get
			{
				return htmlEditControl.RadSpell.DictionaryLanguage;
			}
		}

		[
			TypeConverter(typeof(Telerik.RadEditorPlaceHolderConvert.ListConverter)),
			PersistenceMode(PersistenceMode.Attribute),
			Category("Documents"),
			Bindable(true),
			Description("Gets or sets the file extension filters that control which files are shown in the Document Manager dialog.")
		]
		public string[] DocumentsFilters
		{
			set
			{
				htmlEditControl.DocumentsFilters = value;
			}
			get
			{
				return htmlEditControl.DocumentsFilters;
			}
		}

		[
			Category("Setup"),
			DefaultValue("True"),
			Description("Gets or sets the value indicating whether RadEditor will save the state and positions of its toolbars and modules into a cookie.")
		]
		public bool EnableClientSerialize
		{
			set
			{
				// The constructor turns this off; markup can turn it back on.
				htmlEditControl.EnableClientSerialize = value;
			}
			get
			{
				return htmlEditControl.EnableClientSerialize;
			}
		}



		/// <summary>
		/// Gets or sets the value indicating whether tab is inserted in content area
		/// </summary>
		[
			Category("Setup"),
			DefaultValue("True"),
			Description("Gets or sets the value indicating whether the RadEditor will insert four empty spaces when the user presses the [Tab] key.")
		]
		public bool EnableTab
		{
			set
			{
				htmlEditControl.EnableTab = value;
			}
			get
			{
				return htmlEditControl.EnableTab;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether editor will focus on load  
		/// </summary>
		[
			Category("Setup"),
			DefaultValue("True"),
			Description("Gets or sets the value indicating whether RadEditor will receive focus when the page is loaded.")
		]
		public bool FocusOnLoad
		{
			set
			{
				htmlEditControl.FocusOnLoad = value;
			}
			get
			{
				return htmlEditControl.FocusOnLoad;
			}
		}

		/// <summary>
		/// Gets property used to set a list of fonts to be used in
		/// the font drop-down list. It is a comma separated list of values
		/// </summary>
		[
			Category("Toolbar"),
			Bindable(true),
			TypeConverter(typeof(Telerik.RadEditorPlaceHolderConvert.ListConverter)),
			PersistenceMode(PersistenceMode.Attribute),
			Description("Specifies the fonts that will appear in the editor's Fonts Dropdown.")
		]
		public string[] Fonts
		{
			set
			{
				_fonts = value;
				ViewState["Fonts"] = _fonts;
			}
			get
			{
				// A non-empty array replaces the editor's entire font list in SetDropDowns, one
				// name per entry; an empty array keeps the editor's own list.
				if (ViewState["Fonts"] != null)
				{
					return (string[])ViewState["Fonts"];
				}
				else
				{
					return _fonts;
				}
			}
		}

		[
			TypeConverter(typeof(UnitConverter)),
			Category("Appearance"),
			
			PersistenceMode(PersistenceMode.Attribute),
			NotifyParentProperty(true),
			Bindable(true),
			Browsable(true),
			DefaultValue(typeof(Unit), "400px"),
			Description("Gets or sets the height of the RadEditor box.")
		]
		public override System.Web.UI.WebControls.Unit Height
		{
			set
			{
				// Height and Width override the base control's size and are held only by the inner
				// editor, so reading them returns the editor's values.
				htmlEditControl.Height = value;
			}
			get
			{
				return htmlEditControl.Height;
			}
		}

		/// <summary>
		/// Gets or sets the content of RadEditor with HTML tags.
		/// </summary> 
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			PersistenceMode(PersistenceMode.InnerDefaultProperty),
			DefaultValue(""),
			Description("Gets or sets the text content of the RadEditor control inlcuding the HTML markup.")
		]
		public string Html
		{
			set
			{
				// Builds the child controls first. The value then goes to three places: the cache
				// the getter returns, the editor used in authoring, and the literal rendered in
				// presentation.
				EnsureChildControls();

				_html = value;
				//set_editor content
				htmlEditControl.Html = _html;
				//set_the client property too
				literal.Text = _html;
			}

			get
			{
				EnsureChildControls();
				// The editor is read only when nothing has been assigned yet. Xml placeholders,
				// and any placeholder when RenderAsXhtml is true (the default), take the editor's
				// Xhtml. An Html placeholder with RenderAsXhtml false takes the raw Html, and any
				// other case yields an empty string. After the first read or assignment, the
				// cached value is returned without consulting the editor again.
				if (_html == null)
				{
					_html = string.Empty;
					if (BoundPlaceholder is XmlPlaceholder || RenderAsXhtml)
					{
						_html = htmlEditControl.Xhtml;
					}
					else
					{
						if (BoundPlaceholder is HtmlPlaceholder)
							_html = htmlEditControl.Html;
						//else -> default string.Empty;
					}

				}

				return _html;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether to use inherit definition formatting.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(false),
			Description("Specifies whether the Placeholder should read the formatting properties from the Placeholder definition.")
		]
		public bool InheritDefinitionFormatting
		{
			set
			{
				_inheritDefinitionFormatting = value;
				ViewState["InheritDefinitionFormatting"] = _inheritDefinitionFormatting;
			}
			get
			{
				// Read in CreateAuthoringChildControls to decide whether SetEditorTools trims the
				// toolbars from the Html definition's settings.
				if (ViewState["InheritDefinitionFormatting"] != null)
				{
					return (bool)ViewState["InheritDefinitionFormatting"];
				}
				else
				{
					return _inheritDefinitionFormatting;
				}
			}
		}

		/// <summary>
		/// Gets property used to take the images path to strip
		/// </summary>
		[
			Category("Setup"),
			DefaultValue(""),
			Description("Gets or sets the part of the absolute IMG URLs which will be removed when StripAbsoluteImagesPaths is set to true.")
		]
		public string ImagesPathToStrip
		{
			set
			{
				htmlEditControl.ImagesPathToStrip = value;
			}
			get
			{
				return htmlEditControl.ImagesPathToStrip;
			}
		}

		[
			Category("Appearance"),
			Bindable(true),
			Browsable(true),
			DefaultValue("en-US"),
			Description("Gets or sets the localization language for the RadEditor user interface.")
		]
		public string Language
		{
			set
			{
				htmlEditControl.Language = value;
			}
			get
			{
				return htmlEditControl.Language;
			}
		}

		[
			Category("Toolbar"),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Description("Gets the collection containing the links to put in the Custom Links dropdown.")
		]
		public Telerik.WebControls.RadEditorUtils.Link Links
		{
			// Returns the editor's own Links object, with no copy, so changes made through it
			// apply directly to the editor.
			get { return htmlEditControl.Links; }
		}

		/// <summary>
		/// Gets or sets MaxDocumentSize property of the RadEditor instance.
		/// </summary>
		[
			Category("Documents"),
			Bindable(true),
			Browsable(true),
			DefaultValue(512000),
			Description("Gets or sets the maximum file size in bytes allowed for uploading with the Document Manager dialog.")
		]
		public int MaxDocumentSize
		{
			set
			{
				htmlEditControl.MaxDocumentSize = value;
			}
			get
			{
				return htmlEditControl.MaxDocumentSize;
			}
		}

		/// <summary>
		/// Gets or sets MaxFlashSize property of the RadEditor instance.
		/// </summary>
		[
			Category("Flash"),
			Bindable(true),
			Browsable(true),
			DefaultValue(102400),
			Description("Gets or sets the maximum file size in bytes allowed for uploading with the Flash Manager dialog.")
		]
		public int MaxFlashSize
		{
			set
			{
				htmlEditControl.MaxFlashSize = value;
			}
			get
			{
				return htmlEditControl.MaxFlashSize;
			}
		}

		/// <summary>
		/// Gets or sets MaxImageSize property of the RadEditor instance.
		/// </summary>
		[
			Category("Images"),
			Bindable(true),
			Browsable(true),
			DefaultValue(204800),
			Description("Gets or sets the maximum file size in bytes allowed for uploading with the Image Manager dialog.")
		]
		public int MaxImageSize
		{
			set
			{
				htmlEditControl.MaxImageSize = value;
			}
			get
			{
				return htmlEditControl.MaxImageSize;
			}
		}

		/// <summary>
		/// Gets or sets MaxMediaSize property of the RadEditor instance.
		/// </summary>
		[
			Category("Media"),
			Bindable(true),
			Browsable(true),
			DefaultValue(5242880),
			Description("Gets or sets the maximum file size in bytes allowed for uploading with the Media Manager dialog.")
		]
		public int MaxMediaSize
		{
			set
			{
				htmlEditControl.MaxMediaSize = value;
			}
			get
			{
				return htmlEditControl.MaxMediaSize;
			}
		}


		/// <summary>
		/// Gets or sets MaxTemplateSize property of the RadEditor instance.
		/// </summary>
		[
			Category("Templates"),
			Bindable(true),
			Browsable(true),
			DefaultValue(204800),
			Description("Gets or sets the maximum file size in bytes allowed for uploading with the Template Manager dialog.")
		]
		public int MaxTemplateSize
		{
			set
			{
				htmlEditControl.MaxTemplateSize = value;
			}
			get
			{
				return htmlEditControl.MaxTemplateSize;
			}
		}

		/// <summary>
		/// Gets property used to set a string with comma-separated CSS paragraph styles.
		/// </summary>
		[
			Category("Toolbar"),
			Bindable(true),
			TypeConverter(typeof(Telerik.RadEditorPlaceHolderConvert.ListConverter)),
			PersistenceMode(PersistenceMode.Attribute),
			Description("Specifies the paragraphs that will appear in the editor's Paragraphs Dropdown.")
		]
		public string[] Paragraphs
		{
			set
			{
				_paragraphs = value;
				ViewState["Paragraphs"] = _paragraphs;
			}
			get
			{
				if (ViewState["Paragraphs"] != null)
				{
					// Read by SetDropDowns as name/value pairs, for example { "Heading", "<h1>" };
					// an odd trailing entry is dropped.
					return (string[])ViewState["Paragraphs"];
				}
				else
				{
					return _paragraphs;
				}
			}
		}

		/// <summary>
		/// Gets or sets the relative path to the RadControls folder
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue("~/CMS/RadControls/"),
			Description("Specifies the relative path to the RadControls folder location.")
		]
		public string RadControlsDir
		{
			set
			{
				htmlEditControl.RadControlsDir = value;
			}
			get
			{
				// OnLoad builds the script include path from this value, so it must point at the
				// folder that actually holds Editor/Scripts.
				return htmlEditControl.RadControlsDir;
			}
		}

		/// <summary>
		/// Determines whether the placeholder content will be saved as xml or html
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Specifies whether RadEditor should render its HTML content as XHTML or HTML.")
		]
		public bool RenderAsXhtml
		{
			set
			{
				_renderAsXhtml = value;
				ViewState["RenderAsXhtml"] = _renderAsXhtml;
			}
			get
			{
				// With no ViewState entry this yields the constructor default of true, which makes
				// the Html getter return Xhtml even for Html placeholders.
				if (ViewState["RenderAsXhtml"] != null)
				{
					return (bool)ViewState["RenderAsXhtml"];
				}
				else
				{
					return _renderAsXhtml;
				}
			}
		}

		/// <summary>
		/// Gets or sets the skin.
		/// </summary>
		[
			Category("Appearance"),
			Bindable(true),
			Browsable(true),
			DefaultValue("Default"),
			TypeConverter(typeof(Telerik.RadEditorPlaceHolderConvert.SkinConverter)),
			Description("Gets or sets the name of the skin that is used by all editor components - toolbars, dialogs, etc.")
		]
		public string Skin
		{
			set
			{
				htmlEditControl.Skin = value;
			}
			get
			{
				return htmlEditControl.Skin;
			}
		}

		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether the [Html Mode] icon will be displayed.")
		]
		public bool ShowHtmlMode
		{
			set
			{
				htmlEditControl.ShowHtmlMode = value;
			}

			get
			{
				return htmlEditControl.ShowHtmlMode;
			}
		}

		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether the [Preview Mode] icon will be displayed")
		]
		public bool ShowPreviewMode
		{
			set
			{
				htmlEditControl.ShowPreviewMode = value;
			}
			get
			{
				return htmlEditControl.ShowPreviewMode;
			}
		}

		[
			Category("Images"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether RadEditor should make the absolute images paths relative.")
		]
		public bool StripAbsoluteImagesPaths
		{
			set
			{
				htmlEditControl.StripAbsoluteImagesPaths = value;
			}
			get
			{
				return htmlEditControl.StripAbsoluteImagesPaths;
			}
		}

		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets the value indicating whether RadEditor should make the absolute anchor paths relative.")
		]
		public bool StripAbsoluteAnchorPaths
		{
			set
			{
				htmlEditControl.StripAbsoluteAnchorPaths = value;
			}
			get
			{
				return htmlEditControl.StripAbsoluteAnchorPaths;
			}
		}

		/// <summary>
		/// Gets the text content of the RadEditor control.
		/// </summary> 
		[
			Browsable(false),
			Description("Gets the text content of the RadEditor control without the HTML markup.")
		]
		public string Text
		{
			get
			{
				EnsureChildControls();
				// Computed once from Html and then cached. The Html setter does not clear _text,
				// so a later change to Html is not reflected here.
				if (_text == null)
				{
					_text = this.Html;

					// Runs of spaces and newlines collapse to one space first, so the only
					// newlines left are the ones the later steps insert. Tabs and carriage returns
					// are not matched by this pattern.
					_text = Regex.Replace(_text, @"[ \n]+", " ", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					// Without Singleline, '.' does not match a newline; script and comment removal
					// can cross line breaks only because the step above has already turned them
					// into spaces.
					_text = Regex.Replace(_text, @"<script[^>]*>.*?</script>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline);
					_text = Regex.Replace(_text, @"<br[^>]*>", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					// Paragraph tags with attributes and bare <p> and </p> are matched by separate
					// patterns, and each becomes a blank line. For example, <p>Hi<br>there</p>
					// becomes "\n\nHi\nthere\n\n".
					_text = Regex.Replace(_text, @"<p [^>]*>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					_text = Regex.Replace(_text, @"</p [^>]*>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					_text = Regex.Replace(_text, @"<p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					_text = Regex.Replace(_text, @"</p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					// Only a bare <hr> is turned into a newline; other forms such as <hr /> are
					// removed later by the general tag pattern and leave no line break.
					_text = Regex.Replace(_text, @"<hr>", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					_text = Regex.Replace(_text, @"<!--.*?-->", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline);

					// Only closing h2, h3 and h4 tags end a line; other heading tags simply lose
					// their markup in the general strip.
					_text = Regex.Replace(_text, @"</h2>", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					_text = Regex.Replace(_text, @"</h3>", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					_text = Regex.Replace(_text, @"</h4>", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					//strip html tags        
					_text = Regex.Replace(_text, @"<[^>]*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline);

					//remove empty lines
					_text = Regex.Replace(_text, @"\n ", "\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);

					_text = Regex.Replace(_text, @"<p>", "\n\n", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}

				// Any entities in the HTML (for example &amp;) are left as they are; only tags,
				// scripts and comments are removed.
				return _text;
			}
		}

		/// <summary>
		/// Gets property used to take a path to the file that
		/// associates the custom tools and commands with the editor
		/// </summary>
		[
			Category("Toolbar"),
			Bindable(true),
			Browsable(true),
			DefaultValue("~/RadControls/Editor/ToolsFile.xml"),
			Description("Gets or sets a string containing the path to the XML toolbar configuration file.")
		]
		public string ToolsFile
		{
			set
			{
				htmlEditControl.ToolsFile = value;
			}
			get
			{
				// The constructor sets this to the path under ~/CMS/RadControls/, which differs
				// from the DefaultValue attribute shown above.
				return htmlEditControl.ToolsFile;
			}
		}

		/// <summary>
		/// Gets a collection of all of the toolbars in r.a.d.Editor.
		/// </summary>
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Telerik.WebControls.RadEditorUtils.ToolbarCollection Toolbars
		{
			get { return htmlEditControl.Toolbars; }
		}

		[
			Category("Toolbar"),
			Bindable(true),
			Browsable(true),
			DefaultValue(typeof(Unit), "130px"),
			TypeConverter(typeof(System.Web.UI.WebControls.UnitConverter)),
			Description("Specifies the height of the RadEditor toolbar.")
		]
		public System.Web.UI.WebControls.Unit ToolsHeight
		{
			set
			{
				htmlEditControl.ToolsHeight = value;
			}
			get
			{
				return htmlEditControl.ToolsHeight;
			}
		}

		[
			Category("Toolbar"),
			Bindable(true),
			Browsable(true),
			TypeConverter(typeof(System.Web.UI.WebControls.UnitConverter)),
			Description("Gets or sets the width of the RadEditor toolbar.")
		]
		public System.Web.UI.WebControls.Unit ToolsWidth
		{
			set
			{
				htmlEditControl.ToolsWidth = value;
			}
			get
			{
				return htmlEditControl.ToolsWidth;
			}
		}

		[
			Category("Appearance"),
			Browsable(true),
			DefaultValue(false),
			Description("Gets or sets the value indicating whether the RadEditor will use RadWindow windows or popup windows for its toolbars and dialogs.")
		]
		public bool UseClassicDialogs
		{
			set { htmlEditControl.UseClassicDialogs = value; }
			get { return htmlEditControl.UseClassicDialogs; }
		}

		[
		Category("Behavior"),
		Bindable(true),
		PersistenceMode(PersistenceMode.Attribute),
		DefaultValue(false),
		Description("Gets or sets a value specifying if the resource description in Image Manager and Document (Attachment) manager will be used as a default tooltip")
		]
		public bool UseDescriptionAsDefaultTooltip 
		{
			// Unset means false; the stored value is passed to the Document and Image dialogs in
			// SetLocalTabParameter.
			get {return ViewState["UseDescriptionAsDefaultTooltip"]!=null && (bool)ViewState["UseDescriptionAsDefaultTooltip"];}
			set {ViewState["UseDescriptionAsDefaultTooltip"]=value;}
		}

		/// <summary>
		/// Gets or sets value indicating whether use word dictionary is used.
		/// </summary>
		[
			Category("Behavior"),
			Bindable(true),
			Browsable(true),
			DefaultValue(false),
			Description("Specifies whether the spell check should use MS Word dictionary.")
		]
		public bool UseWordDictionary
		{
			set
			{
				_useWordDictionary = value;
			}
			get
			{
				// A plain field, not ViewState, so it must be set on every request; OnPreRender
				// reads it to choose the Word spell-check provider.
				return _useWordDictionary;
			}
		}

		/// <summary>
		/// Sepecifies the width of the RadEditor box.
		/// </summary>
		[
			Category("Appearance"),
			Bindable(true),
			Browsable(true),
			PersistenceMode(PersistenceMode.Attribute),
			NotifyParentProperty(true),
			TypeConverter(typeof(System.Web.UI.WebControls.UnitConverter)),
			DefaultValue(typeof(Unit), "630px"),
			Description("Sepecifies the width of the RadEditor box.")
		]
		public override System.Web.UI.WebControls.Unit Width
		{
			set
			{
				htmlEditControl.Width = value;
			}
			get
			{
				return htmlEditControl.Width;
			}
		}

		[
			Category("Setup"),
			DefaultValue("Default"),
			Description("Gets or sets the value indicating whether the RadEditor toolbar will be docked at the top of the page.")
		]
		public EditorToolbarMode ToolbarMode
		{
			set
			{
				htmlEditControl.ToolbarMode = value;
			}
			get
			{
				return htmlEditControl.ToolbarMode;
			}
		}

		/// <summary>
		/// Reference to the inner RadEditor instance in this webcontrol. For internal use only
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		Description("Gets a reference to the underlying r.a.d.editor instance. This property is for internal use only."),
		Bindable(false)]
		public RadEditor HtmlEditor
		{
			// Exposes the same RadEditor instance that all the pass-through properties use; it
			// exists from construction on.
			get { return htmlEditControl; }
		}

		public string OnClientLoad
		{
			// Each OnClient property hands a string straight to the editor's matching property;
			// nothing is validated here.
			set { htmlEditControl.OnClientLoad = value; }
			get { return htmlEditControl.OnClientLoad; }
		}

		public string OnClientCommandExecuting
		{
			set { htmlEditControl.OnClientCommandExecuting = value; }
			get { return htmlEditControl.OnClientCommandExecuting; }
		}

		public string OnClientCommandExecuted
		{
			set { htmlEditControl.OnClientCommandExecuted = value; }
			get { return htmlEditControl.OnClientCommandExecuted; }
		}

		public string OnClientModeChange
		{
			set { htmlEditControl.OnClientModeChange = value; }
			get { return htmlEditControl.OnClientModeChange; }
		}

		public string OnClientSubmit
		{
			set { htmlEditControl.OnClientSubmit = value; }
			get { return htmlEditControl.OnClientSubmit; }
		}

		public string OnClientCancel
		{
			set { htmlEditControl.OnClientCancel = value; }
			get { return htmlEditControl.OnClientCancel; }
		}

		#endregion

		#region Additional Properties

		/// <summary>
		/// Gets or sets the HTML placeholder content
		/// </summary> 
		protected virtual string PlaceholderDefinitionContent
		{
			get
			{
				// The branch is chosen by the runtime type of the bound placeholder, which must be
				// either an Html or an Xml placeholder.
				if (BoundPlaceholder is HtmlPlaceholder)
				{
					// Content saved with AllowSpecialTags has its angle brackets stored as ~LT~
					// and ~GT~; they are restored only while the flag is set, so tokens typed as
					// text without it stay text.
					string html = ((HtmlPlaceholder)BoundPlaceholder).Html;
					return (AllowSpecialTags ? UnEscape(html) : html);
				}
				else
				{
					if (BoundPlaceholder is XmlPlaceholder)
					{
						string xml = ((XmlPlaceholder)BoundPlaceholder).XmlAsString;
						// The stored XML is expected to carry the <html> wrapper that the setter
						// adds: 6 characters for <html> plus 7 for </html>, 13 in all. For
						// "<html>ab</html>" (15 characters) this returns Substring(6, 2), which is
						// "ab". A stored string shorter than 13 characters makes Substring throw.
						return xml.Substring(6, xml.Length - 13);
					}
					else
					{
						// Reached only when the bound placeholder is neither of the two types
						// named in the class attributes.
						throw new Microsoft.ContentManagement.WebControls.WebAuthorException(MESSAGE_INVALID_DEFINITION_TYPE);
					}
				}
			}
			// The setter mirrors the getter. Html content is escaped when AllowSpecialTags is set,
			// and Xml content is wrapped in one <html> root element. Loading and saving must use
			// the same AllowSpecialTags value, or stored ~LT~/~GT~ tokens will come back as
			// literal text.
			set
			{
				// Saves Html / Xml as appropriate
				if (BoundPlaceholder is HtmlPlaceholder)
				{
					((HtmlPlaceholder)BoundPlaceholder).Html = (AllowSpecialTags ? Escape(value) : value);
				}
				else
				{
					if (BoundPlaceholder is XmlPlaceholder)
					{
						((XmlPlaceholder)BoundPlaceholder).XmlAsString = string.Format("<html>{0}</html>", value);
					}
					else
					{
						throw new System.Exception(MESSAGE_INVALID_DEFINITION_TYPE);
					}
				}
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>  
		public RadEditorPlaceHolderControl() : base()
		{
			// Initialize to null so that we don't break the RadEditor placeholder control after an error is thrown and
			// we try to rerender it
			htmlEditControl = null;
			literal = null;
			_html = null;
			_text = null;

			// Empty arrays rather than null let SetDropDowns read Length directly; a length of
			// zero means keep the editor's built-in lists.
			_fonts = new string[0];
			_paragraphs = new string[0];
			_cssClasses = new string[0];
			// These defaults apply only until the matching ViewState-backed property is assigned.
			_renderAsXhtml = true;
			_allowSpecialTags = false;
			_inheritDefinitionFormatting = false;
			_useWordDictionary = false;
			_allowLocalTabs = true;
			
			
			_defaultImageResourceGallery = null;
			_defaultMediaResourceGallery = null ;
			_defaultDocumentResourceGallery = null; 
			_defaultFlashResourceGallery = null ; 
			_defaultTemplateResourceGallery = null;


			// literal needed to render the html placeholder in presentation
			literal = new LiteralControl();
			// A fixed ID for the presentation literal; it is added to the presentation container
			// in CreatePresentationChildControls.
			literal.ID = "LitPresentationControlControl";

			// The editor is created here rather than during child-control creation, so every
			// pass-through property has a target even when set from markup at parse time.
			htmlEditControl = new RadEditor();

			// set RADEditor toolbar file path
			htmlEditControl.ToolsFile = "~/CMS/RadControls/Editor/ToolsFile.xml";

			// set RadControls directory
			htmlEditControl.RadControlsDir = "~/CMS/RadControls/";
			// These paths sit under the same ~/CMS/RadControls/ folder as RadControlsDir, which
			// OnLoad also uses to locate the extra script.
			htmlEditControl.ConfigFile = "~/CMS/RadControls/Editor/ConfigFile.xml";
			htmlEditControl.Editable = true;
			// Content is not written to a file by the editor; it is saved into the placeholder
			// through SavePlaceholderContent.
			htmlEditControl.SaveInFile = false;
			htmlEditControl.AllowThumbGeneration = true;
			htmlEditControl.PassSessionData = false;
			// provide correct default resource gallery path
			try
			{
				
				// Each file dialog starts with the site's root resource gallery as its only path.
				htmlEditControl.DocumentsPaths = new string[]{CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.FlashPaths = new string[]{CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.ImagesPaths = new string[]{CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.MediaPaths = new string[]{CmsHttpContext.Current.RootResourceGallery.Path};
				htmlEditControl.TemplatePaths = new string[] { CmsHttpContext.Current.RootResourceGallery.Path };
				
				
				// Every default gallery starts as the root, and SetPrenavigatedResourceGallery
				// leaves dialogs alone for galleries still equal to the root.
				DefaultImageResourceGallery =CmsHttpContext.Current.RootResourceGallery;
				DefaultMediaResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultAttachmentResourceGallery = CmsHttpContext.Current.RootResourceGallery; 
				DefaultFlashResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				DefaultTemplateResourceGallery = CmsHttpContext.Current.RootResourceGallery;
				
		        
			}
			catch (System.Exception)
			{
				// no CMS context is available, e.g. when the control is created outside a running site
			}

			// The editor's own submit and cancel buttons are hidden, because saving goes through
			// the placeholder's save cycle instead.
			htmlEditControl.EnableClientSerialize = false;
			htmlEditControl.ShowSubmitCancelButtons = false;

			// set MCMS ContentProvider for the File Manager and the Image Manager    
			htmlEditControl.FileBrowserContentProviderTypeName = "Telerik.WebControls.Mcms.McmsContentProvider, " + Assembly.GetExecutingAssembly().FullName;
		}
		#endregion

		#region Overrides of BasePlaceholderControl

		protected override void CreateAuthoringChildControls(BaseModeContainer authoringContainer)
		{
			// Stores a fixed value in the per-request Items bag before the editor joins the
			// control tree, so anything that reads this key later in the request finds it.
			Context.Items["TelerikSiteDomain"] = "www.editor-docs.example";

			// this is really the only container type we are expecting
			_authoringContainer = authoringContainer;
			// Making the ID from the container's ClientID keeps editors unique when a page has
			// several placeholders; a container "ctl00_Body" gives "Editorctl00_Body".
			htmlEditControl.ID = "Editor" + authoringContainer.ClientID;



			// add this to build child controls ... 
			authoringContainer.Controls.Add(htmlEditControl);

			// Dropdown lists are applied after the editor is in the tree, using the current
			// ViewState-backed Fonts, Paragraphs and CssClasses.
			SetDropDowns();

			// SetEditorTools casts the definition to an Html definition, so it runs only for Html
			// placeholders and only when the definition's formatting is to be inherited.
			if ((InheritDefinitionFormatting == true) && (BoundPlaceholder is HtmlPlaceholder))
			{
				SetEditorTools();
			}
		}

		/// <summary>
		/// Removes toolbar tools that the bound Html definition does not permit: first a set chosen
		/// by its formatting level, then link, image and attachment tools according to its Allow
		/// flags. Tools are only ever removed here, never added back.
		/// </summary>
		private void SetEditorTools()
		{
			string[] htmlStylesTools = new string[]{ 
												 "Bold", "Italic", "Underline", "StrikeThrough", "Superscript", "Subscript", "InsertTable", "ToggleTableBorder", 
												 "BackColor", "ForeColor", "FlashManager", "ModuleManager", "MediaManager" , "TemplateManager", "FormatStripper", "InsertFormElement"};

			string[] noFormattingTools = new string[]{ 
														 "Bold", "Italic", "Underline", "StrikeThrough", "Superscript", "Subscript", "JustifyLeft", 
														 "JustifyCenter", "JustifyRight", "JustifyFull", "InsertOrderedList", "InsertUnorderedList", 
														 "Outdent", "Indent", "InsertCustomLink", "InsertHorizontalRule", "InsertTable", 
														 "ToggleTableBorder", "FormatBlock", "ApplyClass", "FontName", "FontSize", 
														 "BackColor", "ForeColor", "FlashManager", "ModuleManager",  "InsertFormElement","MediaManager" , "TemplateManager", "FormatStripper", "InsertParagraph"};

			string[] textMarkupTools = new string[]{ 
													 "JustifyLeft", "JustifyCenter", "JustifyRight", "JustifyFull", "InsertOrderedList", 
													 "InsertUnorderedList", "InsertFormElement", "InsertHorizontalRule", "InsertTable", "ToggleTableBorder", "FormatBlock", "ApplyClass", "FontName", 
													 "FontSize", "BackColor", "ForeColor", "FlashManager", "TemplateManager", "MediaManager", "FormatStripper", "InsertParagraph"};

			string[] fullFormattingTools = new string[]
													{"InsertTable","ToggleTableBorder", "BackColor", "ForeColor", "FlashManager","MediaManager" , "TemplateManager", "FormatStripper", "InsertFormElement" };

			//tools to be removed 

			HtmlPlaceholderDefinition def = ((HtmlPlaceholderDefinition)BoundPlaceholder.Definition);
			// Each formatting level removes a different set of tools. The lists are matched
			// against CommandName exactly.
			switch (def.Formatting)
			{

				case Microsoft.ContentManagement.Publishing.Extensions.Placeholders.HtmlPlaceholderDefinition.SourceFormatting.HtmlStyles:
					RemoveTools(htmlStylesTools);   
					break;
				case Microsoft.ContentManagement.Publishing.Extensions.Placeholders.HtmlPlaceholderDefinition.SourceFormatting.NoFormatting:
					// The NoFormatting level also hides HTML mode, so markup cannot be typed
					// directly.
					htmlEditControl.ShowHtmlMode = false;
					RemoveTools(noFormattingTools);
					break;
				case Microsoft.ContentManagement.Publishing.Extensions.Placeholders.HtmlPlaceholderDefinition.SourceFormatting.TextMarkup:
					RemoveTools(textMarkupTools);
					break;
				case Microsoft.ContentManagement.Publishing.Extensions.Placeholders.HtmlPlaceholderDefinition.SourceFormatting.FullFormatting:
					RemoveTools(fullFormattingTools);
					break;
			}

			//hyperlinks
			if (def.AllowHyperlinks == false)
			{
				// Removes every tool that creates or removes hyperlinks when the definition
				// forbids them.
				RemoveTool(htmlEditControl, "InsertCustomLink");

				RemoveTool(htmlEditControl, "LinkManager");

				RemoveTool(htmlEditControl, "Unlink");
			}

			//images
			if (def.AllowImages == false)
			{
				// Removes the image manager and the image-related positioning and image-map tools
				// when the definition forbids images.
				RemoveTool(htmlEditControl, "ImageManager");
				RemoveTool(htmlEditControl, "AbsolutePosition");
				RemoveTool(htmlEditControl, "ImageMapDialog");
			}
			if (def.AllowAttachments == false)
			{
				// Removes the document manager when the definition forbids attachments.
				RemoveTool(htmlEditControl, "DocumentManager");
			}
		}


		/// <summary>
		/// Copies the configured lists into the editor's dropdowns; any list left empty keeps the
		/// editor's own entries. Paragraphs and CssClasses are flat arrays read two at a time as
		/// (name, value). For example, { "Note", "note", "Warn" } adds only ("Note", "note"), and
		/// the unpaired "Warn" is ignored.
		/// </summary>
		private void SetDropDowns()
		{
			if (Fonts.Length > 0)
			{
				htmlEditControl.FontNames.Clear();

				for (int i = 0; i < Fonts.Length; i++)
				{
					htmlEditControl.FontNames.Add(Fonts[i]);
				}
			}

			if (Paragraphs.Length > 0)
			{
				htmlEditControl.Paragraphs.Clear();

				for (int i = 0; i < Paragraphs.Length; i += 2)
				{
					// Stops before an unpaired last element, because Paragraphs[i + 1] would be
					// out of range.
					if (i + 1 == Paragraphs.Length)
					{
						break;
					}
					htmlEditControl.Paragraphs.Add(Paragraphs[i], Paragraphs[i + 1]);
				}
			}

			if (CssClasses.Length > 0)
			{
				htmlEditControl.CssClasses.Clear();

				for (int i = 0; i < CssClasses.Length; i += 2)
				{
					if (i + 1 == CssClasses.Length)
					{
						// Leaving the method here has the same effect as ending the loop, because
						// this is the last block in the method.
						return;
					}
					htmlEditControl.CssClasses.Add(CssClasses[i], CssClasses[i + 1]);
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

		/// <summary>
		/// Matches CommandName exactly and removes every matching tool in every toolbar.
		/// </summary>
		private void RemoveTool(RadEditor editor, string toolName)
		{
			foreach (Telerik.WebControls.RadEditorUtils.Toolbar toolbar in editor.Toolbars)
			{
				// The loop walks backwards so RemoveAt does not shift the tools that still have to
				// be visited.
				for (int i = toolbar.Tools.Count - 1; i >= 0; i--)
				{

					Telerik.WebControls.RadEditorUtils.Tool tool = toolbar.Tools[i];
					if (tool.CommandName == toolName)
					{
						toolbar.Tools.RemoveAt(i);
					}
				}
			}

		}

		#region parameters
		// fills in relevant parameters about the prenavigated resource gallery and local tab visibility to dialog parameter collection
		private RadEditorUtils.InternalDialogParameters FillImageDialogCallerRelatedParameters(RadEditorUtils.InternalDialogParameters parameters)
		{
			// Adds the root channel's update-mode query string to the dialog parameters. The same
			// instance is returned, so the result can be assigned directly into
			// InternalParameters.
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
			// Galleries still equal to the root need no entry, because the dialogs already start
			// at the root path set in the constructor.
			if (defaultResourceGallery != CmsHttpContext.Current.RootResourceGallery)
			{
				
				// Indexing InternalParameters by dialog name returns that dialog's parameter set,
				// which is changed in place.
				RadEditorUtils.InternalDialogParameters p= htmlEditControl.InternalParameters[dialog];
				p["PrenavigatedDirectory"]=defaultResourceGallery.Path;
			}
		}
		
		private void SetLocalTabParameters()
		{
			SetLocalTabParameter("DocumentManager");
			SetLocalTabParameter("ImageManager");
		}

		private void SetLocalTabParameter(string dialog)
		{
			// The local-tab flag and the tooltip flag are passed only to the Document and Image
			// manager dialogs.
			RadEditorUtils.InternalDialogParameters p= htmlEditControl.InternalParameters[dialog];
			p["AllowLocalTab"] = AllowLocalTabs;
			p["UseDescriptionAsDefaultTooltip"] = UseDescriptionAsDefaultTooltip;
			
		}
		
		private void AddMcmsUpdateModeParameter(string dialogName)
		{
			// A new collection replaces whatever DialogParameters held for this dialog, so it then
			// carries only MCMSUpdateMode.
			RadEditorUtils.ParameterCollection mcmsUpdateModeParameter = new RadEditorUtils.ParameterCollection();
			mcmsUpdateModeParameter.Add(new RadEditorUtils.Parameter("MCMSUpdateMode", CmsHttpContext.Current.RootChannel.QueryStringModeUpdate));
			htmlEditControl.DialogParameters[dialogName]=mcmsUpdateModeParameter;

		}
		
		/// <summary>
		/// Called from OnPreRender after any toolbar trimming has run, so only tools still on the
		/// toolbars get the update-mode parameter; SetImageProperties always gets it.
		/// </summary>
		private void AddSpecialToolParameters()
		{
			SetPrenavigatedParameters();
			SetLocalTabParameters();
			AddMcmsUpdateModeParameter("SetImageProperties");
			foreach (RadEditorUtils.Toolbar toolbar in htmlEditControl.Toolbars)
			{

				foreach (RadEditorUtils.Tool tool in toolbar.Tools)
				{
					// Only the five file-manager commands match; if a tool appears on more than
					// one toolbar, its entry is simply rebuilt.
					switch (tool.CommandName)
					{
						case "ImageManager":
						case "DocumentManager":
						case "MediaManager":
						case "TemplateManager":
						case "FlashManager":
							AddMcmsUpdateModeParameter(tool.CommandName);
							break;
					}
				}
			}
		}
		#endregion
		#endregion

		// Html placeholder encoding helpers
		private string UnEscape(string input)
		{
			// Reverses Escape. Any ~LT~ or ~GT~ typed as text and saved with the flag on also
			// comes back as an angle bracket.
			return input.Replace("~LT~", "<").Replace("~GT~", ">");
		}

		private string Escape(string input)
		{
			// Replaces every angle bracket with a text token, so the stored HTML contains no tags
			// for the CMS to filter.
			return input.Replace("<", "~LT~").Replace(">", "~GT~");
		}

		/// <summary>
		/// Event Handler for the Authoring Mode Save Button.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			//This is handled by the page.
		}

		/// <summary>
		/// When allowing presentation mode authoring, we need to set the presentation mode child controls. 
		/// </summary>
		/// <param name="presentationContainer"></param>
		protected override void CreatePresentationChildControls(BaseModeContainer presentationContainer)
		{
			// don't need event bubbling to RadEditor structure
			// add literal
			presentationContainer.Controls.Add(literal);
		}

		protected override void SavePlaceholderContent(PlaceholderControlSaveEventArgs e)
		{
			EnsureChildControls();
			// The current Html value (cached or read from the editor) goes through
			// PlaceholderDefinitionContent, which escapes it or wraps it according to the
			// placeholder type.
			PlaceholderDefinitionContent = Html;
		}

		protected override void LoadPlaceholderContentForAuthoring(PlaceholderControlEventArgs e)
		{
			// Setting Html fills both the editor and the literal, so authoring and presentation
			// share this single path.
			Html = PlaceholderDefinitionContent;
		}

		protected override void LoadPlaceholderContentForPresentation(PlaceholderControlEventArgs e)
		{
			Html = PlaceholderDefinitionContent;
		}

		/// <summary>
		/// Seeds new content with the definition's Description, unless the base handling or an
		/// event subscriber cancels it.
		/// </summary>
		protected override void OnPopulatingDefaultContent(PlaceholderControlCancelEventArgs e)
		{
			base.OnPopulatingDefaultContent(e);

			if (e.Cancel == false)
			{
				Html = BoundPlaceholder.Definition.Description;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Runs only when the editor was really added this request, as recorded by
			// _authoringContainer.
			if (AuthoringChildControlsAreAvailable == true && _authoringContainer != null)
			{				
				// The table, image-map and cell dialogs each get a new parameter set holding the
				// update-mode value.
				htmlEditControl.InternalParameters["TableWizard"] =
					FillImageDialogCallerRelatedParameters(new RadEditorUtils.InternalDialogParameters());
				htmlEditControl.InternalParameters["ImageMapDialog"] = FillImageDialogCallerRelatedParameters(new RadEditorUtils.InternalDialogParameters());
				htmlEditControl.InternalParameters["SetTableProperties"] =FillImageDialogCallerRelatedParameters(new RadEditorUtils.InternalDialogParameters());
				htmlEditControl.InternalParameters["SetCellProperties"]=FillImageDialogCallerRelatedParameters(new RadEditorUtils.InternalDialogParameters());
				htmlEditControl.InternalParameters["InsertTable"]=FillImageDialogCallerRelatedParameters(new RadEditorUtils.InternalDialogParameters());
				// SetImageProperties keeps its existing parameter set, and the value is added to
				// it in place.
				FillImageDialogCallerRelatedParameters(htmlEditControl.InternalParameters["SetImageProperties"]);

			if(htmlEditControl.RadSpell!=null)
			{

				RadSpell spell = htmlEditControl.RadSpell;

				// The Word provider is used only when UseWordDictionary is set; otherwise the
				// spell checker keeps its default provider.
				if(_useWordDictionary)
					spell.SpellCheckProvider = SpellCheckProvider.MicrosoftWordProvider; 

				
				spell.DialogParametersMode = Telerik.WebControls.Spell.DialogParametersMode.CallerPassedNothing;
			}

				// The file-dialog parameters are filled here, after CreateAuthoringChildControls
				// has finished trimming the toolbars.
				AddSpecialToolParameters();
			}

			base.OnPreRender(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The extra editor script is registered only when the editor is actually being shown
			// for authoring.
			if (AuthoringChildControlsAreAvailable == true)
			{
				string applicationPath = this.Context.Request.ApplicationPath;
				// Makes sure the application path ends with '/', so the root path "/" and a
				// virtual directory such as "/site" both join correctly.
				if (!applicationPath.EndsWith("/"))
				{
					applicationPath += "/";
				}
				string radControlsDir = this.RadControlsDir;
				// Strips "~/" so the folder becomes relative to the application path. For example,
				// "/site/" plus "CMS/RadControls/" gives "/site/CMS/RadControls/".
				if (radControlsDir.StartsWith("~/"))
				{
					radControlsDir = radControlsDir.Substring(2);
				}
				radControlsDir = applicationPath + radControlsDir;

				// Scripts live in a subfolder named after the editor's version string, for example
				// /site/CMS/RadControls/Editor/Scripts/<version>/.
				string editorScriptsPath =
					string.Format("{0}Editor/Scripts/{1}/", radControlsDir,
						Telerik.RadEditorUtils.RadControl.Version.MajorMinorBuildAsUrl);
				string scriptIncludeTemplate = "<script type=\"text/javascript\" src=\"{0}{1}\"></script>";
				if (!this.IsEditorScriptBlockRegistered("RadEditorMCMSScriptOverride"))
				{
					// Registered as a startup script, so the include is emitted near the end of
					// the form, after the editor's own scripts. The page keeps only one block per
					// key, so several placeholders add it once.
					RegisterEditorStartupScript("RadEditorMCMSScriptOverride3", // needed to override the EditorScriptName
						string.Format(scriptIncludeTemplate, editorScriptsPath, "radEditorMCMS.js"));
				}

			}

			base.OnLoad(e);
		}



		/// <summary>
		/// 
		/// </summary>
		/// <param name="blockName"></param>
		/// <param name="blockValue"></param>
		private void RegisterEditorScriptBlock(string blockName, string blockValue)
		{
			// A thin wrapper over the page's client script block registration, keyed by blockName.
			Page.RegisterClientScriptBlock(blockName, blockValue);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="blockName"></param>
		/// <param name="blockValue"></param>
		private void RegisterEditorStartupScript(string blockName, string blockValue)
		{
			// A thin wrapper over the page's startup script registration; a repeated key is not
			// registered twice.
			Page.RegisterStartupScript(blockName, blockValue);
		}

		private bool IsEditorScriptBlockRegistered(string blockName)
		{
			// Treats a name as taken if it is registered under either kind of script block.
			return (Page.IsClientScriptBlockRegistered(blockName) || Page.IsStartupScriptRegistered(blockName));
		}

		#endregion
	}
}
