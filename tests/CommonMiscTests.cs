/*
 * Exercises a spread of small Common helpers against real state: the Windows registry,
 * P/Invoke-backed console and message box calls, assembly resolution, JSON and date conversion,
 * string slicing, ini files, thread starting and resource strings. Each fact builds its own input
 * and asserts on return values. Where a helper only logs, the call runs inside
 * TestFiles.LogDuring, and the assertions search the log text it returns. Registry facts write
 * under LocalMachine and clear the keys they use first, so a run does not depend on what an
 * earlier run left behind.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Common.AssemblyBindingRedirect;
using Common.ComputerUuid;
using Common.Console;
using Common.Dialog;
using Common.Json;
using Common.Msi;
using Common.String;
using Common.TextFile;
using Common.Thread;
using Common.WindowsRegistry;
using Microsoft.Win32;
using Pinvoke;
using Xunit;

namespace Tests
{
    public class CommonMiscTests
    {
        /// <summary>
        /// Registry path, relative to LocalMachine, of the value named kb4cuuid that the UUID
        /// storage keeps; the fact reads and overwrites that value directly to check the storage.
        /// </summary>
        private const string UuidKey = @"Software\Classes\kb4cuuid.1\CLSID";

        [Fact]
        public void ComputerUuidIsCreatedOnceAndABrokenValueIsReplaced()
        {
            // Removing the value first forces the first Get to create a new UUID instead of
            // reading one left by an earlier run; the false argument keeps DeleteValue from
            // throwing when the value is absent.
            using (var key = Registry.LocalMachine.CreateSubKey(UuidKey))
            {
                key.DeleteValue("kb4cuuid", false);
            }

            var storage = new ComputerUuidStorageInWindowsRegistry();
            Guid first = storage.Get();
            Assert.NotEqual(Guid.Empty, first);
            // A second Get must return the same GUID, so the value is created once and then read
            // back.
            Assert.Equal(first, storage.Get());

            // Overwriting the stored value with text that is not a GUID makes the next Get take
            // the replacement path.
            new RegistryValue(RegistryView.Default).Write(UuidKey, "kb4cuuid", "broken");
            Guid replaced = storage.Get();
            Assert.NotEqual(first, replaced);
            // The replacement is also persisted: the registry now holds its string form.
            Assert.Equal(replaced.ToString(), new RegistryValue(RegistryView.Default).Read(UuidKey, "kb4cuuid"));
        }

        [Fact]
        public void MsiDetectorSeesTheProductsUninstallEntry()
        {
            // Deleting the uninstall key, with false so a missing key raises no error, gives a
            // known state in which the detector must report the product as absent.
            Registry.LocalMachine.DeleteSubKeyTree(WindowsRegistryAddRemovePrograms.UninstallKeyName, false);
            Assert.False(new MsiIsInstalledDetector().IsOurProductInstalled());
            try
            {
                // Writing a DisplayVersion value under the uninstall key makes the detector report
                // the product as installed.
                new RegistryValue(RegistryView.Default).Write(WindowsRegistryAddRemovePrograms.UninstallKeyName, "DisplayVersion", "18.2.2");
                Assert.True(new MsiIsInstalledDetector().IsOurProductInstalled());
            }
            finally
            {
                // Removed in finally so a failed assertion does not leave the machine looking as
                // if the product were installed for the facts that follow.
                Registry.LocalMachine.DeleteSubKeyTree(WindowsRegistryAddRemovePrograms.UninstallKeyName, false);
            }
        }

        [Fact]
        public void ConsoleWindowAndMessageBoxGoThroughPinvoke()
        {
            // The console calls and the message box both run inside LogDuring, so their logged
            // P/Invoke traffic lands in the returned text.
            string log = TestFiles.LogDuring(() =>
            {
                new ConsoleWindowHider().HideConsoleWindow();
                new ConsoleWindowHider().ShowConsoleWindow();
                // MB_YESNO with MB_DEFBUTTON2 makes No, the second button, the default; the fact
                // expects IDNO back.
                var answer = new TopmostMessageBox().Show_Logged(IntPtr.Zero, "Keep the settings?", "Uninstall",
                    User32Dll.NativeTypes.MessageBoxType.MB_YESNO | User32Dll.NativeTypes.MessageBoxType.MB_DEFBUTTON2);
                Assert.Equal(User32Dll.NativeTypes.MessageBoxResult.IDNO, answer);
            });
            // Lines with '<<' are logged results: a zero value written as eight hex digits must
            // appear, and the message box entry must pair the prompt text with the result name.
            Assert.Contains("<< '0x00000000'", log);
            Assert.Contains("<< 'Keep the settings?' result 'IDNO'", log);
        }

        [Fact]
        public void ComputerDomainNameComesFromTheNetworkProperties()
        {
            string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            // The getter must mirror IPGlobalProperties.DomainName, except that an empty name maps
            // to null.
            Assert.Equal(string.IsNullOrEmpty(domainName) ? null : domainName, new Common.ActiveDirectory.ComputerDomainNameGetter().GetComputerDomainName());
        }

        [Fact]
        public void AssemblyResolverLoadsListedAssembliesFromTheModuleFolderOnly()
        {
            // The resolve handler is called directly with a null sender; a listed name with full
            // version and public key token must load the copy in the binaries folder.
            var listed = AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Newtonsoft.Json, Version=6.0.0.0, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed"));
            // CodeBase is a file URI, so it is turned into a local path before comparing it with
            // BinDirectory.
            Assert.Equal(Path.Combine(TestFiles.BinDirectory, "Newtonsoft.Json.dll"), new Uri(listed.CodeBase).LocalPath);
            // A name that is not on the list yields null.
            Assert.Null(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Unlisted.Library, Version=1.0.0.0")));
            // A satellite '.resources' name of a listed assembly also yields null, so only the
            // main assembly is resolved here.
            Assert.Null(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Newtonsoft.Json.resources, Version=6.0.0.0")));
        }

        [Fact]
        public void JsonConvertersParseOrReportBadJson()
        {
            // The static converter parses the JSON array into a typed array of three elements.
            Assert.Equal(3, CommonJsonConverter.DeserializeObject<int[]>("[1,2,3]").Length);
            // The Try variant reports success through its return value and hands back the parsed
            // object.
            Assert.True(new TryJsonConvert().TryDeserializeObject("{\"a\":1}", out object parsed));
            Assert.NotNull(parsed);
            // On malformed text it returns false and sets the out value to null instead of
            // throwing.
            Assert.False(new TryJsonConvert().TryDeserializeObject("not json", out object broken));
            Assert.Null(broken);
            // The generic overload also returns false, here for an array missing its comma and
            // closing bracket.
            Assert.False(new TryJsonConvert().TryDeserializeObject<int[]>("[1 2", out int[] brokenTyped));
        }

        [Fact]
        public void Rfc3339RoundTripsUtcAndRefusesOtherKinds()
        {
            var conversion = new Common.DateTime.Rfc3339Iso8601DateTimeConversion();
            // The time carries 900 milliseconds, which the RFC 3339 text drops: ToString gives
            // whole seconds with a trailing Z.
            var time = new DateTime(2016, 8, 25, 9, 45, 5, 900, DateTimeKind.Utc);
            Assert.Equal("2016-08-25T09:45:05Z", conversion.ToString(time));
            Assert.True(conversion.TryParse("2016-08-25T09:45:05Z", out DateTime parsed));
            Assert.Equal(DateTimeKind.Utc, parsed.Kind);
            // Parsing the text back yields the same instant less the 900 ms lost in formatting,
            // with Utc kind.
            Assert.Equal(time.AddMilliseconds(-900), parsed);
            // A space in place of T and no Z zone marker make the text invalid.
            Assert.False(conversion.TryParse("2016-08-25 09:45:05", out _));
            // ToString accepts only Utc values; a Local value throws ArgumentException.
            Assert.Throws<ArgumentException>(() => conversion.ToString(new DateTime(2016, 8, 25, 9, 45, 5, DateTimeKind.Local)));
        }

        [Fact]
        public void ExtractorAndReplacerHandleMissingSeparatorsAndEnds()
        {
            var extractor = new ExtractorFromString();
            // GetStringBetween takes the first start separator and the next end after it, so
            // 'x[ab]y[cd]' gives 'ab' and the second pair is ignored.
            Assert.Equal("ab", extractor.GetStringBetween("x[ab]y[cd]", "[", "]"));
            // Without an end separator the rest after '[' is returned by default; passing false
            // returns an empty string instead.
            Assert.Equal("ab", extractor.GetStringBetween("x[ab", "[", "]"));
            Assert.Equal(string.Empty, extractor.GetStringBetween("x[ab", "[", "]", false));
            // SplitFirst splits at the first '=' and keeps that separator at the start of the
            // rest: 'k=v=w' becomes 'k' and '=v=w'.
            Assert.Equal(Tuple.Create("k", "=v=w"), extractor.SplitFirst_RestBeginsWithSeparator("k=v=w", "="));
            // With no separator present and the flag true, the whole input is the first part and
            // the rest is empty.
            Assert.Equal(Tuple.Create("kvw", ""), extractor.SplitFirst_RestBeginsWithSeparator("kvw", "=", true));
            // SplitRest splits at the last '=' and drops it: 'k=v=w' becomes 'k=v' and 'w'.
            Assert.Equal(Tuple.Create("k=v", "w"), extractor.SplitRest_LastStartsAfterSeparator("k=v=w", "="));
            // The Nothrow helpers clamp instead of throwing: GetEnd returns the last 2 characters,
            // and GetBeginning with 10 on a 3-character input returns all of it.
            Assert.Equal("ef", extractor.GetEnd_Nothrow("abcdef", 2));
            Assert.Equal("abc", extractor.GetBeginning_Nothrow("abc", 10));
            // Both CRLF and LF end a line, the empty line between them is kept, and the final
            // newline adds no trailing empty entry.
            Assert.Equal(new[] { "a", "b", "" , "c" }, extractor.GetLines("a\r\nb\n\nc\n"));

            var replacer = new StringReplacer();
            // Only the text between the separators is replaced; the separators stay.
            Assert.Equal("a[new]b", replacer.ReplaceStringBetween("a[old]b", "[", "]", "new"));
            // Without an end separator everything after '[' is replaced; without a start separator
            // the input comes back unchanged.
            Assert.Equal("a[new", replacer.ReplaceStringBetween("a[old", "[", "]", "new"));
            Assert.Equal("no start", replacer.ReplaceStringBetween("no start", "[", "]", "new"));
        }

        [Fact]
        public void IniFileFindsKeyOnTheFirstLineAndImprovesValues()
        {
            // Each run writes to a new temp directory; the NonAutoupdate_BaseUri key sits on the
            // file's first line, so reading it proves that line is searched.
            string file = Path.Combine(TestFiles.NewTempDirectory(), "petProductOverride.ini");
            File.WriteAllText(file, $"NonAutoupdate_BaseUri=http://127.0.0.1:1{Environment.NewLine}Flag=TRUE{Environment.NewLine}Other=yes");
            var ini = new IniFile(file);

            // The enum key and the plain string key are looked up alike; a missing key reads as an
            // empty string.
            Assert.Equal("http://127.0.0.1:1", ini.Read(IniFile_Key.NonAutoupdate_BaseUri));
            Assert.Equal(string.Empty, ini.Read("Missing"));
            // Improve returns the given value when the file has no such key.
            Assert.Equal("initial", ini.Improve("Missing", "initial"));
            // ImproveBoolean returns true for TRUE, false for any other present value such as yes,
            // and the given default when the key is missing.
            Assert.True(ini.ImproveBoolean("Flag", false));
            Assert.False(ini.ImproveBoolean("Other", true));
            Assert.True(ini.ImproveBoolean("Missing", true));
            // A missing file behaves like a file without keys.
            Assert.Equal(string.Empty, new IniFile(file + ".missing").Read("Flag"));
        }

        [Fact]
        public void ThreadStarterPassesItsObjectAndToken()
        {
            using (var source = new CancellationTokenSource())
            {
                // Set by the delegate on the worker thread; the assertions read it only after
                // EndStop returns, and rely on EndStop having waited for the delegate.
                CancellationTokenAndObject received = null;
                // The delegate receives a CancellationTokenAndObject that wraps both the object
                // later passed to Start and the token given here.
                var starter = new ThreadStarter(o => received = (CancellationTokenAndObject)o, source.Token, "worker");
                starter.Start("payload");
                starter.EndStop();
                Assert.Equal("payload", received.Obj);
                Assert.Equal(source.Token, received.CancellationToken);
            }
        }

        [Fact]
        public void ServiceErrorStringsComeFromTheResources()
        {
            // These texts are read from the Common resources, so changing their wording there
            // means changing these expectations too.
            Assert.Contains("'Log on as a service' right", Common.Properties.Resources.ID_Error_WindowsService_LogonFailure);
            Assert.Equal("An instance of the service is already running.", Common.Properties.Resources.ID_Error_WindowsService_AlreadyRunning);
        }
    }
}
