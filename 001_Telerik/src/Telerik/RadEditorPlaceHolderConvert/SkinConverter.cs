using System;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace Telerik.RadEditorPlaceHolderConvert
{
	/// <summary>
	/// This class is used to convert an array into a string one twards upon
	/// conversion to and from code.
	/// </summary>
	public class ListConverter : CollectionConverter
	{
		/// <summary>
		/// Verfies if the object to convert is a String.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType)
		{
			if(sourceType == typeof(String))
				return true;
			else
				return base.CanConvertFrom(context,sourceType);
		}
		/// <summary>
		/// Converts a comma separated String to an array.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object sourceObj)
		{
			if(sourceObj is String)	
			{
				// Items are not trimmed: "a, b" gives "a" and " b".
				return sourceObj.ToString().Split(',');
			}
			else
				return base.ConvertFrom(context,culture,sourceObj);
		}
		/// <summary>
		/// Verifies if the destination is a String array.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context,Type destinationType)
		{
			if(destinationType == (typeof(String[])))
				return true;
			else
				return base.CanConvertTo(context,destinationType);
		}
		/// <summary>
		/// Converts to string
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context,System.Globalization.CultureInfo culture,object destinationObj,Type destinationType)
		{
			if(destinationObj is String[])
			{
				// Joined with a bare comma, the inverse of ConvertFrom: {"a","b"} becomes "a,b".
				string valueString = string.Join(",",((string[])destinationObj));

				if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					// Design-time code is written as a new String built from the joined text.
					ConstructorInfo ci = typeof(String).GetConstructor(new Type[] { typeof(char[]) });
					if(ci != null)
						return new InstanceDescriptor(ci,new object[] {valueString.ToCharArray()});
				}
				else if(destinationType == typeof(String))
				{
					return valueString;
				}
				else if(destinationType == typeof(String[]))
				{
					return destinationObj;
				}
			}
			// Other source or destination types go to the collection converter.
			return base.ConvertTo(context,culture,destinationObj,destinationType);
		}
	}
	/// <summary>
	/// This class is a type converter for skins.
	/// </summary>
	public class SkinConverter:TypeConverter
	{
		/// <summary>
		/// Method returns list of skins
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// These names are the only skins the property grid offers.
			string[] allSkins = {"Custom","Default","Inox","Mac","Monochrome","Office2000","Outlook","Telerik","WebBlue"};
			return new TypeConverter.StandardValuesCollection(allSkins);
		}
		/// <summary>
		/// Returns true
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Returns true
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so designers can pick only from the list and cannot type another skin.
			return true;
		}	
	}
	/// <summary>
	/// This class is a type converter for clean formatting.
	/// </summary>
	public class CleanFormattingConverter : TypeConverter
	{
		/// <summary>
		/// Returns the clean formatting values. 
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Display texts of the paste-cleaning modes, offered in this order.
			string[] allValues = {"Off", "Microsoft Word Formatting","Cascading Style Sheets","Font Tags","Span Tags", "All HTML Tags"};
			return new TypeConverter.StandardValuesCollection(allValues);
		}
		/// <summary>
		/// Returns true
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Returns true
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so only one of the listed modes can be chosen.
			return true;
		}
	}
}
