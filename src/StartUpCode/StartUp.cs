/*
 * Entry point that hooks assembly resolution before it starts the app, so that dependency DLLs
 * carried as embedded resources can be loaded from memory when they are not found on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZalneRel.CSVerter.StartUpCode
{
    public class StartUp
    {
        [STAThread]

        public static void Main()
        {

            // Must be attached before App.Main runs, so that the first reference to an embedded
            // library reaches this handler.
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;

            App.Main();
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs e)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var assemblyName = new AssemblyName(e.Name);

            string dllName = assemblyName.Name + ".dll";

            // Picks the first resource whose name ends in the simple assembly name plus ".dll",
            // e.g. "Newtonsoft.Json.dll" for a request for Newtonsoft.Json; version and culture
            // play no part in the match.
            var resources = executingAssembly.GetManifestResourceNames()
                .Where(s => s.EndsWith(dllName));
            if (resources.Any())
            {
                var resourceName = resources.First();
                using (Stream stream = executingAssembly.GetManifestResourceStream(resourceName))
                {
                    // Returning null from the handler leaves the assembly unresolved, so the
                    // runtime reports its usual load failure.
                    if (stream == null) return null;

                    var block = new byte[stream.Length];

                    try
                    {
                        stream.Read(block, 0, block.Length);
                        return Assembly.Load(block);
                    }
                    catch (IOException)
                    {
                        return null;
                    }
                    catch (BadImageFormatException)
                    {
                        return null;
                    }
                }
            }

            return null;
        }
    }
}
