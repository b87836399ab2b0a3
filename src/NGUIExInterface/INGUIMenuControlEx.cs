/*
 * Declares a menu's property object, item count and item-to-index lookup.
 */
using UnityEngine;

namespace NGUIExInterface {
	public interface INGUIMenuControlEx {
		INGUIMenuPropertyEx UIProperty { get; set; }
		int MenuItemCount { get; }
		bool IsValid(GameObject menuItem, out int index);
	}
}
