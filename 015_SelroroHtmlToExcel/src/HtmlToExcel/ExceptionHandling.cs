/// <summary>
/// Describes a function with index 36 that takes one to thirty arguments, each marked class 'R',
/// and returns class 'V'. The constructor picks its description by b from a seven-entry table, so b
/// must be 0 to 6. Accepts returns false as soon as any argument's text equals either of two lookup
/// strings, and returns true otherwise, including for an empty list.
/// </summary>
internal sealed class ValueFilter : FunctionBase
{
    public ValueFilter(int b)
    {
        string[] array = new string[]
        {
            StringLookup.Get(-2058717729),
            StringLookup.Get(-2058717727),
            StringLookup.Get(-2058717718),
            StringLookup.Get(-2058717700),
            StringLookup.Get(-2058717820),
            StringLookup.Get(-2058717811),
            StringLookup.Get(-2058717811)
        };
        this.FunctionIndex = 36;
        this.FunctionName = StringLookup.Get(-2058717729);
        this.Description = array[b];
        this.MinArgs = 1;
        this.MaxArgs = 30;
        this.ReturnClass = 'V';
        this.ArgClasses = new char[this.MaxArgs];
        for (int i = 0; i < this.MaxArgs; i++)
        {
            this.ArgClasses[i] = 'R';
        }
    }

    public override object Accepts(object[] b)
    {
        foreach (object obj in b)
        {
            string a = obj.ToString();
            if (a == StringLookup.Get(-2058717803) || a == StringLookup.Get(-2058715368))
            {
                return false;
            }
        }
        return true;
    }
}
