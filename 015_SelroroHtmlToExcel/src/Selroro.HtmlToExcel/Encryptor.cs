/*
 * Copies a whole input stream into memory; Encrypt then runs three steps in a fixed order. It sets
 * a fresh random 16-byte value on EncryptionInfo and derives the key, and it builds an encrypted
 * verifier from random bytes and their SHA-1 hash. Finally it encrypts the data, padded to a
 * multiple of 16, behind an 8-byte prefix that holds the unpadded length.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal sealed class Encryptor
{
    public ab EncryptionInfo;

    private byte[] data;

    private int dataLength;

    private oh keyData;

    public Encryptor(System.IO.Stream b)
    {
        EncryptionInfo = new ab(true);
        dataLength = (int)b.Length;
        data = new byte[dataLength];
        b.Position = 0L;
        b.Read(data, 0, dataLength);
    }

    public System.IO.MemoryStream Encrypt(string b)
    {
        InitializeKey(b);
        CreateVerifier();
        // The verifier and data steps both use keyData, so InitializeKey must run first.
        return EncryptData();
    }

    private void InitializeKey(string b)
    {
        // uv is assigned before oh is constructed, so the key derivation sees this call's random
        // value.
        EncryptionInfo.uv = GenerateRandomBytes(16);
        keyData = new oh(EncryptionInfo, b);
    }

    private byte[] GenerateRandomBytes(int b)
    {
        byte[] array = new byte[b];
        using(System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            random.GetBytes(array);
        }
        return array;
    }

    private void CreateVerifier()
    {
        System.Security.Cryptography.SHA1 sHA = System.Security.Cryptography.SHA1.Create();
        EncryptionInfo.uw = GenerateRandomBytes(16);
        EncryptionInfo.uy = new byte[32];
        // The 20-byte SHA-1 hash fills the start of a 32-byte buffer, leaving 12 zero bytes before
        // it is encrypted.
        System.Array.Copy(sHA.ComputeHash(EncryptionInfo.uw), EncryptionInfo.uy, 20);
        EncryptionInfo.uw = EncryptBytes(EncryptionInfo.uw, 0).ToArray();
        EncryptionInfo.uy = EncryptBytes(EncryptionInfo.uy, 0).ToArray();
    }

    private System.IO.MemoryStream EncryptData()
    {
        long value = dataLength;
        // Pads with zeros to the next multiple of 16: 100 bytes leave a remainder of 4 and grow to
        // 112.
        int num = dataLength % 16;
        if(num != 0)
        {
            byte[] array = new byte[dataLength + 16 - num];
            System.Array.Copy(data, array, dataLength);
            data = array;
        }
        System.IO.MemoryStream memoryStream = EncryptBytes(data, 8);
        memoryStream.Position = 0L;
        // The 8 placeholder bytes are overwritten with the original, unpadded length as a 64-bit
        // value.
        memoryStream.Write(System.BitConverter.GetBytes(value), 0, 8);
        // The returned stream is left positioned at its end, so callers must rewind it before
        // reading.
        memoryStream.Seek(0L, System.IO.SeekOrigin.End);
        return memoryStream;
    }

    private System.IO.MemoryStream EncryptBytes(byte[] b, int e)
    {
        // Each call builds a new transform from EncryptionInfo and the current key.
        System.Security.Cryptography.ICryptoTransform transform = new cb(EncryptionInfo).abq(keyData.bqw);
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        if(e > 0)
        {
            // The e leading zero bytes are written straight to the memory stream and stay
            // unencrypted.
            memoryStream.Write(new byte[e], 0, e);
        }
        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
        cryptoStream.Write(b, 0, b.Length);
        // FlushFinalBlock completes the output without disposing the CryptoStream, which would
        // also close the returned memory stream.
        cryptoStream.FlushFinalBlock();
        return memoryStream;
    }
}
