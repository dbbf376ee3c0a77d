/*
 * Describes a cell border as a line style byte and a color for the top, right, bottom, left and
 * diagonal sides, plus an Emphasis byte. It can be built from an XML node, copied from a
 * FormatSource, or left empty. ParseLineStyle and GetStyleName convert between style names and
 * codes 0–13 through the same lookup keys, so the two tables must stay in step. ToCss writes the
 * border as text, and IsEmpty and the equality operators compare all fields.
 */
using System;
using System.Drawing;
using System.Text;
using System.Xml;

internal sealed class CellBorder
{
	public readonly byte TopStyle;

	public readonly System.Drawing.Color TopColor;

	public readonly byte RightStyle;

	public readonly System.Drawing.Color RightColor;

	public readonly byte BottomStyle;

	public readonly System.Drawing.Color BottomColor;

	public readonly byte LeftStyle;

	public readonly System.Drawing.Color LeftColor;

	/// <summary>
	/// Emphasis holds 0–3: ParseEmphasis sets the value 2 for its first attribute and 1 for its
	/// second, and the sum is 3 when both are present.
	/// </summary>
	public readonly byte Emphasis;

	public readonly byte DiagonalStyle;

	public readonly System.Drawing.Color DiagonalColor;

	/// <summary>
	/// Each child node name is matched against five lookup strings, one per side. A side that
	/// appears more than once keeps its last values, and an unrecognised child throws. A side with
	/// no attributes gets style 0, and one with no child nodes gets the ActiveBorder color.
	/// </summary>
	public CellBorder(System.Xml.XmlNode b)
	{
		Emphasis = (b.Attributes.Count > 0 ? ParseEmphasis(b.Attributes) : (byte)0);
		foreach(System.Xml.XmlNode xmlNode in b.ChildNodes)
		{
			string name = xmlNode.Name;
			if(name == StringLookup.ain(-2058731776))
			{
				// Only the first attribute of a side element is read as its line style; any others
				// are ignored.
				TopStyle = (xmlNode.Attributes.Count > 0 ? ParseLineStyle(xmlNode.Attributes[0]) : (byte)0);
				TopColor = (xmlNode.HasChildNodes ? ho.asu(xmlNode.FirstChild) : Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
			}
			else if(name == StringLookup.ain(-2058731765))
			{
				RightStyle = (xmlNode.Attributes.Count > 0 ? ParseLineStyle(xmlNode.Attributes[0]) : (byte)0);
				RightColor = (xmlNode.HasChildNodes ? ho.asu(xmlNode.FirstChild) : Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
			}
			else if(name == StringLookup.ain(-2058731690))
			{
				BottomStyle = (xmlNode.Attributes.Count > 0 ? ParseLineStyle(xmlNode.Attributes[0]) : (byte)0);
				BottomColor = (xmlNode.HasChildNodes ? ho.asu(xmlNode.FirstChild) : Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
			}
			else if(name == StringLookup.ain(-2058731688))
			{
				LeftStyle = (xmlNode.Attributes.Count > 0 ? ParseLineStyle(xmlNode.Attributes[0]) : (byte)0);
				LeftColor = (xmlNode.HasChildNodes ? ho.asu(xmlNode.FirstChild) : Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
			}
			else if(name == StringLookup.ain(-2058704921))
			{
				DiagonalStyle = (xmlNode.Attributes.Count > 0 ? ParseLineStyle(xmlNode.Attributes[0]) : (byte)0);
				DiagonalColor = (xmlNode.HasChildNodes ? ho.asu(xmlNode.FirstChild) : Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
			}
			else
			{
				throw new CellDataException(StringLookup.ain(-2058704906) + xmlNode.Name);
			}
		}
	}

	public CellBorder(FormatSource b)
	{
		TopStyle = b.ayk;
		TopColor = b.ayo;
		RightStyle = b.ayl;
		RightColor = b.ayp;
		BottomStyle = b.aym;
		BottomColor = b.ayr;
		LeftStyle = b.ayn;
		LeftColor = b.ays;
		Emphasis = b.ayq;
		DiagonalStyle = b.ayu;
		DiagonalColor = b.ayt;
	}

	/// <summary>
	/// Builds the all-default state, which is the only state for which IsEmpty returns true.
	/// </summary>
	public CellBorder()
	{
		TopStyle = 0;
		TopColor = Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder;
		RightStyle = 0;
		RightColor = Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder;
		BottomStyle = 0;
		BottomColor = Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder;
		LeftStyle = 0;
		LeftColor = Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder;
		Emphasis = 0;
		DiagonalStyle = 0;
		DiagonalColor = Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder;
	}

	/// <summary>
	/// NameHasher.uh selects a case, and the exact string comparison then confirms it. A value
	/// whose hash matches but whose text differs falls through to the throw just as an unknown
	/// value does. The codes returned, 0–13, are the ones GetStyleName turns back into names.
	/// </summary>
	private byte ParseLineStyle(System.Xml.XmlAttribute b)
	{
		string text = b.Value;
		uint num = NameHasher.uh(text);
		switch(num)
		{
		case 2913447899u:
			if(text == StringLookup.ain(-2058732564))
			{
				return 0;
			}
			break;
		case 3307975026u:
			if(text == StringLookup.ain(-2058732708))
			{
				return 1;
			}
			break;
		case 900716406u:
			if(text == StringLookup.ain(-2058732697))
			{
				return 2;
			}
			break;
		case 4029489596u:
			if(text == StringLookup.ain(-2058732668))
			{
				return 3;
			}
			break;
		case 1187964141u:
			if(text == StringLookup.ain(-2058732553))
			{
				return 4;
			}
			break;
		case 2094306894u:
			if(text == StringLookup.ain(-2058732684))
			{
				return 5;
			}
			break;
		case 2699759368u:
			if(text == StringLookup.ain(-2058732643))
			{
				return 6;
			}
			break;
		case 3568727737u:
			if(text == StringLookup.ain(-2058705057))
			{
				return 7;
			}
			break;
		case 1986089199u:
			if(text == StringLookup.ain(-2058705131))
			{
				return 8;
			}
			break;
		case 3637895408u:
			if(text == StringLookup.ain(-2058704968))
			{
				return 9;
			}
			break;
		case 389331509u:
			if(text == StringLookup.ain(-2058705054))
			{
				return 10;
			}
			break;
		case 1780024071u:
			if(text == StringLookup.ain(-2058705074))
			{
				return 11;
			}
			break;
		case 1266517040u:
			if(text == StringLookup.ain(-2058705026))
			{
				return 12;
			}
			break;
		case 1608188834u:
			if(text == StringLookup.ain(-2058705120))
			{
				return 13;
			}
			break;
		}
		throw new CellDataException(StringLookup.ain(-2058705101) + b.Name + StringLookup.ain(-2058700587) + b.OwnerElement.Name + StringLookup.ain(-2058737224));
	}

	/// <summary>
	/// Of the three recognised attribute names, the first two count only when their value equals
	/// one shared lookup string, and the third is accepted but ignored. Any other attribute name
	/// throws. For example, if only the second flag is set, the result is 1.
	/// </summary>
	private byte ParseEmphasis(System.Xml.XmlAttributeCollection b)
	{
		bool flag = false;
		bool flag2 = false;
		foreach(System.Xml.XmlAttribute xmlAttribute in b)
		{
			string name = xmlAttribute.Name;
			if(name == StringLookup.ain(-2058700584))
			{
				if(xmlAttribute.Value == StringLookup.ain(-2058736711))
				{
					flag = true;
				}
				continue;
			}
			if(name == StringLookup.ain(-2058700567))
			{
				if(xmlAttribute.Value == StringLookup.ain(-2058736711))
				{
					flag2 = true;
				}
				continue;
			}
			if(name == StringLookup.ain(-2058744650))
			{
				continue;
			}
			throw new CellDataException(StringLookup.ain(-2058700668) + xmlAttribute.Name);
		}
		if(flag && flag2)
		{
			return 3;
		}
		if(flag)
		{
			return 2;
		}
		if(flag2)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The prefix is followed by zero, one or two emphasis segments (Emphasis 3 appends both) and a
	/// '&gt;'. Then comes one segment per side in the order top, right, bottom, left, diagonal, and
	/// finally a closing string.
	/// </summary>
	public string ToCss()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(StringLookup.ain(-2058700731));
		if(Emphasis == 1 || Emphasis == 3)
		{
			stringBuilder.Append(StringLookup.ain(-2058700725));
		}
		if(Emphasis == 2 || Emphasis == 3)
		{
			stringBuilder.Append(StringLookup.ain(-2058700701));
		}
		stringBuilder.Append('>');
		AppendSide(stringBuilder, TopStyle, TopColor, -2058700679, -2058700739, -2058700349);
		AppendSide(stringBuilder, RightStyle, RightColor, -2058700334, -2058700305, -2058700290);
		AppendSide(stringBuilder, BottomStyle, BottomColor, -2058700402, -2058700391, -2058700370);
		AppendSide(stringBuilder, LeftStyle, LeftColor, -2058700356, -2058700470, -2058700454);
		AppendSide(stringBuilder, DiagonalStyle, DiagonalColor, -2058700437, -2058700541, -2058700515);
		stringBuilder.Append(StringLookup.ain(-2058700504));
		return stringBuilder.ToString();
	}

	/// <summary>
	/// A side with style 0 writes only its empty string. Any other side writes its open string, the
	/// style name, a separator, the color as a formatted ARGB integer with a suffix, and its close
	/// string.
	/// </summary>
	private void AppendSide(System.Text.StringBuilder builder, byte style, System.Drawing.Color color, int openKey, int closeKey, int emptyKey)
	{
		if(style == 0)
		{
			builder.Append(StringLookup.ain(emptyKey));
			return;
		}
		builder.Append(StringLookup.ain(openKey) + GetStyleName(style) + StringLookup.ain(-2058700779));
		// A color whose Name equals the lookup string is written as Black instead of its own
		// value.
		System.Drawing.Color effective = (color.Name == StringLookup.ain(-2058700766) ? System.Drawing.Color.Black : color);
		builder.Append(effective.ToArgb().ToString(StringLookup.ain(-2058747452)) + StringLookup.ain(-2058747866));
		builder.Append(StringLookup.ain(closeKey));
	}

	/// <summary>
	/// This is the inverse of ParseLineStyle: the same lookup key is used for each code. Any byte
	/// above 13 throws.
	/// </summary>
	private string GetStyleName(byte b)
	{
		switch(b)
		{
		case 0:
			return StringLookup.ain(-2058732564);
		case 1:
			return StringLookup.ain(-2058732708);
		case 2:
			return StringLookup.ain(-2058732697);
		case 3:
			return StringLookup.ain(-2058732668);
		case 4:
			return StringLookup.ain(-2058732553);
		case 5:
			return StringLookup.ain(-2058732684);
		case 6:
			return StringLookup.ain(-2058732643);
		case 7:
			return StringLookup.ain(-2058705057);
		case 8:
			return StringLookup.ain(-2058705131);
		case 9:
			return StringLookup.ain(-2058704968);
		case 10:
			return StringLookup.ain(-2058705054);
		case 11:
			return StringLookup.ain(-2058705074);
		case 12:
			return StringLookup.ain(-2058705026);
		case 13:
			return StringLookup.ain(-2058705120);
		default:
			throw new CellDataException(StringLookup.ain(-2058700488) + b + StringLookup.ain(-2058737224));
		}
	}

	/// <summary>
	/// Each style must be 0, each color must equal ActiveBorder, and Emphasis must be 0.
	/// </summary>
	public bool IsEmpty()
	{
		return TopStyle == 0 && !(TopColor != Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder) && RightStyle == 0 && !(RightColor != Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder) && BottomStyle == 0 && !(BottomColor != Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder) && LeftStyle == 0 && !(LeftColor != Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder) && Emphasis == 0 && DiagonalStyle == 0 && !(DiagonalColor != Selroro.HtmlToExcel.Excel.ColorPalette.KnownColor_ActiveBorder);
	}

	public static bool operator ==(CellBorder b, CellBorder e)
	{
		// All eleven fields take part in the comparison, so two borders are equal only if every
		// side's style and color and the Emphasis match.
		return !(b.LeftColor != e.LeftColor) && b.LeftStyle == e.LeftStyle && b.Emphasis == e.Emphasis && !(b.DiagonalColor != e.DiagonalColor) && b.DiagonalStyle == e.DiagonalStyle && !(b.TopColor != e.TopColor) && b.TopStyle == e.TopStyle && !(b.RightColor != e.RightColor) && b.RightStyle == e.RightStyle && !(b.BottomColor != e.BottomColor) && b.BottomStyle == e.BottomStyle;
	}

	public static bool operator !=(CellBorder b, CellBorder e)
	{
		return !(b == e);
	}

	public override bool Equals(object b)
	{
		// Casting an object that is not a CellBorder throws, and that case returns false.
		CellBorder border;
		try
		{
			border = (CellBorder)b;
		}
		catch(System.Exception)
		{
			return false;
		}
		return this == border;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
