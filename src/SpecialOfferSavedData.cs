/*
 * Holds one offer's saved window as so_id, start_date and end_date, written as id,start,end;
 * FromGjString throws on fewer than three fields or non-numeric text.
 */
using System;

[Serializable]
public class SpecialOfferSavedData
{
    public int so_id;
    public int start_date;
    public int end_date;
    
    public SpecialOfferSavedData()
    {
    }
    
    public virtual string ToGjString() => so_id + "," + start_date + "," + end_date;
    
    public virtual void FromGjString(string s)
    {
        var strArray = s.Split(','); 
        so_id = Int32.Parse(strArray[0]);
        start_date = Int32.Parse(strArray[1]);
        end_date = Int32.Parse(strArray[2]);
    }
}
