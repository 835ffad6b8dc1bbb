/*
 * Provides one shared SecurityManager that hashes text with MD5 and encrypts it with AES-256 in
 * CBC mode, using a key and IV set in its fields. EncryptString returns the Base64 ciphertext
 * prefixed with the 32-character hex MD5 of that ciphertext. DecryptString splits off the prefix,
 * compares it with a new hash and decrypts only on a match. The hash and cipher objects are built
 * once in the private constructor and reused by every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

class SecurityManager
{
    RijndaelManaged m_Aes;
    MD5 m_Md5Hash;

    private string m_key = "AES_KEY_PLACEHOLDER_32_CHARACTER";
    private byte[] m_iV = new byte[16];

    // singleton
    private SecurityManager()
    {
        m_Aes = new RijndaelManaged();
        m_Aes.KeySize = 256;
        m_Aes.BlockSize = 128;
        m_Aes.Mode = CipherMode.CBC;
        m_Aes.Padding = PaddingMode.PKCS7;

        // aes key setting.
        m_Aes.Key = Encoding.UTF8.GetBytes(m_key);
        m_Aes.IV = m_iV;

        m_Md5Hash = MD5.Create();
    }

    private static SecurityManager m_instance = null;
    public static SecurityManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SecurityManager();
            }
            return m_instance;
        }
    }

    public void Init()
    {

    }

    // md5 hash
    public string GetMd5Hash(byte[] input)
    {
        byte[] data = m_Md5Hash.ComputeHash(input);
        StringBuilder sBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            // Two lowercase hex digits per byte turn the 16-byte digest into 32 characters, the
            // prefix length DecryptString cuts off.
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }

    public string GetMd5Hash(string input)
    {
        return GetMd5Hash(Encoding.UTF8.GetBytes(input));
    }

    // Verify a hash against a string.
    public bool VerifyMd5Hash(byte[] input, string hash)
    {
        string hashOfInput = GetMd5Hash(input);
        // Ignoring case lets an uppercase hex hash still match.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        if (0 == comparer.Compare(hashOfInput, hash))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool VerifyMd5Hash(string input, string hash)
    {
        return VerifyMd5Hash(Encoding.UTF8.GetBytes(input), hash);
    }

    //  return Base64-encoded.
    public string AES_encrypt(string Input)
    {
        ICryptoTransform encryptor = m_Aes.CreateEncryptor(m_Aes.Key, m_Aes.IV);
        byte[] xBuff = null;

        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                byte[] xXml = Encoding.UTF8.GetBytes(Input);
                cs.Write(xXml, 0, xXml.Length);
            }
            // The array is read only after the CryptoStream is disposed, because disposing writes
            // the final padded block.
            xBuff = ms.ToArray();
        }

        return Convert.ToBase64String(xBuff);
    }

    public string AES_decrypt(string Input)
    {
        ICryptoTransform decryptor = m_Aes.CreateDecryptor();

        byte[] xBuff = null;

        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
            {
                byte[] xXml = Convert.FromBase64String(Input);
                cs.Write(xXml, 0, xXml.Length);
            }

            // Disposing the CryptoStream first checks and removes the PKCS7 padding, so ms holds
            // only the plaintext bytes.
            xBuff = ms.ToArray();
        }

        return Encoding.UTF8.GetString(xBuff);
    }

    public string EncryptString(string str)
    {
        string encrypted = AES_encrypt(str);
        return GetMd5Hash(encrypted) + encrypted;
    }

    public string DecryptString(string str)
    {
        try
        {
            // Input that is null or shorter than 32 characters throws here; the catch turns that,
            // bad Base64 and failed decryption into a logged null.
            string hash = str.Substring(0, 32);
            string content = str.Substring(32);

            // CompareTo is case-sensitive, so unlike VerifyMd5Hash, an uppercase prefix is
            // rejected.
            if (hash.CompareTo(GetMd5Hash(content)) != 0)
            {
                return null;
            }

            return AES_decrypt(content);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return null;
        }
    }
}
