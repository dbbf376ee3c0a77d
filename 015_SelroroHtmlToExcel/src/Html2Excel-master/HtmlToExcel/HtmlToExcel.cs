/*
 * Turns HTML and CSS styling into Excel cell formatting, and also holds a radians-to-degrees
 * worksheet function and a struct that reads one serialized record. ApplyCellStyle copies an
 * already parsed HtmlCellStyle into a CellFormat all at once. ApplyCssDeclaration instead handles
 * a single CSS declaration, changing only the parts of the format that its property name selects.
 * Both use shared helpers that parse colors, border styles, border widths, alignments and font
 * sizes. Border width never stands alone: RefineBorderLine adjusts the side's current line style
 * by width, so a width only has an effect after a style is in place.
 */
using Selroro.HtmlToExcel.Excel;
using Selroro.HtmlToExcel.Html;
using Selroro.HtmlToExcel.Html.Css;
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
/// <summary>
/// Stateless static helpers; each call changes only the CellFormat or font passed in.
/// </summary>
internal sealed class StyleConverter
{
    /// <summary>
    /// Builds a new ExcelCellFont from the HTML font. Size is narrowed with a short cast, and the
    /// underline flag becomes either Single or None, since no other underline kind is produced.
    /// </summary>
    public static ExcelCellFont ConvertHtmlFont(HtmlFont b)
    {
        return new ExcelCellFont
        {
            btx = b.Name,
            Size = (short)b.Size,
            Color = b.Color,
            Bold = b.Bold,
            Italic = b.Italic,
            Strikeout = b.Strikeout,
            Subscript = b.Subscript,
            Superscript = b.Superscript,
            btt = ((!b.Underline) ? TypeOfUnderline.None : TypeOfUnderline.Single)
        };
    }

    /// <summary>
    /// The Font(string, float) constructor measures size in points. Font is IDisposable, so the
    /// caller owns the result and should dispose it.
    /// </summary>
    public static Font ToDrawingFont(ExcelCellFont b)
    {
        return new System.Drawing.Font(b.btx, (float)b.Size);
    }

    /// <summary>
    /// Maps an HTML border side to an Excel line from its style (apb) and width (apc). Example:
    /// Solid with width 1 gives Thin, 2 gives Medium and 3 gives Thick. Width 0 also gives Thick,
    /// because only widths 1 and 2 are tested.
    /// </summary>
    public static TypeOfBorderLine BorderSideToLine(HtmlBorderSide b)
    {
        switch (b.apb)
        {
            // A dotted side wider than 1 has no wider dotted line here, so it becomes
            // MediumDashDot.
            case EBorderStyle.Dotted:
                if (b.apc != 1)
                {
                    return TypeOfBorderLine.MediumDashDot;
                }

                return TypeOfBorderLine.Dotted;
            case EBorderStyle.Dashed:
                if (b.apc != 1)
                {
                    return TypeOfBorderLine.SlantDashDot;
                }

                return TypeOfBorderLine.Dashed;
            // Groove, Ridge and Outset are drawn as plain solid lines graded by width.
            case EBorderStyle.Solid:
            case EBorderStyle.Groove:
            case EBorderStyle.Ridge:
            case EBorderStyle.Outset:
                if (b.apc == 1)
                {
                    return TypeOfBorderLine.Thin;
                }

                if (b.apc != 2)
                {
                    return TypeOfBorderLine.Thick;
                }

                return TypeOfBorderLine.Medium;
            // Double ignores width entirely.
            case EBorderStyle.Double:
                return TypeOfBorderLine.Double;
            // Any style not listed above produces no border.
            default:
                return TypeOfBorderLine.None;
        }
    }
    /// <summary>
    /// Overwrites the font, all four border colors and styles, and both alignments, then hands bkh
    /// to bln. Nothing from an earlier format survives in these fields.
    /// </summary>
    public static void ApplyCellStyle(HtmlCellStyle b, CellFormat e)
    {
        e.bku = ConvertHtmlFont(b.bke);
        e.bkt.BottomLineColor = b.bkd.apd;
        e.bkt.BottomLineStyle = BorderSideToLine(b.bkd);
        e.bkt.LeftLineColor = b.bka.apd;
        e.bkt.LeftLineStyle = BorderSideToLine(b.bka);
        e.bkt.RightLineColor = b.bkb.apd;
        e.bkt.RightLineStyle = BorderSideToLine(b.bkb);
        e.bkt.TopLineColor = b.bkc.apd;
        e.bkt.TopLineStyle = BorderSideToLine(b.bkc);
        switch (b.bkf)
        {
            case HAlignmentCode.Left:
                e.bkv = TypeOfHAlignment.Left;
                break;
            case HAlignmentCode.Center:
            // Center and Middle both give Center. Any unlisted code falls back to General.
            case HAlignmentCode.Middle:
                e.bkv = TypeOfHAlignment.Center;
                break;
            case HAlignmentCode.Right:
                e.bkv = TypeOfHAlignment.Right;
                break;
            case HAlignmentCode.Justify:
                e.bkv = TypeOfHAlignment.Justify;
                break;
            default:
                e.bkv = TypeOfHAlignment.General;
                break;
        }
        switch (b.bkg)
        {
            case VAlignmentCode.Bottom:
                e.bkw = TypeOfVAlignment.Bottom;
                break;
            case VAlignmentCode.Top:
                e.bkw = TypeOfVAlignment.Top;
                break;
            // Any vertical code other than Bottom or Top, including an unknown one, becomes
            // Center.
            default:
                e.bkw = TypeOfVAlignment.Center;
                break;
        }
        e.bln(b.bkh);
    }

    /// <summary>
    /// Applies one CSS declaration. The name is lowercased and compared against the keys in order,
    /// and the first match wins. A name matching no key leaves the format untouched. text is the
    /// whole expression as a string, and each branch parses it with its own helper.
    /// </summary>
    public static void ApplyCssDeclaration(CellFormat b, Declaration e)
    {
        string text;
        string s = e.Name.ToLower();
        text = e.Expression.ToString();
        if (s == StringLookup.ain(-2058732086))
        {
            // Replaces the whole font object, so a size, weight or color set by an earlier
            // declaration is lost. It takes the name from the first term, with size 12 and the
            // window-text color. An expression with no terms throws here.
            b.bku = new ExcelCellFont(e.Expression.Terms[0].Value, 12, ColorPalette.KnownColor_WindowText);
        }
        else if (s == StringLookup.ain(-2058732060))
        {
            ApplyFontSize(b.bku, text);
        }
        else if (s == StringLookup.ain(-2058732044))
        {
            // The weight is read as a number and cast to short, so a value of 700 stores 700 in
            // bts.
            double result = 400.0;
            double.TryParse(text, out result);
            b.bku.bts = (short)result;
        }
        else if (s == StringLookup.ain(-2058732154))
        {
            b.bku.btr = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058732128))
        {
            // The shorthand is applied to all four sides, and each call parses the same text on
            // its own.
            ApplyBorderShorthand(b, StringLookup.ain(-2058731688), text);
            ApplyBorderShorthand(b, StringLookup.ain(-2058731690), text);
            ApplyBorderShorthand(b, StringLookup.ain(-2058731776), text);
            ApplyBorderShorthand(b, StringLookup.ain(-2058735201), text);
        }
        else if (s == StringLookup.ain(-2058732107))
        {
            // The count of width matches selects the layout. One value sets all sides. With two,
            // the first sets top and bottom and the second sets left and right. With four, the
            // order is top, right, bottom, left, matching indices 0 to 3. Three values, or any
            // other count, change nothing. A side whose style is still None stays None.
            MatchCollection matchCollection = Regex.Matches(text, StringLookup.ain(-2058732786));
            if (matchCollection.Count == 1)
            {
                b.bkt.BottomLineStyle = RefineBorderLine(b.bkt.BottomLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.TopLineStyle = RefineBorderLine(b.bkt.TopLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.LeftLineStyle = RefineBorderLine(b.bkt.LeftLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.RightLineStyle = RefineBorderLine(b.bkt.RightLineStyle, ParseBorderWidth(matchCollection[0].Value));
            }

            if (matchCollection.Count == 2)
            {
                b.bkt.BottomLineStyle = RefineBorderLine(b.bkt.BottomLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.TopLineStyle = RefineBorderLine(b.bkt.TopLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.LeftLineStyle = RefineBorderLine(b.bkt.LeftLineStyle, ParseBorderWidth(matchCollection[1].Value));
                b.bkt.RightLineStyle = RefineBorderLine(b.bkt.RightLineStyle, ParseBorderWidth(matchCollection[1].Value));
            }

            if (matchCollection.Count == 4)
            {
                b.bkt.BottomLineStyle = RefineBorderLine(b.bkt.BottomLineStyle, ParseBorderWidth(matchCollection[2].Value));
                b.bkt.TopLineStyle = RefineBorderLine(b.bkt.TopLineStyle, ParseBorderWidth(matchCollection[0].Value));
                b.bkt.LeftLineStyle = RefineBorderLine(b.bkt.LeftLineStyle, ParseBorderWidth(matchCollection[3].Value));
                b.bkt.RightLineStyle = RefineBorderLine(b.bkt.RightLineStyle, ParseBorderWidth(matchCollection[1].Value));
            }
        }
        else if (s == StringLookup.ain(-2058732205))
        {
            // One color goes to all four sides, and ParseColor runs once per side.
            b.bkt.BottomLineColor = ParseColor(text);
            b.bkt.TopLineColor = ParseColor(text);
            b.bkt.LeftLineColor = ParseColor(text);
            b.bkt.RightLineColor = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058732178))
        {
            // Shorthand for the bottom side only.
            ApplyBorderShorthand(b, StringLookup.ain(-2058731688), text);
        }
        else if (s == StringLookup.ain(-2058732260))
        {
            // Sets the style outright, which throws away any earlier width refinement. So a width
            // declared before the style is lost, while one declared after it takes effect.
            b.bkt.BottomLineStyle = ParseBorderLineStyle(text);
        }
        else if (s == StringLookup.ain(-2058732166))
        {
            // Adjusts the current bottom style by width, so it only matters once a style is set.
            b.bkt.BottomLineStyle = RefineBorderLine(b.bkt.BottomLineStyle, ParseBorderWidth(text));
        }
        else if (s == StringLookup.ain(-2058732234))
        {
            b.bkt.BottomLineColor = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058732030))
        {
            ApplyBorderShorthand(b, StringLookup.ain(-2058731690), text);
        }
        else if (s == StringLookup.ain(-2058731990))
        {
            b.bkt.TopLineStyle = ParseBorderLineStyle(text);
        }
        else if (s == StringLookup.ain(-2058732013))
        {
            b.bkt.TopLineStyle = RefineBorderLine(b.bkt.TopLineStyle, ParseBorderWidth(text));
        }
        else if (s == StringLookup.ain(-2058731583))
        {
            b.bkt.TopLineColor = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058731831))
        {
            ApplyBorderShorthand(b, StringLookup.ain(-2058731776), text);
        }
        else if (s == StringLookup.ain(-2058731789))
        {
            b.bkt.LeftLineStyle = ParseBorderLineStyle(text);
        }
        else if (s == StringLookup.ain(-2058731813))
        {
            b.bkt.LeftLineStyle = RefineBorderLine(b.bkt.LeftLineStyle, ParseBorderWidth(text));
        }
        else if (s == StringLookup.ain(-2058731893))
        {
            b.bkt.LeftLineColor = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058731860))
        {
            ApplyBorderShorthand(b, StringLookup.ain(-2058731765), text);
        }
        else if (s == StringLookup.ain(-2058731952))
        {
            b.bkt.RightLineStyle = ParseBorderLineStyle(text);
        }
        else if (s == StringLookup.ain(-2058731841))
        {
            b.bkt.RightLineStyle = RefineBorderLine(b.bkt.RightLineStyle, ParseBorderWidth(text));
        }
        else if (s == StringLookup.ain(-2058735227))
        {
            b.bkt.RightLineColor = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058731542) || s == StringLookup.ain(-2058731647))
        {
            // Two different property names both set the fill color blg.
            b.blg = ParseColor(text);
        }
        else if (s == StringLookup.ain(-2058731625))
        {
            b.bkv = ParseHAlignment(text);
        }
        else if (s == StringLookup.ain(-2058731596) || s == StringLookup.ain(-2058731711))
        {
            b.bkw = ParseVAlignment(text);
        }
    }

    /// <summary>
    /// Takes the first regex match and parses it as a byte. No match (empty text), text that is not
    /// a number, or a value above 255 all give width 1. Example: a match of "3" gives 3.
    /// </summary>
    public static byte ParseBorderWidth(string value)
    {
        Match match = Regex.Match(value, StringLookup.ain(-2058732680));
        byte width;
        if (!byte.TryParse(match.Value, out width))
        {
            width = 1;
        }
        return width;
    }

    /// <summary>
    /// Parses a border shorthand for one side. The value is split on single spaces. Each token is
    /// lowercased and checked against the first 137 named colors and against eight line-style
    /// keywords. A later matching token overwrites an earlier one. The width comes from a separate
    /// regex run over the whole value.
    /// </summary>
    public static void ApplyBorderShorthand(CellFormat format, string side, string value)
    {
        // Only five of these eight keywords lead to a line in ParseBorderLineStyle; the other
        // three give None.
        string[] lineStyles =
        {
            StringLookup.ain(-2058732663),
            StringLookup.ain(-2058732668),
            StringLookup.ain(-2058732553),
            StringLookup.ain(-2058732564),
            StringLookup.ain(-2058732643),
            StringLookup.ain(-2058732708),
            StringLookup.ain(-2058732697),
            StringLookup.ain(-2058732684)
        };
        string[] parts = value.Split(' ');
        string color = string.Empty;
        string style = string.Empty;
        Match width = Regex.Match(value, StringLookup.ain(-2058735197));
        for (int i = 0; i < parts.Length; i++)
        {
            for (int j = 0; j < 137; j++)
            {
                if (NamedColorParser.adm[j] == parts[i].ToLower())
                {
                    color = parts[i].ToLower();
                    break;
                }
            }
            for (int k = 0; k < 8; k++)
            {
                if (lineStyles[k] == parts[i].ToLower())
                {
                    style = parts[i].ToLower();
                    break;
                }
            }
        }
        // The side key picks which edge to write, and a side key that matches none of the four
        // changes nothing. For each edge, color and style are set first, and then the width
        // refines that style. Without that order the refinement would act on the side's old style.
        if (side == StringLookup.ain(-2058731776))
        {
            format.bkt.LeftLineColor = ParseColor(color);
            format.bkt.LeftLineStyle = ParseBorderLineStyle(style);
            if (width.Value != string.Empty)
            {
                format.bkt.LeftLineStyle = RefineBorderLine(format.bkt.LeftLineStyle, ParseBorderWidth(width.Value));
            }
        }
        else if (side == StringLookup.ain(-2058731765))
        {
            format.bkt.RightLineColor = ParseColor(color);
            format.bkt.RightLineStyle = ParseBorderLineStyle(style);
            if (width.Value != string.Empty)
            {
                format.bkt.RightLineStyle = RefineBorderLine(format.bkt.RightLineStyle, ParseBorderWidth(width.Value));
            }
        }
        else if (side == StringLookup.ain(-2058731690))
        {
            format.bkt.TopLineColor = ParseColor(color);
            format.bkt.TopLineStyle = ParseBorderLineStyle(style);
            if (width.Value != string.Empty)
            {
                format.bkt.TopLineStyle = RefineBorderLine(format.bkt.TopLineStyle, ParseBorderWidth(width.Value));
            }
        }
        else if (side == StringLookup.ain(-2058731688))
        {
            format.bkt.BottomLineColor = ParseColor(color);
            format.bkt.BottomLineStyle = ParseBorderLineStyle(style);
            if (width.Value != string.Empty)
            {
                format.bkt.BottomLineStyle = RefineBorderLine(format.bkt.BottomLineStyle, ParseBorderWidth(width.Value));
            }
        }
    }

    /// <summary>
    /// Only five lowercased keywords are recognized, and one of them maps to Thin. Everything else,
    /// including unknown text, gives None.
    /// </summary>
    public static TypeOfBorderLine ParseBorderLineStyle(string value)
    {
        value = value.ToLower();
        if (value == StringLookup.ain(-2058732668))
        {
            return TypeOfBorderLine.Dashed;
        }
        if (value == StringLookup.ain(-2058732553))
        {
            return TypeOfBorderLine.Dotted;
        }
        if (value == StringLookup.ain(-2058732564))
        {
            return TypeOfBorderLine.None;
        }
        if (value == StringLookup.ain(-2058732643))
        {
            return TypeOfBorderLine.Double;
        }
        if (value == StringLookup.ain(-2058732663))
        {
            return TypeOfBorderLine.Thin;
        }
        return TypeOfBorderLine.None;
    }

    /// <summary>
    /// Adjusts a line by width using the same table as BorderSideToLine. Example: Thin with width 2
    /// gives Medium, Thin with width 5 gives Thick, and Dashed with width 2 gives SlantDashDot. Any
    /// line not listed, such as Medium or Thick, returns None. So refining a side a second time
    /// turns it to None.
    /// </summary>
    public static TypeOfBorderLine RefineBorderLine(TypeOfBorderLine line, byte width)
    {
        switch (line)
        {
            case TypeOfBorderLine.Thin:
                if (width == 1)
                {
                    return TypeOfBorderLine.Thin;
                }

                if (width != 2)
                {
                    return TypeOfBorderLine.Thick;
                }

                return TypeOfBorderLine.Medium;
            case TypeOfBorderLine.Dashed:
                if (width != 1)
                {
                    return TypeOfBorderLine.SlantDashDot;
                }

                return TypeOfBorderLine.Dashed;
            case TypeOfBorderLine.Dotted:
                if (width != 1)
                {
                    return TypeOfBorderLine.MediumDashDot;
                }

                return TypeOfBorderLine.Dotted;
            case TypeOfBorderLine.Double:
                return TypeOfBorderLine.Double;
            default:
                return TypeOfBorderLine.None;
        }
    }

    /// <summary>
    /// Two keys give Top and Bottom; any other text, including an unknown value, gives Center.
    /// </summary>
    public static TypeOfVAlignment ParseVAlignment(string value)
    {
        value = value.ToLower();
        if (value == StringLookup.ain(-2058731690))
        {
            return TypeOfVAlignment.Top;
        }
        if (value == StringLookup.ain(-2058731688))
        {
            return TypeOfVAlignment.Bottom;
        }
        return TypeOfVAlignment.Center;
    }

    /// <summary>
    /// The same keys that name the left and right border sides select Left and Right here.
    /// Unmatched text gives General.
    /// </summary>
    public static TypeOfHAlignment ParseHAlignment(string value)
    {
        value = value.ToLower();
        if (value == StringLookup.ain(-2058731667))
        {
            return TypeOfHAlignment.Center;
        }
        if (value == StringLookup.ain(-2058731662))
        {
            return TypeOfHAlignment.Justify;
        }
        if (value == StringLookup.ain(-2058731776))
        {
            return TypeOfHAlignment.Left;
        }
        if (value == StringLookup.ain(-2058731765))
        {
            return TypeOfHAlignment.Right;
        }
        return TypeOfHAlignment.General;
    }

    /// <summary>
    /// Reads a color in one of three forms: a prefixed hex code, a function form with listed
    /// components, or a named color. Black is the result for hex of other lengths, for a function
    /// form without both brackets, and for an unknown name. Color.FromArgb with three components
    /// always gives an opaque color, and it throws if any component falls outside 0 to 255.
    /// </summary>
    public static Color ParseColor(string value)
    {
        int red = 0;
        int green = 0;
        int blue = 0;
        if (value.StartsWith(StringLookup.ain(-2058732999)))
        {
            // In the 4-character form each single hex digit is used as it is, so digits f, 0, 0
            // give 15, 0, 0. Convert.ToInt16 throws on a non-hex digit, and nothing here catches
            // it.
            if (value.Length == 4)
            {
                red = Convert.ToInt16(value.Substring(1, 1), 16);
                green = Convert.ToInt16(value.Substring(2, 1), 16);
                blue = Convert.ToInt16(value.Substring(3, 1), 16);
            }
            else if (value.Length == 7)
            {
                // In the 7-character form each component takes two digits, so ff8000 gives 255,
                // 128, 0.
                red = Convert.ToInt16(value.Substring(1, 2), 16);
                green = Convert.ToInt16(value.Substring(3, 2), 16);
                blue = Convert.ToInt16(value.Substring(5, 2), 16);
            }
            else
            {
                red = 0;
                green = 0;
                blue = 0;
            }
        }
        else if (value.ToLower().StartsWith(StringLookup.ain(-2058732607)))
        {
            int open = value.IndexOf(StringLookup.ain(-2058732588));
            int close = value.IndexOf(StringLookup.ain(-2058732580));
            if (open != -1 && close != -1)
            {
                // Keeps the text between the first opening and first closing marker and splits it
                // on commas.
                value = value.Substring(open + 1, close - open - 1);
                string[] parts = value.Split(',');
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i].Trim();
                    // A trailing suffix key is removed before the integer parse. The number is
                    // used as it is, without scaling, so a part of 50 plus the suffix gives 50.
                    int component = !part.EndsWith(StringLookup.ain(-2058732572)) ? Convert.ToInt16(part) : Convert.ToInt16(part.Substring(0, part.Length - 1));
                    // Only the first three parts are used, and any further parts are ignored.
                    if (i == 0)
                    {
                        red = component;
                    }
                    if (i == 1)
                    {
                        green = component;
                    }
                    if (i == 2)
                    {
                        blue = component;
                    }
                }
            }
        }
        else
        {
            bool found = false;
            // adm holds names and adn holds matching component triples at the same index. The
            // input is lowercased before comparing, and the search stops at the first match.
            for (int i = 0; i < NamedColorParser.adm.Length && !found; i++)
            {
                if (value.ToLower() == NamedColorParser.adm[i])
                {
                    red = NamedColorParser.adn[i][0];
                    green = NamedColorParser.adn[i][1];
                    blue = NamedColorParser.adn[i][2];
                    found = true;
                }
            }
            if (!found)
            {
                red = 0;
                green = 0;
                blue = 0;
            }
        }
        return Color.FromArgb(red, green, blue);
    }

    /// <summary>
    /// Keyword groups map to fixed point sizes: 8, 10, 12, 16, 20, 24 and 36. When no keyword
    /// matches and ParseFontSize returns -1, the size becomes 16.
    /// </summary>
    public static void ApplyFontSize(ExcelCellFont font, string value)
    {
        value = value.ToLower();
        if (value == StringLookup.ain(-2058732411) || value == StringLookup.ain(-2058736711))
        {
            font.Size = 8;
        }
        else if (value == StringLookup.ain(-2058732396) || value == StringLookup.ain(-2058732390))
        {
            font.Size = 10;
        }
        else if (value == StringLookup.ain(-2058732382) || value == StringLookup.ain(-2058732361) || value == StringLookup.ain(-2058732357))
        {
            font.Size = 12;
        }
        else if (value == StringLookup.ain(-2058732697) || value == StringLookup.ain(-2058732477))
        {
            font.Size = 16;
        }
        else if (value == StringLookup.ain(-2058732469) || value == StringLookup.ain(-2058732449) || value == StringLookup.ain(-2058732436))
        {
            font.Size = 20;
        }
        else if (value == StringLookup.ain(-2058732428) || value == StringLookup.ain(-2058732422))
        {
            font.Size = 24;
        }
        else if (value == StringLookup.ain(-2058732542) || value == StringLookup.ain(-2058732527))
        {
            font.Size = 36;
        }
        else if (ParseFontSize(value) == -1)
        {
            font.Size = 16;
        }
    }

    /// <summary>
    /// Extracts a number and a unit with two regexes. It returns -1 when the number text does not
    /// parse, or when the unit equals the same suffix key that ParseColor strips. Otherwise the
    /// value is truncated toward zero, so 14.7 gives 14.
    /// </summary>
    public static short ParseFontSize(string value)
    {
        Match number = Regex.Match(value, StringLookup.ain(-2058732680));
        Match unit = Regex.Match(value, StringLookup.ain(-2058732519));
        double size;
        if (!double.TryParse(number.Value, out size))
        {
            return -1;
        }
        string unitText = unit.Value.ToLower();
        if (unitText == StringLookup.ain(-2058732572))
        {
            return -1;
        }
        return (short)size;
    }
}
/// <summary>
/// A worksheet function that converts its first argument from radians to degrees.
/// </summary>
internal sealed class DegreesFunction : FunctionBase
{
    /// <summary>
    /// b picks the display name awt from seven entries, and a value outside 0 to 6 throws
    /// IndexOutOfRangeException. aws is set to the first entry no matter what b is. awx is sized by
    /// awv, which is 1, so it holds just the single 'V'.
    /// </summary>
    public DegreesFunction(int b)
    {
        string[] array =
        {
            StringLookup.ain(-2058729053),
            StringLookup.ain(-2058729039),
            StringLookup.ain(-2058729146),
            StringLookup.ain(-2058729143),
            StringLookup.ain(-2058729122),
            StringLookup.ain(-2058729117),
            StringLookup.ain(-2058729097)
        };
        awr = 343;
        aws = StringLookup.ain(-2058729053);
        awt = array[b];
        awu = 1;
        awv = 1;
        aww = 'V';
        awx = new char[awv];
        awx[0] = 'V';
    }

    /// <summary>
    /// Only the first converted argument is used, and it is multiplied by 180 over pi. Example: an
    /// input of pi/2 gives 90.
    /// </summary>
    public override object ToDegrees(object[] b)
    {
        return ArgumentConverter.chy(b)[0] * 180.0 / 3.1415926535897931;
    }
}
/// <summary>
/// Reads one record from the bytes in ark. The layout is the body first, then a 32-bit index, and
/// that index decides IsValid through the entry table.
/// </summary>
internal struct SerializedEntry
{
    public EntryReader Body;
    public bool IsValid;
    public int Index;
    public SerializedEntry(PackedData b, EntryTable e)
    {
        try
        {
            BinaryReader input = new BinaryReader(new MemoryStream(b.ark));
            // Body and the index read share one stream, so the index comes from wherever
            // EntryReader's constructor left the position. Swapping these two lines would change
            // what is read.
            Body = new EntryReader(input);
            Index = input.ReadInt32();
            // Index must be a valid position in blt.
            IsValid = e.blt[Index].bzz();
        }
        catch (Exception innerException)
        {
            // Any failure, whether a short stream, a bad index or an error in the body, is
            // rethrown as CellDataException, with the original exception kept as the inner
            // exception.
            throw new CellDataException(StringLookup.ain(-2058726893), innerException);
        }
    }
}
