/*
 * Holds a style number and a start and an end colour, and renders them as text. Values come from
 * one of three sources: an XML node read by one of two readers chosen by its first child's name, a
 * FormatSource, or raw values. For the last two, a style-0 case with particular palette colours is
 * turned into style 1. ToCss sends styles 0 to 18 to the pattern writer and 19 to 35 to the
 * gradient writer, and rejects any other style. Equality compares the style and both colours.
 */
using System;
using System.Drawing;
using System.Text;
using System.Web;
using System.Xml;
using Selroro.HtmlToExcel.Excel;


  internal sealed class CellBorder2
  {
    private byte style;
    private Color startColor;
    private Color endColor;

    /// <summary>
    /// The first child's name picks the reader. If it matches neither looked-up name, the
    /// constructor returns early and the fields keep their defaults: style 0 and Color.Empty. node
    /// must have a first child.
    /// </summary>
    public CellBorder2(XmlNode node)
    {
      if (node.FirstChild.Name == StringLookup.ain(-2058699682))
      {
        XmlBorderReader reader = new XmlBorderReader(node);
        this.style = reader.amp;
        this.startColor = reader.amq;
        this.endColor = reader.amr;
      }
      else
      {
        if (!(node.FirstChild.Name == StringLookup.ain(-2058699672)))
        {
          return;
        }
        BorderRecord record = new BorderRecord(node);
        this.style = record.zf;
        this.startColor = record.zg;
        this.endColor = record.zh;
      }
    }

    /// <summary>
    /// Applies the same rule as the byte-and-colours constructor, with ayx in the start role and
    /// ayw in the end role.
    /// </summary>
    public CellBorder2(FormatSource source)
    {
      byte newStyle;
      Color newStart;
      Color newEnd;
      if (((source.ayv == 0) & (source.ayx != ColorPalette.brr((short)65))) & (source.ayw == ColorPalette.brr((short)64)))
      {
        newStyle = 1;
        newStart = source.ayw;
        newEnd = source.ayx;
      }
      else
      {
        newStyle = source.ayv;
        newStart = source.ayx;
        newEnd = source.ayw;
      }
      this.SetStyle(newStyle);
      this.SetStartColor(newStart);
      this.SetEndColor(newEnd);
    }

    /// <summary>
    /// When the style is 0, start is not palette entry 65 and end is palette entry 64, the style
    /// becomes 1 and the two colours swap. For example, style 0 with a red start and an end of
    /// palette entry 64 is stored as style 1, start palette entry 64, end red. Otherwise the values
    /// are stored as given.
    /// </summary>
    public CellBorder2(byte fillStyle, Color start, Color end)
    {
      byte newStyle;
      Color newStart;
      Color newEnd;
      if (((fillStyle == 0) & (start != ColorPalette.brr((short)65))) & (end == ColorPalette.brr((short)64)))
      {
        newStyle = 1;
        newStart = end;
        newEnd = start;
      }
      else
      {
        newStyle = fillStyle;
        newStart = start;
        newEnd = end;
      }
      this.SetStyle(newStyle);
      this.SetStartColor(newStart);
      this.SetEndColor(newEnd);
    }

    public Color GetStartColor()
    {
      return this.startColor;
    }

    public void SetStartColor(Color value)
    {
      this.startColor = value;
    }

    public Color GetEndColor()
    {
      return this.endColor;
    }

    public void SetEndColor(Color value)
    {
      this.endColor = value;
    }

    public byte GetStyle()
    {
      return this.style;
    }

    public void SetStyle(byte value)
    {
      this.style = value;
    }

    /// <summary>
    /// True only for style 0 with the Window start colour and the ActiveBorder end colour. These
    /// are the same two colours that the pattern writer leaves out.
    /// </summary>
    public bool IsDefault()
    {
      return (this.GetStyle() == 0 && this.GetStartColor() == ColorPalette.KnownColor_Window && this.GetEndColor() == ColorPalette.KnownColor_ActiveBorder);
    }

    /// <summary>
    /// The style is a byte, so only the upper bound of the first check matters. Styles above 35
    /// throw CellDataException with the style number in the message.
    /// </summary>
    public string ToCss()
    {
      if (this.GetStyle() >= 0 && this.GetStyle() <= 18)
      {
        return this.GetPatternCss();
      }
      if (this.GetStyle() >= 19 && this.GetStyle() <= 35)
      {
        return this.GetGradientCss();
      }
      throw new CellDataException(StringLookup.ain(-2058699653) + (int) this.GetStyle() + StringLookup.ain(-2058737224));
    }

    private string GetPatternCss()
    {
      StringBuilder objBuilder = new StringBuilder();
      bool blnAttribs = false;
      objBuilder.Append(StringLookup.ain(-2058699731) + this.GetPatternName() + StringLookup.ain(-2058736530));
      // Colour attributes are added only for colours that differ from their defaults. The end
      // colour is written before the start colour, each as its ARGB integer formatted with a
      // looked-up format string.
      if (this.GetEndColor() != ColorPalette.KnownColor_ActiveBorder || this.GetStartColor() != ColorPalette.KnownColor_Window)
      {
        objBuilder.Append('>');
        if (this.GetEndColor() != ColorPalette.KnownColor_ActiveBorder)
        {
          objBuilder.Append(StringLookup.ain(-2058699308) + this.GetEndColor().ToArgb().ToString(StringLookup.ain(-2058747452)) + StringLookup.ain(-2058747866));
        }
        if (this.GetStartColor() != ColorPalette.KnownColor_Window)
        {
          objBuilder.Append(StringLookup.ain(-2058699295) + this.GetStartColor().ToArgb().ToString(StringLookup.ain(-2058747452)) + StringLookup.ain(-2058747866));
        }
        blnAttribs = true;
      }
      // The closing text depends on whether the '>' and attributes were added, so the two forms
      // end differently.
      if (blnAttribs)
      {
        objBuilder.Append(StringLookup.ain(-2058699266));
      }
      else
      {
        objBuilder.Append(StringLookup.ain(-2058699374));
      }
      return objBuilder.ToString();
    }

    /// <summary>
    /// Starts with a fixed prefix, then adds a style-specific opening, the formatted start and end
    /// colours, and a fixed closing. Styles 21, 24, 27 and 30 reuse the openings of 19, 22, 25 and
    /// 28 but write three stops (start, end, start) with an extra separator. Every other style has
    /// its own opening.
    /// </summary>
    private string GetGradientCss()
    {
      StringBuilder objBuilder = new StringBuilder(StringLookup.ain(-2058699358));
      switch ((int) this.GetStyle())
      {
        case 19:
          objBuilder.Append(StringLookup.ain(-2058699451) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 20:
          objBuilder.Append(StringLookup.ain(-2058699470) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 21:
          objBuilder.Append(StringLookup.ain(-2058699451) + this.GetStartColorHex() + StringLookup.ain(-2058699027) + this.GetEndColorHex() + StringLookup.ain(-2058699401) + this.GetStartColorHex() + StringLookup.ain(-2058699488));
          break;
        case 22:
          objBuilder.Append(StringLookup.ain(-2058699112) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 23:
          objBuilder.Append(StringLookup.ain(-2058699191) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 24:
          objBuilder.Append(StringLookup.ain(-2058699112) + this.GetStartColorHex() + StringLookup.ain(-2058699027) + this.GetEndColorHex() + StringLookup.ain(-2058699401) + this.GetStartColorHex() + StringLookup.ain(-2058699488));
          break;
        case 25:
          objBuilder.Append(StringLookup.ain(-2058699260) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 26:
          objBuilder.Append(StringLookup.ain(-2058699210) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 27:
          objBuilder.Append(StringLookup.ain(-2058699260) + this.GetStartColorHex() + StringLookup.ain(-2058699027) + this.GetEndColorHex() + StringLookup.ain(-2058699401) + this.GetStartColorHex() + StringLookup.ain(-2058699488));
          break;
        case 28:
          objBuilder.Append(StringLookup.ain(-2058698783) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 29:
          objBuilder.Append(StringLookup.ain(-2058698852) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 30:
          objBuilder.Append(StringLookup.ain(-2058698783) + this.GetStartColorHex() + StringLookup.ain(-2058699027) + this.GetEndColorHex() + StringLookup.ain(-2058699401) + this.GetStartColorHex() + StringLookup.ain(-2058699488));
          break;
        case 31:
          objBuilder.Append(StringLookup.ain(-2058698929) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 32:
          objBuilder.Append(StringLookup.ain(-2058698887) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 33:
          objBuilder.Append(StringLookup.ain(-2058702650) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 34:
          objBuilder.Append(StringLookup.ain(-2058702717) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        case 35:
          objBuilder.Append(StringLookup.ain(-2058702757) + this.GetStartColorHex() + StringLookup.ain(-2058699401) + this.GetEndColorHex() + StringLookup.ain(-2058699488));
          break;
        // Reached only for a style outside 19 to 35, which ToCss never passes here.
        default:
          throw new CellDataException(StringLookup.ain(-2058702789) + (int) this.GetStyle() + StringLookup.ain(-2058737224));
      }
      objBuilder.Append(StringLookup.ain(-2058702353));
      return objBuilder.ToString();
    }

    /// <summary>
    /// Returns one looked-up name for each style 0 to 18. ToCss keeps any other style from reaching
    /// here.
    /// </summary>
    private string GetPatternName()
    {
      switch ((int) this.GetStyle())
      {
        case 0:
          return StringLookup.ain(-2058732564);
        case 1:
          return StringLookup.ain(-2058732663);
        case 2:
          return StringLookup.ain(-2058702452);
        case 3:
          return StringLookup.ain(-2058702435);
        case 4:
          return StringLookup.ain(-2058702420);
        case 5:
          return StringLookup.ain(-2058702404);
        case 6:
          return StringLookup.ain(-2058702519);
        case 7:
          return StringLookup.ain(-2058702492);
        case 8:
          return StringLookup.ain(-2058702485);
        case 9:
          return StringLookup.ain(-2058702472);
        case 10:
          return StringLookup.ain(-2058702577);
        case 11:
          return StringLookup.ain(-2058702567);
        case 12:
          return StringLookup.ain(-2058702537);
        case 13:
          return StringLookup.ain(-2058702141);
        case 14:
          return StringLookup.ain(-2058702125);
        case 15:
          return StringLookup.ain(-2058702111);
        case 16:
          return StringLookup.ain(-2058702095);
        case 17:
          return StringLookup.ain(-2058702196);
        case 18:
          return StringLookup.ain(-2058702190);
        default:
          throw new CellDataException(StringLookup.ain(-2058702789) + (int) this.GetStyle() + StringLookup.ain(-2058737224));
      }
    }

    /// <summary>
    /// Uses the same formatting as the colour attributes in GetPatternCss.
    /// </summary>
    private string GetStartColorHex()
    {
      return this.startColor.ToArgb().ToString(StringLookup.ain(-2058747452));
    }

    private string GetEndColorHex()
    {
      return this.endColor.ToArgb().ToString(StringLookup.ain(-2058747452));
    }

    /// <summary>
    /// Compares the style, then the start colour, then the end colour. Color equality also compares
    /// name and known-colour state, not only ARGB.
    /// </summary>
    public static bool operator ==(CellBorder2 left, CellBorder2 right)
    {
      return left.GetStyle() == right.GetStyle() && !(left.GetStartColor() != right.GetStartColor()) && !(left.GetEndColor() != right.GetEndColor());
    }

    public static bool operator !=(CellBorder2 left, CellBorder2 right)
    {
      return !(left == right);
    }

    /// <summary>
    /// A value of another type fails the cast and returns false instead of throwing.
    /// </summary>
    public override bool Equals(object value)
    {
      CellBorder2 objBorderInfo;
      try
      {
        objBorderInfo = (CellBorder2) value;
      }
      catch (Exception)
      {
        return false;
      }
      return this == objBorderInfo;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
