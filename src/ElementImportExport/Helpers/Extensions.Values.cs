/*
 * Holds the part of the Extensions helper class that turns a Polynom property value into a plain
 * object. It first dispatches on the value's runtime interface, and then on the CLR type of its
 * raw Value.
 */
using System.Drawing;
using ElementImportExport.Models;
using Ascon.Polynom.Api;

namespace ElementImportExport.Helpers
{
    internal static partial class Extensions
    {
        /// <summary>
        /// Returns the form PropertyValue.SetValue reads back: byte[] for binary and image,
        /// DoubleValue for doubles, Optic for optics, the ARGB int for colour and the plain value
        /// for the rest; null when there is no value.
        /// </summary>
        public static object ToObject(this IPropertyValueData propertyValue)
        {
            // The null case comes first, so the Value read after the switch never meets a null
            // reference. The typed cases then take double and optic data before the Color check is
            // reached.
            switch (propertyValue)
            {
                case null:
                    return null;

                // A double keeps only the fields its mode uses: Value for Single and Tolerances,
                // Min and Max only for Range, and the tolerances only for Tolerances. For example,
                // a Range value of 2 to 5 gives Value null, MinValue 2 and MaxValue 5. A Value
                // that is not a boxed double also becomes null through the as cast.
                case IDoublePropertyValueData value:
                    return new DoubleValue()
                    {
                        Type = value.Type,
                        Mode = value.Mode,
                        Value = value.Mode != DoublePropertyMode.Range ? value.Value as double? : null,
                        MinValue = value.Mode == DoublePropertyMode.Range ? value.MinValue : (double?)null,
                        MaxValue = value.Mode == DoublePropertyMode.Range ? value.MaxValue : (double?)null,
                        LowerTolerance = value.Mode == DoublePropertyMode.Tolerances ? value.LowerTolerance : (double?)null,
                        UpperTolerance = value.Mode == DoublePropertyMode.Tolerances ? value.UpperTolerance : (double?)null,
                        MeasureUnit = value.MeasureUnit.ToMeasureUnit()
                    };

                case IOpticPropertyValueData value:
                    return new Optic()
                    {
                        Ambient = value.Ambient,
                        Diffuse = value.Diffuse,
                        Emission = value.Emission,
                        Shininess = value.Shininess,
                        Specularity = value.Specularity,
                        Transparency = value.Transparency
                    };
            }

            // A colour is reduced to its 32-bit ARGB int; for example, opaque red gives -65536,
            // which is 0xFFFF0000 read as a signed int.
            if (propertyValue.Value is Color color)
                return color.ToArgb();

            return propertyValue.Value;
        }
    }
}
