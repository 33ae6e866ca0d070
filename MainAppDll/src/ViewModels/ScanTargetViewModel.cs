using ActiveDirectoryUtils;
using System;

namespace MainAppDll.ViewModels
{
    /// <summary>
    /// The Scan Target View Model.
    /// </summary>
    public class ScanTargetViewModel : BaseViewModel
    {
        /// <summary>
        /// The Active Directory Domain to scan
        /// </summary>
        private string domainDnsName;

        /// <summary>
        /// The Active Directory Domain Controller to scan.
        /// </summary>
        private string domainController;

        /// <summary>
        /// Gets or sets the Active Directory Domain to scan.
        /// </summary>
        public string DomainDnsName
        {
            get
            {
                return this.domainDnsName;
            }

            set
            {
                // Setting null throws here, because Trim is called on the value without a null
                // check; stored values are always trimmed.
                this.domainDnsName = value.Trim();
                this.RaisePropertyChanged("DomainDnsName");
            }
        }

        /// <summary>
        /// Gets or sets the Active Directory Domain Controller to scan.
        /// </summary>
        public string DomainController
        {
            get
            {
                return this.domainController;
            }

            set
            {
                this.domainController = value.Trim();
                this.RaisePropertyChanged("DomainController");
            }
        }

        /// <summary>
        /// Validates the view model.
        /// </summary>
        /// <param name="errorMessage">Output parameter containing the validation error message.</param>
        /// <returns>True if no validation errors. Out parameter holding the errors if any.</returns>
        public bool Validate(out string errorMessage)
        {
            // Empty on success; on failure it holds the first failing check's message, since each
            // check returns immediately.
            errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(this.DomainDnsName))
            {
                errorMessage = Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomain;
                return false;
            }

            // Syntax is checked before the resolution below, so a malformed name returns early and
            // never reaches the lookup.
            if (!DomainValidator.IsValidDomain(this.DomainDnsName))
            {
                errorMessage = Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomain;
                return false;
            }

            // Rejects a domain that passes the syntax check but yields no distinguished name, so a
            // well-formed name that cannot be resolved fails with the same domain message.
            if(string.IsNullOrWhiteSpace(new DistinguishedNameFromDnsNameComputer().GetDNFromDnsName(this.DomainDnsName)))
            {
                errorMessage = Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomain;
                return false;
            }

            // The domain checks run first, so a bad domain is reported even when the controller is
            // also blank.
            if (string.IsNullOrWhiteSpace(this.DomainController))
            {
                errorMessage = Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomainController;
                return false;
            }

            // The controller passes if it is either a valid IP address or a valid computer name;
            // only when both checks fail is it rejected.
            if (!IPAddressValidator.IsValidIPAddress(this.DomainController) && !ComputerNameValidator.IsValidComputerName(this.domainController))
            {
                errorMessage = Properties.Resources.IDS_ScanTargetValidationErrorInvalidDomainController;
                return false;
            }

            return true;
        }

    }
}
