/*
 * Declares showing, hiding and a read-only visibility state.
 */
namespace NGUIExInterface {
	public interface INGUIVisibleControlEx {
		void Show();
		void Hide();
		bool IsVisible { get; }
	}
}
