/*
 * Declares a read-only CurrentLanguage for controls that localize text.
 */
namespace NGUIExInterface {
	public interface INGUIControlLocalizationEx {
		string CurrentLanguage { get; }
	}
}
