/*
 * Formula function that returns the character count of its single argument's string form. The
 * constructor sets awr 32 with one 'V' argument slot and picks awt from a seven-entry table by b
 * (0–6).
 */
using System;

internal sealed class LengthFunction : FunctionBase
{
    public LengthFunction(int b)
    {
        string[] array = new string[]
        {
            StringLookup.ain(-2058728085),
            StringLookup.ain(-2058728067),
            StringLookup.ain(-2058728190),
            StringLookup.ain(-2058728170),
            StringLookup.ain(-2058728166),
            StringLookup.ain(-2058728146),
            StringLookup.ain(-2058728130)
        };
        awr = 32;
        aws = StringLookup.ain(-2058728085);
        awt = array[b];
        awu = 1;
        awv = 1;
        aww = 'V';
        awx = new char[awv];
        awx[0] = 'V';
    }

    public override object Evaluate(object[] b)
    {
        // Convert.ToString turns a number such as 12.5 into its text, giving 4 here. A null
        // argument becomes an empty string and gives 0.
        return System.Convert.ToString(b[0]).Length;
    }
}
