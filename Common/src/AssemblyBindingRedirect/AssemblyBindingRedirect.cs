/*
 * Resolves assemblies that the runtime could not bind, in place of binding redirects in a .config
 * file. The static handler has the shape of an AppDomain.AssemblyResolve event handler. It
 * declines satellite resource and XmlSerializers requests, then delegates to
 * CurrentDomain_AssemblyResolve_Main and turns any exception into a logged null. The main method
 * reduces the requested full name to its leading name. If that name is in the fixed list, it loads
 * the DLL of that name from the directory of this module, whatever version that file has. A null
 * return tells the runtime the assembly was not resolved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Common.String;
using Logging.Api;
using Logging.OP;

namespace Common.AssemblyBindingRedirect
{
    public class AssemblyBindingRedirect
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replace .config file:
        /// <assemblyBinding xmlns="urn:schemas-microsoft-com:asm.v1">
        ///    <dependentAssembly>
        ///        <assemblyIdentity name="Newtonsoft.Json" publicKeyToken="30ad4fe6b2a6aeed" />
        ///        <bindingRedirect oldVersion="0.0.0.0-6.0.0.0" newVersion="6.0.0.0" />
        ///    </dependentAssembly>
        /// </assemblyBinding>
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resource and XmlSerializers requests are declined at once, before anything is
            // logged, so they never reach the list lookup or LoadFrom.
            if (args.Name.Contains(".resources") || args.Name.Contains(".XmlSerializers"))
            {
                return null;
            }

            Assembly result = null;
            try
            {
                result = new AssemblyBindingRedirect().CurrentDomain_AssemblyResolve_Main(sender, args);
            }
            catch (Exception exc)
            {
                // Any failure inside the main method, such as LoadFrom throwing on a missing file,
                // ends here and yields null.
                Logger.Error("[AcknowledgedException] CurrentDomain_AssemblyResolve runs as part of the .NET DLL loader. It's better if we cannot redirect an Assembly than to crash.", exc);
            }
            return result;
        }

        public Assembly CurrentDomain_AssemblyResolve_Main(object sender, ResolveEventArgs args)
        {
            Assembly result = null;

            Logger.Debug(">> '" + args.Name + "'");

            // "System.Windows.Interactivity, Version=4.6.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089, processorArchitecture=MSIL"
            string assemblyName = new ExtractorFromString().SplitFirst_RestBeginsWithSeparator(args.Name, ", Version=", false).Item1;
            // The first part of the split on ", Version=" is the name matched against the list.
            // For the example above it is "System.Windows.Interactivity". If that part comes back
            // null or empty, the request is declined.
            if (string.IsNullOrEmpty(assemblyName))
            {
                return null;
            }

            // List.Contains uses ordinal string equality, so the match is exact and
            // case-sensitive. The file loaded is the matched name plus ".dll", combined with the
            // module directory; for example, "Newtonsoft.Json" loads "<module
            // directory>\Newtonsoft.Json.dll".
            if (GetListOfDllsToRedirect().Contains(assemblyName))
            {
                result = Assembly.LoadFrom(Path.Combine(new Logging.Shared.DirectoryOfThisModule().GetDirectoryOfThisModule(), assemblyName + ".dll"));
            }

            // Names that are not in the list also reach this branch and are logged as errors.
            if (result == null)
            {
                Logger.Error("<< Could not load assembly/DLL '" + args.Name + "'.");
            }
            else
            {
                Logger.Information("<< Instead of '" + args.Name + "'. We have loaded assembly/DLL '" + result.FullName + "'.");
            }

            return result;
        }

        /// <summary>
        /// A new list is built on every call, so changes a caller makes to it do not persist.
        /// Entries are bare assembly names, without a version or a ".dll" extension.
        /// </summary>
        public List<string> GetListOfDllsToRedirect()
        {
            /* Note that adding a DLL to this list does not automatically add it to the installer. */
            return new List<string>()
            {
                "Autofac",
                "CBOR", 
                "Common.Logging",
                "Common.Logging.Core",
                "DSInternals.Common",
                "DSInternals.Replication",
                "DSInternals.Replication.Interop",
                "DSInternals.Replication.Model",
                "DSInternals.SAM",
                "MediatR",
                "Microsoft.Bcl.AsyncInterfaces",
                "Microsoft.Extensions.Configuration", 
                "Microsoft.Extensions.Configuration.Abstractions", 
                "Microsoft.Extensions.Configuration.Binder", 
                "Microsoft.Extensions.Configuration.CommandLine", 
                "Microsoft.Extensions.Configuration.FileExtensions", 
                "Microsoft.Extensions.Configuration.Json",
                "Microsoft.Extensions.DependencyInjection", 
                "Microsoft.Extensions.DependencyInjection.Abstractions", 
                "Microsoft.Extensions.FileProviders.Abstractions",
                "Microsoft.Extensions.FileProviders.Physical",
                "Microsoft.Extensions.FileSystemGlobbing",
                "Microsoft.Extensions.Hosting.Abstractions", 
                "Microsoft.Extensions.Options", 
                "Microsoft.Extensions.Options.ConfigurationExtensions",
                "Microsoft.Extensions.Primitives", 
                "Namotion.Reflection",
                "NDceRpc.Microsoft",
                "Newtonsoft.Json",
                "NJsonSchema", 
                "Quartz",
                "System.Buffers",
                "System.Diagnostics.DiagnosticSource",
                "System.Memory",
                "System.Numerics",
                "System.Numerics.Vectors",
                "System.Runtime.CompilerServices.Unsafe",
                "System.Text.Encodings.Web",
                "System.Text.Json", 
                "System.ValueTuple", 
                "System.Threading.Tasks.Extensions", 
                "System.Windows.Interactivity", 
                "Topshelf", "Topshelf.Autofac"
            };
        }
    }
}
