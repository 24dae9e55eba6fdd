/*
 * Round-trips elements through PolynomFuncs.ExportElement and PropertyValue.SetValue. An element
 * made by SampleElement is exported to XML, read back as PolinomElement with Read, and its
 * properties compared by definition code. The import tests feed exported or hand-built
 * PropertyValue objects into SetValue against a second element, using the source element's
 * definitions, then export that element to see what was stored. Between them they cover doubles in
 * each mode with their unit, colour and binary data, an enum value that is missing, and text that
 * does not parse.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ascon.Polynom.Api;
using ElementImportExport.Models;
using Xunit;

namespace PolynomEquipment.Tests
{
    public class ElementExportImportTests : TestBase
    {
        const string Bolt = "Болт М6х20 ГОСТ 7798-70";

        /// <summary>
        /// Serialises a value to XML text so that values read from different files can be compared
        /// field by field as strings.
        /// </summary>
        static string Xml(PropertyValue value)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(PropertyValue)).Serialize(writer, value);
            return writer.ToString();
        }

        [Fact]
        public void ExportElementWritesTheElementWithItsPropertiesButTheUniqueId()
        {
            var element = SampleElement("Крепежные изделия", Bolt);

            Assert.True(PolynomFuncs.ExportElement(".", "bolt.xml", element));

            var read = Read<PolinomElement>("bolt.xml");
            Assert.Equal((element.Id, element.Name, "Болт с шестигранной головкой"), (read.Id, read.Name, read.Description));
            // Every property code but @UniqueId is written; both sides are sorted because only the
            // set of codes is compared, not the file order.
            Assert.Equal(
                element.Properties.Select(p => p.Definition.Code).Where(c => c != "@UniqueId").OrderBy(c => c),
                read.Properties.Select(p => p.Definition.Code).OrderBy(c => c));
            var diameter = (DoubleValue)read.Properties.Single(p => p.Definition.Code == "DIAMETER").Value.ValueData;
            // A single-mode double keeps its unit together with that unit's basic unit and measure
            // entity codes.
            Assert.Equal((DoublePropertyMode.Single, 6.0, "MM", "M", "LENGTH"),
                (diameter.Mode, diameter.Value.Value, diameter.MeasureUnit.Code, diameter.MeasureUnit.BasicUnit.Code, diameter.MeasureUnit.MeasureEntity.Code));
            // 0xFF808080 is above int.MaxValue, so unchecked keeps its bits as a negative int,
            // -8355712, which is the integer the colour is exported as.
            Assert.Equal(unchecked((int)0xFF808080), read.Properties.Single(p => p.Definition.Code == "COLOR").Value.ValueData);
            // Binary data comes back byte for byte.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, read.Properties.Single(p => p.Definition.Code == "MODEL").Value.ValueData);
        }

        [Fact]
        public void ExportElementRejectsAnEmptyArgumentAndAMissingFolder()
        {
            var element = SampleElement("Крепежные изделия", Bolt);

            // An empty file name and a null folder both throw ArgumentNullException, while a
            // folder that does not exist only returns false and writes no file.
            Assert.Throws<ArgumentNullException>(() => PolynomFuncs.ExportElement(".", "", element));
            Assert.Throws<ArgumentNullException>(() => PolynomFuncs.ExportElement(null, "bolt.xml", element));
            Assert.False(PolynomFuncs.ExportElement("missing", "bolt.xml", element));
            Assert.False(File.Exists(Path.Combine("missing", "bolt.xml")));
        }

        [Fact]
        public void ImportWritesEveryExportedValueIntoAnotherElement()
        {
            var source = SampleElement("Крепежные изделия", Bolt);
            var target = SampleElement("Импорт", "Болт М8х30 ГОСТ 7798-70");
            var session = PolynomConnection.Default.ActiveSession;
            PolynomFuncs.ExportElement(".", "source.xml", source);
            var exported = Read<PolinomElement>("source.xml").Properties;

            foreach (var property in exported)
            {
                // Definition.Store adds the property to the target when the target lacks it, which
                // is why the source element's definitions can be applied to the target.
                var definition = source.Properties.Single(p => p.Definition.Code == property.Definition.Code).Definition;
                // Non-null means SetValue stored the value; the skipped cases in the next test
                // return null.
                Assert.NotNull(property.Value.SetValue(definition, target, session));
            }

            PolynomFuncs.ExportElement(".", "target.xml", target);
            // ToDictionary throws if a code repeats; pairs are sorted by key before comparing so
            // the file order does not matter.
            var expected = exported.ToDictionary(p => p.Definition.Code, p => Xml(p.Value));
            var actual = Read<PolinomElement>("target.xml").Properties.ToDictionary(p => p.Definition.Code, p => Xml(p.Value));
            Assert.Equal(expected.OrderBy(p => p.Key), actual.OrderBy(p => p.Key));
        }

        [Fact]
        public void SetValueAddsAMissingEnumItemAndSkipsTextThatDoesNotParse()
        {
            var source = SampleElement("Крепежные изделия", Bolt);
            var target = SampleElement("Импорт", "Болт М8х30 ГОСТ 7798-70");
            var session = PolynomConnection.Default.ActiveSession;
            IPropertyDefinition Definition(string code) => source.Properties.Single(p => p.Definition.Code == code).Definition;
            IPropertyValue Set(PropertyType type, object data, string code) =>
                new PropertyValue { Type = type, ValueData = data }.SetValue(Definition(code), target, session);

            // AssignEnumPropertyValue throws for a value missing from ItemList, so SetValue must
            // add 10.9 with AddItem before assigning it, while 8.8 leaves the item count at 2.
            var strength = (IEnumPropertyDefinition)Definition("STRENGTH");
            Assert.Equal("8.8", Set(PropertyType.EnumType, "8.8", "STRENGTH").Value);
            Assert.Equal(2, strength.Items.Count());
            Assert.Equal("10.9", Set(PropertyType.EnumType, "10.9", "STRENGTH").Value);
            Assert.Contains(strength.Items, i => i.Value == "10.9");

            var codes = new[] { "DESIGNATION", "ISSUED", "PACK" };
            // Values are captured before the failing sets; ?.Value gives null where the target has
            // no such property, so an absent property must stay absent.
            var stored = codes.Select(c => target.Properties.SingleOrDefault(p => p.Definition.Code == c)?.Value).ToList();
            // An empty string, text that is not a date and 2.5 for an integer each return null and
            // leave the stored value as it was.
            Assert.Null(Set(PropertyType.StringType, "", "DESIGNATION"));
            Assert.Null(Set(PropertyType.DateTimeType, "не дата", "ISSUED"));
            Assert.Null(Set(PropertyType.IntegerPropertyType, "2.5", "PACK"));
            Assert.Equal(stored, codes.Select(c => target.Properties.SingleOrDefault(p => p.Definition.Code == c)?.Value));
            // Guid text that does not parse is not skipped like the cases above but throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Set(PropertyType.GuidType, "не guid", "GOST_ID"));
        }

        [Fact]
        public void SetValueWritesTheBoundsOfRangeAndTolerancesWithTheUnitFoundAgain()
        {
            var source = SampleElement("Крепежные изделия", Bolt);
            var target = SampleElement("Импорт", "Болт М8х30 ГОСТ 7798-70");
            PolynomFuncs.ExportElement(".", "source.xml", source);
            var exported = Read<PolinomElement>("source.xml").Properties.Single(p => p.Definition.Code == "DIAMETER");
            // The unit as read back from the file, which SetValue must resolve again so the stored
            // value reports the code MM.
            var unit = ((DoubleValue)exported.Value.ValueData).MeasureUnit;
            var definition = source.Properties.Single(p => p.Definition.Code == "DIAMETER").Definition;
            IDoublePropertyValueData Set(DoubleValue value) => (IDoublePropertyValueData)new PropertyValue
            { Type = PropertyType.DoublePropertyType, ValueData = value }.SetValue(definition, target, PolynomConnection.Default.ActiveSession);

            // Range mode carries only the bounds, 7.8 and 8.2, which come back unchanged.
            var range = Set(new DoubleValue { Mode = DoublePropertyMode.Range, MinValue = 7.8, MaxValue = 8.2, MeasureUnit = unit });
            Assert.Equal((DoublePropertyMode.Range, 7.8, 8.2, "MM"), (range.Mode, range.MinValue, range.MaxValue, range.MeasureUnit.Code));

            // Tolerances are signed: the lower one is given as -0.1 and comes back as -0.1, next
            // to a value of 8.
            var tolerances = Set(new DoubleValue { Mode = DoublePropertyMode.Tolerances, Value = 8, LowerTolerance = -0.1, UpperTolerance = 0.2, MeasureUnit = unit });
            Assert.Equal((8.0, -0.1, 0.2, "MM"), ((double)tolerances.Value, tolerances.LowerTolerance, tolerances.UpperTolerance, tolerances.MeasureUnit.Code));
        }
    }
}
