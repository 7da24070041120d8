/*
 * Checks a license key by decrypting it with an RC2 session key, which is itself RSA-decrypted
 * from embedded data, then verifying an extracted payload against a fixed RSA signature. It also
 * reads and writes values under one subkey of the current user's registry hive. VerifyLicenseKey
 * drives the check through CreateSessionProvider and Transform and turns every failure into false.
 * The registry helpers swallow their exceptions, so callers get null, no effect or
 * DateTime.MinValue instead.
 */
using System; 
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace Licensing
{
    internal static class LicenseValidator2
    {
        const string RegRoot = @"SOFTWARE\VELDATIX";

        /// <summary>
        /// Verify a base64 encoded license key
        /// </summary>
        /// <param name="key">License key</param>
        /// <returns>true if key is valid</returns>
        public static bool VerifyLicenseKey(string key)
        {
            string keyXml = "RSA_KEY_XML_PLACEHOLDER";
            string encryptedSessionKey = "ENCRYPTED_SESSION_KEY_PLACEHOLDER";
            string signature = "SIGNATURE_PLACEHOLDER";
            bool isValid = false;
            try
            {
                byte[] encrypted = Convert.FromBase64String(key);
                // A null provider, returned for an empty session string, makes CreateDecryptor
                // throw, and the catch below turns that into false.
                RC2CryptoServiceProvider rc2 = CreateSessionProvider(keyXml, encryptedSessionKey);
                byte[] decrypted = Transform(encrypted, rc2.CreateDecryptor());
                // The decrypted block holds 12 bytes around two payload halves: with 32 decrypted
                // bytes the payload is 20, bytes 4–13 fill its first half and bytes 18–27 its
                // second, and bytes 0–3, 14–17 and 28–31 are dropped. Fewer than 12 bytes gives a
                // negative length, which throws and becomes false.
                byte[] payload = new byte[decrypted.Length - 12];
                Array.Copy(decrypted, 4, payload, 0, payload.Length / 2);
                Array.Copy(decrypted, 8 + payload.Length / 2, payload, payload.Length / 2, payload.Length / 2);
                byte[] signatureBytes = Convert.FromBase64String(signature);
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(keyXml);
                // The payload is passed as the SHA-1 digest itself, not hashed again, so the key
                // is valid only when its reassembled bytes equal the digest the fixed signature
                // was made over.
                isValid = rsa.VerifyHash(payload, CryptoConfig.MapNameToOID("SHA1"), signatureBytes);
            }
            catch
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// The RSA private key unwraps the session data with PKCS#1 v1.5 padding, the result is
        /// read as UTF-16 XML, and the root element's attributes give the base64 IV and key. The
        /// provider exists before any step can fail, so null comes back only for an empty session
        /// string. Bad base64 or XML propagates to VerifyLicenseKey.
        /// </summary>
        private static RC2CryptoServiceProvider CreateSessionProvider(string keyXml, string encryptedSessionKey)
        {
            RC2CryptoServiceProvider rc2 = null;
            try
            {
                if (encryptedSessionKey != string.Empty)
                {
                    rc2 = new RC2CryptoServiceProvider();
                    RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                    rsa.FromXmlString(keyXml);
                    byte[] encrypted = Convert.FromBase64String(encryptedSessionKey);
                    UnicodeEncoding encoding = new UnicodeEncoding();
                    string sessionXml = encoding.GetString(rsa.Decrypt(encrypted, false));
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(sessionXml);
                    rc2.IV = Convert.FromBase64String(document.DocumentElement.GetAttribute("IV_ATTRIBUTE_NAME"));
                    rc2.Key = Convert.FromBase64String(document.DocumentElement.GetAttribute("KEY_ATTRIBUTE_NAME"));
                }
            }
            catch (CryptographicException)
            {
            }
            return rc2;
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            return transform.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Get value from registry
        /// </summary>
        /// <param name="key">Key name</param>
        public static object LoadRegistryValue(string key)
        {
            string path = @"SOFTWARE\VELDATIX";

            try
            {
                // The key is opened with write access although it is only read; a missing subkey,
                // a missing value or any exception all give null.
                using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(path, true))
                {
                    if (regkey != null)
                        return regkey.GetValue(key);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Save some key+value to the registry
        /// </summary>
        public static void SaveRegistryValue(string key, object value)
        {
            string path = RegRoot;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(path, true); 
                // When the subkey is absent it is created, then it is opened again for writing;
                // any failure, including a denied write, is silently dropped.
                if (rk==null)
                    Registry.CurrentUser.CreateSubKey(path); 
                rk = Registry.CurrentUser.OpenSubKey(path, true);

                rk.SetValue(key, value);
                rk.Close();
  
            }
            catch (Exception)
            {
            }
        }

        public static DateTime LoadRegistryDate(string key)
        {
            DateTime dt;
            try
            {
           
                object val = LoadRegistryValue(key);
                // A missing value casts to null and a non-string value fails the cast; both, like
                // unparseable text, end in DateTime.MinValue. The invariant culture makes parsing
                // independent of the user's culture.
                dt = DateTime.Parse((string)val, System.Globalization.CultureInfo.InvariantCulture);
             }
            catch (Exception)
            {
                dt = DateTime.MinValue;
            }
            return dt;
        }
    }
}
