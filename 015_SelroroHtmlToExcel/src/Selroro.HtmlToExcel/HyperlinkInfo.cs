/*
 * Captures one hyperlink's cell address, tooltip, link, image source and description. It is built
 * either from an XML element resolved against its package part or from a SheetCell's hyperlink.
 * Each text field starts as an empty string, and HasTooltip and HasLink test against that empty
 * value.
 */
using System;
using System.Xml;

internal struct HyperlinkInfo
{
    public readonly CellAddress Address;

    public readonly string Tooltip;

    public readonly string Link;

    public readonly string ImageSource;

    public readonly string Description;

    public HyperlinkInfo(System.Xml.XmlNode b, PackagePart e)
    {
        Address = default(CellAddress);
        Tooltip = string.Empty;
        Description = string.Empty;
        ImageSource = string.Empty;
        Link = string.Empty;
        // Attribute names are matched against five lookup strings. A repeated attribute overwrites
        // the earlier value, and an unknown one throws.
        foreach(System.Xml.XmlAttribute xmlAttribute in b.Attributes)
        {
            string name = xmlAttribute.Name;
            if(name == StringLookup.ain(-2058737077))
            {
                // The address text is parsed by btn with a second argument of 0.
                Address = Selroro.HtmlToExcel.Excel.ExcelCellCollection.btn(xmlAttribute.Value, 0);
            }
            else if(name == StringLookup.ain(-2058701121))
            {
                Tooltip = xmlAttribute.Value;
            }
            else if(name == StringLookup.ain(-2058745984))
            {
                try
                {
                    // The attribute value goes through the package part's aou and then vs, and the
                    // resulting OriginalString is kept. Any failure is rethrown with the value in
                    // the message.
                    Link = e.aou(xmlAttribute.Value).vs().OriginalString;
                }
                catch(System.Exception ex)
                {
                    throw new CellDataException(StringLookup.ain(-2058701214) + xmlAttribute.Value + StringLookup.ain(-2058737224), ex);
                }
            }
            else if(name == StringLookup.ain(-2058701235))
            {
                Description = xmlAttribute.Value;
            }
            else if(name == StringLookup.ain(-2058701229))
            {
                ImageSource = xmlAttribute.Value;
            }
            else
            {
                throw new CellDataException(StringLookup.ain(-2058701297) + xmlAttribute.Name + StringLookup.ain(-2058737224));
            }
        }
    }

    public HyperlinkInfo(SheetCell b)
    {
        Address = b.Address;
        Tooltip = string.Empty;
        Link = string.Empty;
        ImageSource = string.Empty;
        Description = string.Empty;
        // Url and Email hyperlinks fill Link, and Document hyperlinks fill ImageSource instead.
        // Any other kind leaves both empty, so HasLink is false for them.
        if(b.GetHyperlink().bui() == HyperlinkKind.Url || b.GetHyperlink().bui() == HyperlinkKind.Email)
        {
            Link = b.GetHyperlink().Link;
        }
        if(b.GetHyperlink().bui() == HyperlinkKind.Document)
        {
            ImageSource = b.GetHyperlink().Link;
        }
        // Description and Tooltip are copied for every hyperlink kind.
        Description = b.GetHyperlink().Description;
        Tooltip = b.GetHyperlink().Tooltip;
    }

    public bool HasTooltip()
    {
        return !(Tooltip == string.Empty);
    }

    public bool HasLink()
    {
        return !(Link == string.Empty);
    }
}
