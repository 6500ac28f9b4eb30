/*
 * Hooks the app domain's assembly and resource resolution so that a companion assembly, carried as
 * an encoded manifest resource, can be loaded at run time. The static constructor registers both
 * handlers before it loads the derived name. That name is not a normal assembly name, so
 * OnAssemblyResolve answers the load by reading the resource, decoding it and loading the bytes.
 * Later resource lookups are answered from the loaded assembly. Initialize has an empty body, so
 * calling it only forces the static constructor to run.
 */
using System;
using System.Reflection;
using System.IO;

namespace A
{
    class EmbeddedAssemblyResolver
    {
        private static readonly Assembly _embeddedAssembly;

        static EmbeddedAssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
            Assembly asm = Assembly.GetExecutingAssembly();
            String resourceName = GetResourceName(asm);
            _embeddedAssembly = Assembly.Load(resourceName);
        }

        private static String GetResourceName(Assembly assembly)
        {
            String name = assembly.FullName;
            int commaIndex = name.IndexOf(',');
            if (commaIndex >= 0)
            {
                name = name.Substring(0,commaIndex);
            }
            return name + '&';
        }

        /// <summary>
        /// Returns the embedded assembly only when it lists a manifest resource whose name exactly
        /// matches the request; if the embedded assembly is null, that null is returned.
        /// </summary>
        private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if(_embeddedAssembly != null)
            {
                String[] resourceNames = _embeddedAssembly.GetManifestResourceNames();
                for (int index = 0; index < resourceNames.Length; index++)
                {
                    if (resourceNames[index] == args.Name)
                    {
                        return _embeddedAssembly;
                    }
                }
                return null;
            }
            return _embeddedAssembly;
        }

        private static Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            String resourceName = GetResourceName(asm);
            // A prefix match is used because the requested name may carry version and culture
            // parts after the derived name.
            if (args.Name.StartsWith(resourceName))
            {
                Stream resourceStream = asm.GetManifestResourceStream(resourceName);
                byte[] assemblyBytes = EmbeddedResources.ResourceDecoder.DecodeResource(97, resourceStream);
                return Assembly.Load(assemblyBytes);
            }
            return null;
        }

        internal static void Initialize()
        {
                
        }
    }
}
