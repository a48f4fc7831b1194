/*
 * Offers a closed list of nine skin names as standard values for a designer dropdown. Because
 * GetStandardValuesExclusive returns true, the property is limited to these names, and "Custom" is
 * simply one more entry in that list.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Web;
using System.Web.UI;

namespace Telerik.RadEditorPlaceHolderConvert
{
	public class SkinConverter: TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true; 
		}

		public override StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context) 
		{
			string[] values = {
								  "Custom",
								  "Default",
								  "Inox",
								  "Mac",
								  "Monochrome",
								  "Office2000",
								  "Outlook",
								  "Telerik",
								  "WebBlue"};
			return new StandardValuesCollection(values);
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
