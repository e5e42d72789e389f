/*
 * Scrambles or unscrambles machine names one character at a time. Encrypt finds each character's
 * position in ValidChars, moves it forward by RotationKey and reads the result from EncryptedChars.
 * Decrypt finds the first matching position in EncryptedChars, moves it back by the same amount
 * and reads the result from ValidChars. The two methods share no state beyond the constant key
 * and the two 65-character tables.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Security.Principal;

namespace RenmeRix
{
    /// <summary>
    /// Provides machine name encryption/decryption using a character rotation technique
    /// </summary>
    public static class MachineNameCrypto
    {
        // Rotation parameter
        private const int RotationKey = 7;

        /// <summary>
        /// Encrypts the machine name using character rotation technique
        /// </summary>
        /// <param name="machineName">Original machine name (e.g., "WORKSTATION-01")</param>
        /// <returns>Encrypted machine name</returns>
        public static string Encrypt(string machineName)
        {
            // Null and empty input both give an empty string rather than an exception.
            if (string.IsNullOrEmpty(machineName))
                return string.Empty;

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            foreach (char originalChar in machineName)
            {
                // Find character position in valid chars
                int originalCharIndex = ValidChars.IndexOf(originalChar);
                if (originalCharIndex >= 0)
                {
                    // Rotate forward by rotation key
                    int rotatedIndex = (originalCharIndex + RotationKey) % EncryptedChars.Length;
                    // The modulo wraps positions past the end back to the start; for example '-'
                    // at position 62 becomes 69 % 65 = 4, giving 'E', while 'A' at 0 gives 'H'.
                    result.Append(EncryptedChars[rotatedIndex]);
                }
                else
                {
                    // For invalid chars, use hash code to get consistent substitution
                    int hashIndex = Math.Abs(originalChar.GetHashCode()) % EncryptedChars.Length;
                    // Any character outside ValidChars still yields exactly one output character,
                    // so the output always has the input's length, and the same character always
                    // maps to the same output.
                    result.Append(EncryptedChars[hashIndex]);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Decrypts the encrypted machine name using reverse rotation technique
        /// </summary>
        /// <param name="encryptedName">Encrypted machine name</param>
        /// <returns>Original machine name</returns>
        public static string Decrypt(string encryptedName)
        {
            // Null and empty input give an empty string, as in Encrypt.
            if (string.IsNullOrEmpty(encryptedName))
                return string.Empty;

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            foreach (char encryptedChar in encryptedName)
            {
                // Find character position in encrypted chars
                int encryptedCharIndex = EncryptedChars.IndexOf(encryptedChar);
                // IndexOf returns the first match, so a table character that appears twice always
                // decodes from its earlier position.
                if (encryptedCharIndex >= 0)
                {
                    // Rotate backward by rotation key
                    int originalIndex = (encryptedCharIndex - RotationKey + ValidChars.Length) % ValidChars.Length;
                    // Adding the table length keeps the left operand non-negative before the
                    // modulo; for example 'C' at 2 gives (2 - 7 + 65) % 65 = 60, which is '8'.
                    if (originalIndex < ValidChars.Length)
                    {
                        result.Append(ValidChars[originalIndex]);
                    }
                }
                // Ignore characters that aren't in our encrypted charset
            }

            // Characters not found in EncryptedChars add nothing, so the result can be shorter
            // than the input.
            return result.ToString();
        }

        // Valid characters for machine names (typically alphanumeric and hyphens)
        private static readonly string ValidChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_ ";

        // Encrypted character set (rearranged from standard alphanumeric)
        private static readonly string EncryptedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ012";
    }
}
