using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace DallaRexLibrary
{
  /// <summary>DallaRex Security Interface Encryption class
  /// Methods: "Encrypt(string text, bool useHashing, string passSalt)", "Encrypt(byte[] bytes, bool useHashing, string passSalt)",
  /// "Decrypt(string text, bool useHashing, string passSalt)", "Decrypt(byte[] bytes, bool useHashing, string passSalt)",
  /// "GetPasswordHash(string password, string salt = "")", "VerifyPassword(DallaRex result, string suppliedpassword)"
  /// </summary>
  public class RoyalSecurityInterfaceLegacy
    : RoyalSecurityInterfaceBase
  {
    private readonly string royalSalt = "ROYAL_SALT_PLACEHOLDER";

    /// <summary>
    /// useHashing wins over passSalt. With useHashing false and passSalt null the result is empty,
    /// and CheckPass then throws.
    /// </summary>
    private string SetSalt(bool useHashing, string passSalt)
    {
      string salt = string.Empty;
      if(useHashing)
        salt = royalSalt;
      else if(passSalt != null)
        salt = passSalt;
      return salt;
    }

    #region Encrypt/Decrypt

    public override string Encrypt(string text, bool useHashing, string passSalt)
    {
      // Whitespace-only text returns an empty string, not ciphertext.
      if(string.IsNullOrWhiteSpace(text))
        return string.Empty;
      //salt for encrypting plain text is passphrase combind with encrypted doc
      string salt = SetSalt(useHashing, passSalt);
      CheckPass(salt);
      //hash the salt in hope that "something" will alter "someone" messing with my code
      Rfc2898DeriveBytes rfc1 = GetSaltRfc(salt, 8);
      byte[] textBytes = Encoding.UTF8.GetBytes(text);

      using(MemoryStream ms = new MemoryStream())
        using(CryptoStream cs = new CryptoStream(ms, SetKeys(rfc1).CreateEncryptor(), CryptoStreamMode.Write))
      {
        //add salt to front of encrpyted document (salt ^ [salt,datatoencrypt])
        ms.Write(rfc1.Salt, 0, rfc1.Salt.Length);
        cs.Write(textBytes, 0, textBytes.Length);
        // FlushFinalBlock pads and writes the last block. Reading ms before it would drop the tail
        // of the ciphertext.
        cs.FlushFinalBlock();
        return Convert.ToBase64String(ms.ToArray());        
      }
    }

    public override byte[] Encrypt(byte[] bytes, bool useHashing, string passSalt)
    {
      // Null or empty input is returned unchanged, so null stays null.
      if(bytes == null || bytes.Length == 0)
        return bytes;
      //salt for encrypting plain text is passphrase combind with encrypted doc
      string salt = SetSalt(useHashing, passSalt);
      CheckPass(salt);
      //hash the salt in hope that "something" will alter "someone" messing with my code
      Rfc2898DeriveBytes rfc1 = GetSaltRfc(salt, 8);

      using(MemoryStream ms = new MemoryStream())
        using(CryptoStream cs = new CryptoStream(ms, SetKeys(rfc1).CreateEncryptor(), CryptoStreamMode.Write))
      {
        // The salt goes straight to the underlying stream ahead of any ciphertext, so it stays in
        // clear. Decrypt skips exactly 8 leading bytes, so this prefix must stay 8 bytes long.
        ms.Write(rfc1.Salt, 0, rfc1.Salt.Length);
        cs.Write(bytes, 0, bytes.Length);
        cs.FlushFinalBlock();
        return ms.ToArray();
      }
    }

    public override string Decrypt(string text, bool useHashing, string passSalt)
    {
      if(string.IsNullOrWhiteSpace(text))
        return string.Empty;
      //salt for encrypting plain text is passphrase combind with encrypted doc
      string salt = SetSalt(useHashing, passSalt);
      CheckPass(salt);
      byte[] fromBase64 = Convert.FromBase64String(text);
      //extract the salt from the fromBase64
      Rfc2898DeriveBytes rfc1 = GetSaltRfc(salt, ExtractSalt(fromBase64));

      using(MemoryStream ms = new MemoryStream())
        using(CryptoStream cs = new CryptoStream(ms, SetKeys(rfc1).CreateDecryptor(), CryptoStreamMode.Write))
      {
        //extracting salt, so start at salt.length
        cs.Write(fromBase64, 8, fromBase64.Length - 8);
        cs.FlushFinalBlock();
        // This must be the same UTF-8 encoding the string Encrypt uses.
        return Encoding.UTF8.GetString(ms.ToArray());
      }
    }

    public override byte[] Decrypt(byte[] bytes, bool useHashing, string passSalt)
    {
      if(bytes == null || bytes.Length == 0)
        return bytes;
      //salt for encrypting plain text is passphrase combind with encrypted doc
      string salt = SetSalt(useHashing, passSalt);
      CheckPass(salt);
      //extract the salt from the fromBase64
      Rfc2898DeriveBytes rfc1 = GetSaltRfc(salt, ExtractSalt(bytes));

      // Input must hold at least the 8-byte salt prefix, or the count passed to Write goes
      // negative.
      using(MemoryStream ms = new MemoryStream())
        using(CryptoStream cs = new CryptoStream(ms, SetKeys(rfc1).CreateDecryptor(), CryptoStreamMode.Write))
      {
        //extracting salt, so start at salt.length
        cs.Write(bytes, 8, bytes.Length - 8);
        // Padding is checked here, so a wrong salt or damaged input usually fails with a
        // CryptographicException.
        cs.FlushFinalBlock();
        return ms.ToArray();
      }
    }
    #endregion Encrypt/Decrypt

    #region Password Tools
    /// <summary>Convert plain text password to password hash format, useing original code
    /// This allows older versions of encrypt/decrypt/hash function to work, yet not be hampered by later versions
    /// </summary>
    /// <param name="password">Unhashed string value to convert</param>
    /// <param name="salt">Password salt as per DallaRex.Specify.DocPassSalt</param>
    /// <remarks>This allows specific encrypt/decrypt for the latter verion document.</remarks>
    public override string GetPasswordHash(string password, string salt = "")
    {
      if(password == null)
        password = string.Empty;
      byte[] passData = Encoding.UTF8.GetBytes(password);
      var sha2 = SHA512Managed.Create();
      // The 64-byte SHA-512 digest becomes 88 Base64 characters before Salter.
      return Salter(Convert.ToBase64String(sha2.ComputeHash(passData)), "", "");
    }
 
    /// <summary>Verifies the supplied password compared to the dallarex password
    /// Uses either hash key for latest encrypt methods (version 7.3+) or fallback to old encrypt methods (version &lt; 7.3)
    /// </summary>
    /// <param name="result">stored DallaRex to save.</param>
    /// <param name="suppliedpassword">Password to encrypt body then compare with the stored doc password</param>
    /// <returns>Results of true if the passwords match.</returns>
    public override bool VerifyPassword(DallaRex result, string suppliedpassword)
    {
      //Salt64 is used for storing all keys except for document keys
      string salt64 = GetDocSalt(suppliedpassword, "");
      string suppliedpwd64 = GetLegacyPasswordHash(suppliedpassword);
      string docpwd = ReadDocPassword(result);
      bool result64 = false;
      // A stored password matches in either the salt64 form or the legacy SHA-1 form.
      if((result.DocPassword == salt64) || result.DocPassword == suppliedpwd64)
        result64 = VerifyPassword(docpwd, suppliedpassword);
      // Only a match against a stored value other than salt64 calls ResetDocPassword with salt64.
      // A match already in salt64 form leaves the document as is.
      if(result64 && result.DocPassword != salt64)
        ResetDocPassword(result, salt64);
      return result64;
    }
    #endregion Password Tools

    #region Private Code
    private byte[] InitialHashkey(byte[] encryptkey)
    {
      // Only the first 8 bytes are copied, and an encryptkey shorter than 8 throws
      // IndexOutOfRangeException.
      byte[] key = new byte[8];
      for(int indx = 0; indx < key.Length; indx++)
        key[indx] = encryptkey[indx];
      return key;
    }

    private byte[] SetEncryptKey(string passphrase)
    {
      byte[] key = Encoding.UTF8.GetBytes(passphrase);
      // This counts UTF-8 bytes, not characters: "abcdefg" (7 bytes) throws, while four 'é' (8
      // bytes) passes.
      if(key.Length < 8)
        throw new Exception("Error: Salt length is too small");
      return key;
    }

    private void CheckPass(string passphrase)
    {
      if(string.IsNullOrWhiteSpace(passphrase))
        throw new Exception("Error: Salt contains no data.");
    }

    private Rijndael SetKeys(DeriveBytes partSalt)
    {
      Rijndael rijndael = Rijndael.Create();

      // The Key is drawn before the IV from the same derived byte stream. With Rijndael defaults
      // that is 256/8 = 32 key bytes, then 128/8 = 16 IV bytes. Swapping the order changes both,
      // and existing ciphertext no longer decrypts.
      rijndael.Key = partSalt.GetBytes(rijndael.KeySize / 8);
      rijndael.IV = partSalt.GetBytes(rijndael.BlockSize / 8);
      return rijndael;
    }
    /// <summary>Hash converter from V6.1 to support legacy code, no longer used in 7.3+ version
    /// </summary>
    /// <param name="password">Unhashed string value to convert</param>
    [Obsolete("Deprecated, only used for downlevel compatibility")]
    private string GetLegacyPasswordHash(string password)
    {
      if(password == null)
        password = string.Empty;
      // These are UTF-16 bytes, unlike the UTF-8 in GetPasswordHash, so the same password hashes
      // differently. The 20-byte SHA-1 digest gives 28 Base64 characters.
      byte[] passData = Encoding.Unicode.GetBytes(password);
      var sha1 = new SHA1CryptoServiceProvider();
      return Salter(Convert.ToBase64String(sha1.ComputeHash(passData)), "", "");
    }
    #endregion Private Code
  }
}
