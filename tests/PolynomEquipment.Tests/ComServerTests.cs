/*
 * Exercises the Funcs entry points that browse and export the parts catalogue: picking a location
 * at the console, looking an element up by its path, and writing class files of PartLibElement
 * through PartLibAnalizeExport and SyncPartLib. Written files are read back with Read and their
 * properties found by definition code, while printed text comes back from the Console helper. Runs
 * that change global state, the current culture and the PARTLIB_CATALOGUE variable, restore it in
 * finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ElementImportExport.Models;
using Xunit;

namespace PolynomEquipment.Tests
{
    public class ComServerTests : TestBase
    {
        /// <summary>
        /// Full location as SelectFromPolynom returns it and GetBaseObjectByLocation accepts it:
        /// slash-separated groups ending in the element name.
        /// </summary>
        const string Washer = "Стандартные изделия/Стандартные изделия/Крепежные изделия/Шайба 6 ГОСТ 11371-78";

        [Fact]
        public void SelectFromPolynomReturnsThePickedLocationAndEmptyOnCancel()
        {
            string location = null;

            // The listing numbers each location and the typed answers pick one; the washer is
            // printed as entry 2.
            var listing = Console("7\n2\n", () => location = Funcs.SelectFromPolynom());
            Assert.Equal(Washer, location);
            Assert.Contains("2. " + Washer, listing);

            // A blank answer is a cancel and gives the empty string, not null.
            Console("\n", () => location = Funcs.SelectFromPolynom());
            Assert.Equal("", location);
        }

        [Fact]
        public void GetBaseObjectByLocationGivesTheElementOrNull()
        {
            // SampleElement puts the washer into the database so the lookup has an element to
            // find.
            var element = SampleElement("Крепежные изделия", "Шайба 6 ГОСТ 11371-78");

            // The result is a BOObject wrapping the element, compared by id rather than by
            // instance.
            var found = (ComServers.BOObject)Funcs.GetBaseObjectByLocation(Washer);
            Assert.Equal(element.Id, found.Element.Id);
            // An unknown path gives null instead of throwing.
            Assert.Null(Funcs.GetBaseObjectByLocation("Стандартные изделия/Нет такого"));
        }

        [Fact]
        public void PartLibAnalizeExportWritesRowZeroOfEachClassWithGeometryRows()
        {
            // The sample catalogue writes the mass "6,2" with a comma, here read on a machine with a decimal point.
            var culture = CultureInfo.CurrentCulture;
            // The culture is restored in finally so later tests on this thread keep theirs.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try { Console("", () => Funcs.PartLibAnalizeExport("out")); }
            finally { CultureInfo.CurrentCulture = culture; }

            var folder = @"out\Стандартные изделия\Болты";
            // Exactly one file must land in the class folder, named after the class.
            Assert.Equal(new[] { "Болт ГОСТ 7798-70.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            // Single fails unless the class file holds exactly one element.
            var part = Read<GroupElements<PartLibElement>>(Path.Combine(folder, "Болт ГОСТ 7798-70.xml")).Elements.Single();
            Assert.Equal(("Болт М6-6gх20.58 ГОСТ 7798-70", "B94B_40C367959BB7419A|0"), (part.Name, part.Code));
            // The location property must be first in the list, ahead of all the others.
            Assert.Equal("@plOldPartLibLocation", part.Properties[0].Definition.Code);
            Property Get(string code) => part.Properties.Single(p => p.Definition.Code == code);
            Assert.Equal(6.0, ((DoubleValue)Get("@d").Value.ValueData).Value);
            // 6.2 shows the comma-written mass was parsed even under en-US, where the decimal
            // separator is a point.
            Assert.Equal(6.2, ((DoubleValue)Get("@m").Value.ValueData).Value);
            Assert.Equal("М6", Get("@thread").Value.ValueData);
            Assert.Equal(("Обозначение материала", "Сталь 35 ГОСТ 1050-2013"), (Get("@mat").Definition.Name, Get("@mat").Value.ValueData));
            // An empty cover value is still written, as an empty string, rather than left out.
            Assert.Equal("", Get("@cover").Value.ValueData);
        }

        [Fact]
        public void SyncPartLibWritesEveryRestrictiveListPartAndNoFileForAClassWithout()
        {
            // With the debug flag off, the classes are written to files rather than printed.
            Console("", () => Funcs.SyncPartLib(false, "out"));

            var nuts = Read<GroupElements<PartLibElement>>(Path.Combine(@"out\Крепежные изделия\Гайки", "Гайка ГОСТ 5915-70.xml"));
            // Both rows of the nut class are written, in this order, each with its own diameter.
            Assert.Equal(new[] { "Гайка М6-6H.5 ГОСТ 5915-70", "Гайка М8-6H.5 ГОСТ 5915-70" }, nuts.Elements.Select(e => e.Name));
            // DoubleValue.Value is a nullable double, hence the double?[] expectation.
            Assert.Equal(new double?[] { 6, 8 }, nuts.Elements.Select(e =>
                ((DoubleValue)e.Properties.Single(p => p.Definition.Code == "@d").Value.ValueData).Value));
            Assert.False(Directory.Exists(@"out\Крепежные изделия"));
        }

        [Fact]
        public void SyncPartLibInDebugModePrintsTheClass()
        {
            // With the debug flag on, the class is printed; the mass keeps the text "6,2" as the
            // catalogue gives it.
            var output = Console("", () => Funcs.SyncPartLib(true, "out"));

            Assert.Contains("DisplayName:Болт ГОСТ 7798-70", output);
            Assert.Contains("Designation=Болт М6-6gх20.58 ГОСТ 7798-70", output);
            Assert.Contains("DisplayName=Резьба Value=М6", output);
            Assert.Contains("DisplayName=Масса DisplayValue=6,2", output);
        }

        [Fact]
        public void AFailedConnectPrintsTheServersMessageAndWritesNothing()
        {
            // Points the catalogue at a file that does not exist so the connection fails; setting
            // null in finally removes the variable for later tests.
            Environment.SetEnvironmentVariable("PARTLIB_CATALOGUE", "missing.xml");
            try
            {
                var output = Console("", () => Funcs.SyncPartLib(false, "out"));
                // Both the server's message and the missing file name are printed, and the out
                // folder is never created.
                Assert.Contains("Ошибка подключения к серверу приложений", output);
                Assert.Contains("missing.xml", output);
                Assert.False(Directory.Exists("out"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PARTLIB_CATALOGUE", null);
            }
        }
    }
}
