/*
 * The reversible protection of stored passwords (FTP, SMTP, database logins) and of the licence
 * key, and the Rijndael pair EvolutionEncryption calls. Both go through Extensions.Encrypt/Decrypt
 * (AES with the key made from a passphrase and a fixed IV, so equal text gives equal output).
 */
namespace RenmeRix
{
    public static class RijndaelEncryption
    {
        public enum EncryptionDirection { Encrypt, Decrypt }

        private const string Passphrase = "RenmeRix";

        /// <summary>Encrypts to Base64 or decrypts from it; "" stays "".</summary>
        public static string ApplyEncryption(string text, EncryptionDirection direction)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return direction == EncryptionDirection.Encrypt ? text.Encrypt(Passphrase) : text.Decrypt(Passphrase);
        }
    }

    public static class Encryption
    {
        public static string ProtectPassword(string password)
            => RijndaelEncryption.ApplyEncryption(password, RijndaelEncryption.EncryptionDirection.Encrypt);

        public static string UnprotectPassword(string protectedPassword)
            => RijndaelEncryption.ApplyEncryption(protectedPassword, RijndaelEncryption.EncryptionDirection.Decrypt);
    }
}
