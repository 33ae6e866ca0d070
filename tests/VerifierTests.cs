using System.IO;
using System.Linq;
using System.Reflection;
using Verifier;
using Xunit;

namespace Tests
{
    public class VerifierTests
    {
        /// <summary>
        /// Reads the verifier's private TRUSTED_CAS constant by reflection, so the tests parse the
        /// exact embedded list; GetRawConstantValue works only while the field stays a const, and a
        /// rename makes GetField return null.
        /// </summary>
        private static string TrustedCas =>
            (string)typeof(DigitalSignatureVerifier).GetField("TRUSTED_CAS", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        [Fact]
        public void ParsesEveryListedRootWithBothThumbprints()
        {
            var roots = CaParser.ParseString(TrustedCas);

            // The count is pinned, so adding or removing an entry in the embedded list requires
            // updating this number.
            Assert.Equal(38, roots.Count);
            Assert.All(roots, r => Assert.NotNull(r.Sha1Thumbprint));
            // 64 hex characters correspond to the 32 bytes of a SHA-256 digest.
            Assert.All(roots, r => Assert.Equal(64, r.Sha256Thumbprint.Length));
            // Assert.Single also fails if two entries share this name.
            var baltimore = Assert.Single(roots, r => r.Name == "Baltimore CyberTrust Root");
            Assert.Equal("D4DE20D05E66FC53FE1A50882C78DB2852CAE474", baltimore.Sha1Thumbprint);
            Assert.Equal(new System.DateTime(2025, 5, 12), baltimore.ExpirationDate);
            var g6 = Assert.Single(roots, r => r.Name == "Symantec Class 3 Public Primary Certification Authority - G6");
            Assert.Equal("26A16C235A2472229B23628025BC8097C88524A1", g6.Sha1Thumbprint);
        }

        [Fact]
        public void MissingFileIsNotValid()
        {
            // IsValid reports a missing file as false and logs the exception instead of throwing
            // it.
            string log = TestFiles.LogDuring(() => Assert.False(new DigitalSignatureVerifier().IsValid(Path.Combine(Path.GetTempPath(), "no-such-file.exe"))));
            Assert.Contains("ERROR Verifier.DigitalSignatureVerifier  System.IO.FileNotFoundException", log);
        }

        [Fact]
        public void SelfSignedCertificateOfTheCompanyIsNotTrusted()
        {
            string certificate = Path.Combine(TestFiles.DataDirectory, "untrusted.cer");
            string log = TestFiles.LogDuring(() => Assert.False(new DigitalSignatureVerifier().IsValid(certificate)));
            // Either failure message is accepted, since both mean the certificate was rejected.
            Assert.Matches("ERROR Verifier.DigitalSignatureVerifier (The digital signature cannot be verified|The file is not signed by a trusted root)", log);
        }
    }
}
