/*
 * Encrypts and decrypts strings with RijndaelManaged, using a key and IV built from fixed strings
 * and exchanging Base64 text. Before each operation, GetLegalKey and GetLegalIV fit those strings
 * to the lengths the algorithm currently expects, so any instance can decrypt what another
 * produced. Encrypto goes from UTF-8 bytes through the encryptor to Base64, and Decrypto reverses
 * the chain and reads the plaintext back as text.
 */
using System;
using System.Text;

using System.Security.Cryptography; //ICryptoTransform类
using System.IO;     //MemoryStream和CryptoStream类

namespace Talnevia.fun
{
    public class SymmetricMethod
    {
        /// <summary>
        /// 对称算法RijndaelManaged类是最新推出的算法，也是系统推荐使用的算法
        /// 对称算法类主要包含以下成员：
        /// Key         密钥
        /// BLockSize   数据分组大小
        /// IV          初始向量
        /// Mode        分组模式
        /// Padding     填充模式
        /// </summary>
        private SymmetricAlgorithm mobjCryptoService;

        //密钥也相当于密码
        private string Key;
        public SymmetricMethod()
        {
            mobjCryptoService = new RijndaelManaged();
            Key = "YOUR_KEY_PLACEHOLDER";
        }

        //获取密钥
        private byte[] GetLegalKey()
        {
            string sTemp = Key;
            // GenerateKey is used only to learn the key size in bytes, and the random key is
            // discarded once Encrypto or Decrypto assigns the returned bytes. With
            // RijndaelManaged's default 256-bit key, that length is 32.
            mobjCryptoService.GenerateKey();//此方法用于在未指定它们时自动生成密钥
            int KeyLength = mobjCryptoService.Key.Length;
            if (sTemp.Length > KeyLength)
            {
                sTemp = sTemp.Substring(0, KeyLength);
            }
            else if (sTemp.Length < KeyLength)
            {
                // A 10-character string is padded with 22 spaces to reach 32, and a 40-character
                // one is cut to its first 32. ASCII encoding turns any non-ASCII character into
                // '?'.
                sTemp = sTemp.PadRight(KeyLength, ' ');//用指定的Unicode字符右填充长度
            }
            return Encoding.ASCII.GetBytes(sTemp);//返回密码
        }

        //初始化向量（相当于加盐）
        private byte[] GetLegalIV()
        {
            string sTemp = "YOUR_IV_PLACEHOLDER";
            // Same pattern for the IV, whose length follows the default 128-bit block size and so
            // is 16 bytes.
            mobjCryptoService.GenerateIV();//此方法用于在未指定它们时自动生成初始化向量
            int IVLength = mobjCryptoService.IV.Length;
            if (sTemp.Length > IVLength)
            {
                sTemp = sTemp.Substring(0, IVLength);
            }
            else if (sTemp.Length < IVLength)
            {
                sTemp = sTemp.PadRight(IVLength, ' ');
            }
            return Encoding.ASCII.GetBytes(sTemp);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Source"></param>
        /// <returns></returns>
        public string Encrypto(string Source)
        {
            byte[] bytIn = Encoding.UTF8.GetBytes(Source);//将字符编码为一个字节序列
            MemoryStream ms = new MemoryStream();//创建其支持存储区为内存的流
            mobjCryptoService.Key = GetLegalKey();//设置密钥
            mobjCryptoService.IV = GetLegalIV();//设置初始化向量
            ICryptoTransform encrypto = mobjCryptoService.CreateEncryptor();//利用提供的密钥和 IV 创建对称加密器对象
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Write);//定义将数据流链接到加密转换的流
            cs.Write(bytIn, 0, bytIn.Length);//写入
            // Writes the final padded block. Without this call the output would be short and would
            // fail to decrypt.
            cs.FlushFinalBlock();//清除此流缓冲区的数据并使所有缓冲数据写入到基础数据源或储存库
            ms.Close();//关闭当前流
            // MemoryStream.ToArray still returns the buffered bytes after Close.
            byte[] bytOut = ms.ToArray();//将流内容保存到数组中
            cs.Dispose();
            encrypto.Dispose();
            return Convert.ToBase64String(bytOut);//将一个字节数组转换为其等效的以 64 为基的数字编码字符串的形式
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="Source"></param>
        /// <returns></returns>
        public string Decrypto(string Source)
        {
            // Throws a FormatException on text that is not Base64. A wrong key, a wrong IV or
            // altered data surfaces as a CryptographicException when the stream is read.
            byte[] bytIn = Convert.FromBase64String(Source);//将以64为基的数字编码字符串的子集转换为等效的8位无符号整型数组
            MemoryStream ms = new MemoryStream(bytIn, 0, bytIn.Length);//以数组的形式创建其支持存储区为内存的流
            mobjCryptoService.Key = GetLegalKey();
            mobjCryptoService.IV = GetLegalIV();
            ICryptoTransform decrypto = mobjCryptoService.CreateDecryptor();//利用提供的密钥和 IV 创建对称解密器对象      
            CryptoStream cs = new CryptoStream(ms, decrypto, CryptoStreamMode.Read);//定义将数据流链接到解密转换的流
            StreamReader sr = new StreamReader(cs);
            using (decrypto)
            using (sr)
                return sr.ReadToEnd();
        }
    }
}
