/*
 * Encrypts a string with DES and returns it as Base64. Null or empty input returns an empty
 * string. The same 8 bytes serve as both key and IV, so equal input always gives equal output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GroupOffice.Util
{
    /// <summary>
    /// 로그에 남기는 요청 파라미터 암호화
    /// </summary>
    public static class Crypt
    {
        private static readonly byte[] KEY = Encoding.ASCII.GetBytes("GOMSGKEY");

        public static string DESEncrypt(string plain)
        {
            if (string.IsNullOrEmpty(plain))
                return string.Empty;

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ms is read only
                // after this block closes.
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(KEY, KEY), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plain);
                    cs.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
