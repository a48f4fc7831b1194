/*
 * Supplies a fixed list of six clean-formatting choices as standard values for a designer
 * dropdown. Because GetStandardValuesExclusive returns true, only these exact strings can be
 * picked and free text is not accepted.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Web;
using System.Web.UI;

namespace Telerik.RadEditorPlaceHolderConvert
{
	public class CleanFormattingConverter: TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true; 
		}

		public override StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context) 
		{
			string[] values = {
								  "Off",
								  "Microsoft Word Formatting",
								  "Cascading Style Sheets",
								  "Font Tags",
								  "Span Tags",
								  "All HTML Tags"};
			return new StandardValuesCollection(values);
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
