/*
 * Turns a name into a stable identifier by hashing its UTF-8 bytes with MD5, then Base64-encoding
 * and uppercasing the hash.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Syrovex.OCR.Core.Model
{
    public static class CalculateCode
    {
        /// <summary>
        /// 唯一识别
        /// </summary>
        private static MD5 md5 = MD5.Create();

        /// <summary>
        /// 生成唯一识别MD5值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetCode(string name)
        {
            // Synchronized because the one static MD5 instance is shared by all callers. The
            // 16-byte hash always encodes to 24 characters.
            return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(name))).ToUpper();
        }
      
    }
}
