/*
 * Serializable data for one storage upgrade level: its unlock condition, price and capacity, with
 * both amounts starting at zero.
 */
using System;

[Serializable]
public class StorageLevel
{
    public int lvl;
    public UnlockData @lock;
    public GameRes price;
    public GameRes capacity;
    
    public StorageLevel()
    {
        price = new GameRes(0, 0, 0, 0, 0, 0);
        capacity = new GameRes(0, 0, 0, 0, 0, 0);
    }
}
