// Stand-in for the Unibill billing plug-in. It answers unpaid: a purchase fails. Its items come from
// Resources/unibillInventory.txt (one "id name" a line). Only a test's own call completes, refunds or restores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public string Id;
    public string name;
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
#pragma warning disable CS0414 // no user here to cancel a purchase
    public static event Action<PurchasableItem> onPurchaseCancelled;
#pragma warning restore CS0414
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseRefunded;

    static Dictionary<PurchasableItem, int> s_Counts = new Dictionary<PurchasableItem, int>();

    public static PurchasableItem[] AllPurchasableItems { get { return s_Counts.Keys.ToArray(); } }

    public static void Initialise()
    {
        TextAsset inventory = (TextAsset)Resources.Load("unibillInventory", typeof(TextAsset));
        if (inventory == null) { onBillerReady?.Invoke(UnibillState.CRITICAL_ERROR); return; }
        s_Counts = inventory.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)
            .Select(l => l.Split(new[] { ' ' }, 2)).ToDictionary(p => new PurchasableItem { Id = p[0], name = p[1] }, p => 0);
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static int GetPurchaseCount(PurchasableItem item) { return s_Counts.TryGetValue(item, out int n) ? n : 0; }

    static List<PurchasableItem> s_Failing = new List<PurchasableItem>();

    /// <summary>No store here: the purchase is not paid, so it fails, answered on the next frame as a store answers later.</summary>
    public static void initiatePurchase(PurchasableItem item) { s_Failing.Add(item); }

    internal static void Advance()
    {
        PurchasableItem[] failing = s_Failing.ToArray();
        s_Failing.Clear();
        foreach (PurchasableItem item in failing) onPurchaseFailed?.Invoke(item);
    }

    /// <summary>Test only: the store reports the item paid.</summary>
    public static void CompletePurchaseForTest(PurchasableItem item) { s_Counts[item] = GetPurchaseCount(item) + 1; onPurchaseComplete?.Invoke(item); }
    /// <summary>Test only: the store reports the item refunded.</summary>
    public static void RefundForTest(PurchasableItem item) { s_Counts[item] = 0; onPurchaseRefunded?.Invoke(item); }
    /// <summary>Test only: the store restores the transactions it holds.</summary>
    public static void RestoreForTest() { onTransactionsRestored?.Invoke(true); }

    internal static void Reset()
    {
        onBillerReady = null; onTransactionsRestored = null; onPurchaseCancelled = null;
        onPurchaseFailed = null; onPurchaseComplete = null; onPurchaseRefunded = null;
        s_Counts.Clear();
        s_Failing.Clear();
    }
}
