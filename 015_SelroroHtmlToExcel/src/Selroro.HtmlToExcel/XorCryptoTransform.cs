/*
 * ICryptoTransform that works one byte at a time using key state held in the ol base class. The
 * constructor seeds that state from the key bytes. Each input byte is XORed with the value from
 * ApplyKeyState(), and the original input byte is then passed to ApplyKeyState(byte) before the
 * next byte. Dispose calls cpx.
 */
using System;
using System.Security.Cryptography;

internal sealed class XorCryptoTransform : ol, ICryptoTransform, System.IDisposable
{
    internal XorCryptoTransform(byte[] b)
    {
        ApplyKeyState(b);
    }

    public byte[] TransformFinalBlock(byte[] b, int e, int m)
    {
        // The output array is exactly m bytes long, so m of 0 returns an empty array.
        byte[] array = new byte[m];
        TransformBlock(b, e, m, array, 0);
        return array;
    }

    public int TransformBlock(byte[] b, int e, int m, byte[] n, int s)
    {
        for(int i = e; i < e + m; i++)
        {
            // The input byte is saved before the output is written, so the state update uses the
            // original byte even if b and n are the same buffer.
            byte b2 = b[i];
            n[s++] = (byte)(b[i] ^ ApplyKeyState());
            ApplyKeyState(b2);
        }
        return m;
    }

    public bool CanReuseTransform
    {
        get
        {
            return true;
        }
    }

    public int InputBlockSize
    {
        get
        {
            // A block size of 1 lets any input length pass through with no padding.
            return 1;
        }
    }

    public int OutputBlockSize
    {
        get
        {
            return 1;
        }
    }

    public bool CanTransformMultipleBlocks
    {
        get
        {
            return true;
        }
    }

    public void Dispose()
    {
        cpx();
    }
}
