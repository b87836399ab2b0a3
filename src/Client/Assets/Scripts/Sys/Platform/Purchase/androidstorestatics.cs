/*
 * Defines the payment methods and the shared table saying which are enabled, which
 * AndroidStoreManger reads. ReadyForKey enables Google Play and TWM, adding each only once, and
 * copies GooglePlay.PublicKey into GooglePlayIAB.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidStoreStatics
{
    public enum EPayment
    {
        TWM,
        GOOGLEPLAY,
        TSTORE,
        CHT,
    }

    private static string[] operator_suffixes =
	{
		"",
		"_KR",
		"_TW",
		"_JP_IOS",
		"_EU",
		"_WO",
		"_IS",
        "_TWM",
        "_CHT",
    };

    public static Dictionary<EPayment, bool>    PaymentMethod   = new Dictionary<EPayment, bool>();

	/// <summary>
	/// AndroidStoreManger.Initialize selects no method until this table has entries, which this
	/// method supplies. Calling it again leaves existing flags unchanged.
	/// </summary>
	public static void ReadyForKey()
	{
        if (!PaymentMethod.ContainsKey(AndroidStoreStatics.EPayment.GOOGLEPLAY)) PaymentMethod.Add(AndroidStoreStatics.EPayment.GOOGLEPLAY, true);
        if (!PaymentMethod.ContainsKey(AndroidStoreStatics.EPayment.TWM)) PaymentMethod.Add(AndroidStoreStatics.EPayment.TWM, true);
		GooglePlay.PublicKey	= string.Empty;
		GooglePlayIAB.PublicKey	= GooglePlay.PublicKey;
	}
}
