/*
 * Exposes Math.Cosh as a one-argument spreadsheet function with id 230, returning the hyperbolic
 * cosine of the first argument converted to double.
 */
using System;

internal sealed class CoshFunction : FunctionBase
{
    public CoshFunction(int MethodID)
    {
        string[] names = new string[]
        {
            StringLookup.Get(-2058729341), StringLookup.Get(-2058729341), StringLookup.Get(-2058729341),
            StringLookup.Get(-2058729341), StringLookup.Get(-2058729341), StringLookup.Get(-2058729341),
            StringLookup.Get(-2058729341),
        };
        Id = 230;
        Category = StringLookup.Get(-2058729341);
        // Every entry resolves the same key, so MethodID 0 to 6 give one name; any other index
        // throws IndexOutOfRangeException.
        Name = names[MethodID];
        MinArgs = 1;
        MaxArgs = 1;
        ReturnType = 'V';
        ArgumentTypes = new char[MaxArgs];
        ArgumentTypes[0] = 'V';
    }

    public override object Evaluate(object[] args)
    {
        return Math.Cosh(ArgumentConverter.ToDoubles(args)[0]);
    }
}
