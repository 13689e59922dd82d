/*
 * Holds a list of city objects and serializes it two ways: a dictionary keyed by id, and a
 * pipe-separated text form cached until SetDirty is called.
 */
using System;
using System.Text;
using System.Collections.Generic;

[Serializable]
public class ListOfCityObjects
{
    public List<CityObject> objs;
    private bool dirty;
    private StringBuilder sb;

    public ListOfCityObjects()
    {
        objs = new List<CityObject>    ();
        dirty = true;
        sb = new StringBuilder();
    }

    public virtual Dictionary<string, System.Object> ToEncode()
    {
        Dictionary<string, System.Object> result = new Dictionary<string, System.Object>();
        foreach (CityObject obj in CollectionViews.GetArray<CityObject>(objs))
        {
            // Objects sharing an id go into one list under that key, so two objects with id 5 give
            // key "5" holding two encodings.
            string key = obj.id.ToString();
            if (!result.ContainsKey(key))
                result.Add(key, new List<System.Object>());

            List<System.Object> list = result[key] as List<System.Object>;
            list.Add(obj.ToEncode());
        }

        return result;
    }

    public virtual void ToGJCode(StringBuilder builder)
    {
        if (!dirty)
        {
            builder.Append(sb.ToString());
            return;
        }

        // Rebuilding writes each object into both the cache and the caller's builder, so the
        // cached text matches what was just emitted.
        sb = new StringBuilder();
        bool first = true;
        foreach (CityObject obj in CollectionViews.GetArray<CityObject>(objs))
        {
            if (!first)
            {
                sb.Append("|");
                builder.Append("|");
            }


            obj.ToGJCode(sb);
            obj.ToGJCode(builder);
            first = false;
        }

        // The trailing # ends the section even for an empty list, which emits just #.
        sb.Append("#");
        builder.Append("#");

        dirty = false;
    }

    public virtual void RefreshAvailabilityCache()
    {
        foreach (CityObject obj in CollectionViews.GetArray<CityObject>(objs))
        {
            obj.is_object_available = obj.IsObjectAvailable();
        }
    }

    public virtual void SetDirty()
    {
        dirty = true;
    }
}
