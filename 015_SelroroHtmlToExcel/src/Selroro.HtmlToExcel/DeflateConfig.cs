/*
 * Holds static tuning tables of ten entries each. Reading one index across all five tables gives
 * one settings row: index 9, for example, gives 32, 258, 258, 4096 and 2.
 */
using System;

internal class DeflateConfig
{
    public DeflateConfig()
    {
    }

    /// <summary>
    /// Math.Min makes this 65531.
    /// </summary>
    public static int MaxStoredLength = Math.Min(65535, 65531);

    public static int[] ConfigGoodLength = new int[]
    {
        0,
        4,
        4,
        4,
        4,
        8,
        8,
        8,
        32,
        32
    };

    public static int[] ConfigLazyLength = new int[]
    {
        0,
        4,
        5,
        6,
        4,
        16,
        16,
        32,
        128,
        258
    };

    public static int[] ConfigNiceLength = new int[]
    {
        0,
        8,
        16,
        32,
        16,
        32,
        128,
        128,
        258,
        258
    };

    public static int[] ConfigMaxChain = new int[]
    {
        0,
        4,
        8,
        32,
        16,
        32,
        128,
        256,
        1024,
        4096
    };

    /// <summary>
    /// The values are 0, 1 or 2: index 0 maps to 0, indexes 1–4 map to 1, and indexes 5–9 map to 2.
    /// </summary>
    public static int[] ConfigFunction = new int[]
    {
        0,
        1,
        1,
        1,
        1,
        2,
        2,
        2,
        2,
        2
    };
}
