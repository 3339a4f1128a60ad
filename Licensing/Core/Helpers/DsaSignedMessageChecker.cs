/*
 * Verifies DSA-signed license data with a public key loaded from XML and returns the message bytes
 * only when the SHA-1 based signature matches. InitializeFromXmlString must run before
 * CheckDsaSignatureAndGetMessage, since the key object is created there.
 */
using System;
using System.Security.Cryptography;
using Licensing.Core.Helpers;
using SolbeRa.Licensing.Common;
using Utils;

namespace Licensing.Core.Helpers
{
    class DsaSignedMessageChecker : ISignedMessageChecker
    {
        /// <summary>
        /// Null until InitializeFromXmlString; it then holds the key used for every verification.
        /// </summary>
        private DSACryptoServiceProvider dsa;

        public void InitializeFromXmlString(string xmlString)
        {
            dsa = new DSACryptoServiceProvider(1024);
            dsa.FromXmlString(xmlString);
        }

        public byte[] CheckDsaSignatureAndGetMessage(byte[] messageWithSign)
        {
            byte[] messageBytes;
            byte[] signBytes;
            try
            {
                // ArgumentOutOfRangeException from the split is reported as
                // InvalidSignatureException, so callers deal with a single failure type.
                new ByteArraysMerger().Split(messageWithSign, out signBytes, out messageBytes);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new InvalidSignatureException(e);
            }
            var sha1 = new SHA1CryptoServiceProvider();
            var hash = sha1.ComputeHash(messageBytes);
            // The SHA-1 hash of the message part is what gets verified against the signature
            // bytes.
            bool verifyHash = dsa.VerifyHash(hash, "SHA1", signBytes);
            if (!verifyHash)
                throw new InvalidSignatureException();
            return messageBytes;
        }
    }
}
