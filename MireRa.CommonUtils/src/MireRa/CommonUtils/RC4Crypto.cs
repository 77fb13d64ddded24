/*
 * Encrypts a string into a text token. The key is hashed with MD5 into sub-keys, and the input is
 * prefixed with a ten-digit expiry field and a 16-character MD5 check. The whole payload is XORed
 * with an RC4 keystream and then Base64 encoded. encode and encodenew both run these steps with
 * the class constant key through the shared Instance; encode first turns null or empty input into
 * an empty string.
 */
namespace MireRa.CommonUtils
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;

    public class RC4Crypto
    {
        private const string UC_KEY = "YOUR_UC_KEY";
        /// <summary>
        /// Created once when the type loads; the class has no instance fields, so this one object
        /// is shared.
        /// </summary>
        private static RC4Crypto _instance = new RC4Crypto();

        public static RC4Crypto Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Returns the lowercase 32-character hex MD5 of the UTF-8 bytes, since the ToUpper and
        /// later ToLower cancel out; null or empty input gives null.
        /// </summary>
        private string md5(string password)
        {
            if (!String.IsNullOrEmpty(password))
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] data = UTF8Encoding.UTF8.GetBytes(password);
                data = md5.ComputeHash(data);
                StringBuilder builder = new StringBuilder();
                foreach (byte @byte in data)
                {
                    builder.Append(@byte.ToString("x2").ToUpper());
                }
                return builder.ToString().ToLower();
            }
            return null;
        }

        private string base64_encode(String input)
        {
            try
            {
                // Latin-1 maps each char from 0 to 255 to exactly one byte, so the XOR output,
                // whose chars are all below 256, is encoded byte for byte; any exception makes the
                // method return null.
                return Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(input));
            }
            catch (Exception) { }
            return null;
        }

        private string substr(string input, int begin, int length)
        {
            return input.Substring(begin, length);
        }

        private string substr(string input, int begin)
        {
            // A positive begin counts from the start; zero or a negative value counts back from
            // the end, so substr("abcdef", -2) gives "ef" and begin 0 gives the whole string.
            if (begin > 0)
            {
                return input.Substring(begin);
            }
            return input.Substring(input.Length + begin);
        }

        /// <summary>
        /// Latin-1 text keeps one char per byte as before; only text with chars above 255 goes as its UTF-8 bytes.
        /// </summary>
        private string byte_string(string input)
        {
            // Keeping every char at 255 or below lets the XOR loop and the Latin-1 step in
            // base64_encode treat each char as one byte.
            return input.Any(c => c > 255) ? Encoding.GetEncoding("iso-8859-1").GetString(Encoding.UTF8.GetBytes(input)) : input;
        }

        private string sprintf(string format, long input)
        {
            // Keeps the last ten characters, so 42 becomes "0000000042"; callers pass only zero or
            // a positive value.
            string result = "0000000000" + input.ToString();
            return result.Substring(result.Length - 10);
        }

        public virtual string encode(string @string)
        {
            // Null and empty input return an empty string without being encrypted; encodenew has
            // no such check.
            if (string.IsNullOrEmpty(@string))
            {
                return "";
            }
            return uc_authcode(@string, UC_KEY);
        }

        public virtual string encodenew(string @string)
        {
            return uc_authcodenew(@string, UC_KEY);
        }

        private string uc_authcodenew(string @string, string key)
        {
            // The overload fixes expiry at 0, so the payload always begins with ten zeros.
            return uc_authcodenew(@string, key, 0);
        }

        private string uc_authcodenew(string @string, string key, int expiry)
        {
            // The key becomes 32 hex characters, and keya and keyb are the MD5 hashes of its two
            // 16-character halves.
            key = md5(key != null ? key : UC_KEY);
            String keya = md5(substr(key, 0, 16));
            String keyb = md5(substr(key, 16, 16));
            String keyc = "a";
            // cryptkey is keya followed by MD5(keya + "a"), 64 characters in all, so rndkey below
            // repeats it four times across its 256 slots.
            String cryptkey = keya + md5((new StringBuilder(keya.ToString())).Append(keyc).ToString());
            int key_length = cryptkey.Length;
            // Payload layout: the ten-digit expiry, then the first 16 hex characters of MD5(input
            // + keyb), then the input itself; for "abc" that is 10 + 16 + 3 = 29 characters.
            @string = sprintf("%010d", expiry > 0 ? expiry : 0) + substr(md5((new StringBuilder(@string.ToString())).Append(keyb).ToString()), 0, 16) + @string;
            @string = byte_string(@string);
            int string_length = @string.Length;
            StringBuilder result = new StringBuilder();
            int[] box = new int[256];
            for (int i = 0; i < 256; i++)
            {
                box[i] = i;
            }
            int[] rndkey = new int[256];
            for (int i = 0; i <= 255; i++)
            {
                rndkey[i] = cryptkey[i % key_length];
            }
            int j = 0;
            // Key scheduling mixes the key characters into the identity permutation; box stays a
            // permutation of 0 to 255 because entries are only ever swapped.
            for (int i = 0; i < 256; i++)
            {
                j = (j + box[i] + rndkey[i]) % 256;
                int tmp = box[i];
                box[i] = box[j];
                box[j] = tmp;
            }
            j = 0;
            int a = 0;
            // Each step swaps two box entries and XORs one payload char with the byte they select,
            // so the output has exactly string_length chars.
            for (int i = 0; i < string_length; i++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                int tmp = box[a];
                box[a] = box[j];
                box[j] = tmp;
                result.Append((char)(@string[i] ^ box[(box[a] + box[j]) % 256]));
            }
            // The Base64 padding is stripped and keyc is prepended: 29 bytes encode to 40
            // characters with one '=', which leaves 39, and the prefix brings the token to 40.
            return keyc + base64_encode(result.ToString()).Replace("=", "");
        }

        private string uc_authcode(string @string, string key)
        {
            // The overload fixes expiry at 0, the same as in uc_authcodenew.
            return uc_authcode(@string, key, 0);
        }

        private string uc_authcode(string @string, string key, int expiry)
        {
            // Same steps as uc_authcodenew, line for line, so both give the same output for the
            // same input and key.
            key = md5(key != null ? key : UC_KEY);
            String keya = md5(substr(key, 0, 16));
            String keyb = md5(substr(key, 16, 16));
            String keyc = "a";
            String cryptkey = keya + md5((new StringBuilder(keya.ToString())).Append(keyc).ToString());
            int key_length = cryptkey.Length;
            @string = sprintf("%010d", expiry > 0 ? expiry : 0) + substr(md5((new StringBuilder(@string.ToString())).Append(keyb).ToString()), 0, 16) + @string;
            @string = byte_string(@string);
            int string_length = @string.Length;
            StringBuilder result = new StringBuilder();
            int[] box = new int[256];
            for (int i = 0; i < 256; i++)
            {
                box[i] = i;
            }
            int[] rndkey = new int[256];
            for (int i = 0; i <= 255; i++)
            {
                rndkey[i] = cryptkey[i % key_length];
            }
            int j = 0;
            for (int i = 0; i < 256; i++)
            {
                j = (j + box[i] + rndkey[i]) % 256;
                int tmp = box[i];
                box[i] = box[j];
                box[j] = tmp;
            }
            j = 0;
            int a = 0;
            for (int i = 0; i < string_length; i++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                int tmp = box[a];
                box[a] = box[j];
                box[j] = tmp;
                result.Append((char)(@string[i] ^ box[(box[a] + box[j]) % 256]));
            }
            return keyc + base64_encode(result.ToString()).Replace("=", "");
        }

    }
}
