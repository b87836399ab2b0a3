/*
 * Declares a menu's control and its item objects as settable properties.
 */
using UnityEngine;

namespace NGUIExInterface {
	public interface INGUIMenuPropertyEx {
		INGUIMenuControlEx UIControl { get; set; }
		GameObject[] MenuItems { get; set; }
	}
}
