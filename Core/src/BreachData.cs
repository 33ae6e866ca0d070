/*
 * Loads breach records from one or more dynamic objects into per-domain maps of encrypted password
 * entries. On request it decrypts a domain's entries with AES-CBC and turns each password into an
 * NT hash paired with its breach description. Parsing fills three shared maps: domain to entries,
 * domain to initialization vector, and breach id to description. A lookup needs both the domain's
 * entries and its vector, and the key is derived by SHA-256 from the caller's access key. Failures
 * in parsing or lookup are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Reflection;

using DSInternals.Common;
using DSInternals.Common.Cryptography;

using Logging.Api;

namespace Core
{
    public class BreachData
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private const int MaximumPasswordLength = 128;

        /// <summary>
        /// Lowercased domain name mapped to its entries, each keyed by the Base64 ciphertext of a
        /// password, with a breach id as the value.
        /// </summary>
        private readonly Dictionary<string, SortedDictionary<string, string>> breachData;

        private readonly SortedDictionary<string, string> breachDescriptions;

        /// <summary>
        /// Every domain from one parsed object shares that object's vector. A later object listing
        /// the same domain fails at the Add in ParseBreachData before this map is touched.
        /// </summary>
        private readonly Dictionary<string, byte[]> domainVectorMap = new Dictionary<string, byte[]>();

        public BreachData(dynamic breachDataObject)
        {
            this.breachData = new Dictionary<string, SortedDictionary<string, string>>();
            this.breachDescriptions = new SortedDictionary<string, string>();

            if (breachDataObject == null)
            {
                return;
            }

            this.ParseBreachData(breachDataObject);
        }

        /// <summary>
        /// A null array leaves both maps empty. Each object is parsed separately, so one that fails
        /// to parse does not stop the rest.
        /// </summary>
        public BreachData(dynamic[] breachDataObjects)
        {
            this.breachData = new Dictionary<string, SortedDictionary<string, string>>();
            this.breachDescriptions = new SortedDictionary<string, string>();

            if (breachDataObjects == null)
            {
                return;
            }

            // Process all objects
            foreach (var breachDataObject in breachDataObjects)
            {
                this.ParseBreachData(breachDataObject);
            }
        }

        /// <summary>
        /// Sums entries across all domains; for example, domains holding 3 and 5 entries give 8.
        /// </summary>
        public int TotalEntries
        {
            get
            {
                int count = 0;
                foreach (var pair in this.breachData)
                {
                    count = count + pair.Value.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public string GetBreachDescription(string descriptionId)
        {
            string description;
            breachDescriptions.TryGetValue(descriptionId, out description);
            return description;
        }

        public IEnumerable<Tuple<byte[], string>> GetBreachEntries(string domain, string accessKey)
        {
            var result = new List<Tuple<byte[],string>>();

            try
            {
                SortedDictionary<string, string> hashMap = null;
                // Lowercasing matches the keys written by ParseBreachData, so lookups ignore case.
                // A null domain throws here, is logged, and yields an empty result.
                if (!this.breachData.TryGetValue(domain.ToLowerInvariant(), out hashMap))
                {
                    return result;
                }

                byte[] initializationVector = null;

                if (!this.domainVectorMap.TryGetValue(domain.ToLowerInvariant(), out initializationVector))
                {
                    return result;
                }

                // A wrong access key normally fails the padding check and throws. The catch logs
                // it and returns only the entries already added.
                using (Aes decryptor = Aes.Create())
                {

                    InitializeDecryptor(decryptor, accessKey, initializationVector);

                    foreach (var hashPair in hashMap)
                    {
                        // Decrypt password
                        ICryptoTransform transform = decryptor.CreateDecryptor();
                        string password = null;
                        using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(hashPair.Key)))
                        {
                            using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                            {
                                using (var sr = new StreamReader(cs))
                                {
                                    password = sr.ReadToEnd();
                                }
                            }
                        }

                        // Compute NT hash
                        if (password.Length <= MaximumPasswordLength)
                        {
                            // Reached only for passwords of at most 128 characters; longer ones
                            // are dropped without a log.
                            var hash = NTHash.ComputeHash(password);
                            
                            string name;
                            // name stays null when the breach id has no description, and the entry
                            // is still returned.
                            this.breachDescriptions.TryGetValue(hashPair.Value, out name);

                            result.Add(new Tuple<byte[], string>(hash, name));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            
            return result;
        }

        private void InitializeDecryptor(Aes decryptor, string accessKey, byte[] initializationVector)
        {
            decryptor.BlockSize = MaximumPasswordLength;
            decryptor.KeySize = 256;
            decryptor.IV = initializationVector;
            // The 32-byte SHA-256 digest fits the 256-bit key size set above.
            decryptor.Key = GetKeyFromAccessKey(accessKey);
            decryptor.Mode = CipherMode.CBC;
            decryptor.Padding = PaddingMode.PKCS7;
        }

        /// <summary>
        /// Encoding.ASCII turns each non-ASCII character into '?' before hashing, so such keys can
        /// collide.
        /// </summary>
        private byte[] GetKeyFromAccessKey(string accessKey)
        {
            var sha256 = SHA256.Create();
            var bytes = Encoding.ASCII.GetBytes(accessKey);
            return sha256.ComputeHash(bytes);
        }

        private void ParseBreachData(dynamic breachDataObject)
        {
            try
            {
                // The object's single Base64 vector applies to all of its domains. A missing or
                // malformed value throws and skips the whole object.
                var breachInitializationVector = Convert.FromBase64String(breachDataObject.iv.Value);

                foreach (var domain in breachDataObject.domains)
                {
                    var domainData = new SortedDictionary<string, string>();

                    this.breachData.Add(domain.Name.ToString().ToLowerInvariant(), domainData);

                    this.domainVectorMap[domain.Name.ToString().ToLowerInvariant()] = breachInitializationVector;


                    // Entries are flattened from every breach under the domain, so a ciphertext
                    // repeated across breaches keeps the last breach id.
                    foreach (var breach in domain)
                    {
                        foreach (var hash in breach)
                        {
                            domainData[hash.Name] = hash.Value.ToString();
                        }
                    }
                }

                foreach (var breach in breachDataObject.breaches)
                {
                    // Descriptions from later objects overwrite earlier ones that have the same
                    // breach id.
                    this.breachDescriptions[breach.Name] = breach.Value.ToString();
                }
            }
            catch (Exception ex)
            {
                // Domains added before the exception stay in place, so the maps can hold part of
                // an object.
                Logger.Error(ex);
            }
        }
    }
}
