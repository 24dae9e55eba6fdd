/*
 * Holds a serializable numeric property value: an optional nominal value with optional minimum,
 * maximum and lower and upper tolerances, plus its measure unit, API property type and mode.
 */
using System;
using API = Ascon.Polynom.Api;

namespace ElementImportExport.Models
{
    [Serializable]
    public class DoubleValue
    {
        public double? LowerTolerance { get; set; }
        public double? MinValue { get; set; }
        public double? Value { get; set; }
        public double? MaxValue { get; set; }
        public double? UpperTolerance { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
        public API.PropertyType Type { get; set; }
        public API.DoublePropertyMode Mode { get; set; }
    }
}
