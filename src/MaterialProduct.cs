/*
 * Represents a pending batch of crafted material with a gem price and a two-hour timer, saved to
 * and loaded from JSON. getInstance sets the type and amount, derives the gem price from
 * ItemMaterial.evalGems and stamps the creation time. getRemainTime measures against that stamp,
 * and parseJSON restores the stored gem value rather than recomputing it.
 */
using UnityEngine;
using System;
using LitJson;

public class MaterialProduct : MyJsonObject 
{
    const float GEMS_FACTOR = 1.2f;

    public ItemMaterial.Type type;

    public int amount;
    public int gems;

    public DateTime createdTime = Utils.getNowDate();

    public MaterialProduct()
    {
        // empty
    }

    public static MaterialProduct getInstance(ItemMaterial.Type aType, int aAmount)
    {
        MaterialProduct one = new MaterialProduct ();
        one.type = aType;
        one.amount = aAmount;
        one.calculateGems();

        one.createdTime = Utils.getNowDate();
        return one;
    }

    public override string ToString()
    {
        return "[MaterialProduct: " + type + "] amount: " + amount + ", gems: " + gems;
    }

    private void calculateGems()
    {
        float base_gems = ItemMaterial.evalGems(type) * GEMS_FACTOR;
        // The gem price is the material value × 1.2 × amount, rounded; e.g. value 5 and amount 3
        // gives 18. It is never below 1, even for tiny amounts.
        gems = Mathf.RoundToInt(amount * base_gems);
        if (gems < 1) {
            gems = 1;
        }
    }

    public int getRemainTime()
    {
        // The due time is fixed at 7200 seconds, two hours, after createdTime.
        TimeSpan span = TimeSpan.FromSeconds (7200);

        DateTime dueDate = createdTime.Add (span);
        DateTime nowDate = Utils.getNowDate ();

        int seconds = Utils.getDiffSeconds (nowDate, dueDate);

        return seconds;
    }
		
    public override JsonData toJSON() 
    {		
		JsonData json = new JsonData ();
        json ["type"] = new JsonData((int)this.type);
        json ["amount"] = new JsonData(this.amount);
        json ["gems"] = new JsonData(this.gems);
        json ["createdTime"] = new JsonData(Utils.getTimestamp(this.createdTime));
		return json;
	}

	public override bool parseJSON(JsonData obj)
	{
		try {
            this.type = (ItemMaterial.Type)obj["type"].AsInt;
            this.amount = obj["amount"].AsInt;
            this.gems = obj["gems"].AsInt;
            // createdTime is expected back as a string in "yyyy-MM-dd HH:mm:ss" format; if parsing
            // throws, earlier fields stay overwritten and false is returned.
            this.createdTime = Utils.parseTimestamp(obj["createdTime"].AsString, "yyyy-MM-dd HH:mm:ss");

			return true;
		}
		catch (System.Exception ex)
		{
			Utils.logError("get exception: " + ex);
		}
		return false;
	}
}
