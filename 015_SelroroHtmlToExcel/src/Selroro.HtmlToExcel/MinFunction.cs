/// <summary>
/// Formula function that sets awr to 6, awu to 1 and awv to 30 with thirty 'R' slots, picking awt
/// from a seven-entry table by b (0–6). Evaluate converts all arguments to doubles through
/// ArgumentConverter.chy and returns the smallest, starting from the first element. For example, 4,
/// 2 and 9 give 2.
/// </summary>
internal sealed class MinFunction : FunctionBase
{
    public MinFunction(int b)
    {
        string[] array = new string[]
        {
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727877),
            StringLookup.ain(-2058727475)
        };
        awr = 6;
        aws = StringLookup.ain(-2058727877);
        awt = array[b];
        awu = 1;
        awv = 30;
        aww = 'V';
        awx = new char[30];
        for(byte b2 = 0; b2 < awv; b2 += 1)
        {
            awx[b2] = 'R';
        }
    }

    public override object Evaluate(object[] b)
    {
        double[] array = ArgumentConverter.chy(b);
        double num = array[0];
        double[] array2 = array;
        for(int i = 0; i < array2.Length; i++)
        {
            double num2 = array2[i];
            if(num2 < num)
            {
                num = num2;
            }
        }
        return num;
    }
}
