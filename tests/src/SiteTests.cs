/*
 * Runs requests against one shared example site, which xUnit creates once for the site collection
 * and disposes after its last test. Tests write posting files straight into the site's repository,
 * then fetch Template.aspx with a posting name, either in published mode or with the update flag
 * for authoring. They cut each placeholder's markup out of the page to check the rendered content,
 * the toolbar tools and the dialog links.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>The jobs through the example site: the template page and the editor's file
	/// dialogs.</summary>
	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}

	[Collection("site")]
	public class SiteTests
	{
		/// <summary>
		/// Appended to a page URL to request the authoring view with the editor.
		/// </summary>
		private const string Update = "&NRMODE=Update";
		private readonly Site _site;

		public SiteTests(Site site)
		{
			_site = site;
		}

		/// <summary>The part of the page that the named placeholder control renders.</summary>
		internal static string Control(string page, string id)
		{
			// The control's markup runs from the opening div with that id to the next closing div.
			int start = page.IndexOf("<div id=\"" + id + "\">");
			return page.Substring(start, page.IndexOf("</div>", start) - start);
		}

		private static string[] Tools(string editor)
		{
			// Collects the item texts of every toolbar list into one flat array, in page order.
			return Regex.Matches(editor, "<ul class=\"toolbar\">(.*?)</ul>").Cast<Match>()
				.SelectMany(toolbar => Regex.Matches(toolbar.Groups[1].Value, "<li>(.*?)</li>").Cast<Match>().Select(tool => tool.Groups[1].Value)).ToArray();
		}

		internal static string DialogUrl(string editor, string dialog)
		{
			// Takes the first link whose URL names the dialog and decodes its HTML entities, so
			// that query parameters read with plain ampersands.
			return WebUtility.HtmlDecode(Regex.Match(editor, "href=\"([^\"]*dialog=" + dialog + "[^\"]*)\"").Groups[1].Value);
		}

		private void WritePosting(string name, string bodyAttributes)
		{
			// Writes a posting with an Html Body that carries the given attributes, and an Xml
			// Summary whose content is an empty html element escaped as text.
			File.WriteAllText(Path.Combine(_site.Repository, "Postings", name + ".xml"),
				"<posting><placeholder name=\"Body\" type=\"Html\" description=\"Body text\" " + bodyAttributes + " />" +
				"<placeholder name=\"Summary\" type=\"Xml\"><content>&lt;html&gt;&lt;/html&gt;</content></placeholder></posting>");
		}

		[Fact]
		public void PublishedPageShowsTheStoredContent()
		{
			string page = _site.Get("Template.aspx");
			// The published Body shows its stored markup as is, scripts included, and the Summary
			// shows without its html wrapper; no textarea appears.
			Assert.Contains("<p>Welcome to the <b>example</b> site.</p><script>var greeting = 1;</script>", Control(page, "Body"));
			Assert.Contains("<p>Short summary</p>", Control(page, "Summary"));
			Assert.DoesNotContain("<html><p>", page);
			Assert.DoesNotContain("<textarea", page);
			File.WriteAllText(Path.Combine(_site.Repository, "Postings", "tokens.xml"), "<posting><placeholder name=\"Body\" type=\"Html\" />" +
				"<placeholder name=\"Summary\" type=\"Html\"><content>Type ~LT~b~GT~ for bold</content></placeholder></posting>");
			// Token text in an Html placeholder's stored content appears unchanged in the
			// published page.
			Assert.Contains("Type ~LT~b~GT~ for bold", Control(_site.Get("Template.aspx?posting=tokens"), "Summary"));
		}

		[Fact]
		public void AuthoringPageShowsTheEditorAsTheTemplateAndDefinitionSetIt()
		{
			string page = _site.Get("Template.aspx?posting=home" + Update);
			string body = Control(page, "Body");
			// In authoring mode the content sits HTML-encoded in a textarea, followed by the
			// fonts, paragraph formats and CSS classes set for the editor.
			Assert.Contains("&lt;p&gt;Welcome to the &lt;b&gt;example&lt;/b&gt; site.&lt;/p&gt;&lt;script&gt;var greeting = 1;&lt;/script&gt;</textarea>", body);
			Assert.Contains("<ul class=\"fonts\"><li>Georgia</li><li>Tahoma</li></ul>", body);
			Assert.Contains("<ul class=\"paragraphs\"><li>Title = &lt;h2&gt;</li><li>Text = &lt;p&gt;</li></ul>", body);
			Assert.Contains("<ul class=\"cssClasses\"><li>Note = note</li><li>Warning = warning</li></ul>", body);
			Assert.Contains("<link rel=\"stylesheet\" href=\"/site.css\" />", body);
			Assert.Contains("Bold", Tools(body));
			Assert.DoesNotContain("JustifyLeft", Tools(body));
			// Body lacks DocumentManager while Summary keeps it, so each placeholder gets its own
			// tool set.
			Assert.DoesNotContain("DocumentManager", Tools(body));
			Assert.Contains("DocumentManager", Tools(Control(page, "Summary")));
			string images = DialogUrl(body, "ImageManager");
			Assert.Contains("PrenavigatedDirectory=%2fResources%2fImages", images);
			// The image dialog link carries the start gallery and the editor flags, with the
			// update mode URL-encoded.
			Assert.Contains("AllowLocalTab=True&UseDescriptionAsDefaultTooltip=True&MCMSUpdateMode=NRMODE%3dUpdate", images);
			Assert.Contains("<script type=\"text/javascript\" src=\"/CMS/RadControls/Editor/Scripts/1_0_0/radEditorMCMS.js\"></script>", page);
		}

		[Theory]
		[InlineData("HtmlStyles", "JustifyLeft LinkManager", "Bold FlashManager InsertTable")]
		[InlineData("NoFormatting", "LinkManager ImageManager", "Bold JustifyLeft InsertCustomLink FontName")]
		[InlineData("TextMarkup", "Bold Indent", "JustifyLeft FlashManager FormatBlock")]
		[InlineData("FullFormatting", "Bold JustifyLeft", "InsertTable FlashManager MediaManager FormatStripper")]
		public void DefinitionFormattingRemovesItsTools(string formatting, string kept, string removed)
		{
			// Each formatting level gets its own posting, so the theory rows do not share one
			// file.
			WritePosting("level-" + formatting, "formatting=\"" + formatting + "\"");
			string[] tools = Tools(Control(_site.Get("Template.aspx?posting=level-" + formatting + Update), "Body"));
			Assert.All(kept.Split(' '), tool => Assert.Contains(tool, tools));
			Assert.All(removed.Split(' '), tool => Assert.DoesNotContain(tool, tools));
		}

		[Fact]
		public void DisallowedLinksImagesAndAttachmentsRemoveTheirTools()
		{
			WritePosting("nothing-allowed", "allowHyperlinks=\"false\" allowImages=\"false\" allowAttachments=\"false\"");
			string[] tools = Tools(Control(_site.Get("Template.aspx?posting=nothing-allowed" + Update), "Body"));
			// Turning off links, images and attachments drops every one of their tools but leaves
			// Bold.
			Assert.Empty(tools.Intersect(new[] { "InsertCustomLink", "LinkManager", "Unlink", "ImageManager", "AbsolutePosition", "ImageMapDialog", "DocumentManager" }));
			Assert.Contains("Bold", tools);
		}

		[Fact]
		public void SavedContentIsStoredAndPublished()
		{
			WritePosting("edit", "");
			// The Html Body is stored with its angle brackets as ~LT~ and ~GT~ tokens and its br
			// closed, and the Xml Summary is stored wrapped in an html element.
			_site.PostBack("Template.aspx?posting=edit" + Update,
				("Body$ctl00$EditorBody_ctl00", "<p>Saved <b>text<br>more</b></p><script>x()</script>"),
				("Summary$ctl00$EditorSummary_ctl00", "<p>Sum<br></p>"),
				("Console$Save", "Save"));
			XElement[] placeholders = XDocument.Load(Path.Combine(_site.Repository, "Postings", "edit.xml")).Root.Elements().ToArray();
			Assert.Equal("~LT~p~GT~Saved ~LT~b~GT~text~LT~br /~GT~more~LT~/b~GT~~LT~/p~GT~~LT~script~GT~x()~LT~/script~GT~", (string)placeholders[0].Element("content"));
			Assert.Equal("<html><p>Sum<br /></p></html>", (string)placeholders[1].Element("content"));
			string page = _site.Get("Template.aspx?posting=edit");
			// The published page turns the tokens back into markup.
			Assert.Contains("<p>Saved <b>text<br />more</b></p><script>x()</script>", Control(page, "Body"));
			Assert.Contains("<p>Sum<br /></p>", Control(page, "Summary"));
		}

		[Fact]
		public void NeverSavedPlaceholderOpensWithItsDescription()
		{
			// The editor for the example's news posting opens with this text in the Body textarea.
			Assert.Contains(">Type the news here.</textarea>", Control(_site.Get("Template.aspx?posting=news" + Update), "Body"));
		}
	}
}
