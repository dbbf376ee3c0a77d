/// <summary>
/// Formula function that sets awr to 37, awu to 1 and awv to 30, and fills awx with 30 'R' entries.
/// The constructor picks awt from a seven-entry name table, so b must be 0–6. Evaluate returns true
/// at the first argument whose string form equals either of two lookup strings. It returns false
/// otherwise, including when there are no arguments.
/// </summary>
internal sealed class IsTrueFunction : FunctionBase
{
    public IsTrueFunction(int b)
    {
        string[] array = new string[]
        {
            StringLookup.ain(-2058731360),
            StringLookup.ain(-2058731351),
            StringLookup.ain(-2058731331),
            StringLookup.ain(-2058731456),
            StringLookup.ain(-2058731448),
            StringLookup.ain(-2058731456),
            StringLookup.ain(-2058731448)
        };
        awr = 37;
        aws = StringLookup.ain(-2058731360);
        awt = array[b];
        awu = 1;
        awv = 30;
        aww = 'V';
        awx = new char[awv];
        for(int i = 0; i < awv; i++)
        {
            awx[i] = 'R';
        }
    }

    public override object Evaluate(object[] b)
    {
        object[] array = b;
        for(int i = 0; i < array.Length; i++)
        {
            object obj = array[i];
            if(obj.ToString() == StringLookup.ain(-2058745526))
            {
                return true;
            }
            if(obj.ToString() == StringLookup.ain(-2058736131))
            {
                return true;
            }
        }
        return false;
    }
}
