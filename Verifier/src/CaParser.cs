/*
 * Turns the text listing of trusted root authorities into RootCertificate objects. Lines are split
 * on line breaks and then on ';', and each trimmed part is matched against the field labels. An
 * unlabeled part either continues the current name or starts a new certificate, depending on
 * whether that certificate already has its SHA256 fingerprint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Verifier
{
    /// <summary>
    /// Reads the list of trusted root certification authorities: per certificate a name, then
    /// fields after ';' (Valid until, Serial #, SHA1 and SHA256 Fingerprint). A name may run over
    /// two lines.
    /// </summary>
    public class CaParser
    {
        public static List<DigitalSignatureVerifier.RootCertificate> ParseString(string trustedCas)
        {
            var result = new List<DigitalSignatureVerifier.RootCertificate>();
            DigitalSignatureVerifier.RootCertificate current = null;

            // Splitting on both '\r' and '\n' with RemoveEmptyEntries drops the empty piece of
            // each CRLF pair and any blank lines.
            foreach (string line in trustedCas.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string rawPart in line.Split(';'))
                {
                    string part = rawPart.Trim();
                    // Serial numbers are not stored.
                    if (part.Length == 0 || part.StartsWith("Serial #:", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    if (part.StartsWith("Valid until:", StringComparison.Ordinal))
                    {
                        // Dates look like "1/Jan/2030". Any other shape makes ParseExact throw
                        // FormatException.
                        current.ExpirationDate = DateTime.ParseExact(ValueOf(part), "d/MMM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else if (part.StartsWith("SHA1 Fingerprint:", StringComparison.Ordinal))
                    {
                        // Colons are stripped: "AB:CD:EF" becomes "ABCDEF".
                        current.Sha1Thumbprint = ValueOf(part).Replace(":", string.Empty);
                    }
                    else if (part.StartsWith("SHA256 Fingerprint:", StringComparison.Ordinal))
                    {
                        current.Sha256Thumbprint = ValueOf(part).Replace(":", string.Empty);
                    }
                    else if (current != null && current.Sha256Thumbprint == null)
                    {
                        // The second line of a name, before the certificate's fingerprints.
                        current.Name += " " + part;
                    }
                    else
                    {
                        // Reached for the very first name, and for any unlabeled part once the
                        // current certificate has its SHA256 fingerprint.
                        current = new DigitalSignatureVerifier.RootCertificate { Name = part };
                        result.Add(current);
                    }
                }
            }

            return result;
        }

        private static string ValueOf(string part)
        {
            // Takes the text after the first colon, which is the label's own colon, so "SHA1
            // Fingerprint: AB:CD" gives "AB:CD".
            return part.Substring(part.IndexOf(':') + 1).Trim();
        }
    }
}
