/*
 * Checks the plain text that a placeholder control derives from its markup.
 */
using Telerik.WebControls;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>The plain text of the content.</summary>
	public class TextTests
	{
		private static string TextOf(string html)
		{
			return new RadEditorPlaceHolderControl { Html = html }.Text;
		}

		[Fact]
		public void MarkupIsStrippedAndBreaksBecomeNewlines()
		{
			// Tags drop out, breaks and block ends become newlines, and spaces collapse, so "First
			// line<br/>\n second" reads "First line\nsecond".
			Assert.Equal("Title\nFirst line\nsecond\n\nPara\n\nEnd",
				TextOf("<h2>Title</h2>First  line<br/>\n second<p class=\"x\">Para</p>End"));
		}

		[Fact]
		public void ScriptsAndCommentsLeaveNoText()
		{
			Assert.Equal("a b c", TextOf("a <script type=\"text/javascript\">var x = 1;</script>b <!-- note <b>x</b> -->c"));
		}
	}
}
