/*
 * Parses a comma-separated string into integers and skips entries that fail to parse, so "3,x,5"
 * gives [3, 5] and "" gives an empty array.
 */
namespace Selroro.Server.Utils;

public static class Converter
{
    public static int[] StringToIntArray(string? stringId)
    {
        if (stringId != null)
        {
            var str = stringId.Split(',');
            var rInt = new List<int>();

            foreach (var i in str)
                if (int.TryParse(i, out var ii))
                    rInt.Add(ii);

            return rInt.ToArray();
        }

        // Null input gives [1], not an empty array.
        return new[] { 1 };
    }
}
