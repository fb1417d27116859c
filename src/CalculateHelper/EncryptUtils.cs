using System;
using System.Security.Cryptography;
using System.Text;

namespace Syrovex.OCR.Core.CalculateHelper
{
    /// <summary>
    /// 规则模块解密
    /// </summary>
    public static class EncryptUtils
    {
        /// <summary>
        /// text is Base64 of AES-CBC ciphertext with PKCS7 padding. The key and iv are the strings'
        /// bytes in encoding, zero-padded or cut to keyLength and ivLength bytes.
        /// </summary>
        public static string AesDecrypt(string key, string iv, string text, string encoding, int keyLength, int ivLength)
        {
            Encoding enc = Encoding.GetEncoding(encoding);
            byte[] keyBytes = enc.GetBytes(key);
            byte[] ivBytes = enc.GetBytes(iv);
            Array.Resize(ref keyBytes, keyLength);
            Array.Resize(ref ivBytes, ivLength);
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes;
                return enc.GetString(aes.DecryptCbc(Convert.FromBase64String(text), ivBytes, PaddingMode.PKCS7));
            }
        }
    }
}
