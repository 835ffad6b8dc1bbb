// Stand-in for the Google Play billing plugin (GoogleIAB, GoogleIABManager): billing answers unpaid - the inventory holds no purchase and every purchase fails.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIABManager
{
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
#pragma warning disable CS0067 // the stand-in's inventory query never fails
    public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore CS0067
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, skus);
        }
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }
}

/// <summary>
/// Answers at once, inside the call: queryInventory with no purchases, purchaseProduct with a failure.
/// </summary>
public static class GoogleIAB
{
    // The store's "billing unavailable" response code.
    private const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;

    public static void init(string publicKey)
    {
        Debug.Log("GoogleIAB.init");
    }

    public static void unbindService()
    {
        Debug.Log("GoogleIAB.unbindService");
    }

    /// <summary>
    /// Nothing is owned: no purchases; every asked sku is listed with a price.
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        Debug.Log("GoogleIAB.queryInventory: " + string.Join(", ", skus));
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            infos.Add(new GoogleSkuInfo { productId = sku, price = "$0.99" });
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
    }

    public static void purchaseProduct(string sku)
    {
        Debug.Log("GoogleIAB.purchaseProduct: " + sku);
        GoogleIABManager.RaisePurchaseFailed("Billing is not available", BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE);
    }

    /// <summary>
    /// For tests only: records productId as bought by raising purchaseSucceededEvent. Nothing in the
    /// game or the host calls it.
    /// </summary>
    public static void RecordPurchaseForTest(string productId)
    {
        GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = productId });
    }
}
