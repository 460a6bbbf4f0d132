using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Branevik.Tests
{
	internal static class ModalDialogs
	{
		/// <summary>Runs the action, closing each modal window that it opens; returns the text that each showed.</summary>
		public static List<string> CloseEach(Action action)
		{
			var shown = new List<string>();
			using (var timer = new Timer {Interval = 100})
			{
				timer.Tick += (sender, e) =>
				{
					foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
					{
						shown.Add(string.Join("\n", TextsOf(form)));
						form.Close();
					}
				};
				timer.Start();
				action();
			}
			return shown;
		}

		private static IEnumerable<string> TextsOf(Control control)
		{
			yield return control.Text;
			// A message box paints its text: it is one of its own fields.
			foreach (var field in control.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (field.FieldType == typeof(string))
					yield return (string)field.GetValue(control);
			foreach (Control child in control.Controls)
				foreach (var text in TextsOf(child))
					yield return text;
		}
	}
}
