using System;
using System.Security.Cryptography;

namespace MireRa.CommonUtils.Authorization
{
    /// <summary>
    /// A new 2048-bit RSA key pair written in the chosen format: XML key strings, the CSP key
    /// blob in Base64 (ASN), or that blob between PEM header lines.
    /// </summary>
    public class KeyPair
    {
        public KeyPair(KeyFormat format)
        {
            Format = format;
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                PublicKey = Write(rsa, false);
                PrivateKey = Write(rsa, true);
            }
        }

        public KeyFormat Format { get; private set; }

        public string PublicKey { get; private set; }

        public string PrivateKey { get; private set; }

        private string Write(RSACryptoServiceProvider rsa, bool includePrivate)
        {
            if (Format == KeyFormat.XML)
            {
                return rsa.ToXmlString(includePrivate);
            }
            string blob = Convert.ToBase64String(rsa.ExportCspBlob(includePrivate));
            if (Format == KeyFormat.PEM)
            {
                string name = includePrivate ? "RSA PRIVATE KEY" : "PUBLIC KEY";
                return "-----BEGIN " + name + "-----\n" + blob + "\n-----END " + name + "-----";
            }
            return blob;
        }
    }
}
