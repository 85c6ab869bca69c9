/*
 * Wraps .NET cryptography behind static string-in, string-out methods. It covers DES and AES
 * encryption with text as UTF-8 and ciphertext as Base64, MD5 digests as hex or Base64, plain
 * Base64 text coding, and RSA key generation with chunked RSA encryption. DES always uses the
 * class's fixed DesKey and DesIv, while AES and RSA take their key from the caller. Each method
 * creates and disposes its own provider, so calls share no cryptographic state. Methods must be
 * used in pairs: DecryptDes reverses EncryptDes, DecryptAes needs the same key string as
 * EncryptAes, and DecryptRSA needs the private-key XML of the pair used for EncryptRSA.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace XPromterLite.Tools
{
    /// <summary>
    /// 加解密方法封装
    /// </summary>
    public class EncryptHelper
    {
        #region Des加解密算法

        /// <summary>
        /// Des加解密密钥
        /// </summary>
        public const string DesKey = "DES_KEY_PLACEHOLDER";

        /// <summary>
        /// Des向量（必须是8个字节）
        /// </summary>
        public static byte[] DesIv = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// 获取Des密钥，密钥长度不足8位时其后填充相应个数的0
        /// </summary>
        /// <param name="key">初始的密钥字符串</param>
        /// <returns>8位的密钥数组</returns>
        private static byte[] GetDesKey(string key)
        {
            // Null or empty throws; any other key is forced to exactly 8 characters. For example,
            // abc becomes abc00000, and a 10-character key keeps its first 8.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Des密钥不能为空");
            }
            if (key.Length > 8)
            {
                key = key.Substring(0, 8);
            }
            if (key.Length < 8)
            {
                key = key.PadRight(8, '0');
            }
            // DES needs an 8-byte key, so the key must be ASCII: a non-ASCII character encodes to
            // several UTF-8 bytes, and the array then grows past 8, which DES does not accept.
            return Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// Des加密
        /// </summary>
        /// <param name="source">待加密的字符串</param>
        /// <returns>已加密的Base64编码的字符串</returns>
        public static string EncryptDes(string source)
        {
            // The provider keeps its default CBC mode and PKCS7 padding, so DesIv starts the
            // chaining. The output is the UTF-8 length rounded up to the next multiple of 8: 5
            // bytes give 8, and exactly 8 give 16 because a whole padding block is added.
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] bKey = GetDesKey(DesKey);
                byte[] bIv = DesIv;
                byte[] bSourceText = Encoding.UTF8.GetBytes(source);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(bKey, bIv), CryptoStreamMode.Write))
                    {
                        cs.Write(bSourceText, 0, bSourceText.Length);
                        // FlushFinalBlock writes the padded last block into ms; reading ms before
                        // it would lose that block.
                        cs.FlushFinalBlock();
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Des解密
        /// </summary>
        /// <param name="source">待解密的Base64编码的字符串</param>
        /// <returns>解密出来的原始字符串</returns>
        public static string DecryptDes(string source)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] bKey = GetDesKey(DesKey);
                byte[] bIv = DesIv;
                // Invalid Base64 throws FormatException here. A wrong key, wrong IV or truncated
                // ciphertext surfaces as a CryptographicException when FlushFinalBlock checks the
                // padding.
                byte[] bSourceText = Convert.FromBase64String(source);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(bKey, bIv), CryptoStreamMode.Write))
                    {
                        cs.Write(bSourceText, 0, bSourceText.Length);
                        cs.FlushFinalBlock();
                        // Bytes are turned back into text as UTF-8, the encoding EncryptDes used.
                        return Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
            }
        }

        #endregion

        #region Aes加解密算法

        /// <summary>
        /// Aes密钥
        /// </summary>
        public static string AesKey = "AES_KEY_PLACEHOLDER";

        /// <summary>
        /// 获得密钥
        /// </summary>
        /// <returns>密钥</returns>
        private static byte[] GetAesKey(string key)
        {
            // Shapes the key like GetDesKey but to 32 characters, giving a 256-bit key for ASCII
            // input; for example, secret is followed by 26 zero characters. Non-ASCII characters
            // make the array longer than 32, which the Key setter rejects.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Aes密钥不能为空");
            }
            if (key.Length < 32)
            {
                key = key.PadRight(32, '0');
            }
            if (key.Length > 32)
            {
                key = key.Substring(0, 32);
            }
            return Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// Aes加密算法
        /// </summary>
        /// <param name="source">待加密字符串</param>
        /// <param name="key">密钥,长度32</param>
        /// <returns>已加密的Base64编码的字符串</returns>
        public static string EncryptAes(string source, string key)
        {
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                // ECB uses no IV, so only the key must match between EncryptAes and DecryptAes.
                // Mode and padding are set identically in both methods.
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = aesProvider.CreateEncryptor())
                {
                    byte[] bSource = Encoding.UTF8.GetBytes(source);
                    // TransformFinalBlock handles the whole input in one call and adds PKCS7
                    // padding, so the result is a multiple of 16 bytes; for example, 20 UTF-8
                    // bytes give 32.
                    byte[] resultArray = cTransform.TransformFinalBlock(bSource, 0, bSource.Length);
                    // Clear runs after resultArray is produced, so it does not affect the returned
                    // value.
                    aesProvider.Clear();
                    return Convert.ToBase64String(resultArray, 0, resultArray.Length);
                }
            }
        }

        /// <summary>
        /// Aes解密
        /// </summary>
        /// <param name="source">待解密的Base64编码的字符串</param>
        /// <param name="key">密钥,长度32</param>
        /// <returns>解密出来的原始字符串</returns>
        public static string DecryptAes(string source, string key)
        {
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = aesProvider.CreateDecryptor())
                {
                    // Invalid Base64 throws FormatException; a different key usually fails the
                    // padding check with a CryptographicException.
                    byte[] bSource = Convert.FromBase64String(source);
                    byte[] resultArray = cTransform.TransformFinalBlock(bSource, 0, bSource.Length);
                    aesProvider.Clear();
                    return Encoding.UTF8.GetString(resultArray);
                }
            }
        }

        #endregion

        #region MD5加密算法

        /// <summary>
        /// 生成字符串的MD5散列码
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static string GenerateMD5(string txt)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.Default depends on the runtime and the system code page, so the digest
                // of non-ASCII text depends on the machine it is computed on.
                byte[] s = Encoding.Default.GetBytes(txt);
                byte[] f = md5.ComputeHash(s);
                //以下为生成32位MD5混淆码
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < f.Length; i++)
                {
                    // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
                    // characters.
                    sb.Append(f[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 生成文件的MD5散列码
        /// </summary>
        /// <param name="inputStream"></param>
        /// <returns></returns>
        public static string GenerateMD5(Stream inputStream)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Hashes from the stream's current position to its end. The stream is neither
                // rewound nor closed, so the caller owns it and must position it first.
                byte[] f = md5.ComputeHash(inputStream);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < f.Length; i++)
                {
                    sb.Append(f[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 返回一个hashcode串
        /// </summary>
        /// <param name="valStr"></param>
        /// <returns></returns>
        public static string GetHash(string valStr)
        {
            HashAlgorithm algorithm = HashAlgorithm.Create("MD5");
            // Unlike GenerateMD5, the bytes come from the GB2312 code page and the 16-byte digest
            // is returned as 24 Base64 characters rather than 32 hex digits.
            byte[] bytValue = Encoding.GetEncoding("GB2312").GetBytes(valStr);
            byte[] hash = algorithm.ComputeHash(bytValue);
            return Convert.ToBase64String(hash);
        }
        #endregion

        #region Base64加解密
        /// <summary>
        /// 对字符进行Base64编码，默认UTF8编码
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }

        /// <summary>
        /// 对字符进行Base64编码
        /// </summary>
        /// <param name="encodeType"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(Encoding encodeType, string source)
        {
            string returnValue = string.Empty;
            // GetBytes sits outside the try, so a null source throws to the caller. Decoding must
            // use the same encoding that was given here.
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                returnValue = Convert.ToBase64String(bytes);
            }
            catch
            {
                returnValue = source;
            }
            return returnValue;
        }

        /// <summary>
        /// 对字符进行Base64解码，默认UTF8
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }

        /// <summary>
        /// 对字符进行Base64解码
        /// </summary>
        /// <param name="encodeType"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            string returnValue = string.Empty;
            // Only the byte-to-text step is guarded: invalid Base64 throws FormatException to the
            // caller, while an encoding that throws on bad bytes makes the method return the input
            // unchanged.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                returnValue = encodeType.GetString(bytes);
            }
            catch
            {
                returnValue = result;
            }
            return returnValue;
        }
        #endregion

        #region RSA非对称加密
        /// <summary>
        /// 获取RSA非对称加密的公钥和私钥
        /// </summary>
        /// <param name="valPrivateKey">私钥</param>
        /// <param name="valPublicKey">公钥</param>
        /// <returns>公钥与私钥</returns>
        public static bool GetRSAKeyPair(out string valPrivateKey, out string valPublicKey)
        {
            try
            {
                using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
                {
                    // Passing true includes the private parameters; false exports only the public
                    // modulus and exponent, which is enough for EncryptRSA.
                    valPrivateKey = rsaProvider.ToXmlString(true);
                    valPublicKey = rsaProvider.ToXmlString(false);
                    return true;
                }
            }
            catch (Exception eError)
            {
                // Both out parameters must be set on every path, so failure assigns empty strings
                // alongside false.
                valPrivateKey = valPublicKey = "";
                return false;
            }
        }

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="key">RSA密钥</param>
        /// <param name="str">待加密的字符串</param>
        /// <returns>已加密的字符串</returns>
        public static string EncryptRSA(string key, string str)
        {
            try
            {
                using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
                {
                    byte[] valueBytes = Encoding.UTF8.GetBytes(str);
                    // Either the private or the public key XML works here, since encryption uses
                    // only the public part.
                    rsaProvider.FromXmlString(key);
                    // PKCS#1 v1.5 padding (Encrypt with false) costs 11 bytes per block, so each
                    // plaintext chunk is at most KeySize/8 - 11 bytes: 117 for a 1024-bit key.
                    int bufferSize = rsaProvider.KeySize / 8 - 11;
                    byte[] buffer = new byte[bufferSize];
                    using (MemoryStream inputStream = new MemoryStream(valueBytes),
                        outputStream = new MemoryStream())
                    {
                        while (true)
                        {
                            int readSize = inputStream.Read(buffer, 0, bufferSize);
                            if (readSize <= 0)
                            {
                                break;
                            }
                            byte[] temp = new byte[readSize];
                            Array.Copy(buffer, 0, temp, 0, readSize);
                            // Each chunk encrypts to exactly KeySize/8 bytes. For example, 300
                            // UTF-8 bytes with a 1024-bit key split into 117, 117 and 66 bytes and
                            // give 3 x 128 = 384 bytes before Base64.
                            byte[] encryptedBytes = rsaProvider.Encrypt(temp, false);
                            outputStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                        }
                        return Convert.ToBase64String(outputStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="key">RSA密钥</param>
        /// <param name="str">待解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public static string DecryptRSA(string key, string str)
        {
            try
            {
                using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
                {
                    byte[] encryptedBytes = Convert.FromBase64String(str);
                    // Needs the private key XML, since a public-only key cannot decrypt.
                    rsaProvider.FromXmlString(key);
                    // Reads whole ciphertext blocks of KeySize/8 bytes, matching what EncryptRSA
                    // wrote, so the 384-byte example splits back into three 128-byte blocks. With
                    // a key of another size the blocks misalign and Decrypt throws.
                    int bufferSize = rsaProvider.KeySize / 8;
                    byte[] buffer = new byte[bufferSize];
                    using (MemoryStream inputStream = new MemoryStream(encryptedBytes),
                        outputStream = new MemoryStream())
                    {
                        while (true)
                        {
                            int readSize = inputStream.Read(buffer, 0, bufferSize);
                            if (readSize <= 0)
                            {
                                break;
                            }
                            byte[] temp = new byte[readSize];
                            Array.Copy(buffer, 0, temp, 0, readSize);
                            byte[] rawBytes = rsaProvider.Decrypt(temp, false);
                            outputStream.Write(rawBytes, 0, rawBytes.Length);
                        }
                        return Encoding.UTF8.GetString(outputStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
