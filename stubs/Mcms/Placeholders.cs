// Stand-in for the MCMS postings and placeholders (Microsoft.ContentManagement.Publishing and
// .Publishing.Extensions.Placeholders). A posting is the file Postings/<name>.xml of the repository:
// <posting><placeholder name="" type="Html|Xml" description="" formatting="" allowHyperlinks=""
// allowImages="" allowAttachments="" mustUseResourceGallery=""><content>...</content></placeholder>
// </posting>; a placeholder without <content> was never saved.
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.ContentManagement.Publishing.Extensions.Placeholders;

namespace Microsoft.ContentManagement.Publishing
{
	internal class Posting
	{
		private readonly CmsHttpContext _context;
		private readonly string _file;
		private readonly XDocument _document;

		internal Posting(CmsHttpContext context, string file)
		{
			_context = context;
			_file = file;
			_document = XDocument.Load(file);
		}

		/// <summary>The placeholder with the name, or null.</summary>
		internal Placeholder this[string name]
		{
			get
			{
				XElement element = _document.Root.Elements("placeholder").FirstOrDefault(e => (string)e.Attribute("name") == name);
				if (element == null)
					return null;
				if ((string)element.Attribute("type") == "Xml")
					return new XmlPlaceholder(this, element, new XmlPlaceholderDefinition(element));
				return new HtmlPlaceholder(this, element, new HtmlPlaceholderDefinition(element));
			}
		}

		/// <summary>
		/// Placeholder content lives in the posting's XML file, and the file is rewritten whole by
		/// the pended save. MCMS keeps content in its repository database instead.
		/// </summary>
		internal void SetContent(XElement element, string content)
		{
			_context.EnsureWritable();
			element.SetElementValue("content", content);
			_context.Pend(() => _document.Save(_file));
		}
	}

	public abstract class Placeholder
	{
		private readonly Posting _posting;
		private readonly XElement _element;

		internal Placeholder(Posting posting, XElement element, PlaceholderDefinition definition)
		{
			_posting = posting;
			_element = element;
			Definition = definition;
		}

		public PlaceholderDefinition Definition { get; }

		internal bool WasSaved
		{
			get { return _element.Element("content") != null; }
		}

		internal string Content
		{
			get { return (string)_element.Element("content") ?? string.Empty; }
			set { _posting.SetContent(_element, value); }
		}
	}

	public abstract class PlaceholderDefinition
	{
		internal readonly XElement Element;

		internal PlaceholderDefinition(XElement element)
		{
			Element = element;
		}

		public string Description
		{
			get { return (string)Element.Attribute("description") ?? string.Empty; }
		}
	}
}

namespace Microsoft.ContentManagement.Publishing.Extensions.Placeholders
{
	public class HtmlPlaceholder : Placeholder
	{
		internal HtmlPlaceholder(Posting posting, XElement element, PlaceholderDefinition definition)
			: base(posting, element, definition)
		{
		}

		public string Html
		{
			get { return Content; }
			set { Content = value; }
		}
	}

	public class XmlPlaceholder : Placeholder
	{
		internal XmlPlaceholder(Posting posting, XElement element, PlaceholderDefinition definition)
			: base(posting, element, definition)
		{
		}

		/// <summary>The setter refuses XML that is not well-formed.</summary>
		public string XmlAsString
		{
			get { return Content; }
			set
			{
				new XmlDocument().LoadXml(value);
				Content = value;
			}
		}
	}

	public class HtmlPlaceholderDefinition : PlaceholderDefinition
	{
		/// <summary>The 002 names are aliases of the 001 names, in the same order.</summary>
		public enum SourceFormatting
		{
			HtmlStyles,
			NoFormatting,
			TextMarkup,
			FullFormatting,
			PresentationAndAuthoringFormatting = HtmlStyles,
			AuthoringFormatting = TextMarkup,
			NoAuthoringFormatting = FullFormatting
		}

		internal HtmlPlaceholderDefinition(XElement element) : base(element)
		{
		}

		public SourceFormatting Formatting
		{
			get { return (SourceFormatting)Enum.Parse(typeof(SourceFormatting), (string)Element.Attribute("formatting") ?? "FullFormatting"); }
		}

		public bool AllowHyperlinks
		{
			get { return Allows("allowHyperlinks"); }
		}

		public bool AllowImages
		{
			get { return Allows("allowImages"); }
		}

		public bool AllowAttachments
		{
			get { return Allows("allowAttachments"); }
		}

		public bool MustUseResourceGallery
		{
			get { return (bool?)Element.Attribute("mustUseResourceGallery") ?? false; }
		}

		private bool Allows(string attribute)
		{
			return (bool?)Element.Attribute(attribute) ?? true;
		}
	}

	public class XmlPlaceholderDefinition : PlaceholderDefinition
	{
		internal XmlPlaceholderDefinition(XElement element) : base(element)
		{
		}
	}
}
