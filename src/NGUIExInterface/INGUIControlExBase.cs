/*
 * Declares a control's parent link, enabled state and language, all read-write.
 */
namespace NGUIExInterface {
	public interface INGUIControlExBase {
		INGUIControlExBase ParentControl { get; set; }
		bool ControlEnabled { get; set; }
		string ControlLanguage { get; set; }
	}
}
