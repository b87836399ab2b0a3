/*
 * Chooses the Android in-app payment backend and sends purchases and product queries through
 * static delegates. Initialize tries Google Play, then TWM, then CHT; each method enabled in
 * AndroidStoreStatics.PaymentMethod calls SetPaymentMethod, so a later enabled method replaces
 * PurchaseItem and PayWith. ProductMapping maps game product IDs to store IDs for TWM purchases,
 * and GetGameProductID maps them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidStoreManger
{
	public delegate void FnSetup(Dictionary<string, object> sParam);
	public delegate void FnPurcharseItem(string ProductID);
	public delegate void FnSearchItem(string ProductID);
	public delegate void FnSearchItemByList(List<string> lstProductID);

	public static string		ProductPrefix		= string.Empty;
	public static FnSetup		Setup				= null;
	public static FnPurcharseItem	PurchaseItem		= null;
	public static FnSearchItem	SearchItem			= null;
	public static FnSearchItemByList	SearhcItemByList	= null;
	public static Dictionary<string, string> ProductMapping = new Dictionary<string, string>();
	public static AndroidStoreStatics.EPayment	PayWith	= AndroidStoreStatics.EPayment.GOOGLEPLAY;

	/// <summary>
	/// True only when the method is present in the table and flagged true. In that case it also
	/// applies the method through SetPaymentMethod.
	/// </summary>
	private static bool _TestPayment(AndroidStoreStatics.EPayment payment)
	{
		if(AndroidStoreStatics.PaymentMethod.ContainsKey(payment) && AndroidStoreStatics.PaymentMethod[payment])
		{
			SetPaymentMethod(payment);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The action becomes Google Play's setup-finished callback. The product mapping is filled only
	/// when it is null or empty, so any existing entries are kept.
	/// </summary>
	public static void Initialize(System.Action act)
	{
		Dictionary<string, object> tParam = new Dictionary<string, object>();

		if(_TestPayment(AndroidStoreStatics.EPayment.GOOGLEPLAY))
		{
			var gpiab = CDaemon<GooglePlayIAB>.Instance;
			gpiab.onEventSetupFinished = act;
			gpiab.Initialize();
		}
		if(_TestPayment(AndroidStoreStatics.EPayment.TWM))
		{
		}
		if(_TestPayment(AndroidStoreStatics.EPayment.CHT))
		{
		}

		if(null == ProductMapping || 0 == ProductMapping.Count)
		{
			Dictionary<string, string> syncMapping = new Dictionary<string, string>()
			{
				{"cc10201", "INT08910000150"},
				{"cc10202", "INT08910000390"},
				{"cc10203", "INT08910000990"},
				{"cc10204", "INT08910001350"},
				{"cc10205", "INT08910001790"},	
			};
			ProductMapping = syncMapping;
		}
	}

	/// <summary>
	/// Google Play binds both search and purchase. TWM binds only purchase, initializes its store
	/// and sets ProductPrefix to "INT08", so after TWM, searches still go to Google Play if it was
	/// bound earlier. TSTORE and CHT change nothing.
	/// </summary>
	public static void SetPaymentMethod(AndroidStoreStatics.EPayment ePayment)
	{
		if(AndroidStoreStatics.EPayment.GOOGLEPLAY == ePayment)
		{
			Debug.Log("AndroidStoreManager: pay with google billing");
			SearchItem		= new FnSearchItem(CDaemon<GooglePlayIAB>.Instance.queryProduct);
			PurchaseItem	= new FnPurcharseItem(CDaemon<GooglePlayIAB>.Instance.PurchaseItem);
			PayWith			= AndroidStoreStatics.EPayment.GOOGLEPLAY;
		}
		else if(AndroidStoreStatics.EPayment.TWM == ePayment)
		{
			Debug.Log("AndroidStoreManager: pay with TWM billing");
			ProductPrefix	=  "INT08";
			CDaemon<TWMStoreIAP>.Instance.Initialize();
			PurchaseItem	= new FnPurcharseItem(CDaemon<TWMStoreIAP>.Instance.PurchaseItem);
			PayWith			= AndroidStoreStatics.EPayment.TWM;
		}
		else if(AndroidStoreStatics.EPayment.TSTORE == ePayment)
		{
		}
		else if(AndroidStoreStatics.EPayment.CHT == ePayment)
		{
		}
	}

	/// <summary>
	/// Does nothing without network access. Under TWM, the game ID is translated through
	/// ProductMapping, for example "cc10201" to "INT08910000150"; an ID missing from the map throws
	/// KeyNotFoundException. Other methods pass the ID through unchanged.
	/// </summary>
	public static void CallPurchase(string sProductID)
	{
		Debug.Log("CallPurchase"+sProductID);
		if(Application.internetReachability == NetworkReachability.NotReachable) return;
		string sFinalID;
		if(AndroidStoreStatics.EPayment.TWM == PayWith)
		{
			sFinalID = ProductMapping[sProductID];
		}
		else
		{
			sFinalID = sProductID;
		}
		if(null!=PurchaseItem)
		{
			PurchaseItem(sFinalID);
		}
	}

	public static void CallSearchItem(string sProductID)
	{
		string sFinalID = sProductID;
		if(null!=SearchItem)
		{
			SearchItem(sFinalID);
		}
	}

	/// <summary>
	/// When the ID starts with ProductPrefix, the mapping is searched by value and the matching key
	/// is returned, for example "INT08910000390" becomes "cc10202". An unmatched ID comes back
	/// unchanged. With an empty prefix the comparison always holds, and an ID shorter than the
	/// prefix makes Substring throw.
	/// </summary>
	public static string GetGameProductID(string sProductID)
	{
		string	sNew	= sProductID;
		// if AndroidStoreManager::ProductPrefix is not empty
		// product id from store and not from game client code
		if(sNew.Substring(0, ProductPrefix.Length) == ProductPrefix)
		{
			foreach(KeyValuePair<string, string> kv in ProductMapping)
			{
				if(sNew == kv.Value)
				{
					sNew	= kv.Key;
					break;
				}
			}
		}
		Debug.Log("GetGameProductID = "+sNew);
		return sNew;
	}
}
