/*
 * Holds vulnerability IDs as a setting that can be cloned and compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Store
{
    public class OptionalVulnerabilitiesSetting : ICloneable, IEquatable<OptionalVulnerabilitiesSetting>
    {
        private List<string> vulnerabilities = new List<string>();
        
        /// <summary>
        /// Add one vulnerability ID per item.
        /// </summary>
        public List<string> Vulnerabilities
        {
            get => this.vulnerabilities;
            set => this.vulnerabilities = value;
        }

        public object Clone()
        {
            // MemberwiseClone copies only the list reference, so clone and original share one list
            // until Vulnerabilities is reassigned.
            return this.MemberwiseClone();
        }

        public bool Equals(OptionalVulnerabilitiesSetting other)
        {
            // Equal only when both lists hold the same IDs in the same order.
            return this.vulnerabilities.SequenceEqual(other.Vulnerabilities);
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }
}
