/*
 * Checks the type converters that the placeholder control's properties declare, fetched through
 * TypeDescriptor as a designer gets them, and the clean-formatting converter built directly.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Telerik.RadEditorPlaceHolderConvert;
using Telerik.WebControls;
using Xunit;

namespace RadEditorMcms.Tests
{
	/// <summary>The design-time converters, as a designer reaches them.</summary>
	public class ConverterTests
	{
		private static PropertyDescriptor Property(string name)
		{
			// The descriptor's Converter is the one named by the property's TypeConverter
			// attribute, which the type assertions then check.
			return TypeDescriptor.GetProperties(typeof(RadEditorPlaceHolderControl))[name];
		}

		[Fact]
		public void ListConverterTurnsCommaTextIntoItemsAndBack()
		{
			TypeConverter converter = Property("Fonts").Converter;
			Assert.IsType<ListConverter>(converter);
			Assert.True(converter.CanConvertFrom(typeof(string)));
			// Splitting keeps surrounding spaces: "a, b" gives "a" and " b". Joining with a bare
			// comma turns those two back into "a, b".
			Assert.Equal(new[] { "a", " b" }, (string[])converter.ConvertFrom("a, b"));
			Assert.Equal("a, b", converter.ConvertTo(new[] { "a", " b" }, typeof(string)));
			// For InstanceDescriptor the converter returns a description of code that rebuilds the
			// value. Invoking it yields the comma text "x,y", not an array.
			InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(null, null, new[] { "x", "y" }, typeof(InstanceDescriptor));
			Assert.Equal("x,y", descriptor.Invoke());
		}

		[Fact]
		public void SkinAndCleanFormattingConvertersOfferExclusiveLists()
		{
			TypeConverter skin = Property("Skin").Converter;
			Assert.IsType<SkinConverter>(skin);
			// Standard values that are both supported and exclusive make a property grid offer
			// only these names.
			Assert.True(skin.GetStandardValuesSupported() && skin.GetStandardValuesExclusive());
			Assert.Equal(new[] { "Custom", "Default", "Inox", "Mac", "Monochrome", "Office2000", "Outlook", "Telerik", "WebBlue" }, skin.GetStandardValues());
			CleanFormattingConverter cleanFormatting = new CleanFormattingConverter();
			Assert.True(cleanFormatting.GetStandardValuesSupported() && cleanFormatting.GetStandardValuesExclusive());
			Assert.Equal(new[] { "Off", "Microsoft Word Formatting", "Cascading Style Sheets", "Font Tags", "Span Tags", "All HTML Tags" }, cleanFormatting.GetStandardValues());
		}
	}
}
