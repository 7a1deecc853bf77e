/*
 * Holds one gold pack offer as a title, a gold amount and a gem count; getInstance fills all three
 * and ToString prints them for logs.
 */
using UnityEngine;
using Engine;

public class GoldProduct
{
    public string title;
    public int amount;
    public int gems;


    public GoldProduct()
    {
    }

    public static GoldProduct getInstance(string aTitle, int aAmount, int aGems)
    {
        GoldProduct rs = new GoldProduct();
        rs.title = aTitle;
        rs.amount = aAmount;
        rs.gems = aGems;
        return rs;
    }

    public override string ToString()
    {
        string str = "[GoldProduct] title: " + this.title
            + ", amount: " + this.amount
            + ", gems: " + this.gems;

        return str;
    }

}
