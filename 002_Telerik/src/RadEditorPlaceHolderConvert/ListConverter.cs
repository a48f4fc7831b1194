/*
 * Converts between a comma-separated string and a string array, so a list property can be typed as
 * text in a designer and written back out. ConvertFrom splits incoming text. ConvertTo joins an
 * array for string output, returns the same array for string[], and builds an InstanceDescriptor
 * for code serialization. Anything else falls through to CollectionConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace Telerik.RadEditorPlaceHolderConvert
{
	public class ListConverter: CollectionConverter
	{
		public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object sourceObj)
		{    
			if(sourceObj is string)
			{
				string list = (string)sourceObj;
				// Nothing is trimmed or escaped: "a, b" gives {"a", " b"}, and an empty string
				// gives one empty element.
				return list.Split(',');
			}
			return base.ConvertFrom(context, culture, sourceObj);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType )
		{
			if(destinationType == typeof(string[]))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object destinationObj, Type destinationType)
		{
			if(destinationObj is string[])
			{
				// Joining and then splitting gives back the same array only when no element holds
				// a comma: {"a,b", "c"} becomes "a,b,c" and splits back into three items.
				string stringList = string.Join(",", (string[]) destinationObj);
				if(destinationType == typeof(InstanceDescriptor))
				{
					// Code serialization emits the joined text through the string(char[])
					// constructor.
					ConstructorInfo constructor = typeof(string).GetConstructor(new Type[] {typeof(char[])});
					if(constructor != null)
					{
						return new InstanceDescriptor(constructor, new object[] {stringList.ToCharArray()});
					}
				}
				else if(destinationType == typeof(string))
				{
					return stringList;
				}
				else if(destinationType == typeof(string[]))
				{
					return destinationObj;
				}
			}
			return base.ConvertTo(context, culture, destinationObj, destinationType);
		}
	}
}
