/*
 * Maps a numeric type code to a concrete CityObject construction, passing the same id and table to
 * whichever constructor it picks.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CityObjectFactory
{
    /// <summary>
    /// Codes 0 through 10 each select one class, and 0 builds the base CityObject; any other code,
    /// such as -1 or 11, yields null, so callers must check the result.
    /// </summary>
    public static CityObject create(int type, int id, Dictionary<string, System.Object> table)
    {
        switch (type)
        {
            case 0:
                return new CityObject(id, table);

            case 1:
                return new COHouse(id, table);
                
            case 2:
                return new COProduct(id, table);
                
            case 3:
                return new COJunk(id, table);
                
            case 4:
                return new COExpansion(id, table);
                
            case 5:
                return new COFarm(id, table);
                
            case 6:
                return new CODecoration(id, table);
                
            case 7:
                return new CORoad(id, table);
                
            case 8:
                return new COPopHouse(id, table);
                
            case 9:
                return new CODummy(id, table);

            case 10:
                return new COMarket(id, table);
                
            default:
                return null;
        }
    }
}
