/*
 * Chooses WPF DataTemplates for on-screen keyboard keys bound as Key items. SelectTemplate sends
 * special keys to GetDataTemplate, which matches the key code against known keys, may overwrite
 * key.Text with a short label, and picks a template by name. Other keys get the template named
 * "specialKeyTemplate". FindTemplate resolves each name from the container's style resources, then
 * the element's resource lookup, then application resources. When no template is found, the base
 * selector's result is returned.
 */
namespace VELDATIX.InputControls
{
	using System.Windows;
	using System.Windows.Controls;

	public class KeyDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Items that are not Key skip all lookups and go straight to the base selector.
			if (item is Key key)
			{
				DataTemplate dataTemplate = null;
				if (key.IsSpecial)
					dataTemplate = GetDataTemplate(container, key, dataTemplate);
				else
					dataTemplate = FindTemplate("specialKeyTemplate", container as FrameworkElement);

				// A null here, from an unmatched key code or a missing resource, falls through to
				// the base selector.
				if (dataTemplate != null)
					return dataTemplate;
			}

			return base.SelectTemplate(item, container);
		}

		/// <summary>
		/// The checks are independent ifs, not else-if, so if several matched, the last assignment
		/// would win. With no match, the incoming value, null from SelectTemplate, is returned
		/// unchanged. Key.Text is changed as a side effect before the template renders, so the
		/// displayed label comes from here; for example, F5 gets "f5" and func2Template, while F10
		/// gets "f10" and func3Template.
		/// </summary>
		private DataTemplate GetDataTemplate(DependencyObject container, Key key, DataTemplate dataTemplate)
		{
			if (key.IsSpecial && key.KeyCode == Key.LANG.KeyCode)
			{
				// The label is refreshed on every selection so the language-switch key shows the
				// layout's current tag.
				key.Text = Layout.GetCurrentLanguageTag();
				dataTemplate = FindTemplate("switchLangTemplate", container as FrameworkElement);
			}
			if (key.KeyCode == Key.ESC.KeyCode)
			{
				key.Text = "esc";
				dataTemplate = FindTemplate("func1Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F1.KeyCode)
			{
				key.Text = "f1";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F2.KeyCode)
			{
				key.Text = "f2";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F3.KeyCode)
			{
				key.Text = "f3";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F4.KeyCode)
			{
				key.Text = "f4";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F5.KeyCode)
			{
				key.Text = "f5";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F6.KeyCode)
			{
				key.Text = "f6";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F7.KeyCode)
			{
				key.Text = "f7";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F8.KeyCode)
			{
				key.Text = "f8";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F9.KeyCode)
			{
				key.Text = "f9";
				dataTemplate = FindTemplate("func2Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F10.KeyCode)
			{
				key.Text = "f10";
				dataTemplate = FindTemplate("func3Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F11.KeyCode)
			{
				key.Text = "f11";
				dataTemplate = FindTemplate("func3Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.F12.KeyCode)
			{
				key.Text = "f12";
				dataTemplate = FindTemplate("func3Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.TAB.KeyCode)
				dataTemplate = FindTemplate("funcTabTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.CAPSLOCK.KeyCode)
				dataTemplate = FindTemplate("funcCapsTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.SHIFT.KeyCode)
				dataTemplate = FindTemplate("funcShiftTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.CTRL.KeyCode)
			{
				// In WPF, FindResource throws when the name is not found, so the exception is
				// swallowed and the still-null template triggers the generic fallback below.
				try
				{
					dataTemplate = FindTemplate("funcCtrlTemplate", container as FrameworkElement);
				}
				catch
				{
				}
				// The fallback reuses func1Template, the same template used by esc and win, and
				// relies on the "ctrl" label to tell the keys apart.
				if (dataTemplate == null)
				{
					key.Text = "ctrl";
					dataTemplate = FindTemplate("func1Template", container as FrameworkElement);
				}
			}
			if (key.KeyCode == Key.ALT.KeyCode)
			{
				try
				{
					dataTemplate = FindTemplate("funcAltTemplate", container as FrameworkElement);
				}
				catch
				{
				}
				// This follows the same pattern as CTRL: a dedicated template if one exists,
				// otherwise func1Template labelled "alt".
				if (dataTemplate == null)
				{
					key.Text = "alt";
					dataTemplate = FindTemplate("func1Template", container as FrameworkElement);
				}
			}
			if (key.KeyCode == Key.WINDOWS.KeyCode)
			{
				key.Text = "win";
				dataTemplate = FindTemplate("func1Template", container as FrameworkElement);
			}
			if (key.KeyCode == Key.SPACE.KeyCode)
				dataTemplate = FindTemplate("funcSpaceTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.CONTEXT.KeyCode)
				dataTemplate = FindTemplate("funcMenuTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.ENTER.KeyCode)
				dataTemplate = FindTemplate("funcEnterTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.BACKSPACE.KeyCode)
				dataTemplate = FindTemplate("funcBackspaceTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.KEYLEFT.KeyCode)
				dataTemplate = FindTemplate("funcKeyLeftTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.KEYRIGHT.KeyCode)
				dataTemplate = FindTemplate("funcKeyRightTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.KEYUP.KeyCode)
				dataTemplate = FindTemplate("funcKeyUpTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.KEYDOWN.KeyCode)
				dataTemplate = FindTemplate("funcKeyDownTemplate", container as FrameworkElement);
			if (key.KeyCode == Key.DELETE.KeyCode)
			{
				key.Text = "del";
				dataTemplate = FindTemplate("func3Template", container as FrameworkElement);
			}
			return dataTemplate;
		}

		/// <summary>
		/// A resource stored under the name that is not a DataTemplate yields null at that step,
		/// and the search moves on to the next source.
		/// </summary>
		private DataTemplate FindTemplate(string templateName, FrameworkElement element)
		{
			if (element != null)
			{
				if (element.Style != null)
				{
					if (element.Style.Resources[templateName] is DataTemplate template)
						return template;
				}
				// FindResource searches up the element tree and then the application resources,
				// and throws rather than returning null if the name is missing everywhere.
				if (element.FindResource(templateName) is DataTemplate resourceTemplate)
					return resourceTemplate;
			}
			// This step is only reached on its own when the container is not a FrameworkElement or
			// the earlier lookups returned a non-template.
			if (Application.Current.Resources.Contains(templateName))
				return Application.Current.Resources[templateName] as DataTemplate;
			return null;
		}
	}
}
