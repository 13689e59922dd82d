using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class GJIsoCityObjectList
{
    //List object implementation
    public List<GJIsoCityObject> objs;
    private bool empty;
    private int _count;
    public GJIsoCityObject first;
    public GJIsoCityObject last;

    public GJIsoCityObjectList() : base()
    {
        objs = new List < GJIsoCityObject>();
        empty = true;
        
    }

    //Adds element on the end of list
    public virtual void Add(GJIsoCityObject obj)
    {    	
        // An empty list always starts with first unset, so the new object becomes both first and
        // last.
        if (_count == 0)
            empty = true;

        if (!empty )
        {
            // Links to the chain tail, which after an insert or a sort need not be the last array
            // slot.
            obj.prev = last;
            last.next = obj;
            
        }            
        else        
            obj.prev = null;

        objs.Add(obj);
        
        obj.next = null;

        _count++;
        if (empty)
            first = obj;
        empty = false;
        last = obj;
    }

    //Inserts an object with specified previous neighbour to existing obj
    public virtual void InsertBackAfter(GJIsoCityObject after_obj, GJIsoCityObject returning_obj)
    {
        if (after_obj == null)//if no previous neighbour, insert on front
        {            
            returning_obj.next = first;
            if (first != null)
                first.prev = returning_obj;
            first = returning_obj;
            returning_obj.prev = null;
        }
        else//else insert after
        {            
            returning_obj.prev = after_obj;
            returning_obj.next = after_obj._next;
            after_obj.next = returning_obj;
            if (!returning_obj.next_is_null)
                returning_obj._next.prev = returning_obj;            
        }
        // An object with no next is now the tail of the chain.
        if (returning_obj.next_is_null)
            last = returning_obj;
    }

    //the above, but with adding to list itself
    public virtual void InsertAfter(GJIsoCityObject after_obj, GJIsoCityObject obj)
    {        
        InsertBackAfter(after_obj, obj);
        _count++;
        empty = false;
        objs.Add(obj);
    }

    //Removes element relating links between his neighbours, and sets its links to null
    public virtual void RemoveTemporary(GJIsoCityObject obj)
    {    
        if (obj.prev_is_null)
            first = obj._next;
        else
            obj._prev.next = obj._next;
        if (obj.next_is_null)
            last = obj._prev;
        else
            obj._next.prev = obj._prev;
        obj.prev = null;
        obj.next = null;
    }

    //removes object from list
    public virtual void Remove(GJIsoCityObject obj)
    {
        objs.Remove(obj);
        _count--;
        if (_count == 0)
            empty = true;
        else
            empty = false;
        RemoveTemporary(obj);
    }

    public virtual void SortSimple()
    {
        objs.Sort((a, b) => CompareObjectsSimple(a, b));
        this.SyncronizeLinks();
    }

    /// <summary>
    /// Reorders only the objs array; the prev/next links, first and last are left as they were.
    /// </summary>
    public virtual void Sort()
    {
        objs.Sort((a, b) => CompareObjectsByPos(a, b));
    }

    //After sorting, it sort previous cross next links
    private void SyncronizeLinks()
    {
        if (_count == 0) return;
        // Resets the count from the array so the links cover every stored object.
        _count = objs.Count;
        GJIsoCityObject prev = null;
        GJIsoCityObject current = objs[0];
        bool is_not_done=true;
        int i = 0;
        while (true)
        {
            GJIsoCityObject buffer = current;
            buffer.prev = prev;
            if ((++i) >= _count)
            {
                current = null;
                is_not_done = false;               
            }
            else
                current = objs[i];
            buffer.next=current;
            prev = buffer;
            
            if ( ! is_not_done )
                break;
        }
        first = objs[0];
        last = objs[objs.Count-1];
        
    }

    private static int CompareObjectsSimple(GJIsoCityObject a, GJIsoCityObject b)
    {
        // Sorts by the sum of x, y and width, so an object whose far corner reaches further is
        // drawn later; e.g. x=2, y=3, size_x=2 gives 7.
        int s1 = (int)(a._y + a._x + a.size_x);
        int s2 = (int)(b._y + b._x + b.size_x);
        if (s1 != s2)
            return (s1>s2)?1:-1;
        // Ties are ordered by y minus x; only the same place compares equal.
        return (a._y-a._x).CompareTo(b._y-b._x);
    }

    private static int CompareObjectsByPos(GJIsoCityObject a, GJIsoCityObject b)
    {
        // Weights y by 500000 so y decides first and x only breaks ties, as long as x stays below
        // 500000; equal positions compare equal.
        return (b._y*500000+b._x).CompareTo(a._y*500000+a._x);     
    }

    public virtual int Count
    {
        get { return _count; }
    }
}
