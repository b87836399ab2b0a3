/*
 * Empty base alignment component whose reposition members do nothing unless overridden.
 */
using UnityEngine;

public class NGUIAlignmentBase : MonoBehaviour, NGUIExInterface.INGUIAlignmentEx {
	public virtual void Reposition() {}
	public virtual bool RepositionNow { set { } }
}
