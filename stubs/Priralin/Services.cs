// Stand-ins for the maker's service libraries: analytics, adverts, local notifications and billing.
// They print what they are asked and do nothing else; billing never takes a payment, so every purchase
// request ends unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Analytics
{
    public static void LogEvent(string eventName, object parameters = null, bool timed = false)
    {
        Console.WriteLine("[Analytics] event " + eventName);
    }
}

public static class Adverts
{
    public static bool disableAds;

    public static void ShowFullscreen(string placement)
    {
        if (!disableAds)
        {
            Console.WriteLine("[Adverts] fullscreen advert asked for" + (placement == null ? "" : " at " + placement) + ", none shown");
        }
    }

    public static void ShowMoreApps()
    {
        Console.WriteLine("[Adverts] more apps asked for, none shown");
    }
}

public static class LocalNotifications
{
    public static void CancelAll()
    {
        Console.WriteLine("[LocalNotifications] all cancelled");
    }

    public static void Schedule(DateTime when, string message, string title, string sound)
    {
        Console.WriteLine("[LocalNotifications] scheduled for " + when.ToString("yyyy-MM-dd HH:mm") + ": " + message);
    }
}

public class InAppPurchaseItemData
{
    public string itemId;
    public string title;
    public string description;
    public string price;
    public string currency;
    public bool consumable;

    public InAppPurchaseItemData(string itemId, string title, string description, string price, string currency, bool consumable)
    {
        this.itemId = itemId;
        this.title = title;
        this.description = description;
        this.price = price;
        this.currency = currency;
        this.consumable = consumable;
    }
}

/// <summary>
/// Billing that answers unpaid: a request stays pending until the next frame, then fails. Nothing is
/// bought unless a test records a purchase itself.
/// </summary>
public class InAppPurchaseManager
{
    private static InAppPurchaseManager instance = new InAppPurchaseManager();
    private InAppPurchaseItemData[] items = new InAppPurchaseItemData[0];
    private Dictionary<string, int> purchased = new Dictionary<string, int>();
    private List<string> pending = new List<string>();
    private int pendingFrame;

    public static InAppPurchaseManager Get()
    {
        return instance;
    }

    /// <summary>
    /// A new session with these items for sale and nothing bought.
    /// </summary>
    public void InitWithItems(InAppPurchaseItemData[] items)
    {
        this.items = items;
        this.purchased.Clear();
        this.pending.Clear();
    }

    public int GetAvailableItemCount()
    {
        return this.items.Length;
    }

    public InAppPurchaseItemData GetAvailableItemData(int index)
    {
        return index >= 0 && index < this.items.Length ? this.items[index] : null;
    }

    public void RequestPurchase(string itemId)
    {
        Console.WriteLine("[Billing] purchase of " + itemId + " requested");
        this.pending.Add(itemId);
        this.pendingFrame = Time.frameCount;
    }

    public int CountPendingTransactions()
    {
        return this.pending.Count;
    }

    /// <summary>
    /// Called by the middleware each frame: requests from an earlier frame fail unpaid.
    /// </summary>
    public void Update()
    {
        if (this.pending.Count > 0 && Time.frameCount > this.pendingFrame)
        {
            foreach (string itemId in this.pending)
            {
                Console.WriteLine("[Billing] purchase of " + itemId + " failed: not paid");
            }
            this.pending.Clear();
        }
    }

    /// <summary>
    /// Records a purchase. Only tests call this; no run of the game pays.
    /// </summary>
    public void RecordPurchase(string itemId)
    {
        this.purchased[itemId] = this.GetPurchasedQuantity(itemId) + 1;
    }

    public int GetPurchasedQuantity(string itemId)
    {
        int quantity;
        return this.purchased.TryGetValue(itemId, out quantity) ? quantity : 0;
    }

    public int GetTotalNumberOfPurchasedItems()
    {
        int total = 0;
        foreach (int quantity in this.purchased.Values)
        {
            total += quantity;
        }
        return total;
    }

    public void RestorePurchases()
    {
        Console.WriteLine("[Billing] restore asked for: " + this.GetTotalNumberOfPurchasedItems() + " items bought");
    }

    public void Shutdown()
    {
        Console.WriteLine("[Billing] shut down");
    }
}
