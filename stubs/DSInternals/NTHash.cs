// Stand-in for DSInternals.Common (not served by any registry here), with only the member that
// Core's BreachData calls; the MD4 is BouncyCastle's.
using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace DSInternals.Common.Cryptography
{
    public static class NTHash
    {
        /// <summary>
        /// The 16-byte NT hash of a password: MD4 of its UTF-16LE bytes.
        /// </summary>
        public static byte[] ComputeHash(string password)
        {
            byte[] input = Encoding.Unicode.GetBytes(password);
            var digest = new MD4Digest();
            digest.BlockUpdate(input, 0, input.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }
    }
}
