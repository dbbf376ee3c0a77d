/*
 * Stores a rectangle of zero-based first and last rows and columns, either read as four 16-bit
 * values or given directly, and renders it as a one-based cell reference. The get and set methods
 * expose each field without checking it.
 */
using System;
using System.IO;
using System.Text;

internal struct CellRange
{
    private int firstRow;

    private int lastRow;

    private int firstColumn;

    private int lastColumn;

    /// <summary>
    /// Both constructors set this to true, so only default(CellRange) or SetIsValid(false) gives
    /// false.
    /// </summary>
    private bool isValid;

    internal CellRange(BinaryReader b)
    {
        try
        {
            // Reads 8 bytes as four Int16 values in the order first row, last row, first column,
            // last column. A short read is rethrown as a CellDataException.
            firstRow = b.ReadInt16();
            lastRow = b.ReadInt16();
            firstColumn = b.ReadInt16();
            lastColumn = b.ReadInt16();
            isValid = true;
        }
        catch(System.Exception ex)
        {
            throw new CellDataException(StringLookup.ain(-2058726477), ex);
        }
    }

    internal CellRange(int b, int e, int m, int n)
    {
        firstRow = b;
        lastRow = e;
        firstColumn = m;
        lastColumn = n;
        isValid = true;
    }

    public int GetFirstRow()
    {
        return firstRow;
    }

    public void SetFirstRow(int b)
    {
        firstRow = b;
    }

    public int GetLastRow()
    {
        return lastRow;
    }

    public void SetLastRow(int b)
    {
        lastRow = b;
    }

    public int GetFirstColumn()
    {
        return firstColumn;
    }

    public void SetFirstColumn(int b)
    {
        firstColumn = b;
    }

    public int GetLastColumn()
    {
        return lastColumn;
    }

    public void SetLastColumn(int b)
    {
        lastColumn = b;
    }

    public bool IsValid()
    {
        return isValid;
    }

    public void SetIsValid(bool b)
    {
        isValid = b;
    }

    internal string ToReference()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        // Adds 1 to each index. For example, firstColumn 0, firstRow 0, lastColumn 2 and lastRow 4
        // give the column names for indexes 1 and 3 with rows 1 and 5, joined by a lookup
        // separator.
        string text = Selroro.HtmlToExcel.Excel.ExcelColumn.ColumnIndexToName(firstColumn + 1) + (firstRow + 1).ToString() + StringLookup.ain(-2058732781) + Selroro.HtmlToExcel.Excel.ExcelColumn.ColumnIndexToName(lastColumn + 1) + (lastRow + 1).ToString();
        // The joined reference is wrapped between a lookup prefix and a lookup suffix.
        stringBuilder.Append(StringLookup.ain(-2058726558) + text + StringLookup.ain(-2058747866));
        return stringBuilder.ToString();
    }
}
