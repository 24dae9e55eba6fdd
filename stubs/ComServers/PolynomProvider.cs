// Stand-in for the COM object "Polynom.BOSimpleProvider" over the stubs/Polynom database. Select
// stands in for the selection dialog: it lists the elements with their locations on the console and
// reads the number of the pick from standard input, asking again for any other line; an empty line
// or the end of input cancels.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Ascon.Polynom.Api;
using BOSimple;
using PolynomStandIn;

namespace ComServers
{
    [ProgId("Polynom.BOSimpleProvider")]
    public class PolynomProvider
    {
        Database database;

        public void Connect(string connection, bool silent, object parent, object options) => database = Database.Current;

        public void Disconnect() => database = null;

        public bool Select(bool single, ref string location, int flags)
        {
            var elements = database.AllElements().ToList();
            for (int i = 0; i < elements.Count; i++)
                Console.WriteLine($"{i + 1}. {elements[i].Key}");
            while (true)
            {
                Console.Write("Select: ");
                var line = Console.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return false;
                if (int.TryParse(line, out var number) && number >= 1 && number <= elements.Count)
                {
                    location = elements[number - 1].Key;
                    return true;
                }
            }
        }

        /// <summary>A location is the element's path from its reference; its uid is the element's id.</summary>
        public bool GetObjectInfo(string location, ref string type, ref string uid)
        {
            var element = database.AllElements().FirstOrDefault(e => e.Key == location).Value;
            if (element == null)
                return false;
            type = nameof(Element);
            uid = element.Id.ToString();
            return true;
        }

        public IBOObject GetObject(string type, string uid, int flags)
        {
            var element = type == nameof(Element) && Guid.TryParse(uid, out var id)
                ? database.AllElements().Select(e => e.Value).FirstOrDefault(e => e.Id == id)
                : null;
            return element == null ? null : new BOObject { Element = element };
        }
    }

    public class BOObject : IBOObject
    {
        public IElement Element { get; set; }

        public override string ToString() => $"{Element.Name} ({Element.Id})";
    }
}
