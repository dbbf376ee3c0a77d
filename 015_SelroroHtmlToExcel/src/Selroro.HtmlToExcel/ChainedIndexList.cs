/*
 * Collects positive integers by walking a chain of blocks in b.aka. It starts at index b.ajx.yx
 * and visits b.ajx.yy blocks, taking each next index from the block itself.
 */
using System;
using System.Collections.Generic;

internal sealed class ChainedIndexList
{
    public System.Collections.Generic.List<int> Values;

    public ChainedIndexList(et b)
    {
        int num = b.ajx.yx;
        int yy = b.ajx.yy;
        Values = new System.Collections.Generic.List<int>();
        for(int i = 0; i < yy; i++)
        {
            eo eo = b.aka[num];
            // Each block holds up to 127 four-byte values in bytes 0–507. The first value that is
            // 0 or less ends that block's values early.
            for(int j = 0; j < 127; j++)
            {
                int num2 = System.BitConverter.ToInt32(eo.ajl, 4 * j);
                if(num2 <= 0)
                {
                    break;
                }
                Values.Add(num2);
            }
            // Bytes 508–511 hold the index of the next block in the chain.
            num = System.BitConverter.ToInt32(eo.ajl, 508);
        }
    }

    public int this[int b]
    {
        get
        {
            return Values[b];
        }
    }

    public int GetCount()
    {
        if(Values != null)
        {
            return Values.Count;
        }
        throw new System.ArgumentException(StringLookup.ain(-2058734044));
    }
}
