// Stand-in for the Windows COM registry. This machine has no COM: under Mono Type.GetTypeFromProgID
// throws, and an instance of what Type.GetTypeFromCLSID returns aborts the process. Install() puts
// Harmony prefixes on both calls that resolve a CLSID or ProgID to the loaded class carrying that
// [Guid] or [ProgId], as the registry does on Windows; the project's code stays as it is.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace ComServers
{
    public static class ComActivation
    {
        static Harmony harmony;

        public static void Install()
        {
            if (harmony != null)
                return;
            harmony = new Harmony("PolynomEquipment.ComServers");
            foreach (var method in typeof(Type).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == nameof(Type.GetTypeFromCLSID))
                    harmony.Patch(method, prefix: new HarmonyMethod(typeof(ComActivation), nameof(ByClsid)));
                else if (method.Name == nameof(Type.GetTypeFromProgID))
                    harmony.Patch(method, prefix: new HarmonyMethod(typeof(ComActivation), nameof(ByProgId)));
            }
        }

        static bool ByClsid(Guid clsid, ref Type __result) =>
            (__result = Find(t => t.GetCustomAttribute<GuidAttribute>() is GuidAttribute g && new Guid(g.Value) == clsid)) == null;

        static bool ByProgId(string progID, ref Type __result) =>
            (__result = Find(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == progID)) == null;

        static Type Find(Func<Type, bool> registered) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes).FirstOrDefault(t => t.IsClass && registered(t));

        static Type[] LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
