/*
 * Two string helpers. One returns the MD5 digest of the UTF-8 bytes of a string as lowercase hex
 * and logs both the input and the digest through the developer log. The other rewrites
 * dash-separated names to camelCase in key:value text and leaves the value parts as they are.
 */
using System.Security.Cryptography;
using System.Text;

namespace Quarafen.Internal {
    public static class QuarafenUtils {
        public static string GetMd5Hash(string input) {
            using (MD5 md5 = MD5.Create()) {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Create a new Stringbuilder to collect the bytes and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data and format each one as a hexadecimal string.
                for (int i = 0; i < hash.Length; i++) {
                    // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 digest
                    // becomes a 32-character string.
                    sBuilder.Append(hash[i].ToString("x2"));
                }

                // Return the hexadecimal string.
                string hashString = sBuilder.ToString();

                QuarafenLogger.LogDeveloper(string.Format("Generated Md5[{0}] from input [{1}]", hashString, input));

                return hashString;
            }
        }

        /// <summary>
        /// Outside value regions, each dash is dropped and the next character is uppercased, while
        /// every other character is lowercased. Inside value regions, characters are copied
        /// unchanged. For example, {"Ad-Unit":"a-B"} becomes {"adUnit":"a-B"}, and a trailing dash
        /// is simply dropped.
        /// </summary>
        public static string ConvertDashToCamelCase(string input) {
            StringBuilder sb = new StringBuilder();
            bool shouldConvert = false;

            bool inKeyVal = false;
            bool inStringEscape = false;
            for (int i = 0; i < input.Length; ++i) {
                char ch = input[i];

                // A colon starts a value region, and the colon itself is copied as is by the final
                // else.
                if (ch == ':') {
                    inKeyVal = true;
                }
                else if (inKeyVal && ch == '\"') {
                    // Quotes toggle string mode only inside a value, so commas within quoted
                    // values do not end the value.
                    inStringEscape = !inStringEscape;
                }

                // The comma that ends a value is then handled as key text; lowercasing leaves it
                // unchanged.
                if (inKeyVal && !inStringEscape && ch == ',') {
                    inKeyVal = false;
                }

                if (!inKeyVal && ch == '-') {
                    shouldConvert = true;
                }
                else if (!inKeyVal && shouldConvert) {
                    sb.Append(char.ToUpper(ch));
                    shouldConvert = false;
                }
                else {
                    sb.Append(inKeyVal ? ch : char.ToLower(ch));
                }
            }

            return sb.ToString();
        }
    }
}
