/*
 * Declares the members a menu control offers to add, clone, clear and recount items.
 */
using UnityEngine;

namespace NGUIExInterface {
	public interface INGUIDynamicMenuControlEx {
		GameObject ItemPrefab { get; set; }
		void Clear();
		GameObject Add();
		GameObject CloneToMenu(GameObject prefab);
		int ChangeMenuCountTo(int itemCount);
	}
}
