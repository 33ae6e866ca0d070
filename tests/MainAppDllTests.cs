/*
 * Checks the scan target view model: validation of the domain name and the domain controller, plus
 * the trimming and change notification of both properties.
 */
using System.Collections.Generic;
using MainAppDll.ViewModels;
using Xunit;

namespace Tests
{
    public class MainAppDllTests
    {
        /// <summary>
        /// Validate returns true exactly when its message is empty; the helper asserts that pairing
        /// and returns the message, so an empty result means valid.
        /// </summary>
        private static string Validate(string domain, string controller)
        {
            var viewModel = new ScanTargetViewModel { DomainDnsName = domain, DomainController = controller };
            Assert.Equal(viewModel.Validate(out string message), message == string.Empty);
            return message;
        }

        [Fact]
        public void ValidDomainWithControllerNameOrAddressPasses()
        {
            Assert.Equal(string.Empty, Validate("corp.example.com", "dc01"));
            Assert.Equal(string.Empty, Validate("corp.example.com", "dc01.corp.example.com"));
            // A single-label domain is accepted, and the controller may be a host name, a full DNS
            // name, an IPv4 or an IPv6 address.
            Assert.Equal(string.Empty, Validate("corp", "10.0.0.5"));
            Assert.Equal(string.Empty, Validate("corp.example.com", "fe80::1"));
        }

        [Theory]
        [InlineData("", "dc01")]
        [InlineData("corp..example.com", "dc01")]
        public void EmptyOrMalformedDomainFails(string domain, string controller)
        {
            // Both bad domain forms give the domain error text from the resources.
            Assert.Equal(MainAppDll.Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomain, Validate(domain, controller));
            Assert.StartsWith("Please enter a valid domain name", Validate(domain, controller));
        }

        [Theory]
        [InlineData("")]
        [InlineData("dc01-of-the-head-office")]
        [InlineData("dc 01")]
        public void EmptyOrMalformedControllerFails(string controller)
        {
            // An empty controller, the long hyphenated name and a name with a space all give the
            // controller error text.
            Assert.Equal(MainAppDll.Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomainController, Validate("corp.example.com", controller));
        }

        [Fact]
        public void ValuesAreStoredTrimmedAndChangesAreNamed()
        {
            var viewModel = new ScanTargetViewModel();
            var changed = new List<string>();
            // Collects the property names in the order of the notifications.
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.DomainDnsName = "  corp.example.com ";
            viewModel.DomainController = " dc01 ";

            Assert.Equal("corp.example.com", viewModel.DomainDnsName);
            Assert.Equal("dc01", viewModel.DomainController);
            // Each setter raises exactly one notification, named after its property.
            Assert.Equal(new[] { "DomainDnsName", "DomainController" }, changed);
        }
    }
}
