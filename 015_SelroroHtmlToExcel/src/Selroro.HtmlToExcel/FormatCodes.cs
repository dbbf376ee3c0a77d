/// <summary>
/// Maps between byte codes and format-name strings in both directions. When e is 0, GetFormatName
/// returns one of two strings depending on whether b is 1. Otherwise it maps the seven codes 0, 7,
/// 15, 23, 29, 36 and 42 to lookup strings and returns an empty string for any other code.
/// GetFormatCode reverses that second mapping: it hashes the name with NameHasher.uh, confirms the
/// match by exact comparison, and returns 255 for any unmatched name. For example,
/// GetFormatName(15, 1) gives back 15 through GetFormatCode. Both methods share the lookup keys, so
/// a new code must be added to both.
/// </summary>
internal struct FormatCodes
{
    public static string GetFormatName(byte b, byte e)
    {
        if(e == 0)
        {
            if(b != 1)
            {
                return StringLookup.ain(-2058745530);
            }
            return StringLookup.ain(-2058745526);
        }
        else
        {
            switch(b)
            {
            case 0:
                return StringLookup.ain(-2058745507);
            case 7:
                return StringLookup.ain(-2058745502);
            case 15:
                return StringLookup.ain(-2058745488);
            case 23:
                return StringLookup.ain(-2058745594);
            case 29:
                return StringLookup.ain(-2058745590);
            case 36:
                return StringLookup.ain(-2058745569);
            case 42:
                return StringLookup.ain(-2058736628);
            default:
                return string.Empty;
            }
        }
    }

    public static byte GetFormatCode(string b)
    {
        uint num = NameHasher.uh(b);
        switch(num)
        {
        case 4169994998u:
            if(b == StringLookup.ain(-2058745507))
            {
                return 0;
            }
            break;
        case 630886577u:
            if(b == StringLookup.ain(-2058745502))
            {
                return 7;
            }
            break;
        case 479419726u:
            if(b == StringLookup.ain(-2058745488))
            {
                return 15;
            }
            break;
        case 3501968142u:
            if(b == StringLookup.ain(-2058745594))
            {
                return 23;
            }
            break;
        case 1515420370u:
            if(b == StringLookup.ain(-2058745590))
            {
                return 29;
            }
            break;
        case 4183348673u:
            if(b == StringLookup.ain(-2058745569))
            {
                return 36;
            }
            break;
        case 3646616352u:
            if(b == StringLookup.ain(-2058736628))
            {
                return 42;
            }
            break;
        }
        return 255;
    }
}
