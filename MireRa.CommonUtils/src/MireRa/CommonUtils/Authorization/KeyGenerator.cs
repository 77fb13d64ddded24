/*
 * Key encodings, plus a factory that builds a KeyPair for a chosen format, XML by default.
 */
namespace MireRa.CommonUtils.Authorization
{
    public enum KeyFormat
    {
        ASN,
        XML,
        PEM
    }

    public class KeyGenerator
    {
        public static KeyPair GenerateKeyPair(KeyFormat format = KeyFormat.XML)
        {
            return new KeyPair(format);
        }

    }
}
