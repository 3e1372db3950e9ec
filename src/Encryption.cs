/*
 * Static string helpers for MD5 hex digests and Base64 conversion, both working on the UTF-8 bytes
 * of the text; the private constructor keeps the class from being instantiated.
 */
using System;
using System.Data;
using System.Security;
using System.Security.Cryptography;
using System.Text;


namespace CMS.Util
{
    public class Encryption
    {
        private Encryption()
        {
        }

        public static string MD5Hash(string inputString)
        {
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            
            StringBuilder sb = new StringBuilder();
			for (int i = 0; i < result.Length; i++)
            {
				// Each of the 16 hash bytes becomes two lowercase hex digits, e.g. 0x0A gives
				// "0a", so the result is always 32 characters.
				sb.AppendFormat("{0:x2}",result[i]);
			}
			return sb.ToString();
        }

        public static string MD5Hash(int inputInt)
        {
            // Hashes the integer's decimal text, so 42 hashes the same as the string "42".
            return MD5Hash(inputInt.ToString());
        }

        #region BASE64 encode/decode

        /// <summary>
        /// Base64Encode
        /// </summary>
        /// <param name="str"></param>
        /// <returns>string</returns>
        public static string Base64Encode(string str)
        {
            try
            {
                byte[] b = System.Text.Encoding.UTF8.GetBytes(str);

                return Convert.ToBase64String(b);

            }
            catch (Exception ex)
            {
                // Failures, such as a null input, are rethrown as a general Exception with the
                // original kept as its inner exception.
                throw new Exception("Error in base64Decode: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Base64Decode
        /// </summary>
        /// <param name="str"></param>
        /// <returns>string</returns>
        public static string Base64Decode(string str)
        {
            try
            {
                byte[] b = Convert.FromBase64String(str);

                return System.Text.Encoding.UTF8.GetString(b);
            }
            catch (Exception ex)
            {
                // Input that is not valid Base64 fails in FromBase64String and is rewrapped the
                // same way.
                throw new Exception("Error in base64Decode: " + ex.Message, ex);
            }

        }

        #endregion
    }
}
