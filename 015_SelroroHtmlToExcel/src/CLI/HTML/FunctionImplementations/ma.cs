/*
 * Holds PageEntry objects in insertion order and gives indexed and counted access to them. It
 * writes them all out by calling asw on each one with the same BinaryRecordWriter.
 */
using System.Collections.Generic;
using System.Resources;
using System.Runtime.CompilerServices;
using Selroro.HtmlToExcel.Excel;


	internal sealed class EntryCollection
	{
    private List<PageEntry> items;

    public EntryCollection()
    {
      this.items = new List<PageEntry>();
    }

    internal void AddItem(PageEntry entry)
    {
      this.items.Add(entry);
    }

    /// <summary>
    /// IndexerName sets the indexer's metadata name to "cfb", but C# callers still write
    /// collection[i]. An index outside 0 to ItemCount() - 1 throws.
    /// </summary>
    [IndexerName("cfb")]
    internal PageEntry this[int i]
    {
      get { return this.items[i]; }
    }

    internal int ItemCount()
    {
      return this.items.Count;
    }

    /// <summary>
    /// Entries are written in the order they were added, so insertion order becomes output order.
    /// </summary>
    internal void ApplyToAll(BinaryRecordWriter writer)
    {
      for (int i = 0; i < this.items.Count; i++)
      {
        this.items[i].asw(writer);
      }
    }
  }
