/*
 * Builds and reads a ZIP-based package of parts, content types and relationships. To write, call
 * AddPart and AddLink, then Save, which emits every part with its relationships file, then
 * [Content_Types].xml, then _rels/.rels. To read, call Load, which caches every entry, parses the
 * content types first, then rebuilds each part and attaches the relationships found at its _rels
 * path. Both directions share the two sorted type lists, and Load fills them with Add, so keys
 * already registered by AddPart make Load throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

  internal sealed class PackageArchive
  {
    /// <summary>
    /// Parts are kept in the order they were added or loaded, and Save writes them in that order.
    /// </summary>
    private List<PackagePart> parts;
    /// <summary>
    /// Holds package-level relationships only, which Save writes to _rels/.rels. Load never fills
    /// this list.
    /// </summary>
    private List<PackageLink> links;
    /// <summary>
    /// Maps an extension without its dot, such as "png", to a content type. The list is sorted, so
    /// the Default elements come out alphabetically.
    /// </summary>
    private SortedList<string, string> defaultTypes;
    /// <summary>
    /// Maps a part name that starts with a slash, such as "/xl/workbook.xml", to a content type.
    /// </summary>
    private SortedList<string, string> overrideTypes;
    private Stream packageStream;

    internal PackageArchive(Stream stream)
    {
      this.defaultTypes = new SortedList<string, string>();
      this.overrideTypes = new SortedList<string, string>();
      this.parts = new List<PackagePart>();
      this.links = new List<PackageLink>();
      this.packageStream = stream;
    }

    /// <summary>
    /// The URI's OriginalString is the key. A content type whose last four characters are "-xml"
    /// becomes an override for that exact part. Any other type becomes the default for the file
    /// extension, so "/img/a.png" with "image/png" registers "png". contentType must have at least
    /// four characters, and on the default path the URI must have an extension, or Substring
    /// throws.
    /// </summary>
    public PackagePart AddPart(Uri uri, string contentType)
    {
      PackagePart part = new PackagePart(this, uri, contentType);
      this.parts.Add(part);
      string uriStr = uri.OriginalString;
      if (contentType.Substring(contentType.Length - 4, 4) == "-xml")
      {
        if (!this.overrideTypes.ContainsKey(uriStr))
        {
          this.overrideTypes.Add(uriStr, contentType);
        }
      }
      else
      {
        string extension = System.IO.Path.GetExtension(uriStr);
        string extensionWithoutDot = extension.Substring(1, extension.Length - 1);
        // The first registration for an extension wins, and later content types for it are
        // ignored.
        if (!this.defaultTypes.ContainsKey(extensionWithoutDot))
        {
          this.defaultTypes.Add(extensionWithoutDot, contentType);
        }
      }
      return part;
    }

    /// <summary>
    /// Linear search that compares OriginalString, so "/a.xml" and "a.xml" count as different
    /// parts. Returns null when nothing matches.
    /// </summary>
    public PackagePart FindPart(Uri uri)
    {
      foreach (PackagePart p in this.parts)
      {
        if (p.cip().OriginalString == uri.OriginalString)
        {
          return p;
        }
      }
      return null;
    }

    /// <summary>
    /// Ids are "0X" followed by the 1-based position, so the first link gets "0X1". No method here
    /// removes links, so ids stay unique. The source is null, and these are the links Save writes
    /// to _rels/.rels.
    /// </summary>
    public PackageLink AddLink(Uri targetUri, TargetMode targetMode, string rType)
    {
      string id = "0X" + (this.links.Count + 1).ToString();
      PackageLink r = new PackageLink(this, null, targetUri, targetMode, rType, id);
      this.links.Add(r);
      return r;
    }

    public PackageLink FindLink(string rId)
    {
      foreach (PackageLink r in this.links)
      {
        // Returns the first link whose id matches, or null.
        if (r.cfk() == rId)
        {
          return r;
        }
      }
      return null;
    }

    public bool HasPart(Uri partUri)
    {
      foreach (PackagePart p in this.parts)
      {
        // Compares with the Uri equality operator rather than the OriginalString comparison that
        // FindPart uses.
        if (p.cip() == partUri)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Entry names drop the leading slash of the part URI, so "/xl/workbook.xml" becomes
    /// "xl/workbook.xml". Each entry is opened with abj, filled with Write and completed with abk
    /// before the next one opens. Output order is every part, each followed by its relationships
    /// file when ciq() is true, then [Content_Types].xml, then _rels/.rels.
    /// </summary>
    public void Save()
    {
      PackageWriter objZipStream = new PackageWriter(this.packageStream);
      foreach (PackagePart p in this.parts)
      {
        ArchiveEntry entry = new ArchiveEntry(p.cip().OriginalString.Substring(1));
        objZipStream.abj(entry);
        objZipStream.Write(p.cio(), 0, p.cio().Length);
        objZipStream.abk();

        if (p.ciq())
        {
          // For "/xl/workbook.xml" the relationships entry is "xl/_rels/workbook.xml.rels".
          byte[] rels = this.BuildRelationships(p.aou());
          ArchiveEntry relEntry = new ArchiveEntry(this.GetRelationshipPath(p.cip().OriginalString));
          objZipStream.abj(relEntry);
          objZipStream.Write(rels, 0, rels.Length);
          objZipStream.abk();
        }
      }

      // Built only after all parts are written, from the type lists that AddPart filled.
      byte[] contentTypes = this.BuildContentTypes();
      ArchiveEntry contentTypesEntry = new ArchiveEntry("[Content_Types].xml");
      objZipStream.abj(contentTypesEntry);
      objZipStream.Write(contentTypes, 0, contentTypes.Length);
      objZipStream.abk();

      byte[] rootRels = this.BuildRelationships(this.links);
      ArchiveEntry rootRelsEntry = new ArchiveEntry("_rels/.rels");

      objZipStream.abj(rootRelsEntry);
      objZipStream.Write(rootRels, 0, rootRels.Length);
      objZipStream.abk();
      objZipStream.__nd0a4b998c3852143cbf39ef9();
    }

    /// <summary>
    /// Every entry is read fully into memory, keyed by its name. The loop body runs before any null
    /// check, so the archive must contain at least one entry. Loading fails without
    /// [Content_Types].xml. That file and _rels/.rels are then dropped from the cache, so root
    /// relationships are not loaded into the links list.
    /// </summary>
    public void Load()
    {
      SortedList<string, byte[]> cachedStreams = new SortedList<string, byte[]>();
      PackageReader objZipReader = new PackageReader(this.packageStream);
      ArchiveEntry entry = objZipReader.bjm();

      do
      {
        byte[] newbuf = new byte[(int)entry.cpp()];
        objZipReader.Read(newbuf, (int)entry.cpi(), (int)entry.cpp());
        cachedStreams.Add(entry.cpf(), newbuf);
        entry = objZipReader.bjm();
      }
      while (entry != null);

      if (!cachedStreams.ContainsKey("[Content_Types].xml"))
      {
        throw new Exception("No [Content_Types].xml.");
      }
      this.ReadContentTypes(cachedStreams["[Content_Types].xml"]);
      cachedStreams.Remove("[Content_Types].xml");
      cachedStreams.Remove("_rels/.rels");

      // An override for "/" + name takes priority. Otherwise .rels entries are skipped, and the
      // type comes from the extension default, which must exist or the lookup throws
      // KeyNotFoundException. Part relationships are then attached from the name
      // GetRelationshipPath gives.
      foreach (string key in cachedStreams.Keys)
      {
        PackagePart p;
        if (this.overrideTypes.ContainsKey("/" + key))
        {
          p = new PackagePart(this, new Uri("/" + key, UriKind.Relative), this.overrideTypes["/" + key], cachedStreams[key]);
        }
        else
        {
          string extensionWithDot = System.IO.Path.GetExtension(key);
          if (extensionWithDot == ".rels")
          {
            continue;
          }
          p = new PackagePart(this, new Uri("/" + key, UriKind.Relative), this.defaultTypes[extensionWithDot.Substring(1)], cachedStreams[key]);
        }

        string relationKey = this.GetRelationshipPath(p.cip().OriginalString);
        if (cachedStreams.ContainsKey(relationKey))
        {
          this.ReadRelationships(p, cachedStreams[relationKey]);
        }
        this.parts.Add(p);
      }
    }

    /// <summary>
    /// Writes two fixed looked-up strings, then one Default element per extension and one Override
    /// element per part name, each group in sorted key order, then a closing string. Because the
    /// writer is created with Encoding.UTF8, a byte-order mark precedes the text.
    /// </summary>
    private byte[] BuildContentTypes()
    {
      MemoryStream stream = new MemoryStream();
      StreamWriter objWriter = new StreamWriter(stream, Encoding.UTF8);
      objWriter.Write(StringLookup.ain(-2058726273));
      objWriter.Write(StringLookup.ain(-2058726014));
      foreach (string key in this.defaultTypes.Keys)
      {
        objWriter.Write("<Default Extension=\"" + key + "\" ContentType=\"" + this.defaultTypes[key] + "\"/>");
      }
      foreach (string key in this.overrideTypes.Keys)
      {
        objWriter.Write("<Override PartName=\"" + key + "\" ContentType=\"" + this.overrideTypes[key] + "\"/>");
      }
      objWriter.Write(StringLookup.ain(-2058725678));
      // StreamWriter buffers its output, so without this flush ToArray could miss the end of the
      // document.
      objWriter.Flush();
      return stream.ToArray();
    }

    /// <summary>
    /// The null XmlResolver stops external resources from being resolved. Only the first Types
    /// element is read. Each child's attributes are taken by position: the first is the key and the
    /// second is the content type. Any child other than Default or Override, including a comment
    /// node, throws, and a repeated key makes SortedList.Add throw.
    /// </summary>
    private void ReadContentTypes(byte[] content)
    {
      XmlDocument objReader = new XmlDocument();
      objReader.XmlResolver = null;
      objReader.Load(new MemoryStream(content));
      if (!objReader.HasChildNodes)
      {
        throw new Exception("Invalid [Content_Type] file content.");
      }
      foreach (XmlNode typesNode in objReader.GetElementsByTagName("Types")[0].ChildNodes)
      {
        if (typesNode.Name == "Default")
        {
          this.defaultTypes.Add(typesNode.Attributes[0].Value, typesNode.Attributes[1].Value);
        }
        else if (typesNode.Name == "Override")
        {
          this.overrideTypes.Add(typesNode.Attributes[0].Value, typesNode.Attributes[1].Value);
        }
        else
        {
          throw new Exception("Invalid [Content_Type] attribute: Types." + typesNode.Name + ".");
        }
      }
    }

    /// <summary>
    /// Serves both part-level and root relationships. Each link becomes one Relationship element
    /// with an Id, a Target and a Type passed through NormalizePartName. TargetMode is written, as
    /// the enum name External, only for external targets, and internal ones omit it.
    /// </summary>
    private byte[] BuildRelationships(List<PackageLink> relationShips)
    {
      MemoryStream stream = new MemoryStream();
      StreamWriter objWriter = new StreamWriter(stream, Encoding.UTF8);
      objWriter.Write("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
      foreach (PackageLink r in relationShips)
      {
        objWriter.Write("<Relationship Id=\"" + r.cfk());
        objWriter.Write("\" Target=\"" + r.cfj());
        objWriter.Write("\" Type=\"" + this.NormalizePartName(r.vs().OriginalString));
        if (r.cfi() == TargetMode.External)
        {
          objWriter.Write("\" TargetMode=\"" + r.cfi());
        }
        objWriter.Write("\"/>");
      }
      objWriter.Write("</Relationships>");
      objWriter.Flush();
      return stream.ToArray();
    }

    /// <summary>
    /// Each child of the first Relationships element becomes one PackageLink attached to p through
    /// aou. The four locals live outside the loop, so an element that lacks an attribute keeps the
    /// previous element's value. Once mode is set to External, it stays External for later elements
    /// without TargetMode.
    /// </summary>
    private void ReadRelationships(PackagePart p, byte[] sourceStream)
    {
      string id = string.Empty;
      string target = string.Empty;
      string type = string.Empty;
      TargetMode mode = TargetMode.Internal;
      XmlDocument objReader = new XmlDocument();
      objReader.XmlResolver = null;
      objReader.Load(new MemoryStream(sourceStream));
      foreach (XmlNode r in objReader.GetElementsByTagName("Relationships")[0].ChildNodes)
      {
        foreach (XmlAttribute node in r.Attributes)
        {
          if (node.Name == "Id")
          {
            id = node.Value;
          }
          else if (node.Name == "Target")
          {
            target = node.Value;
          }
          else if (node.Name == "Type")
          {
            type = node.Value;
          }
          else if (node.Name == "TargetMode")
          {
            mode = node.Value == "External" ? TargetMode.External : TargetMode.Internal;
          }
        }
        p.aou(new PackageLink(this, p.cip(), new System.Uri(type, UriKind.RelativeOrAbsolute), mode, target, id));
      }
    }

    /// <summary>
    /// Inserts "_rels/" after the last slash, appends ".rels" and drops the first character. For
    /// "/xl/workbook.xml" the last slash is at index 3, giving "/xl/_rels/workbook.xml.rels" and
    /// then "xl/_rels/workbook.xml.rels". "/a.xml" gives "_rels/a.xml.rels". The result matches ZIP
    /// entry names, which have no leading slash.
    /// </summary>
    private string GetRelationshipPath(string sourceFilePath)
    {
      int k = 0;
      for (int i = 0; i < sourceFilePath.Length; i++)
      {
        if (sourceFilePath[i] == '/')
        {
          k = i;
        }
      }

      sourceFilePath = sourceFilePath.Insert(k + 1, @"_rels/");
      sourceFilePath = sourceFilePath + ".rels";
      return sourceFilePath.Substring(1);
    }

    /// <summary>
    /// Applies four replacements in a fixed order, and each one works on the output of the one
    /// before it. Reordering them can change the result.
    /// </summary>
    public string NormalizePartName(string name)
    {
      return name.Replace(StringLookup.ain(-2058736309), StringLookup.ain(-2058736301))
        .Replace(StringLookup.ain(-2058736281), StringLookup.ain(-2058736273))
        .Replace(StringLookup.ain(-2058736417), StringLookup.ain(-2058736260))
        .Replace(StringLookup.ain(-2058736409), StringLookup.ain(-2058736377));
    }
  }
