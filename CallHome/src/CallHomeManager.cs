/*
 * Sends a licence release request for this computer and reports whether the server accepted it.
 * The target URI is built from the product override ini, with Urls.Piq_KmsatUS_BaseUri as the
 * fallback argument to Improve. The request is a JSON POST carrying the computer UUID read from
 * the registry and the licence key from the state given to the constructor. Only a 2xx answer
 * yields true. Error statuses, network faults and exceptions while building the body are all
 * logged and end in false.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using BrandingNS;
using Common.ComputerUuid;
using Common.TextFile;
using Logging.Api;
using Newtonsoft.Json;

namespace CallHome
{
    public class CallHomeManager
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CallHomeManagerState state;

        public CallHomeManager(CallHomeManagerState state)
        {
            this.state = state;
        }

        /// <summary>
        /// Releases this computer's licence at the licence server. True only when the server
        /// answers with success; never throws.
        /// </summary>
        public bool RemoveLicense()
        {
            string baseUri = new IniFile(IniFilePath.ProductOverrideIni).Improve(IniFile_Key.NonAutoupdate_BaseUri, Urls.Piq_KmsatUS_BaseUri);
            // TrimEnd means "base" and "base/" both give "base/license/remove" rather than a
            // double slash.
            string uri = baseUri.TrimEnd('/') + "/license/remove";
            try
            {
                // A null state sends licenseKey as JSON null. Any throw while reading the computer
                // UUID lands in the general catch below.
                string body = JsonConvert.SerializeObject(new
                {
                    computerUuid = new ComputerUuidStorageInWindowsRegistry().Get(),
                    licenseKey = this.state?.LicenseKey,
                });
                byte[] bytes = Encoding.UTF8.GetBytes(body);

                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/json";
                // 30 seconds, in milliseconds.
                request.Timeout = 30000;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Logger.Information($"<< '{uri}' answered {(int)response.StatusCode}.");
                    // Error statuses do not reach this line: GetResponse throws a WebException for
                    // them, which the first catch handles.
                    return (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
                }
            }
            catch (WebException exc) when (exc.Response is HttpWebResponse response)
            {
                // The server did answer, but with an error status. The response carried by the
                // exception is disposed here, since no using block owns it.
                Logger.Error($"<< '{uri}' refused the licence release with {(int)response.StatusCode} {response.StatusDescription}.");
                response.Dispose();
            }
            catch (Exception exc)
            {
                // Covers failures with no HTTP answer, such as name resolution, connection or
                // timeout, and also serialization or UUID errors.
                Logger.Error($"<< The licence release at '{uri}' failed.", exc);
            }

            return false;
        }
    }
}
