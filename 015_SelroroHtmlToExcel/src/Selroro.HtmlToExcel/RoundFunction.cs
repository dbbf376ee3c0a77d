/*
 * Formula function that rounds a value through gc, using the mode given to the constructor. The
 * result is returned as a string. The same mode index picks awt from a seven-entry name table, so
 * it must be 0–6.
 */
using System;
using System.Globalization;

internal sealed class RoundFunction : FunctionBase
{
    /// <summary>
    /// Stored for gc at each Evaluate and also used as the name-table index.
    /// </summary>
    private int roundingMode;

    public RoundFunction(int b)
    {
        roundingMode = b;
        string[] array = new string[]
        {
            StringLookup.ain(-2058728535),
            StringLookup.ain(-2058728515),
            StringLookup.ain(-2058728628),
            StringLookup.ain(-2058728617),
            StringLookup.ain(-2058728603),
            StringLookup.ain(-2058728600),
            StringLookup.ain(-2058728580)
        };
        awr = 14;
        aws = StringLookup.ain(-2058728535);
        awt = array[b];
        awu = 2;
        awv = 2;
        aww = 'V';
        awx = new char[awv];
        awx[0] = 'V';
        awx[1] = 'V';
    }

    public override object Evaluate(object[] b)
    {
        int num = b.Length;
        int num2 = 2;
        bool plainFormat = false;
        // A fixed culture is built with user overrides turned off, so conversions do not depend on
        // machine settings.
        CultureInfo culture = new System.Globalization.CultureInfo(StringLookup.ain(-2058736646), false);
        if(num > 1)
        {
            // Digits stay 2 with a single argument. Otherwise digits are 1 when b[1] fails akm,
            // and b[num - 2] converted otherwise. With three arguments, b[0] is the format flag,
            // b[1] the digits and b[2] the value.
            num2 = (!ArgumentConverter.akm(b[1]) ? 1 : System.Convert.ToInt32(b[num - 2], culture));
        }
        if(b.Length == 3)
        {
            plainFormat = System.Convert.ToBoolean(b[0]);
        }
        // The value is always the last argument and must pass akm.
        if(!ArgumentConverter.akm(b[num - 1]))
        {
            throw new System.Exception(StringLookup.ain(-2058728697));
        }
        double num3 = System.Convert.ToDouble(new gc(roundingMode).api(System.Convert.ToDouble(System.Convert.ToDouble(b[num - 1], culture)), System.Convert.ToDouble(num2)), culture);
        // Unless the three-argument flag is true, the result uses a lookup format string;
        // otherwise it uses the default ToString.
        if(!plainFormat)
        {
            return num3.ToString(StringLookup.ain(-2058728674));
        }
        return num3.ToString();
    }
}
