/*
 * Checks the breach and exposure data models against JSON built the way the server sends it.
 * BreachDataObject encrypts each password with AES-256-CBC under the SHA-256 of the access key and
 * a fixed IV, and files it under a breach id whose description sits in the breaches map.
 * BreachData must decrypt with the same key, hash each password and pair it with that description.
 * The Identities JSON feeds ExposedData, whose index maps emails and first#last names to breach
 * categories and the latest breach, and whose descriptions come back without HTML.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Core;
using Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        private const string AccessKey = "access-key-1";
        /// <summary>
        /// Fixed IV of the bytes 1 to 16, sent base64 in the object so the decrypting side uses the
        /// same one.
        /// </summary>
        private static readonly byte[] Iv = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        /// <summary>
        /// A breach data object as the server sends it: each password AES-256-CBC encrypted with
        /// the SHA-256 of the access key and the object's IV.
        /// </summary>
        private static JObject BreachDataObject(string domain, params string[] passwords)
        {
            // Each encrypted password becomes a property name under the domain, with the breach id
            // 7 as its value, which the breaches map describes.
            var hashes = new JObject();
            foreach (string password in passwords)
            {
                hashes[Encrypt(password)] = "7";
            }

            return new JObject
            {
                ["iv"] = Convert.ToBase64String(Iv),
                ["domains"] = new JObject { [domain] = hashes },
                ["breaches"] = new JObject { ["7"] = "Collection #7" },
            };
        }

        private static string Encrypt(string password)
        {
            using (var aes = Aes.Create())
            using (var sha256 = SHA256.Create())
            {
                // The key is the 32-byte SHA-256 of the ASCII access key, which gives AES-256; the
                // Aes defaults make it CBC with PKCS7 padding.
                aes.Key = sha256.ComputeHash(Encoding.ASCII.GetBytes(AccessKey));
                aes.IV = Iv;
                byte[] plain = Encoding.UTF8.GetBytes(password);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Upper-case hex without separators, the form of the expected hash string.
        /// </summary>
        private static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", string.Empty);

        [Fact]
        public void BreachEntriesAreNtHashesWithTheirBreachDescription()
        {
            // The round trip through JsonConvert yields the same kind of dynamic JSON the
            // production code receives.
            dynamic breachDataObject = JsonConvert.DeserializeObject(BreachDataObject("corp.example.com", "Password1").ToString());
            // The lookup ignores case: mixed-case input finds the lower-case domain.
            var entry = Assert.Single(new BreachData(breachDataObject).GetBreachEntries("Corp.Example.COM", AccessKey));
            // Item1 holds the hash bytes of the decrypted password, compared as hex; Item2 is the
            // breach description.
            Assert.Equal("64F12CDDAA88057E06A81B54E73B949B", Hex(entry.Item1));
            Assert.Equal("Collection #7", entry.Item2);
        }

        [Fact]
        public void WrongKeyUnknownOrNullDomainGiveNoEntries()
        {
            // The JObject is passed straight in as dynamic, without the round trip.
            var breachData = new BreachData((dynamic)BreachDataObject("corp.example.com", "Password1"));
            // A wrong key gives no entries instead of an error, as do an unknown domain and a null
            // one.
            Assert.Empty(breachData.GetBreachEntries("corp.example.com", "wrong-key"));
            Assert.Empty(breachData.GetBreachEntries("other.example.com", AccessKey));
            Assert.Empty(breachData.GetBreachEntries(null, AccessKey));
        }

        [Fact]
        public void SeveralObjectsMergeAndTotalCountsAcrossDomains()
        {
            // The two objects are merged: TotalEntries counts all three passwords across both
            // domains, and each domain keeps its own entries.
            var breachData = new BreachData(new dynamic[] { BreachDataObject("a.example.com", "one", "two"), BreachDataObject("b.example.com", "three") });
            Assert.Equal(3, breachData.TotalEntries);
            Assert.Equal(2, breachData.GetBreachEntries("a.example.com", AccessKey).Count());
            Assert.Equal("Collection #7", breachData.GetBreachEntries("b.example.com", AccessKey).Single().Item2);
            Assert.Equal("Collection #7", breachData.GetBreachDescription("7"));
        }

        /// <summary>
        /// Single-quoted JSON, which Json.NET accepts; it covers identities keyed by email and by
        /// name, a breach without a date, an identity without breaches, a repeated name in other
        /// casing, and HTML in descriptions.
        /// </summary>
        private const string Identities = @"{ 'request': { 'domain': 'corp.example.com' }, 'identities': [
            { 'email': 'Ann@Corp.example.com', 'breaches': [
                { 'name': 'Old', 'description': 'Old <b>leak</b>', 'dataClasses': [ 'Email addresses', 'Passwords' ], 'modifiedDate': '2019-03-01T00:00:00' },
                { 'name': 'New', 'description': 'See <a href=""https://x.example"">details</a> here', 'dataClasses': [ 'Names' ], 'modifiedDate': '2021-07-15T00:00:00' } ] },
            { 'firstName': 'Bob', 'lastName': 'Lee', 'pages': [ 'page' ] },
            { 'email': 'carl@corp.example.com', 'pages': [ 'page' ], 'breaches': [ { 'name': 'Partial', 'description': 'no date' } ] },
            { 'email': 'nobody@corp.example.com' },
            { 'firstName': 'BOB', 'lastName': 'LEE', 'breaches': [
                { 'name': 'Old', 'description': 'x', 'dataClasses': [ 'Passwords' ], 'modifiedDate': '2020-01-01T00:00:00' } ] },
            { 'email': 'dora@corp.example.com', 'pages': [ 'page' ], 'breaches': [
                { 'name': 'Marks', 'description': 'Line one\n<b>two</b>, <i>three</i>. So a &lt; b', 'dataClasses': [ 'Names' ], 'modifiedDate': '2022-01-01T00:00:00' } ] } ] }";

        [Fact]
        public void ExposedIdentitiesAreIndexedWithCategoriesAndLatestBreach()
        {
            var exposed = new ExposedData(JsonConvert.DeserializeObject(Identities));
            var entries = exposed.ExposedDataEntries;

            // Ann's categories combine over both breaches, her key is lower-cased, and New, the
            // breach with the later modified date, is reported.
            Assert.Equal(Tuple.Create(BreachCategories.Password | BreachCategories.Email | BreachCategories.Social, "New"), entries["ann@corp.example.com"]);
            // Carl is indexed with Social, but his only breach has no date, so no breach name is
            // reported.
            Assert.Equal(Tuple.Create(BreachCategories.Social, (string)null), entries["carl@corp.example.com"]);
            // An identity with neither breaches nor pages is left out of the index.
            Assert.False(entries.ContainsKey("nobody@corp.example.com"));
            // The repeated name identity replaces the first and the one after it is still indexed.
            Assert.Equal(Tuple.Create(BreachCategories.Password, "Old"), entries["bob#lee"]);
            Assert.True(entries.ContainsKey("dora@corp.example.com"));
            // TotalEntries counts the indexed identities: Ann, Carl, the bob#lee name and Dora.
            Assert.Equal(4, exposed.TotalEntries);
        }

        [Fact]
        public void BreachDescriptionsComeWithoutHtml()
        {
            var exposed = new ExposedData(JsonConvert.DeserializeObject(Identities));
            // Tags are removed, and the timestamp comes from modifiedDate.
            Assert.Equal(Tuple.Create(new DateTime(2019, 3, 1), "Old leak"), exposed.GetBreachDescriptionAndTimeStamp("Old"));
            // A link keeps its text and gets its href appended in parentheses.
            Assert.Equal("See details(https://x.example) here", exposed.GetBreachDescriptionAndTimeStamp("New").Item2);
            // A breach without modifiedDate gives null.
            Assert.Null(exposed.GetBreachDescriptionAndTimeStamp("Partial"));
            // Line breaks, punctuation between tags and an encoded '<' are kept as text.
            Assert.Equal("Line one\ntwo, three. So a < b", exposed.GetBreachDescriptionAndTimeStamp("Marks").Item2);
        }
    }
}
