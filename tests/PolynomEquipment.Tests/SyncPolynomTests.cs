/*
 * Runs Funcs.SyncPolynom after a console sign-in and checks the group files it writes under Root,
 * one per group that holds elements, nested in folders that follow the group path. Both tests also
 * check that the connection ends Closed, after a full sync and after a dismissed sign-in that
 * exports nothing.
 */
using System.IO;
using System.Linq;
using ElementImportExport.Models;
using Xunit;

namespace PolynomEquipment.Tests
{
    public class SyncPolynomTests : TestBase
    {
        /// <summary>
        /// The absolute output root of the sync; the tests build every expected path from it.
        /// </summary>
        const string Root = @"d:\Polynom";

        [Fact]
        public void SyncPolynomWritesAFileForEachGroupWithElementsAndSignsOut()
        {
            Console("admin\nadmin\n", () => Funcs.SyncPolynom());

            var group = Read<GroupElements<PolinomElement>>(Path.Combine(Root, "Крепежные изделия.xml"));
            Assert.Equal(new[] { "Болт М6х20 ГОСТ 7798-70", "Шайба 6 ГОСТ 11371-78" }, group.Elements.Select(e => e.Name));
            // The optic property must deserialise as an Optic value.
            Assert.Contains(group.Elements[0].Properties, p => p.Definition.Code == "OPTIC" && p.Value.ValueData is Optic);
            var subgroup = Read<GroupElements<PolinomElement>>(Path.Combine(Root + @"\Крепежные изделия", "Винты.xml"));
            Assert.Equal("Винт М4х10 ГОСТ 17473-80", subgroup.Elements.Single().Name);
            // The Гайки group gets no file of its own.
            Assert.False(File.Exists(Path.Combine(Root + @"\Крепежные изделия", "Гайки.xml")));
            Assert.Equal(PolynomConnectionState.Closed, PolynomConnection.Default.State);
        }

        [Fact]
        public void DismissedSignInExportsNothing()
        {
            // A blank login dismisses the sign-in, so no folder is created at all.
            Console("\n", () => Funcs.SyncPolynom());

            Assert.False(Directory.Exists(Root));
            Assert.Equal(PolynomConnectionState.Closed, PolynomConnection.Default.State);
        }
    }
}
