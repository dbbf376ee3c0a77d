/*
 * Holds one cell's resolved style: four border sides, a text format, two alignments and a
 * background color. It is built from parsed CSS declarations and later written onto an Excel cell
 * format. A style starts from defaults or from a copy of an existing style. ApplyDeclarations then
 * walks the declaration list in order, so a later declaration overrides an earlier one for the
 * same part. ApplyTo is the last step, pushing borders, font, alignments and background into a
 * CellFormat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Selroro.HtmlToExcel.Excel;
using Selroro.HtmlToExcel.Html.Css;

internal sealed class CellStyle
{
	public BorderSide LeftBorder, RightBorder, TopBorder, BottomBorder;
	public TextFormat Font;
	public HorizontalAlign HorizontalAlignment = HorizontalAlign.left;
	public VerticalAlign VerticalAlignment = VerticalAlign.top;
	/// <summary>
	/// Defaults to the system Window color, so a style with no background declaration still gives
	/// ApplyTo a concrete color.
	/// </summary>
	public Color BackgroundColor = Color.FromKnownColor(KnownColor.Window);

	public CellStyle()
	{
		this.LeftBorder = new BorderSide();
		this.RightBorder = new BorderSide();
		this.TopBorder = new BorderSide();
		this.BottomBorder = new BorderSide();
		this.Font = new TextFormat();
	}
	public CellStyle(List<Declaration> Ex) : this()
	{
		this.ApplyDeclarations(Ex);
	}
	/// <summary>
	/// Builds new border and font objects from Old's and copies the rest, so the declarations below
	/// change this style's objects and not Old's; Old must not be null.
	/// </summary>
	public CellStyle(List<Declaration> Ex, CellStyle Old)
	{
		this.LeftBorder = new BorderSide(Old.LeftBorder);
		this.RightBorder = new BorderSide(Old.RightBorder);
		this.TopBorder = new BorderSide(Old.TopBorder);
		this.BottomBorder = new BorderSide(Old.BottomBorder);
		this.Font = new TextFormat(Old.Font);
		this.HorizontalAlignment = Old.HorizontalAlignment;
		this.VerticalAlignment = Old.VerticalAlignment;
		this.BackgroundColor = Old.BackgroundColor;
		this.ApplyDeclarations(Ex);
	}

	/// <summary>
	/// Resolves each key through StringLookup and compares with ==, an exact, case-sensitive match;
	/// with no keys it returns false.
	/// </summary>
	private static bool IsOneOf(string name, params int[] keys)
	{
		foreach (int key in keys)
		{
			if (name == StringLookup.Get(key))
				return true;
		}
		return false;
	}

	public void ApplyDeclarations(List<Declaration> Ex)
	{
		foreach (var Item in Ex)
		{
			string name = Item.Name;

			// Branches are tried in order and only the first matching name is handled; a name that
			// matches none is ignored. Most branches read Terms[0] without checking the count, so
			// they rely on at least one term being present.
			if (IsOneOf(name, -2058732089))
			{
				this.Font.Apply(Item);
			}
			else if (IsOneOf(name, -2058732086))
			{
				this.Font.Family = Item.Expression.Terms[0].Value;
			}
			else if (IsOneOf(name, -2058732060))
			{
				this.Font.Apply(Item.Expression.Terms[0].Value);
			}
			else if (IsOneOf(name, -2058732044))
			{
				double weight;
				// If the value does not parse, TryParse leaves weight at 0, so Bold ends up false.
				double.TryParse(Item.Expression.Terms[0].Value, out weight);
				this.Font.Bold = weight >= 400d;
			}
			else if (IsOneOf(name, -2058732154))
			{
				this.Font.Color = NamedColorParser.Parse(Item.Expression.Terms[0].ToString());
			}
			else if (IsOneOf(name, -2058732150))
			{
				this.Font.ApplyStyle(Item);
			}
			else if (IsOneOf(name, -2058732128))
			{
				// Hands the whole declaration to every side, so all four get the same setting.
				this.BottomBorder.SetExpression(Item);
				this.LeftBorder.SetExpression(Item);
				this.RightBorder.SetExpression(Item);
				this.TopBorder.SetExpression(Item);
			}
			else if (IsOneOf(name, -2058732107, -2058732224, -2058732205))
			{
				// The term count picks the mapping. With 1 term, the whole declaration goes to all
				// sides. With 2, term 0 goes to top and bottom and term 1 to left and right. With
				// 3, the order is top, left/right, bottom, and with 4 it is top, right, bottom,
				// left. Any other count changes nothing.
				switch (Item.Expression.Terms.Count)
				{
					case 1:
						this.BottomBorder.SetExpression(Item);
						this.LeftBorder.SetExpression(Item);
						this.RightBorder.SetExpression(Item);
						this.TopBorder.SetExpression(Item);
						break;
					case 2:
						this.BottomBorder.SetExpression(Item.Expression.Terms[0]);
						this.TopBorder.SetExpression(Item.Expression.Terms[0]);
						this.LeftBorder.SetExpression(Item.Expression.Terms[1]);
						this.RightBorder.SetExpression(Item.Expression.Terms[1]);
						break;
					case 3:
						this.TopBorder.SetExpression(Item.Expression.Terms[0]);
						this.LeftBorder.SetExpression(Item.Expression.Terms[1]);
						this.RightBorder.SetExpression(Item.Expression.Terms[1]);
						this.BottomBorder.SetExpression(Item.Expression.Terms[2]);
						break;
					case 4:
						this.TopBorder.SetExpression(Item.Expression.Terms[0]);
						this.RightBorder.SetExpression(Item.Expression.Terms[1]);
						this.BottomBorder.SetExpression(Item.Expression.Terms[2]);
						this.LeftBorder.SetExpression(Item.Expression.Terms[3]);
						break;
				}
			}
			else if (IsOneOf(name, -2058732178))
			{
				this.BottomBorder.SetExpression(Item);
			}
			else if (IsOneOf(name, -2058732166, -2058732260, -2058732234))
			{
				this.BottomBorder.SetExpression(Item.Expression.Terms[0]);
			}
			else if (IsOneOf(name, -2058731831))
			{
				this.LeftBorder.SetExpression(Item);
			}
			else if (IsOneOf(name, -2058731813, -2058731789, -2058731893))
			{
				this.LeftBorder.SetExpression(Item.Expression.Terms[0]);
			}
			else if (IsOneOf(name, -2058731860))
			{
				this.RightBorder.SetExpression(Item);
			}
			else if (IsOneOf(name, -2058731841, -2058731952, -2058731927))
			{
				this.RightBorder.SetExpression(Item.Expression.Terms[0]);
			}
			else if (IsOneOf(name, -2058732030))
			{
				this.TopBorder.SetExpression(Item);
			}
			else if (IsOneOf(name, -2058732013, -2058731990, -2058731583))
			{
				this.TopBorder.SetExpression(Item.Expression.Terms[0]);
			}
			else if (IsOneOf(name, -2058731559))
			{
				this.ApplyBackground(Item);
			}
			else if (IsOneOf(name, -2058731542, -2058731647))
			{
				// Only a color first term is taken; otherwise BackgroundColor keeps its current
				// value.
				if (Item.Expression.Terms[0].IsColor)
					this.BackgroundColor = NamedColorParser.Parse(Item.Expression.Terms[0].Value);
			}
			else if (IsOneOf(name, -2058731625, -2058731616))
			{
				this.SetHorizontalAlignment(Item.Expression.Terms[0].Value);
			}
			else if (IsOneOf(name, -2058731596, -2058731711))
			{
				this.SetVerticalAlignment(Item.Expression.Terms[0].Value);
			}
		}
	}

	/// <summary>
	/// Takes the first term flagged as a color and stops; with no color term the background is left
	/// unchanged. Unlike the branch above, it parses through StyleConverter.
	/// </summary>
	private void ApplyBackground(Declaration Ex)
	{
		foreach (var T in Ex.Expression.Terms)
		{
			if (T.IsColor)
			{
				this.BackgroundColor = StyleConverter.ParseColor(T.Value);
				return;
			}
		}
	}

	/// <summary>
	/// Lower-cases the input; the first key gives top, the second bottom, and any other value
	/// becomes middle.
	/// </summary>
	public void SetVerticalAlignment(string Ex)
	{
		Ex = Ex.ToLower();
		if (Ex == StringLookup.Get(-2058731690))
			this.VerticalAlignment = VerticalAlign.top;
		else if (Ex == StringLookup.Get(-2058731688))
			this.VerticalAlignment = VerticalAlign.bottom;
		else
			this.VerticalAlignment = VerticalAlign.middle;
	}

	/// <summary>
	/// Lower-cases the input and maps four keys to center, justify, left and right; anything else
	/// falls back to left.
	/// </summary>
	public void SetHorizontalAlignment(string Ex)
	{
		Ex = Ex.ToLower();
		if (Ex == StringLookup.Get(-2058731667))
			this.HorizontalAlignment = HorizontalAlign.center;
		else if (Ex == StringLookup.Get(-2058731662))
			this.HorizontalAlignment = HorizontalAlign.justify;
		else if (Ex == StringLookup.Get(-2058731776))
			this.HorizontalAlignment = HorizontalAlign.left;
		else if (Ex == StringLookup.Get(-2058731765))
			this.HorizontalAlignment = HorizontalAlign.right;
		else
			this.HorizontalAlignment = HorizontalAlign.left;
	}

	/// <summary>
	/// Copies each border's color and style, the font, both alignments and the background into Sh.
	/// Both center and middle map to Center, and vertical values other than top or bottom become
	/// Center.
	/// </summary>
	public void ApplyTo(CellFormat Sh)
	{
		this.Font.Apply(Sh.Font);
		Sh.Style.BottomLineColor = this.BottomBorder.DrawColor;
		Sh.Style.BottomLineStyle = this.BottomBorder.GetBorderStyle();

		Sh.Style.LeftLineColor = this.LeftBorder.DrawColor;
		Sh.Style.LeftLineStyle = this.LeftBorder.GetBorderStyle();

		Sh.Style.RightLineColor = this.RightBorder.DrawColor;
		Sh.Style.RightLineStyle = this.RightBorder.GetBorderStyle();

		Sh.Style.TopLineColor = this.TopBorder.DrawColor;
		Sh.Style.TopLineStyle = this.TopBorder.GetBorderStyle();

		switch (this.HorizontalAlignment)
		{
			case HorizontalAlign.left:
				Sh.HAlign = TypeOfHAlignment.Left;
				break;
			case HorizontalAlign.center:
			case HorizontalAlign.middle:
				Sh.HAlign = TypeOfHAlignment.Center;
				break;
			case HorizontalAlign.right:
				Sh.HAlign = TypeOfHAlignment.Right;
				break;
			case HorizontalAlign.justify:
				Sh.HAlign = TypeOfHAlignment.Justify;
				break;
			default:
				Sh.HAlign = TypeOfHAlignment.General;
				break;
		}
		switch (this.VerticalAlignment)
		{
			case VerticalAlign.bottom:
				Sh.VAlign = TypeOfVAlignment.Bottom;
				break;
			case VerticalAlign.top:
				Sh.VAlign = TypeOfVAlignment.Top;
				break;
			default:
				Sh.VAlign = TypeOfVAlignment.Center;
				break;
		}
		Sh.SetColor(this.BackgroundColor);
	}
}
