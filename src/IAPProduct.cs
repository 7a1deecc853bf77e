using UnityEngine;
using Engine;

public class IAPProduct
{
    /// Product of gems.
    public const string GEM_PRODUCT_PREFIX = "me.nordetro.monstershop.add_gem_";

    /// Product of the full version.
    public const string FULL_VERSION_PRODUCT = "me.nordetro.monstershop.full_version";


    public string id;
    public string title;
    public string currency;
    public float price;
    /// Price as string. Ex: 0.99, 4.99
    public string priceStr;
    public int amount;

    public IAPProduct()
    {
    }

    public static IAPProduct getInstance(string aID)
    {
        IAPProduct rs = new IAPProduct();
        rs.id = aID;
        return rs;
    }

    public override string ToString()
    {
        return "[IAPProduct: " + this.id + "] title: " + this.title
            + ", currency: " + this.currency
            + ", price: " + this.price
            + ", priceStr: " + this.priceStr
            + ", amount: " + this.amount;
    }

    /// Tell if this product is a gem product.
    public bool isGemProduct()
    {
        return isGemProduct(this.id);
    }

    /// Tell if given product id is a gem product.
    public static bool isGemProduct(string aId)
    {
        // A null id is never a gem product.
        return (aId != null && aId.StartsWith(GEM_PRODUCT_PREFIX));
    }

    /// Tell if this product is the full version product.
    public bool isFullVersionProduct()
    {
        return isFullVersionProduct(this.id);
    }

    /// Tell if the given ID is the full version product.
    public static bool isFullVersionProduct(string aId)
    {
        // Requires an exact match of the whole id.
        return (aId != null && aId.CompareTo(FULL_VERSION_PRODUCT) == 0);
    }

    /// Generally, gem product id ends with a number(1, 2, ...). 
    /// This gives you the ending number of this gem product. 
    /// Return -1 if this is not a gem product.
    public int getGemProductIndex()
    {
        return getGemProductIndex(this.id);
    }

    /// Return the index of given gem product. Return -1 if this
	/// is not a gem product.
    public static int getGemProductIndex(string aId)
    {
        int rs = -1;
        if (IAPProduct.isGemProduct(aId))
        {
            // Reads only the single character after the prefix. If TryParse fails, rs becomes 0,
            // not -1.
            string str = aId.Substring(GEM_PRODUCT_PREFIX.Length, 1);
            int.TryParse(str, out rs);
        }

        return rs;
    }

    /// Get the beautiful price string.
    /// Ex, beauty of 
    /// price: 0.990, price: € 0,99
    /// price: 1.000, price: $1 
    /// price: 1.010, price: $1.01 
    /// price: 4.990, price: $4.99 
    /// price: 4.000, price: $4
    public string getBeautifulPriceString()
    {
        string rs = null;

        if(this.priceStr != null)
        {
            // Ex: "4.00" becomes "4" and "4.99" is unchanged.
            if(this.priceStr.EndsWith(".000"))
            {
                rs = priceStr.Substring (0, priceStr.Length - 4);
            }
            else if(this.priceStr.EndsWith(".00"))
            {
                rs = priceStr.Substring (0, priceStr.Length - 3);
            }
            else if(this.priceStr.EndsWith(".0"))
            {
                rs = priceStr.Substring (0, priceStr.Length - 2);
            }
            else
            {
                rs = priceStr;
            }
        }

        // The currency is prefixed with no space. If priceStr is null, the result is the currency
        // alone.
        if(this.currency != null)
        {
            rs = this.currency + rs;
        }

        return rs;
    }

}
