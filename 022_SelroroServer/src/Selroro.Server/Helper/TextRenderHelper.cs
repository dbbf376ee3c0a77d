/*
 * Renders a Handlebars template string against a data object. Each call registers the add, Sum and
 * Count helpers on the global Handlebars instance and clears the text encoder so values are
 * written without escaping, then compiles and runs the template; null or empty input is returned
 * unchanged before any of that.
 */
using System;
using HandlebarsDotNet;

namespace Selroro.Server.Helper;

public static class TextRenderHelper
{
    public static string Do(string input, object data)
    {
        if (String.IsNullOrEmpty(input))
        {
            return input;
        }
        // Writes the sum of both arguments rounded to two decimals with halves away from zero
        // (1.005 plus 0 gives 1.01); writes nothing if either argument fails to parse as decimal.
        Handlebars.RegisterHelper("add", (writer, context, args) => {
            dynamic a = args[0];
            dynamic b = args[1];
            decimal c = 0, c2 = 0;
            if (decimal.TryParse(a.ToString(), out c) && decimal.TryParse(b.ToString(), out c2))
            {
                decimal d = c + c2;
                d = Math.Round(d, 2, MidpointRounding.AwayFromZero);
                writer.Write("{0}", d);
            }
        });
        Handlebars.RegisterHelper("Sum", (writer, context, args) =>
        {
            decimal result = 0;
            dynamic field = args[0];
            dynamic dataSource = args[1];
            if (string.IsNullOrEmpty(field))
            {
                writer.Write("{0}", result.ToString("N"));
                return;
            }
            // Reads the named property from each item by reflection; values that fail to parse add
            // 0, and the total is written with the "N" format.
            foreach (dynamic item in dataSource)
            {
               var val = ((dynamic)item).GetType().GetProperty(field).GetValue(item, null);
               decimal cast_val;
               decimal.TryParse(val.ToString(), out cast_val);
               result += cast_val;
            }
            writer.Write("{0}", result.ToString("N"));
        });
        Handlebars.RegisterHelper("Count", (writer, context, args) =>
        {
            int result = 0;
            dynamic dataSource = args[0];
            if (dataSource == null)
            {
                writer.Write("{0}", result.ToString());
                return;
            }
            foreach (var item in dataSource)
            {
                result++;
            }
            writer.Write("{0}", result.ToString());
        });
        Handlebars.Configuration.TextEncoder = null;
        var template = Handlebars.Compile(input);
        string output = template(data);
        return output;
    }
}
