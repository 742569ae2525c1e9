/*
 * Survives scene loads, registers for Unibiller events in Start and then initialises billing.
 * After a successful ready event it keeps the purchasable items and treats the first one as the
 * full-game unlock. Purchase, restore and refund results write the unlocked flag into StaticSave
 * and save it; purchase, cancel and failure outcomes are also posted through NotificationCenter.
 * IsFullGameUnlocked checks the saved flag first and falls back to m_Demo.
 */
using UnityEngine;

public class InAppPurchase : MonoBehaviour {

	// Attributes
	bool m_Initiliazed = false;
	/// <summary>
	/// When false, IsFullGameUnlocked reports the full game as unlocked without any saved purchase.
	/// </summary>
	public bool m_Demo = true;
	PurchasableItem [] m_Items;
	
	// Methods
	void Awake () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;
		
		Unibiller.onPurchaseCancelled += OnCancelled;
		Unibiller.onPurchaseFailed += OnFailed;
		Unibiller.onPurchaseComplete += OnPurchased;
		Unibiller.onPurchaseRefunded += OnPurchaseRefunded;
		
		// kick off the baby
		Unibiller.Initialise();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	public void UnlockFullGame()
	{
		// m_Items stays null until OnBillerReady succeeds, so callers should check IsInitialized
		// first.
		if(Unibiller.GetPurchaseCount(m_Items[0]) == 0)
		{
			Unibiller.initiatePurchase(m_Items[0]);
		}
		else
		{
			Debug.Log("Full game already unlocked");
		}
	}
	
	public bool IsInitialized()
	{
		// The && short-circuit keeps m_Items.Length from being read before the biller is ready.
		return m_Initiliazed && m_Items.Length != 0;
	}
	
	public bool IsFullGameUnlocked()
	{
		if(StaticSave.IsUnlocked())
			return true;
		
		return !m_Demo;
	}
	
	// Events
	void OnBillerReady(UnibillState state)
	{
		Debug.Log("onBillerReady:" + state);
		if (state == UnibillState.SUCCESS)
		{
			m_Initiliazed = true;
			m_Items = Unibiller.AllPurchasableItems;
		}
	}
		
	void OnTransactionsRestored (bool success)
	{
		Debug.Log("Transactions restored.");
		if(success)
		{	
			// A restore rewrites the saved flag from the store's count, so it can also clear an
			// unlock saved earlier.
			if(Unibiller.GetPurchaseCount(m_Items[0]) == 0)
			{
				StaticSave.SetUnlocked(false);
			}
			else
			{
				StaticSave.SetUnlocked(true);
			}
			
			StaticSave.Save();
		}
	}
	
	void OnPurchased(PurchasableItem item)
	{
		Debug.Log("Purchase OK: " + item.Id);
		
		Debug.Log(string.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));
		StaticSave.SetUnlocked(true);
		StaticSave.Save();
		
		// Listeners receive this by the notification name string, so renaming it breaks them.
		NotificationCenter.DefaultCenter.PostNotification(this,"OnFullGamePurchased");
	}
	
	void OnCancelled(PurchasableItem item)
	{
		Debug.Log("Purchase cancelled: " + item.Id);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnFullGameCanceled");
	}
	
	void OnFailed(PurchasableItem item)
	{
		Debug.Log("Purchase failed: " + item.Id);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnFullGameFailed");
	}
	
	void OnPurchaseRefunded(PurchasableItem item)
	{
		Debug.Log("Purchase refunded: " + item.Id);
		StaticSave.SetUnlocked(false);
		StaticSave.Save();
	}

}
