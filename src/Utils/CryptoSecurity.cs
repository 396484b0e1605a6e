using System;
using System.Security.Cryptography;
using System.Text;

namespace Api.Utils
{
    /// <summary>
    /// Encrypts account passwords before they reach the database. The key and the IV are fixed, so
    /// the same text always gives the same result and a stored key can be compared with a new one.
    /// </summary>
    public class CryptoSecurity
    {
        private static readonly byte[] Llave = Encoding.UTF8.GetBytes("OficinaVentas-Llave-AES256-2024!");
        private static readonly byte[] Vector = Encoding.UTF8.GetBytes("OficinaVentas-IV");

        /// <summary>
        /// AES-256 in CBC mode over the UTF-8 text, returned as Base64.
        /// </summary>
        public string EncryptString(string texto)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Llave;
                aes.IV = Vector;
                byte[] datos = Encoding.UTF8.GetBytes(texto);
                return Convert.ToBase64String(aes.EncryptCbc(datos, aes.IV));
            }
        }
    }
}
