/*
 * Provides string encryption and password checks. Encrypt and Decrypt pass their input to
 * RijndaelEncryption.ApplyEncryption with a direction flag, and ValidatePassword encrypts a
 * candidate and compares it with a stored value. A keyed byte cipher also sits here: it maps
 * characters through code page 1252 via Asc and Chr and uses '!' as an escape marker.
 */
using System;
using System.Text;

namespace RenmeRix
{
    public class EvolutionEncryption
    {
        #region Variables

        /// <summary>
        /// Escape marker placed before any encrypted byte outside 34..253; DoDecrypt subtracts 48
        /// from the character that follows it.
        /// </summary>
        private static readonly byte AdjChar = Convert.ToByte('!');

        #endregion Variables

        #region Methods

        #region VB6 Friendly Methods 

        internal static int Asc(char pChar)
        { return Encoding.GetEncoding(1252).GetBytes(new char[] { pChar })[0]; }

        internal static string Chr(int pIntByte)
        {
            if (pIntByte < 0 || pIntByte > 255)
                throw new ArgumentOutOfRangeException("pIntByte", pIntByte, "Must be between 0 and 255.");
            byte[] vByt = new byte[] { (byte)pIntByte };
            return Encoding.GetEncoding(1252).GetString(vByt);
        }

        #endregion VB6 Friendly Methods 

        public static string Decrypt(string encryptedString)
        { return RijndaelEncryption.ApplyEncryption(encryptedString, RijndaelEncryption.EncryptionDirection.Decrypt); }

        private static string DoDecrypt(string encryptedString, int startKey, int multKey, int addKey)
        {
            string vStrTemp = ""; byte adjusted = 0;
            foreach (var c in encryptedString)
            {
                if (Asc(c) == AdjChar)
                    adjusted = 48;
                else
                {
                    // Undoes the XOR, then advances the key from the encrypted byte exactly as
                    // DoEncrypt does, keeping both sides in step.
                    vStrTemp += ((char)(byte)((Asc(c) - adjusted) ^ (startKey >> 8))).ToString();
                    startKey = (((byte)(Asc(c) - adjusted) + startKey) * multKey) + addKey;
                    adjusted = 0;
                }
            }
            return (vStrTemp);
        }

        private static string DoEncrypt(string plainString, int startKey, int multKey, int addKey)
        {
            string vStrTemp = "";
            foreach (var c in plainString)
            {
                byte encByte = (byte)(c ^ (startKey >> 8));
                // Example: encByte 254 is written as '!' then byte 46 (302 wraps); decrypting
                // gives 46 - 48 = -2, which casts back to 254.
                if (encByte < 34 || encByte > 253)
                    vStrTemp += ((char)AdjChar).ToString() + Chr((byte)(encByte + 48));
                else
                    vStrTemp += Chr(encByte);
                startKey = (encByte + startKey) * multKey + addKey;
            }
            return (vStrTemp);
        }

        public static string Encrypt(string plainString)
        { return RijndaelEncryption.ApplyEncryption(plainString, RijndaelEncryption.EncryptionDirection.Encrypt); }

        /// <summary>
        /// Compares ciphertexts, so a match needs Encrypt to give identical output for identical
        /// input.
        /// </summary>
        public static bool ValidatePassword(string plainPassword, string encryptedPassword)
        { return (Encrypt(plainPassword) == encryptedPassword); }

        #endregion Methods
    }
}
