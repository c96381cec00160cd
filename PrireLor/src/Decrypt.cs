/*
 * Turns Base64 text back into plain text. GetDecryptData decodes it and has InternalDecrypt build
 * a Rijndael read stream keyed from a password. It then reads the stream to the end and rethrows
 * any failure as an exception carrying only a message.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace PrireLor
{
    static class Decrypt
    {
        internal static string GetDecryptData(string str, string keyCrypt)
        {
            string result;
            try
            {
                var decryptStream = InternalDecrypt(Convert.FromBase64String(str), keyCrypt);

                StreamReader streamReader = new StreamReader(decryptStream);
                result = streamReader.ReadToEnd();

                decryptStream.Close();
                decryptStream.Dispose();
                streamReader.Close();
                streamReader.Dispose();
            }
            catch (CryptographicException)
            {
                // A wrong password usually shows up as a padding mismatch, which is a
                // CryptographicException, and is reported with the wrong-key message.
                throw new Exception("Неверный ключ");
            }
            catch (Exception e)
            {
                throw new Exception((e.Message));
            }

            return result;
        }

        /// <summary>
        /// Parameter key holds the ciphertext and value the password. The 16 derived bytes give a
        /// 128-bit key, and the returned stream decrypts only as it is read.
        /// </summary>
        internal static CryptoStream InternalDecrypt(byte[] key, string value)
        {
            using (SymmetricAlgorithm algorithm = Rijndael.Create())
            {
                using (PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(value, null))
                {
                    ICryptoTransform transform = algorithm.CreateDecryptor(passwordDeriveBytes.GetBytes(16), new byte[16]);
                    return new CryptoStream(new MemoryStream(key), transform, CryptoStreamMode.Read);
                }
            }
        }
    }
}
