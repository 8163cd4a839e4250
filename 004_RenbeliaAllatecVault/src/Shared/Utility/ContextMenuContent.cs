/*
 * Defines the items a context menu shows. ContextMenuContent implements IList by passing every
 * member straight to a private List, and ContextMenuItem pairs display text with the action to
 * run. Because it is a collection with Add, it can be filled with a collection initializer.
 */
using System.Collections;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public class ContextMenuContent : IList<ContextMenuItem>
{
    private List<ContextMenuItem> items = new List<ContextMenuItem>();

    public ContextMenuContent() { }

    /// <summary>
    /// Copies the sequence's elements into a new list, so later changes to the source sequence do
    /// not show here.
    /// </summary>
    public ContextMenuContent(IEnumerable<ContextMenuItem> items)
    {
        this.items = new List<ContextMenuItem>(items);
    }




    /// <summary>
    /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
    /// </summary>
    public ContextMenuItem this[int index] { get => ((IList<ContextMenuItem>)items)[index]; set => ((IList<ContextMenuItem>)items)[index] = value; }

    public int Count => ((ICollection<ContextMenuItem>)items).Count;

    /// <summary>
    /// Always false, since a List is writable.
    /// </summary>
    public bool IsReadOnly => ((ICollection<ContextMenuItem>)items).IsReadOnly;

    public void Add(ContextMenuItem item)
    {
        ((ICollection<ContextMenuItem>)items).Add(item);
    }
    public void Clear()
    {
        ((ICollection<ContextMenuItem>)items).Clear();
    }

    public bool Contains(ContextMenuItem item)
    {
        return ((ICollection<ContextMenuItem>)items).Contains(item);
    }

    public void CopyTo(ContextMenuItem[] array, int arrayIndex)
    {
        ((ICollection<ContextMenuItem>)items).CopyTo(array, arrayIndex);
    }

    public IEnumerator<ContextMenuItem> GetEnumerator()
    {
        return ((IEnumerable<ContextMenuItem>)items).GetEnumerator();
    }

    public int IndexOf(ContextMenuItem item)
    {
        return ((IList<ContextMenuItem>)items).IndexOf(item);
    }

    public void Insert(int index, ContextMenuItem item)
    {
        ((IList<ContextMenuItem>)items).Insert(index, item);
    }


    public bool Remove(ContextMenuItem item)
    {
        return ((ICollection<ContextMenuItem>)items).Remove(item);
    }

    public void RemoveAt(int index)
    {
        ((IList<ContextMenuItem>)items).RemoveAt(index);
    }

    /// <summary>
    /// Non-generic enumerator for IEnumerable, walking the same list in the same order as the
    /// generic one.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable)items).GetEnumerator();
    }
}

public class ContextMenuItem
{
    public string Text { get; set; }
    public Action Action { get; set; }
}
