/*
 * Builds an in-memory index of exposed identities from a deserialized JSON result. The constructor
 * hands the object to ExtractDataFromJsonObject. That method sends each identity to
 * ParseEmailIdentity or ParseGeneralIdentity, depending on whether it has an email. Both feed
 * AddIdentityEntry, which merges breach and page findings into a category set and a most recent
 * breach name. ParseBreachDataFromIdentity also fills a shared table of breach name to modified
 * time and HTML-stripped description, which GetBreachDescriptionAndTimeStamp looks up by the name
 * stored in an entry.
 */
namespace Core
{
    using Enums;
    using Logging.Api;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public class ExposedData
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Keyed by lower-cased e-mail or "first#last", holding the categories and the latest breach.

        private readonly Dictionary<string, Tuple<BreachCategories, string>> exposedDataEntries;
        /// <summary>
        /// Keyed by breach name. The first breach seen under a name keeps its time and description,
        /// and later breaches with the same name are ignored.
        /// </summary>
        private readonly SortedDictionary<string, Tuple<DateTime, string>> breachDescriptionsAndTimeStamps;

        public ExposedData(object exposedDataObject)
        {
            // Both tables are created before the try block, so a parse failure still leaves empty,
            // non-null collections behind the properties.
            this.exposedDataEntries = new Dictionary<string, Tuple<BreachCategories, string>>();
            this.breachDescriptionsAndTimeStamps = new SortedDictionary<string, Tuple<DateTime, string>>();

            // Any exception is only logged, so the instance keeps whatever entries were added
            // before the failure.
            try
            {
                this.ExtractDataFromJsonObject(exposedDataObject);

                ExposedData.Logger.Information($"Found {this.exposedDataEntries.Count} EEC identities and {this.breachDescriptionsAndTimeStamps.Count} breaches.");
            }
            catch (Exception ex)
            {
                ExposedData.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the internal dictionary itself, so changes made through it show in TotalEntries.
        /// </summary>
        public Dictionary<string, Tuple<BreachCategories, string>> ExposedDataEntries
        {
            get { return this.exposedDataEntries; }
        }

        public int TotalEntries
        {
            get { return this.exposedDataEntries.Count; }
        }

        /// <summary>
        /// Gives null for an unknown name. The argument must not be null, since SortedDictionary
        /// rejects null keys, and entries built from pages alone carry a null name.
        /// </summary>
        public Tuple<DateTime, string> GetBreachDescriptionAndTimeStamp(string descriptionId)
        {
            Tuple<DateTime, string> descriptionAndTimeStamp = null;
            this.breachDescriptionsAndTimeStamps.TryGetValue(descriptionId, out descriptionAndTimeStamp);

            return descriptionAndTimeStamp;
        }

        /// <summary>
        /// Reads the file with Newtonsoft.Json into a generic object and adds its identities to the
        /// same tables. A missing file, a null result or an exception is logged, and the tables
        /// keep whatever was added up to that point.
        /// </summary>
        private void ExtractDataFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                ExposedData.Logger.Error($"{filePath} does not exist");
                return;
            }
            
            try
            {
                using (var streamReader = new StreamReader(filePath))
                {
                    var deserialized = new JsonSerializer().Deserialize(streamReader, typeof(object));

                    if (deserialized == null)
                    {
                        ExposedData.Logger.Error($"Error deserializing {filePath}");
                        return;
                    }

                    this.ExtractDataFromJsonObject(deserialized);
                }

                ExposedData.Logger.Information($"Found {this.exposedDataEntries.Count} identities {this.breachDescriptionsAndTimeStamps.Count} breaches.");
            }
            catch (Exception ex)
            {
                ExposedData.Logger.Error("File '" + filePath + "'.", ex);
            }
        }

        private void ExtractDataFromJsonObject(dynamic jsonObject)
        {
            // A missing or non-enumerable identities value becomes null through the as cast, which
            // ends the pass with a log line.
            var identities = jsonObject.identities as System.Collections.IEnumerable;
            IEnumerable<dynamic> identityObjects = identities?.OfType<object>();

            // The domain is used only in log text.
            string domainId = jsonObject.request?.domain?.ToString();

            if (identityObjects == null)
            {
                ExposedData.Logger.Information($"Found no identities for domain '{domainId}'.");
                return;
            }
            
            ExposedData.Logger.Information($"Found {identityObjects.Count()} identities for domain '{domainId}'.");

            foreach (dynamic identity in identityObjects)
            {
                // An identity whose email is present but empty takes this path and is skipped
                // there, without falling back to the name fields.
                if (identity.email != null)
                {
                    this.ParseEmailIdentity(identity);
                }
                else
                {
                    this.ParseGeneralIdentity(identity);
                }
            }
        }

        private void ParseEmailIdentity(dynamic identity)
        {
            string emailKey = identity.email?.ToString();
            if (string.IsNullOrEmpty(emailKey))
            {
                ExposedData.Logger.Error("Email not present for identity.");
                return;
            }

            this.AddIdentityEntry(identity, emailKey);
        }

        private void AddIdentityEntry(dynamic identity, string identityKey)
        {
            Tuple<BreachCategories, string> categoryAndDescriptionId = null;
            if (identity.breaches != null)
            {
                categoryAndDescriptionId = this.ParseBreachDataFromIdentity(identity);
            }

            // Any pages value adds Social, either merged into the breach categories or on its own
            // with no breach name.
            if (identity.pages != null)
            {
                if (categoryAndDescriptionId != null)
                {
                    categoryAndDescriptionId = new Tuple<BreachCategories, string>(categoryAndDescriptionId.Item1 | BreachCategories.Social, categoryAndDescriptionId.Item2);
                }
                else
                {
                    categoryAndDescriptionId = new Tuple<BreachCategories, string>(BreachCategories.Social, null);
                }
            }

            // Identities with neither breaches nor pages get no entry. An empty breaches list
            // still yields a tuple with no categories and a null name, so such an identity is
            // indexed.
            if (categoryAndDescriptionId != null)
            {
                // A second identity with the same lower-cased e-mail or name pair replaces the
                // first, and the identities after it are still indexed.
                this.exposedDataEntries[identityKey.ToLowerInvariant()] = categoryAndDescriptionId;
            }
        }

        private void ParseGeneralIdentity(dynamic identity)
        {
            string firstName = identity.firstName?.ToString();
            string lastName = identity.lastName?.ToString();
            if (string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
            {
                ExposedData.Logger.Error("First name or last name not present for identity.");
                return;
            }

            // For firstName First and lastName Last the key is First#Last, which is stored as
            // first#last.
            this.AddIdentityEntry(identity, $"{firstName}#{lastName}");
        }

        private Tuple<BreachCategories, string> ParseBreachDataFromIdentity(dynamic identity)
        {
            var breachesEnumerable = identity.breaches as System.Collections.IEnumerable;
            IEnumerable<dynamic> breachObjects = breachesEnumerable.OfType<object>();

            DateTime mostRecentModifiedDateTime = DateTime.MinValue;
            string descriptionId = null;
            BreachCategories breachCategory = 0;

            foreach (dynamic breachObject in breachObjects)
            {
                // One incomplete breach discards the whole result for this identity, though
                // breaches read before it have already been added to the description table.
                if (breachObject.description == null || breachObject.name == null || breachObject.dataClasses == null || breachObject.modifiedDate == null)
                {
                    ExposedData.Logger.Error($"Breach data not found for {identity}.");
                    return null;
                }

                // The dataClasses value is matched as lower-cased text. For a list holding Email
                // addresses and Passwords, the checks give Password and Email.
                string breachDataClasses = breachObject.dataClasses.ToString().ToLowerInvariant();

                if (breachDataClasses.Contains("password")) { breachCategory |= BreachCategories.Password; }
                if (breachDataClasses.Contains("email") || breachDataClasses.Contains("phone")) { breachCategory |= BreachCategories.Email; }
                if (breachDataClasses.Contains("names") || breachDataClasses.Contains("social")) { breachCategory |= BreachCategories.Social; }

                string breachName = breachObject.name.ToString();
                DateTime breachModifiedDateTime = DateTime.Parse(breachObject.modifiedDate.ToString());

                if (!this.breachDescriptionsAndTimeStamps.ContainsKey(breachName))
                {
                    this.breachDescriptionsAndTimeStamps.Add(breachName, new Tuple<DateTime, string>(breachModifiedDateTime, ServerDataHelper.StripHtmlFromString(breachObject.description.ToString())));
                }

                // The strict comparison keeps the first of several breaches that share the latest
                // time. A breach dated DateTime.MinValue never becomes the description id.
                if (mostRecentModifiedDateTime < breachModifiedDateTime)
                {
                    mostRecentModifiedDateTime = breachModifiedDateTime;
                    descriptionId = breachName;
                }
            }

            return new Tuple<BreachCategories, string>(breachCategory, descriptionId);
        }
    }
}
