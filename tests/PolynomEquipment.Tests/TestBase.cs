using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ascon.Polynom.Api;
using PolynomEquipment;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PolynomEquipment.Tests
{
    /// <summary>
    /// Each test runs signed out, with no remembered sign-in for the default client id, in a new
    /// working directory, where the fixed export root d:\Polynom lands.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected static readonly Guid DefaultClientId = new Guid("802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
        protected readonly IPolynomFuncs Funcs = new PolynomFuncs();
        readonly string previousDirectory = Environment.CurrentDirectory;

        protected TestBase()
        {
            ComServers.ComActivation.Install();
            AuthenticationManager.Deauthenticate();
            AuthenticationManager.ForgetRememberedAuthentication(DefaultClientId);
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public void Dispose()
        {
            AuthenticationManager.Deauthenticate();
            var directory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = previousDirectory;
            Directory.Delete(directory, true);
        }

        /// <summary>Runs the action with the console's input set to input and returns what it printed.</summary>
        protected static string Console(string input, Action action)
        {
            var (inReader, outWriter) = (System.Console.In, System.Console.Out);
            var output = new StringWriter();
            System.Console.SetIn(new StringReader(input));
            System.Console.SetOut(output);
            try { action(); }
            finally
            {
                System.Console.SetIn(inReader);
                System.Console.SetOut(outWriter);
            }
            return output.ToString();
        }

        protected static T Read<T>(string path)
        {
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>Signs in as admin and returns the element of the sample database's catalog.</summary>
        protected static IElement SampleElement(string group, string name)
        {
            if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                AuthenticationManager.Authenticate("", "admin", "admin");
            return PolynomConnection.Default.ActiveSession.Objects.AllReferences.Single().Catalogs.Single()
                .Groups.Single(g => g.Name == group).Elements.Single(e => e.Name == name);
        }
    }
}
