using System;

/// <summary>
/// Constructs a Huffman tree from the array of code lengths.
/// </summary>
internal sealed class HuffmanTree
{
	private const int MaxBitLength = 15;

	/// <summary>
	/// Constructs a Huffman tree from an array of byte code lengths.
	/// </summary>
	public HuffmanTree(byte[] codeLengths)
	{
		Reconstruct(codeLengths);
	}
	static public HuffmanTree FixedLiteralTree;
	static public HuffmanTree FixedDistanceTree;

	static HuffmanTree()
	{
		// See RFC 1951 3.2.6
		// Literal codes

		try
		{
			byte[] bits = new byte[288];
			int i = 0;
			while (i < 144)
				bits[i++] = 8;
			while (i < 256)
				bits[i++] = 9;
			while (i < 280)
				bits[i++] = 7;
			while (i < 288)
				bits[i++] = 8;
			FixedLiteralTree = new HuffmanTree(bits);

			//Distance codes

			bits = new byte[32];
			i = 0;
			while (i < 32)
				bits[i++] = 5;

			FixedDistanceTree = new HuffmanTree(bits);
		}
		catch (Exception)
		{
			throw new DecoderException("InflaterHuffmanTree: static tree length illegal");
		}
	}

	/// <summary>
	/// Reconstructs the nodes and leaves of a Huffman tree from
	/// an array of byte code lengths.
	/// </summary>
	private void Reconstruct(byte[] codeLengths)
	{
		int[] blCount = new int[MaxBitLength + 1];

		for (int i = 0; i < codeLengths.Length; i++)
		{
			int bits = codeLengths[i];
			if (bits > 0)
			{
				blCount[bits]++;
			}
		}

		int[] nextCode = new int[MaxBitLength + 1];
		int code = 0;
		int treeSize = 1 << 9;

		for (int bits = 1; bits <= MaxBitLength; bits++)
		{
			nextCode[bits] = code;
			code += blCount[bits] << (16 - bits);
			if (bits >= 10)
			{
				/* We need an extra table for bit lengths >= 10. */
				int start = nextCode[bits] & 0x1ff80;
				int end = code & 0x1ff80;
				treeSize += (end - start) >> (16 - bits);
			}
		}

		/* Now create and fill the extra tables from longest to shortest
		 * bit len.  This way the sub trees will be aligned.
		 */
		tree = new short[treeSize];
		int treePtr = 512;
		for (int bits = MaxBitLength; bits >= 10; bits--)
		{
			int end = code & 0x1ff80;
			code -= blCount[bits] << (16 - bits);
			int start = code & 0x1ff80;

			for (int i = start; i < end; i += 1 << 7)
			{
				tree[BitReverser.Reverse(i)] = (short)(-treePtr << 4 | bits);
				treePtr += 1 << (bits - 9);
			}
		}

		for (int i = 0; i < codeLengths.Length; i++)
		{
			int bits = codeLengths[i];
			if (bits == 0)
			{
				continue;
			}
			code = nextCode[bits];
			int revcode = BitReverser.Reverse(code);
			if (bits <= 9)
			{
				do
				{
					tree[revcode] = (short)((i << 4) | bits);
					revcode += 1 << bits;
				} while (revcode < 512);
			}
			else
			{
				int subTree = tree[revcode & 511];
				int treeLen = 1 << (subTree & 15);
				subTree = -(subTree >> 4);
				do
				{
					tree[subTree | (revcode >> 9)] = (short)((i << 4) | bits);
					revcode += 1 << bits;
				} while (revcode < treeLen);
			}

			nextCode[bits] = code + (1 << (16 - bits));
		}
	}

	/// <summary>
	/// Reads the next symbol from input.  The symbol is encoded using the
	/// huffman tree.
	/// </summary>
	/// <param name="input">
	/// the input source.
	/// </param>
	/// <returns>
	/// the next symbol, or -1 if not enough input is available.
	/// </returns>
	internal int Decode(BitReader input)
	{
		int lookahead, symbol;
		if ((lookahead = input.PeekBits(9)) >= 0)
		{
			if ((symbol = tree[lookahead]) >= 0)
			{
				input.DropBits(symbol & 15);
				return symbol >> 4;
			}
			int subtree = -(symbol >> 4);
			int bitlen = symbol & 15;
			if ((lookahead = input.PeekBits(bitlen)) >= 0)
			{
				symbol = tree[subtree | (lookahead >> 9)];
				input.DropBits(symbol & 15);
				return symbol >> 4;
			}
			int bits = input.GetAvailableBits();
			lookahead = input.PeekBits(bits);
			symbol = tree[subtree | (lookahead >> 9)];
			if ((symbol & 15) <= bits)
			{
				input.DropBits(symbol & 15);
				return symbol >> 4;
			}
			else
			{
				return -1;
			}
		}
		else
		{
			int bits = input.GetAvailableBits();
			lookahead = input.PeekBits(bits);
			symbol = tree[lookahead];
			if (symbol >= 0 && (symbol & 15) <= bits)
			{
				input.DropBits(symbol & 15);
				return symbol >> 4;
			}
			else
			{
				return -1;
			}
		}
	}

	#region Instance Fields
	private short[] tree;
	#endregion
}
