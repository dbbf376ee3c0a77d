/*
 * Formula function that repeats a text a given number of times, checking the count and the result
 * length first. The constructor sets awr 30 with two 'V' argument slots and picks awt by b (0–6).
 */
using System;
using System.Text;

internal sealed class RepeatFunction : FunctionBase
{
    /// <summary>
    /// Upper bound on the length of the repeated result.
    /// </summary>
    private const int MaxResultLength = 32767;
    public RepeatFunction(int b)
    {
        string[] array = new string[]
        {
            StringLookup.ain(-2058730549),
            StringLookup.ain(-2058730530),
            StringLookup.ain(-2058730525),
            StringLookup.ain(-2058730499),
            StringLookup.ain(-2058730549),
            StringLookup.ain(-2058730621),
            StringLookup.ain(-2058730499)
        };
        awr = 30;
        aws = StringLookup.ain(-2058730549);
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
        // The text to repeat is b[1], and the count is b[0].
        string text = System.Convert.ToString(b[1]);
        string text2 = string.Empty;
        // The count must pass the akm check and be 0 or more, or the same exception is thrown.
        if(!ArgumentConverter.akm(b[0]))
        {
            throw new System.Exception(StringLookup.ain(-2058728697));
        }
        double num = System.Convert.ToDouble(b[0]);
        if(num < 0.0)
        {
            throw new System.Exception(StringLookup.ain(-2058728697));
        }
        // Fractions are dropped, so a count of 2.9 repeats twice.
        double num2 = System.Math.Truncate(num);
        // An empty text returns an empty string before the length check, so any valid count is
        // accepted.
        if(text.Length == 0)
        {
            return text2;
        }
        // A count of 33 with a 1000-character text gives 33000, which exceeds 32767 and throws. A
        // count of 3 with 5 characters gives 15, which passes.
        if(num2 * text.Length > MaxResultLength)
        {
            throw new System.Exception(StringLookup.ain(-2058728697));
        }
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for(int i = 0; i < num2; i++)
        {
            stringBuilder.Append(text);
        }
        text2 = stringBuilder.ToString();
        return text2;
    }
}
