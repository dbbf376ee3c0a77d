/*
 * Represents one worksheet cell and carries it along three paths: loading from a cell XML element,
 * editing through SetValue or SetText, and writing back as binary records (WriteRecord) or as XML
 * text (ToCellXml). Editing keeps two reference lists in step: precedents holds the cells this
 * cell's formula reads, and dependents holds the cells that read this one. Writing a plain value
 * recalculates every dependent and detaches the cell from its former precedents. Display output
 * runs SelectFormatSection to pick a section of Format.bky, GetDataFormatType to classify it, and
 * then a date, fraction or general formatter. SetValue, FormatDateTime and GetDisplayValue share
 * the same day-serial arithmetic, counted from one fixed base DateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Selroro.HtmlToExcel.Excel;

/// <summary>
/// Cells refer to each other directly through precedents and dependents, so a cell stays reachable
/// from its neighbours' lists until those lists drop it.
/// </summary>
internal sealed class SheetCell {

    internal CellAddress Address;        // Cell address
    internal ExcelWorksheet Worksheet;   // parent Worksheet
    internal object Value;               // Cell value
    internal RichTextString RichText;    // contains RichText formatting if applicable
    internal CellFormat Format;          // Cell format
    /// <summary>
    /// Merged range this cell belongs to; IsMerged reads its validity flag, and ResetMerge clears
    /// that flag across the whole range.
    /// </summary>
    internal CellRange Merge;
    /// <summary>
    /// Drives which branch WriteRecord, ToCellXml and GetValueTypeAttribute take, so it must match
    /// the kind of object held in Value.
    /// </summary>
    private CellValueKind valueKind;
    private ExcelCellHyperlink hyperlink;
    /// <summary>
    /// Text as entered or loaded; for formulas it is the lookup prefix followed by the formula
    /// text.
    /// </summary>
    internal string RawText;
    /// <summary>
    /// Compiled formula bytes; FormulaCompiler turns them back into cell references, a result, or
    /// formula text.
    /// </summary>
    internal byte[] Formula;
    /// <summary>
    /// Cells this cell reads; each entry should list this cell among its own dependents, and
    /// RegisterDependencies keeps the two sides mirrored.
    /// </summary>
    private List<SheetCell> precedents;
    /// <summary>
    /// Cells that read this cell; they are recalculated whenever this cell takes a new plain value.
    /// </summary>
    private ArrayList dependents;
    /// <summary>
    /// Written as the cell's value for text and hyperlink cells by both WriteRecord and ToCellXml,
    /// in place of the text itself.
    /// </summary>
    internal int StyleIndex;

    /// <summary>
    /// Starts an empty cell with no Address. SetValue runs last because it reads Format.bky, so
    /// Format has to exist first.
    /// </summary>
    public SheetCell(ExcelWorksheet worksheet) {
        Worksheet = worksheet;
        valueKind = CellValueKind.Empty;
        dependents = new ArrayList();
        precedents = new List<SheetCell>();
        Format = new CellFormat(Worksheet.byn, this);
        hyperlink = new ExcelCellHyperlink(this);
        RichText = new RichTextString(this);
        SetValue((object)null);
    }

    /// <summary>
    /// Places a cell at a zero-based row and column with a format copied from source. Value is
    /// stored as given, without SetValue's conversion, so valueKind stays Empty whatever the value
    /// is.
    /// </summary>
    internal SheetCell(FormatSource source, object value, ExcelWorksheet worksheet, int row, int column) {
        valueKind = CellValueKind.Empty;
        dependents = new ArrayList();
        precedents = new List<SheetCell>();
        Worksheet = worksheet;
        Address = new CellAddress(row, column, Worksheet.bxs);
        Format = new CellFormat(source, this);
        hyperlink = new ExcelCellHyperlink(this);
        RichText = new RichTextString(this);
        Value = value;
        // Each cell in this column's wo collection becomes a dependent of the new cell and gets
        // the new cell as a precedent, so both lists stay mirrored from the start.
        if (worksheet.byd[column].wo.Count > 0) {
            foreach (SheetCell iCell in worksheet.byd[column].wo) {
                dependents.Add(iCell);
                iCell.precedents.Add(this);
            }
        }
    }

    /// <summary>
    /// Same setup as the constructor above, but with a copied CellFormat and a null Value.
    /// </summary>
    internal SheetCell(CellFormat format, ExcelWorksheet worksheet, int row, int column) {
        valueKind = CellValueKind.Empty;
        dependents = new ArrayList();
        precedents = new List<SheetCell>();
        Worksheet = worksheet;
        Address = new CellAddress(row, column, Worksheet.bxs);
        Format = new CellFormat(format, this);
        hyperlink = new ExcelCellHyperlink(this);
        RichText = new RichTextString(this);
        Value = null;
        if (worksheet.byd[column].wo.Count > 0) {
            foreach (SheetCell iCell2 in worksheet.byd[column].wo) {
                dependents.Add(iCell2);
                iCell2.precedents.Add(this);
            }
        }
    }

    /// <summary>
    /// Reads one cell element. Attributes are handled before children, so the kind attribute is
    /// known before any value child is parsed; without that attribute the kind stays Number.
    /// </summary>
    internal SheetCell(XmlNode node, ExcelWorksheet worksheet) {
        Worksheet = worksheet;
        dependents = new ArrayList();
        precedents = new List<SheetCell>();
        RichText = new RichTextString(this);
        Format = new CellFormat(Worksheet.byn, this);
        hyperlink = new ExcelCellHyperlink(this);
        valueKind = CellValueKind.Number;
        string name;
        foreach (XmlAttribute iXmlAttribute in node.Attributes) {
            name = iXmlAttribute.Name;
            if (name == StringLookup.ain(-2058737209)) {
                Address = ExcelCellCollection.btn(iXmlAttribute.Value, Worksheet.bxs);
            }
            else if (name == StringLookup.ain(-2058737201)) {
                valueKind = ParseValueKind(iXmlAttribute);
            }
            else if (name == StringLookup.ain(-2058737193)) {
                int styleIndex;
                // The style attribute must be an integer and is offset by 21 into
                // worksheet.byc.bxb, so style 0 selects entry 21; non-numeric text throws
                // CellDataException.
                if (!int.TryParse(iXmlAttribute.Value, out styleIndex)) throw new CellDataException(StringLookup.ain(-2058737175) + iXmlAttribute.Value + StringLookup.ain(-2058737224));
                Format = new CellFormat(worksheet.byc.bxb[styleIndex + 21], this);
            }
            else if (name == StringLookup.ain(-2058737185) || name == StringLookup.ain(-2058737184)) {
                // Two attribute names are accepted and ignored.
                continue;
            }
            else {
                // Any unrecognised attribute aborts loading of the cell.
                throw new CellDataException(StringLookup.ain(-2058737344) + iXmlAttribute.Name + StringLookup.ain(-2058737224));
            }
        }
        // An element with no children becomes Empty even if it carried a kind attribute.
        if (!node.HasChildNodes) {
            valueKind = CellValueKind.Empty;
        }
        else {
            // Children are read in document order, and a formula child switches valueKind to
            // Formula. A value child after it is therefore kept as raw text by ParseValueNode,
            // while one before it is parsed with the attribute's kind.
            foreach (XmlNode iXmlNode in node.ChildNodes) {
                name = iXmlNode.Name;
                if (name == StringLookup.ain(-2058737405)) {
                    // A formula that fails to parse is skipped silently, and the kind set so far
                    // is kept.
                    try {
                        ParseFormulaNode(iXmlNode);
                    }
                    catch {
                        continue;
                    }
                    valueKind = CellValueKind.Formula;
                }
                else if (name == StringLookup.ain(-2058737397)) {
                    ParseValueNode(iXmlNode, Worksheet.byc.bxg);
                }
                else if (name == StringLookup.ain(-2058737389)) {
                    // One child name is accepted and ignored.
                    continue;
                }
                else {
                    throw new CellDataException(StringLookup.ain(-2058737372) + iXmlNode.Name + StringLookup.ain(-2058737224));
                }
            }
        }
        // Error and Boolean are folded into Logical after parsing. Booleans keep their bool Value
        // and errors keep their text, so writers meet only Logical.
        if ((valueKind == CellValueKind.Error) || (valueKind == CellValueKind.Boolean)) {
            valueKind = CellValueKind.Logical;
        }
        // Linking depends on Address having been set by the address attribute, because its column
        // picks the entry in worksheet.byd.
        if (worksheet.byd[Address.avn()].wo.Count > 0) {
            foreach (SheetCell iCell in worksheet.byd[Address.avn()].wo) {
                dependents.Add(iCell);
                iCell.precedents.Add(this);
            }
        }
    }

    /// <summary>
    /// Compiles a formula child into Formula and sets RawText to the lookup prefix plus the element
    /// text. One formula type value instead adds a CellNote to Worksheet.byf spanning the
    /// referenced range, and Formula is left unset.
    /// </summary>
    private void ParseFormulaNode(XmlNode node) {
        string formulaType = StringLookup.ain(-2058736924);
        CellAddress[] references = new CellAddress[0];
        XmlAttributeCollection attributes = node.Attributes;
        if (attributes != null) {
            foreach (XmlAttribute attribute in attributes) {
                string name = attribute.Name;
                if (name == StringLookup.ain(-2058736919) || name == StringLookup.ain(-2058736909) ||
                    name == StringLookup.ain(-2058737020) || name == StringLookup.ain(-2058737011) ||
                    name == StringLookup.ain(-2058737008) || name == StringLookup.ain(-2058736997) ||
                    name == StringLookup.ain(-2058736978) || name == StringLookup.ain(-2058736976) ||
                    name == StringLookup.ain(-2058736967) || name == StringLookup.ain(-2058737086)) {
                    continue;
                }
                if (name == StringLookup.ain(-2058737077)) {
                    // The reference attribute is split on ':'. A two-part range yields a first and
                    // a last address, while a single address yields one entry that serves as both
                    // ends.
                    references = ExcelCellCollection.btn(attribute.Value.Split(':', StringSplitOptions.None), Worksheet.bxs);
                    continue;
                }
                if (name == StringLookup.ain(-2058737201)) {
                    formulaType = attribute.Value;
                    continue;
                }
                throw new CellDataException(StringLookup.ain(-2058737059) + attribute.Name + StringLookup.ain(-2058737224));
            }
        }
        // For this type, empty inner text records nothing, not even RawText.
        if (formulaType == StringLookup.ain(-2058737128)) {
            if (node.InnerText == string.Empty) {
                return;
            }
            // The note takes its row and column bounds from the first and last references,
            // narrowing columns to short, and holds its own compiled copy of the text.
            Worksheet.byf.Add(new CellNote() {
                ben = references[0].avm(),
                bep = (short)references[0].avn(),
                beo = references[references.Length - 1].avm(),
                beq = (short)references[references.Length - 1].avn(),
                beu = FormulaCompiler.ake(node.InnerText, Worksheet),
                bev = StringLookup.ain(-2058737107) + node.InnerText
            });
            RawText = StringLookup.ain(-2058737107) + node.InnerText;
            return;
        }
        Formula = FormulaCompiler.ake(node.InnerText, Worksheet);
        RawText = StringLookup.ain(-2058737107) + node.InnerText;
    }

    /// <summary>
    /// Maps the kind attribute's text onto a CellValueKind. The first text tested uses the same
    /// lookup key as the style attribute name. Any other text throws a plain Exception rather than
    /// CellDataException.
    /// </summary>
    private CellValueKind ParseValueKind(XmlAttribute attribute) {
        string text = attribute.InnerText;
        if (text == StringLookup.ain(-2058737193)) {
            return CellValueKind.Text;
        }
        if (text == StringLookup.ain(-2058737099)) {
            return CellValueKind.Boolean;
        }
        if (text == StringLookup.ain(-2058737091)) {
            return CellValueKind.Error;
        }
        if (text == StringLookup.ain(-2058736699)) {
            return CellValueKind.Number;
        }
        if (text == StringLookup.ain(-2058736691)) {
            return CellValueKind.Unsupported;
        }
        throw new Exception(StringLookup.ain(-2058736681));
    }

    private void ParseValueNode(XmlNode node, EntryTable sharedStrings) {
        // A fixed culture from the lookup makes number parsing independent of the machine's
        // separators.
        CultureInfo culture = new CultureInfo(StringLookup.ain(-2058736646));
        switch (valueKind) {
            case CellValueKind.Number:
                double number;
                if (!double.TryParse(node.InnerText, NumberStyles.Any, culture, out number)) {
                    throw new CellDataException(StringLookup.ain(-2058736754) + node.InnerText + StringLookup.ain(-2058737224));
                }
                Value = number;
                return;
            case CellValueKind.Text:
                int index;
                // Text values are integer indexes into the shared string table. An entry that
                // reports bzz() becomes RichText built from its bzx and leaves Value untouched;
                // otherwise Value takes the entry's string.
                if (!int.TryParse(node.InnerText, out index)) {
                    throw new CellDataException(StringLookup.ain(-2058736754) + node.InnerText + StringLookup.ain(-2058737224));
                }
                if (sharedStrings.blt[index].bzz()) {
                    RichText = new RichTextString(sharedStrings.blt[index].bzx, this);
                    return;
                }
                Value = sharedStrings.blt[index].ToString();
                return;
            case CellValueKind.Formula:
                Value = node.InnerText;
                return;
            case CellValueKind.Boolean:
                // Only two exact texts are accepted for Boolean, one for true and one for false;
                // anything else throws.
                if (node.InnerText == StringLookup.ain(-2058736711)) {
                    Value = true;
                    return;
                }
                if (node.InnerText != StringLookup.ain(-2058736831)) {
                    throw new CellDataException(StringLookup.ain(-2058736754) + node.InnerText + StringLookup.ain(-2058737224));
                }
                Value = false;
                return;
            case CellValueKind.Error:
                Value = node.InnerText;
                return;
            // Kinds with no value form here, such as Empty, Logical or Unsupported, throw when a
            // value child is present.
            default:
                throw new Exception(StringLookup.ain(-2058736823));
        }
    }

    /// <summary>
    /// Renders Value through the cell's number format. A null or empty Value gives an empty string,
    /// and text that ArgumentConverter.akm rejects comes back unchanged. Otherwise the selected
    /// section is stripped of layout-only symbols and handed to the date, fraction or general
    /// formatter.
    /// </summary>
    public string GetFormattedText() {
        if ((Value == null) || (Value.ToString() == string.Empty)) return string.Empty;
        if (!ArgumentConverter.akm(Value.ToString())) return Value.ToString();
        string iFormatCode = SelectFormatSection();
        TypeOfCellDataFormat iTypeOfCellDataFormat = GetDataFormatType(iFormatCode);
        string iFormatFraction = string.Empty;
        // An empty section, or either of two lookup codes, means no formatting, so the plain text
        // is returned.
        if (iFormatCode == string.Empty | iFormatCode == StringLookup.ain(-2058736785) | iFormatCode == StringLookup.ain(-2058736777)) {
            return Value.ToString();
        }
        decimal nValue = Convert.ToDecimal(this.Value);
        // Example: Value 2.5 with section "# ?/2" is Fractional. FormatFraction returns numerator
        // 1 over denominator 2, and the code is cut at the slash to "# ?", which the loop below
        // reduces to "# ".
        if (iTypeOfCellDataFormat == TypeOfCellDataFormat.Fractional) {
            int iDelimiterPosition;
            iFormatFraction = FormatFraction(nValue, iFormatCode, out iDelimiterPosition);
            iFormatCode = iFormatCode.Remove(iDelimiterPosition);
        }
        // Edits iFormatCode in place. After each removal, i is stepped back so that the character
        // shifted into position i is examined next.
        for (int i = 0; i < iFormatCode.Length; i++)
        {
            switch (iFormatCode[i])
            {
                // Quoted literal text is skipped whole: i jumps to the closing quote, and the loop
                // increment moves past it. Without a closing quote, only the opening quote is
                // passed over.
                case '\"':
                    for (int j = i + 1; j < iFormatCode.Length; j++)
                    {
                        if (iFormatCode[j] == '\"')
                        {
                            i += j - i;
                            break;
                        }
                    }
                    break;
                case ')':
                case '(':
                case '*':
                case '?':
                    iFormatCode = iFormatCode.Remove(i, 1);
                    i--;
                    break;
                // '-' is kept in date/time codes, where it separates date parts, and removed from
                // every other type.
                case '-':
                    if (iTypeOfCellDataFormat == TypeOfCellDataFormat.DataTime)
                    {
                        break;
                    }
                    iFormatCode = iFormatCode.Remove(i, 1);
                    i--;
                    break;
                // An underscore followed by '-' is dropped together with it; any other underscore,
                // including one at the end, is replaced by a lookup string.
                case '_':
                    if (iFormatCode.Length > i + 1)
                    {
                        if (iFormatCode[i + 1] == '-')
                        {
                            iFormatCode = iFormatCode.Remove(i, 2);
                            i--;
                        }
                        else
                        {
                            iFormatCode = iFormatCode.Remove(i, 1).Insert(i, StringLookup.ain(-2058736891));
                        }
                    }
                    else
                    {
                        iFormatCode = iFormatCode.Remove(i, 1).Insert(i, StringLookup.ain(-2058736891));
                    }
                    break;
                // A backslash makes the next character literal, so that character is stepped over
                // without edits.
                case '\\':
                    i++;
                    break;
                default:
                    break;
            }
        }
        string result;
        switch (iTypeOfCellDataFormat) {
            case TypeOfCellDataFormat.DataTime:
                result = this.FormatDateTime(nValue, iFormatCode);
                break;
            case TypeOfCellDataFormat.Fractional:
                // The integer part is taken by truncation through (int), and the fraction text is
                // appended after it. For example, 2.5 gives 2 followed by the fraction.
                result = string.Format(StringLookup.ain(-2058736883) + iFormatCode + StringLookup.ain(-2058736873), (int)nValue) + iFormatFraction;
                break;
            default:
                // Numbers and every other type are formatted as decimal with the fixed lookup
                // culture, which the date branch does not use.
                result = string.Format(new CultureInfo(StringLookup.ain(-2058736646), false), StringLookup.ain(-2058736883) + iFormatCode + StringLookup.ain(-2058736873), nValue);
                break;
        }
        // Leading spaces are trimmed, including those left by removed or replaced symbols.
        return result.TrimStart(' ');
    }

    /// <summary>
    /// Chooses the ';'-separated section of Format.bky that applies to the current Value. Sections
    /// are tried in order and the first match wins: a bracket with a known comparison that holds, a
    /// colour bracket, any other bracket, or no bracket.
    /// </summary>
    internal string SelectFormatSection() {
        if (this.Format.bky == string.Empty | this.Format.bky == StringLookup.ain(-2058736785)) return string.Empty;
        string[] iFormatCodeSeg = this.Format.bky.Split(';', StringSplitOptions.None);
        string iFormatCode = StringLookup.ain(-2058736785);
        bool flagElection = false;

        for (int i = 0; i < iFormatCodeSeg.Length; i++)
        {
            string iCondition = string.Empty;
            int iConditionPosition = 0;
            // For every '[', the inner loop keeps overwriting on each later ']', so iCondition
            // ends up spanning from the last '[' to the last ']' after it.
            for (int j = 0; j < iFormatCodeSeg[i].Length; j++)
            {
                if (iFormatCodeSeg[i][j] == '[')
                {
                    for (int k = j + 1; k < iFormatCodeSeg[i].Length; k++)
                    {
                        if (iFormatCodeSeg[i][k] == ']')
                        {
                            iCondition = iFormatCodeSeg[i].Substring(j, k - j + 1);
                            iConditionPosition = j;
                        }
                    }
                }
            }
            Match mCondition = Regex.Match(iCondition, StringLookup.ain(-2058736865));
            Match mColorsConditions = Regex.Match(iCondition, StringLookup.ain(-2058736848));
            double nValue = 0.0;
            // A Value that is missing or not numeric is compared as 0.
            if (this.Value != null)
                double.TryParse(this.Value.ToString(), out nValue);
            if (!flagElection && mCondition.Length > 0)
            {
                double nCondition = 0.0;
                // Reads the number between the operator and the closing bracket. For a 7-character
                // bracket with a 2-character operator match, it reads 3 characters from index 3.
                double.TryParse(iCondition.Substring((1 + mCondition.Length), iCondition.Length - (mCondition.Length + 2)), out nCondition);
                string comparison = mCondition.Value;
                bool knownComparison = true;
                bool satisfied = false;
                if (comparison == StringLookup.ain(-2058737107))
                    satisfied = nValue == nCondition;
                else if (comparison == StringLookup.ain(-2058736444))
                    satisfied = nValue != nCondition;
                else if (comparison == StringLookup.ain(-2058736435))
                    satisfied = nValue <= nCondition;
                else if (comparison == StringLookup.ain(-2058736426))
                    satisfied = nValue >= nCondition;
                else if (comparison == StringLookup.ain(-2058736417))
                    satisfied = nValue < nCondition;
                else if (comparison == StringLookup.ain(-2058736409))
                    satisfied = nValue > nCondition;
                else
                    knownComparison = false;
                // A failed known comparison skips the whole section with continue. An unknown
                // operator falls through to the colour and plain-bracket checks below.
                if (knownComparison)
                {
                    if (!satisfied) continue;
                    iFormatCode = iFormatCodeSeg[i];
                    flagElection = true;
                }
            }
            if (!flagElection && mColorsConditions.Length > 0)
            {
                // A colour bracket is removed, and its inner text, without the brackets, is
                // inserted where the bracket stood.
                iFormatCode = iFormatCodeSeg[i].Replace(iCondition, string.Empty).Insert(iConditionPosition, mColorsConditions.Value.Substring(1, mColorsConditions.Value.Length - 2));
                flagElection = true;
            }
            if (!flagElection && mColorsConditions.Length == 0 && mCondition.Length == 0 && iCondition.Length > 0)
            {
                iFormatCode = iFormatCodeSeg[i].Replace(iCondition, string.Empty);
                flagElection = true;
            }
            // A section with no bracket at all is taken as written.
            if (!flagElection && mColorsConditions.Length == 0 && mCondition.Length == 0 && iCondition.Length == 0)
            {
                iFormatCode = iFormatCodeSeg[i];
                flagElection = true;
            }
            if (flagElection) break;
        }

        // If every section was skipped by failed comparisons, the lookup default code is returned.
        return iFormatCode;
    }

    /// <summary>
    /// Classifies a format code by its characters. Bracketed parts are removed first, so colours
    /// and conditions do not count.
    /// </summary>
    internal static TypeOfCellDataFormat GetDataFormatType(string iCodeFormat)
    {
        Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.Unknown;
        for (int i = 0; i < iCodeFormat.Length; i++)
        {
            if (iCodeFormat[i] == '[')
            {
                for (int j = i + 1; j < iCodeFormat.Length; j++)
                {
                    if (iCodeFormat[j] == ']')
                    {
                        iCodeFormat = iCodeFormat.Remove(i, j - i + 1);
                    }
                }
            }
        }
        // Each matching character overwrites the result, so the last character that belongs to any
        // class decides. For example, "0.0%" ends as Percentage.
        for (int i = 0; i < iCodeFormat.Length; i++)
        {
            if (iCodeFormat[i] == '#' || iCodeFormat[i] == '0' || iCodeFormat[i] == '?')
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.Numerical;
            }
            if (iCodeFormat[i] == 'y' || iCodeFormat[i] == 'm' || iCodeFormat[i] == 'M' || iCodeFormat[i] == 'd' || iCodeFormat[i] == 'h' || iCodeFormat[i] == 's')
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.DataTime;
            }
            if (iCodeFormat[i] == '/')
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.Fractional;
            }
            // The currency test uses the first character of the current culture's symbol, so the
            // same code can classify differently on other machines.
            if (iCodeFormat[i] == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol.ToCharArray()[0])
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.Financial;
            }
            if (iCodeFormat[i] == '%')
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.Percentage;
            }
            if (iCodeFormat[i] == '@')
            {
                result = Selroro.HtmlToExcel.Excel.TypeOfCellDataFormat.General;
            }
        }
        return result;
    }

    /// <summary>
    /// Empties only this cell's own lists; neighbouring cells keep their references to this cell.
    /// </summary>
    internal void ClearLinks() {
        dependents.Clear();
        precedents.Clear();
    }

    /// <summary>
    /// Builds the fraction text for value and reports the slash index in slashPosition so the
    /// caller can cut the code there. A fixed denominator is taken from digits after the slash;
    /// otherwise the fraction digits are reduced by a divisor search.
    /// </summary>
    private string FormatFraction(decimal value, string formatCode, out int slashPosition) {
        bool fixedDenominator = false;
        int denominatorBase = 1;
        double scale = 1.0;
        slashPosition = 0;

        // The decimal text is split on either '.' or ','. parts[1] holds the fraction digits, so
        // 0.75 gives "75".
        string[] parts = Convert.ToString(value).Split(new char[] { '.', ',' });
        double decimals = Convert.ToDouble(parts[1]);

        // scale becomes 10 to the power of the number of fraction digits; for "75" it is 100.
        for (int i = 0; i < parts[1].Length; i++)
        {
            scale *= 10.0;
        }
        for (int i = 0; i < formatCode.Length; i++)
        {
            if (formatCode[i] == '/')
            {
                slashPosition = i;
                break;
            }
        }
        // Walks the characters after the slash, passing over '?' placeholders until a digit fixes
        // the denominator.
        for (int offset = 1; (slashPosition + offset) + 1 <= formatCode.Length; offset++)
        {
            switch (formatCode[slashPosition + offset])
            {
                // '1' followed by zeros multiplies the base by 10 per zero, so "100" gives 100;
                // "16" gives 16.
                case '1':
                    for (int j = slashPosition + offset + 1; j < formatCode.Length; j++)
                    {
                        if (formatCode[j] == '6')
                        {
                            if (value < 0.0625M)
                            {
                                return StringLookup.ain(-2058736831);
                            }
                            fixedDenominator = true;
                            denominatorBase = 16;
                            break;
                        }
                        if (formatCode[j] != '0')
                        {
                            break;
                        }
                        fixedDenominator = true;
                        denominatorBase *= 10;
                    }
                    break;
                // These thresholds compare the whole value, not just its fraction, so a value
                // below 1/2 yields the lookup zero text for a denominator of 2.
                case '2':
                    if (value < 0.5M)
                    {
                        return StringLookup.ain(-2058736831);
                    }
                    fixedDenominator = true;
                    denominatorBase = 2;
                    break;
                case '4':
                    if (value < 0.25M)
                    {
                        return StringLookup.ain(-2058736831);
                    }
                    fixedDenominator = true;
                    denominatorBase = 4;
                    break;
                case '8':
                    if (value < 0.125M)
                    {
                        return StringLookup.ain(-2058736831);
                    }
                    fixedDenominator = true;
                    denominatorBase = 8;
                    break;
                case '3':
                    break;
            }
            // The scan stops once a denominator is fixed or at the first character that is not
            // '?'.
            if (fixedDenominator || formatCode[slashPosition + offset] != '?')
            {
                break;
            }
        }
        double denominator, numerator;
        if (fixedDenominator)
        {
            // Example: 2.5 with denominator 2 gives scale 10 and step 5, so the result is 10/5 = 2
            // over 5/5 = 1, i.e. 1/2.
            double step = scale / denominatorBase;
            denominator = scale / step;
            numerator = decimals / step;
        }
        else
        {
            // Repeated division finds a common divisor of scale and the fraction digits, stopping
            // once the remainder drops below 1. For 75 and 100: 100 = 1*75 + 25, then 75 = 3*25 +
            // 0, giving 25, so the result is 3/4.
            double dividend = scale;
            double divisor = decimals;
            while (true)
            {
                int quotient = (int)(dividend / divisor);
                double remainder = dividend - divisor * quotient;
                if (remainder == 0.0 | remainder < 1.0)
                {
                    break;
                }
                dividend = divisor;
                divisor = remainder;
            }
            double greatestDivisor = divisor;
            denominator = scale / greatestDivisor;
            numerator = decimals / greatestDivisor;
        }
        double roundedDenominator = System.Math.Round(denominator);
        double roundedNumerator = System.Math.Round(numerator);

        // The numerator is raised to at least 1, so tiny fractions never print as zero over
        // something.
        if (roundedNumerator < 1.0) roundedNumerator = 1.0;
        return Convert.ToString(roundedNumerator) + StringLookup.ain(-2058736401) + Convert.ToString(roundedDenominator);
    }

    /// <summary>
    /// Turns a day serial into a DateTime and formats it with the current culture after adapting
    /// the code.
    /// </summary>
    private string FormatDateTime(decimal value, string formatCode) {
        MatchCollection hourMatches;
        long days = (long)value / 1L;
        double fraction = (double)value % 1.0;
        DateTime date = new DateTime(1899, 12, 31, 0, 0, 0);
        // Serials above 59 advance one day fewer. For example, 61.5 advances 60 days from the
        // base, and the fraction then adds the time.
        date = (value > 59M) ? date.AddDays((double)(days - 1)) : date.AddDays((double)days);

        // The constant chain comes to about fraction * 86400 seconds, so 0.5 adds 43200 seconds,
        // which is 12:00.
        double seconds = System.Math.Round(fraction * 1000000000.0 / 1.1574074E+08 * 10000.0);

        date = date.AddSeconds(seconds);

        if (formatCode == StringLookup.ain(-2058736393)) formatCode = StringLookup.ain(-2058736392);
        // When the lookup pattern occurs, it is replaced by one of two lookup strings depending on
        // whether the hour is before 12.
        if (Regex.Match(formatCode, StringLookup.ain(-2058736511)).Value != string.Empty)
        {
            formatCode = (date.Hour < 12) ? formatCode.Replace(StringLookup.ain(-2058736511), StringLookup.ain(-2058736481)) : formatCode.Replace(StringLookup.ain(-2058736511), StringLookup.ain(-2058736491));
        }
        // A lookup pattern match that sits next to a 'y' or 'd' part is replaced by the same
        // number of lookup characters, keeping later match indexes valid.
        hourMatches = Regex.Matches(formatCode, StringLookup.ain(-2058736479));

        for (int i = 0; i < hourMatches.Count; i++)
        {
            int index = hourMatches[i].Index;
            if (index == 0)
            {
                if ((formatCode[hourMatches[i].Length + 1] == 'y') || (formatCode[hourMatches[i].Length + 1] == 'd'))
                {
                    formatCode = formatCode.Remove(index, hourMatches[i].Length);
                    for (int j = 0; j < hourMatches[i].Length; j++)
                    {
                        formatCode = formatCode.Insert(index, StringLookup.ain(-2058736470));
                    }
                }
            }
            else if (index > 1)
            {
                if ((formatCode[index - 2] == 'y') || (formatCode[index - 2] == 'd'))
                {
                    formatCode = formatCode.Remove(index, hourMatches[i].Length);
                    for (int j = 0; j < hourMatches[i].Length; j++)
                    {
                        formatCode = formatCode.Insert(index, StringLookup.ain(-2058736470));
                    }
                }
            }
        }
        // Upper-case 'H' is the 24-hour specifier in .NET custom formats.
        formatCode = formatCode.Replace('h', 'H');
        return date.ToString(formatCode, System.Globalization.CultureInfo.CurrentCulture);
    }

    internal byte[] GetFormula() {
        return this.Formula;
    }

    internal void SetFormula(byte[] formula) {
        this.Formula = formula;
    }

    /// <summary>
    /// Returns ExcelCell views of the cells in precedents, the cells this one reads, located
    /// through Worksheet.bxv by row and column.
    /// </summary>
    public ExcelCell[] GetDependentCells() {
        ExcelCell[] cells = new ExcelCell[precedents.Count];
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = Worksheet.bxv[precedents[i].Address.avm()].Cells[precedents[i].Address.avn()];
        }
        return cells;
    }

    /// <summary>
    /// Adds every cell referenced by the compiled formula to precedents, skipping ones already
    /// present by reference. It then adds this cell to the dependents of the cell stored at each
    /// precedent's address, in the sheet chosen by avo().
    /// </summary>
    internal void RegisterDependencies() {
        foreach (SheetCell iCell in FormulaCompiler.ake(GetFormula(), this, Worksheet))
        {
            if (!IsPrecedent(iCell))
            {
                precedents.Add(iCell);
            }
        }
        foreach (SheetCell iCell in precedents)
        {
            CellAddress iCellAddress = iCell.GetAddress();
            int iRow = iCellAddress.avm();
            int iCol = iCellAddress.avn();
            int iWorksheetPositionTag = iCellAddress.avo();
            // The target is fetched from the sheet rows by address, so the dependent link lands on
            // the stored cell rather than on the object returned by the compiler.
            SheetCell target = Worksheet.byc.bxh[iWorksheetPositionTag].Rows[iRow][iCol];
            if (!target.IsDependent(this))
            {
                target.dependents.Add(this);
            }
        }
    }

    /// <summary>
    /// Links are refreshed before the formula is evaluated, so new references are tracked even if
    /// evaluation throws.
    /// </summary>
    internal void Recalculate() {
        RegisterDependencies();
        Value = FormulaCompiler.ake(GetFormula(), Worksheet);
    }

    /// <summary>
    /// Reports a cell found in both lists, meaning two cells read each other directly; longer
    /// chains are not followed here.
    /// </summary>
    private bool HasCircularReference() {
        foreach (SheetCell precedent in precedents) {
            foreach (SheetCell dependent in dependents) {
                if ((object)precedent == (object)dependent) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Membership is by reference, not by address.
    /// </summary>
    private bool IsDependent(SheetCell cell) {
        for (int i = 0; i < dependents.Count; i++) {
            if ((object)cell == (object)(SheetCell)dependents[i]) {
                return true;
            }
        }
        return false;
    }

    private bool IsPrecedent(SheetCell cell) {
        for (int i = 0; i < precedents.Count; i++) {
            if ((object)cell == (object)precedents[i]) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the cell from typed text. When Format.bky is the lookup code, the text is stored as
    /// Text without interpretation. A leading '=' compiles a formula, and empty text empties the
    /// cell but leaves Value as it was.
    /// </summary>
    internal void SetText(string text) {
        if (Format.bky != StringLookup.ain(-2058736785)) {
            if (text.Length > 0) {
                // valueKind is set to Formula before compiling, so a compile error leaves the cell
                // marked as a formula. A circular reference throws after links are registered.
                if (text[0] == '=') {
                    valueKind = CellValueKind.Formula;
                    SetFormula(FormulaCompiler.ake(text.Substring(1), Worksheet));
                    RegisterDependencies();
                    if (HasCircularReference()) {
                        throw new Exception(StringLookup.ain(-2058736462));
                    }
                    Recalculate();
                    return;
                }
                RichText.Clear();
                if (valueKind == CellValueKind.Hyperlink) {
                    GetHyperlink().Description = text;
                }
                // Number wins over Boolean, which wins over Text. For example, "12" becomes 12.0
                // and a boolean word becomes a bool.
                if (ArgumentConverter.akm(text) | ArgumentConverter.ako(text)) {
                    valueKind = CellValueKind.Number;
                    Value = Convert.ToDouble(text);
                }
                else if (ArgumentConverter.chw(text.ToString())) {
                    valueKind = CellValueKind.Boolean;
                    Value = Convert.ToBoolean(text);
                }
                else {
                    valueKind = CellValueKind.Text;
                    Value = text;
                }
                // Dependents are recalculated with the new value before this cell drops its own
                // precedents, because a plain value reads nothing.
                if (dependents.Count > 0) {
                    foreach (SheetCell iCell in dependents) {
                        CellAddress iCellAddress = iCell.GetAddress();
                        Worksheet.byc.bxh[iCellAddress.avo()].Rows[iCellAddress.avm()][iCellAddress.avn()].Recalculate();
                    }
                }
                if (precedents.Count <= 0) {
                    return;
                }
                // Removes this cell from each former precedent's dependents, then clears its own
                // list, keeping both sides mirrored.
                foreach (SheetCell iCell2 in precedents) {
                    CellAddress iCellAddress = iCell2.GetAddress();
                    Worksheet.byc.bxh[iCellAddress.avo()].Rows[iCellAddress.avm()][iCellAddress.avn()].dependents.Remove(this);
                }
                precedents.Clear();
                return;
            }
            // An empty hyperlink cell also loses its link target.
            if (valueKind == CellValueKind.Hyperlink) {
                GetHyperlink().Link = string.Empty;
            }
            valueKind = CellValueKind.Empty;
            return;
        }
        Value = text;
        valueKind = CellValueKind.Text;
    }

    internal CellAddress GetAddress() {
        return Address;
    }

    internal void SetAddress(CellAddress address) {
        Address = address;
    }

    internal CellValueKind GetValueKind() {
        return valueKind;
    }

    internal void SetValueKind(CellValueKind kind) {
        valueKind = kind;
    }

    /// <summary>
    /// A merged cell that is not the top-left anchor returns the anchor's formula string; other
    /// cells return RawText.
    /// </summary>
    public string GetFormulaOrText() {
        if (IsMerged() && !IsMergeAnchor()) {
            return Worksheet.Cells[Merge.GetFirstRow(), Merge.GetFirstColumn()].FormulaString;
        }
        return RawText;
    }

    public ExcelCellHyperlink GetHyperlink() {
        return this.hyperlink;
    }

    public void SetHyperlink(ExcelCellHyperlink link) {
        hyperlink = link;
    }

    public bool IsEmpty() {
        return (GetValueKind() == CellValueKind.Empty);
    }

    internal bool IsFormula() {
        return (valueKind == CellValueKind.Formula);
    }

    public bool IsMerged() {
        return Merge.IsValid();
    }

    /// <summary>
    /// Unless keepMerge is set, marks the merge invalid on every cell in the range, not just this
    /// one.
    /// </summary>
    public void ResetMerge(bool keepMerge) {
        if (!IsMerged() | keepMerge) {
            return;
        }
        int iFirstRow = Merge.GetFirstRow();
        int iLastRow = Merge.GetLastRow();
        int iFirstColumn = Merge.GetFirstColumn();
        int iLastColumn = Merge.GetLastColumn();
        for (int iRow = iFirstRow; iRow <= iLastRow; iRow++) {
            for (int iCol = iFirstColumn; iCol <= iLastColumn; iCol++) {
                Worksheet.Rows[iRow][iCol].Merge.SetIsValid(false);
            }
        }
    }

    /// <summary>
    /// True only for the top-left cell of a valid merge.
    /// </summary>
    internal bool IsMergeAnchor() {
        return (IsMerged() && (Merge.GetFirstRow() == Address.avm()) && (Merge.GetFirstColumn() == Address.avn()));
    }

    public RichTextString GetRichText() {
        return RichText;
    }

    /// <summary>
    /// Value becomes the rich text's plain string, so writers that read Value see the same text.
    /// </summary>
    public void SetRichText(RichTextString richText) {
        RichText = richText;
        Value = RichText.ToString();
        valueKind = CellValueKind.Text;
    }

    internal CellFormat GetFormat() {
        return Format;
    }

    internal void SetFormat(CellFormat format) {
        Format = format;
    }

    /// <summary>
    /// For date/time formats, converts a numeric serial to a DateTime using the same arithmetic as
    /// FormatDateTime. Negative values, and values that are not a boxed double (the cast throws and
    /// is caught), are returned unchanged.
    /// </summary>
    public object GetDisplayValue() {
        if (GetDataFormatType(SelectFormatSection()) != TypeOfCellDataFormat.DataTime) {
            return Value;
        }
        object result;
        try {
            if ((double)Value < 0d) {
                return Value;
            }
            long days = (long)((double)Value / 1d);
            double fraction = (double)Value % 1d;
            DateTime start = new DateTime(1899, 12, 31, 0, 0, 0);
            DateTime date = ((double)Value > 59d) ? start.AddDays((double)(days - 1L)) : start.AddDays((double)days);
            double seconds = System.Math.Round(fraction * 1000000000.0 / 1.1574074E+08 * 10000d);
            date = date.AddSeconds(seconds);
            result = date;
        }
        catch (Exception) {
            result = Value;
        }
        return result;
    }

    /// <summary>
    /// Stores a typed value. Numeric types become double Number; bool stays Boolean; DateTime
    /// becomes a day serial with the date-time format; strings behave as in SetText. Anything else,
    /// null included, empties the cell. When Format.bky is the lookup code, value.ToString() is
    /// stored as Text.
    /// </summary>
    public void SetValue(object value) {
        if (Format.bky != StringLookup.ain(-2058736785)) {
            if ((value is float) || (value is double) || (value is decimal) || (value is byte) || (value is short) || (value is int) || (value is long)) {
                Value = Convert.ToDouble(value, new CultureInfo(StringLookup.ain(-2058736646)));
                valueKind = CellValueKind.Number;
                return;
            }
            if (value is bool) {
                Value = Convert.ToBoolean(value, new CultureInfo(StringLookup.ain(-2058736646)));
                valueKind = CellValueKind.Boolean;
                return;
            }
            if (value is DateTime) {
                // Example: a DateTime 60 days and 12 hours after the base gives num1 = 60 by
                // whole-day tick division and num2 = 43200 * 1.1574074e-5 ≈ 0.5, rounded to 8
                // places. Since num1 is at least 60 it becomes 61, so the value is 61.5, which
                // GetDisplayValue maps back.
                TimeSpan iTimeSpan = ((DateTime)value) - new DateTime(1899, 12, 31, 0, 0, 0);
                double num1 = iTimeSpan.Ticks / 864000000000L;
                double num2 = System.Math.Round((iTimeSpan.Ticks - num1 * 864000000000.0) / 10000000.0 * 1.1574074E+08 * 1E-13, 8);
                if (num1 >= 60.0) num1++;
                Value = Convert.ToDouble((object)(num1 + num2), new CultureInfo(StringLookup.ain(-2058736646)));
                // Overwrites the cell's format code so the number is later shown as a date-time.
                Format.bky = DefinedFormats.Date_Time;
                valueKind = CellValueKind.Number;
                return;
            }
            if (value is string) {
                RawText = value as string;
                if (RawText.Length > 0) {
                    if (RawText[0] == '=') {
                        // valueKind is set only after a successful compile, circular check and
                        // recalculation, so a throw leaves the old kind in place.
                        SetFormula(FormulaCompiler.ake(RawText.Substring(1), Worksheet));
                        RegisterDependencies();
                        if (HasCircularReference()) {
                            throw new Exception(StringLookup.ain(-2058736462));
                        }
                        Recalculate();
                        valueKind = CellValueKind.Formula;
                        return;
                    }
                    this.Value = RawText;
                    this.RichText.Clear();
                    // A hyperlink cell only updates its description and skips dependent
                    // recalculation and precedent detachment, yet still ends as Text below.
                    if (valueKind == CellValueKind.Hyperlink) {
                        this.GetHyperlink().Description = this.Value.ToString();
                    }
                    else {
                        if (this.dependents.Count > 0) {
                            foreach (SheetCell iCell in dependents) {
                                CellAddress iCellAddress = iCell.GetAddress();
                                Worksheet.byc.bxh[iCellAddress.avo()].Rows[iCellAddress.avm()][iCellAddress.avn()].Recalculate();
                            }
                        }
                        if (precedents.Count > 0) {
                            foreach (SheetCell iCell2 in precedents) {
                                CellAddress iCellAddress = iCell2.GetAddress();
                                Worksheet.byc.bxh[iCellAddress.avo()].Rows[iCellAddress.avm()][iCellAddress.avn()].dependents.Remove(this);
                            }
                            this.precedents.Clear();
                        }
                    }
                    valueKind = CellValueKind.Text;
                    return;
                }
                // An empty string clears the link target and empties the cell, with Value set to
                // an empty string.
                if (valueKind == CellValueKind.Hyperlink) {
                    this.GetHyperlink().Link = string.Empty;
                }
                this.Value = string.Empty;
                valueKind = CellValueKind.Empty;
                return;
            }
            if (valueKind == CellValueKind.Hyperlink) {
                this.GetHyperlink().Link = string.Empty;
            }
            this.Value = string.Empty;
            valueKind = CellValueKind.Empty;
            return;
        }
        this.Value = value.ToString();
        valueKind = CellValueKind.Text;
    }

    /// <summary>
    /// Writes the cell as a binary record chosen by valueKind. Each record starts with two header
    /// shorts written through the writer's header method: a record number and a length. Unsupported
    /// kinds and kinds without a case write nothing.
    /// </summary>
    public void WriteRecord(BinaryRecordWriter writer) {
        CultureInfo culture = new CultureInfo(StringLookup.ain(-2058736646), false);
        switch (GetValueKind()) {
            default:
                return;
            // The empty-cell record carries only the address and Format.bli.
            case CellValueKind.Empty:
                writer.__n3f91110e5dbdbd14b7060458((short)513);
                writer.__n3f91110e5dbdbd14b7060458((short)6);
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write(Format.bli);
                return;
            // Date shares the number record: address, format, then Value as a double in the fixed
            // culture.
            case CellValueKind.Number:
            case CellValueKind.Date:
                writer.__n3f91110e5dbdbd14b7060458((short)515);
                writer.__n3f91110e5dbdbd14b7060458((short)14);
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write(Format.bli);
                writer.Write(Convert.ToDouble(Value, culture));
                return;
            // Text cells write StyleIndex as their value, not the text.
            case CellValueKind.Text:
                writer.__n3f91110e5dbdbd14b7060458((short)253);
                writer.__n3f91110e5dbdbd14b7060458((short)10);
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write(Format.bli);
                writer.Write(Convert.ToInt32((object)StyleIndex, culture));
                return;
            case CellValueKind.Formula:
                writer.__n3f91110e5dbdbd14b7060458((short)6);
                // The formula is recompiled before its length is read, so the length header and
                // the bytes written below agree.
                Formula = FormulaCompiler.ake(Formula);
                // The length is 22 plus the formula byte count. The fixed part after the header is
                // row, column, Format.bli, the result, a zero short, a zero int and the
                // formula-length short.
                writer.__n3f91110e5dbdbd14b7060458((short)(22 + GetFormula().Length));
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write(Format.bli);
                // The cached result is chosen by how the display text converts: through
                // ArgumentConverter.chw, akp or akm in that order. Any other result also gets a
                // trailing record carrying the display text.
                if (ArgumentConverter.chw(GetDisplayValue().ToString())) {
                    writer.Write(ArgumentConverter.chx(GetDisplayValue().ToString()));
                    writer.Write((short)0);
                    writer.Write(0);
                    writer.Write((short)GetFormula().Length);
                    writer.Write(GetFormula());
                    return;
                }
                if (ArgumentConverter.akp(GetDisplayValue().ToString())) {
                    double dateNumber = ArgumentConverter.chx(GetDisplayValue().ToString());
                    writer.Write(dateNumber);
                    writer.Write((short)0);
                    writer.Write(0);
                    writer.Write((short)GetFormula().Length);
                    writer.Write(GetFormula());
                    return;
                }
                if (ArgumentConverter.akm(GetDisplayValue())) {
                    double number = Convert.ToDouble(GetDisplayValue(), culture);
                    writer.Write(number);
                    writer.Write((short)0);
                    writer.Write(0);
                    writer.Write((short)GetFormula().Length);
                    writer.Write(GetFormula());
                    return;
                }
                writer.Write(ArgumentConverter.chx(GetDisplayValue().ToString()));
                writer.Write((short)0);
                writer.Write(0);
                writer.Write((short)GetFormula().Length);
                writer.Write(GetFormula());
                writer.Write((short)519);
                byte[] resultBytes = StringBytesBuilder.boh(GetDisplayValue().ToString(), StringFormatKind.Biff8);
                writer.Write((short)resultBytes.Length);
                writer.Write(resultBytes);
                return;
            // A hyperlink writes a text-style record first, then a link record whose size depends
            // on whether the link is internal, and an optional tooltip record.
            case CellValueKind.Hyperlink:
                int descriptionSize = 0;
                writer.__n3f91110e5dbdbd14b7060458((short)253);
                writer.__n3f91110e5dbdbd14b7060458((short)10);
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write(Format.bli);
                writer.Write(StyleIndex);
                writer.__n3f91110e5dbdbd14b7060458((short)440);
                if (GetHyperlink().Description != null) {
                    descriptionSize = GetHyperlink().Description.Length * 2 + 6;
                }
                // Each string counts 2 bytes per character plus 6. For example, description "Go"
                // and link "A1" give 10 + 10 = 20, so an internal link's header length is 54.
                int linkSize = descriptionSize + (GetHyperlink().Link.Length * 2 + 6);
                if (GetHyperlink().bui() == HyperlinkKind.Internal) {
                    writer.__n3f91110e5dbdbd14b7060458((short)(34 + linkSize));
                    writer.Write((short)GetAddress().avm());
                    writer.Write((short)GetAddress().avm());
                    writer.Write((short)GetAddress().avn());
                    writer.Write((short)GetAddress().avn());
                    writer.Write(GetHyperlink().cqb());
                    writer.Write(2);
                    writer.Write(28);
                    if (GetHyperlink().Description != null) {
                        writer.Write(StringBytesBuilder.boh(GetHyperlink().Description, StringFormatKind.CharCount));
                    }
                    writer.Write(StringBytesBuilder.boh(GetHyperlink().Link, StringFormatKind.CharCount));
                }
                else {
                    writer.__n3f91110e5dbdbd14b7060458((short)(72 + linkSize));
                    writer.Write((short)GetAddress().avm());
                    writer.Write((short)GetAddress().avm());
                    writer.Write((short)GetAddress().avn());
                    writer.Write((short)GetAddress().avn());
                    writer.Write(GetHyperlink().cqb());
                    writer.Write(2);
                    // External links write a different option value depending on whether a
                    // description is present, and the description bytes appear only when it
                    // exists.
                    if (GetHyperlink().Description != null) {
                        writer.Write(23);
                        writer.Write(StringBytesBuilder.boh(GetHyperlink().Description, StringFormatKind.CharCount));
                    }
                    else {
                        writer.Write(3);
                    }
                    writer.Write(GetHyperlink().buj());
                    writer.Write(StringBytesBuilder.boh(GetHyperlink().Link, StringFormatKind.ByteLength));
                    writer.Write(new byte[] { 121, 88, 129, 244, 59, 29, 127, 72, 175, 44, 130, 93, 196, 133, 39, 99, 0, 0, 0, 0, 165, 171, 0, 0 });
                }
                // Without a tooltip, the hyperlink output ends here.
                if (GetHyperlink().Tooltip == null) {
                    return;
                }
                writer.__n3f91110e5dbdbd14b7060458((short)2048);
                // Two bytes per character plus 12; a 2-character tooltip gives 16.
                int tooltipSize = 12 + GetHyperlink().Tooltip.Length * 2;
                writer.__n3f91110e5dbdbd14b7060458((short)tooltipSize);
                writer.Write((short)2048);
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avm());
                writer.Write((short)GetAddress().avn());
                writer.Write((short)GetAddress().avn());
                writer.Write(StringBytesBuilder.boh(GetHyperlink().Tooltip, StringFormatKind.NullTerminated));
                return;
            case CellValueKind.Logical:
            case CellValueKind.Boolean:
                break;
            case CellValueKind.Unsupported:
                return;
        }
        // Logical and Boolean cells reach this shared record. A value that parses as bool writes 1
        // or 0 followed by 0; any other value writes FormatCodes.GetFormatCode of its text
        // followed by 1.
        writer.Write((short)517);
        writer.Write((short)8);
        writer.Write((short)GetAddress().avm());
        writer.Write((short)GetAddress().avn());
        writer.Write(Format.bli);
        bool flag;
        if (bool.TryParse(Value.ToString(), out flag)) {
            if (flag.ToString() == bool.TrueString) {
                writer.Write((byte)1);
            }
            else {
                writer.Write((byte)0);
            }
            writer.Write((byte)0);
            return;
        }
        writer.Write(FormatCodes.GetFormatCode(Value.ToString()));
        writer.Write((byte)1);
    }

    /// <summary>
    /// Builds the XML text for this cell: a reference attribute, a style attribute from Format.bli,
    /// the type attribute from GetValueTypeAttribute, and formula and value children. Empty cells
    /// get a self-closed ending. A Boolean kind is changed to Logical here as a side effect.
    /// </summary>
    internal string ToCellXml() {
        int iRow = Address.avm();
        int iCol = Address.avn();
        StringBuilder sb = new StringBuilder();
        if (valueKind == CellValueKind.Boolean) {
            valueKind = CellValueKind.Logical;
        }
        // Row and column are zero-based internally, so row 0, column 0 is written with column name
        // 1 and row number 1.
        sb.Append(string.Concat(new object[] { StringLookup.ain(-2058736551), ExcelColumn.ColumnIndexToName(iCol + 1),
                                         (iRow + 1), StringLookup.ain(-2058736530) }));
        sb.Append(StringLookup.ain(-2058736521) + Format.bli.ToString() + StringLookup.ain(-2058736530) + GetValueTypeAttribute());
        if (valueKind != CellValueKind.Empty) {
            sb.Append('>');
            if (valueKind == CellValueKind.Formula) {
                string iFormulaText;
                // If the formula cannot be turned back into text, a lookup placeholder is written
                // and Value is replaced by a lookup string.
                try {
                    iFormulaText = FormulaCompiler.ake(Formula, Worksheet.byc);
                }
                catch {
                    iFormulaText = StringLookup.ain(-2058736519);
                    Value = StringLookup.ain(-2058736628);
                }
                // ';' separators become ',' before escaping.
                string iString1 = iFormulaText.Replace(';', ',');

                sb.Append(StringLookup.ain(-2058736617) + EscapeFormula(iString1) + StringLookup.ain(-2058736615));
                // The cached formula result uses the same tests as GetValueTypeAttribute's Formula
                // case, so the value form matches the type attribute.
                if (ArgumentConverter.akm(Value)) {
                    sb.Append(StringLookup.ain(-2058736596) + Convert.ToDouble(Value, new CultureInfo(StringLookup.ain(-2058736646), false)).ToString(new CultureInfo(StringLookup.ain(-2058736646), false)) + StringLookup.ain(-2058736586));
                }
                else if (ArgumentConverter.chw(Value.ToString())) {
                    if (GetDisplayValue().ToString() == StringLookup.ain(-2058736583)) {
                        sb.Append(StringLookup.ain(-2058736180));
                    }
                    else {
                        sb.Append(StringLookup.ain(-2058736173));
                    }
                }
                else {
                    sb.Append(StringLookup.ain(-2058736596) + Value.ToString() + StringLookup.ain(-2058736586));
                }
            }
            // Text and hyperlink cells store StyleIndex as their value, consistent with
            // WriteRecord.
            if (valueKind == CellValueKind.Text || valueKind == CellValueKind.Hyperlink) {
                sb.Append(StringLookup.ain(-2058736596) + StyleIndex.ToString() + StringLookup.ain(-2058736586));
            }
            else if (valueKind == CellValueKind.Date || valueKind == CellValueKind.Number) {
                // Infinite and NaN numbers write a fixed lookup value in place of the number,
                // paired with the distinct type GetValueTypeAttribute returns for them.
                if (double.IsInfinity(Convert.ToDouble(Value, new CultureInfo(StringLookup.ain(-2058736646), false))) || double.IsNaN(Convert.ToDouble(Value, new CultureInfo(StringLookup.ain(-2058736646), false)))) {
                    sb.Append(StringLookup.ain(-2058736158));
                }
                else {
                    sb.Append(StringLookup.ain(-2058736596) + Convert.ToDouble(Value, new CultureInfo(StringLookup.ain(-2058736646), false)).ToString(new CultureInfo(StringLookup.ain(-2058736646), false)) + StringLookup.ain(-2058736586));
                }
            }
            else if (valueKind == CellValueKind.Logical) {
                // The display text is compared in upper case, so either capitalisation of the
                // boolean word gives the same output.
                if (GetDisplayValue().ToString().ToUpper() == StringLookup.ain(-2058736131)) {
                    sb.Append(StringLookup.ain(-2058736180));
                }
                else {
                    sb.Append(StringLookup.ain(-2058736173));
                }
            }
            sb.Append(StringLookup.ain(-2058736256));
        }
        else {
            sb.Append(StringLookup.ain(-2058736245));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the type attribute text for ToCellXml; plain finite numbers and unknown kinds get
    /// none.
    /// </summary>
    private string GetValueTypeAttribute() {
        switch (valueKind) {
            case CellValueKind.Number:
            case CellValueKind.Date:
                if (double.IsInfinity(Convert.ToDouble(this.Value, new CultureInfo(StringLookup.ain(-2058736646), false))) || double.IsNaN(Convert.ToDouble(this.Value, new CultureInfo(StringLookup.ain(-2058736646), false)))) {
                    return StringLookup.ain(-2058736227);
                }
                return string.Empty;
            case CellValueKind.Text:
            case CellValueKind.Hyperlink:
                return StringLookup.ain(-2058736222);
            // A formula's type follows its cached Value: numeric gets none, a boolean-like value
            // gets the logical type, and others get one of two lookup types depending on akp.
            case CellValueKind.Formula:
                if (ArgumentConverter.akm(Value)) {
                    return string.Empty;
                }
                if (ArgumentConverter.chw(Value.ToString())) {
                    return StringLookup.ain(-2058736201);
                }
                if (!ArgumentConverter.akp(Value)) {
                    return StringLookup.ain(-2058736316);
                }
                return StringLookup.ain(-2058736227);
            case CellValueKind.Logical:
                return StringLookup.ain(-2058736201);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Applies four fixed replacements in order to the formula text before it is embedded in the
    /// XML.
    /// </summary>
    private string EscapeFormula(string iString1) {
        return iString1.Replace(StringLookup.ain(-2058736309), StringLookup.ain(-2058736301))
            .Replace(StringLookup.ain(-2058736281), StringLookup.ain(-2058736273))
            .Replace(StringLookup.ain(-2058736417), StringLookup.ain(-2058736260))
            .Replace(StringLookup.ain(-2058736409), StringLookup.ain(-2058736377));
    }
}
