/*
 * Holds a static public key string that AndroidStoreStatics.ReadyForKey resets and copies to
 * GooglePlayIAB.
 */
using UnityEngine;


public class GooglePlay
{
	public static string	PublicKey	= string.Empty;
}
