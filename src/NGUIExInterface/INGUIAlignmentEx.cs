/*
 * Declares an immediate Reposition call and a write-only RepositionNow flag.
 */
namespace NGUIExInterface {
	public interface INGUIAlignmentEx {
		void Reposition();
		bool RepositionNow { set; }
	}
}
