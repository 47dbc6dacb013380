using System.Drawing;
using System.ComponentModel;

namespace DORLAVIO.Localization
{
	/// <summary>
	/// Defines the properties for localization container.
	/// </summary>
	public interface ILocalizationContainer
	{
		/// <summary> The name of the control </summary>
		string Name { get; set; }

		/// <summary> The text color for the user interface elements of the control </summary>
		Color ForeColor { get; set; }

		/// <summary> The font for the text in the user interface elements of the control </summary>
		Font Font { get; set; }

		/// <summary>
		/// Raises the <see cref="E:Control.LanguageChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		void OnLanguageChanged(System.EventArgs e);

		/// <summary>
		/// Raises the <see cref="E:Custom"/> event.
		/// </summary>
		/// <param name="e">The <see cref="CustomComponentLanguageEventArgs"/> instance containing the event data.</param>
		void OnCustomComponentLanguage(CustomComponentLanguageEventArgs e);

		/// <summary>
		/// Raises the <see cref="E:LanguageChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		void OnLoadLanguage(System.EventArgs e);

		/// <summary>
		/// Recursive function for looking child of component/control.
		/// </summary>
		/// <param name="name">The name of child.</param>
		/// <param name="recursion">if set to <c>true</c> then continue searching.</param>
		/// <returns>If no control/component found then null is returned.</returns>
		Component FindChildComponent(string name, bool recursion);

		/// <summary>
		/// Recursive function for looking child of component/control.
		/// </summary>
		/// <param name="component">The component/control.</param>
		/// <param name="name">The name of child.</param>
		/// <param name="recursion">if set to <c>true</c> then continue searching.</param>
		/// <returns>If no control/component found then null is returned.</returns>
		Component FindChildComponent(Component component, string name, bool recursion);

		/// <summary>
		/// Assigns tooltip text to a component through the member named by tipMemberName. The
		/// return value reports whether it was set.
		/// </summary>
		bool SetToolTip(string tipMemberName, object component, string tipText);
	}
}
