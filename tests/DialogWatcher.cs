/*
 * Captures what a modal dialog says. A WinForms timer ticks on the message loop that the blocking
 * show call pumps. Every 200 ms it looks for a visible form, records the form's caption and then
 * the text of each nested control, depth first. It then closes the form so the call can return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Drarivan.Tests
{
    /// <summary>
    /// Runs code that shows a modal form, collects the texts of the form that opens, then closes it.
    /// </summary>
    static class DialogWatcher
    {
        public static List<string> TextsOfDialogShownBy(Action show)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                    if (form == null)
                        return;
                    // Stopping first keeps later ticks from capturing the same form again while it
                    // closes.
                    timer.Stop();
                    texts.Add(form.Text);
                    Collect(form, texts);
                    form.Close();
                };
                timer.Start();
                show();
            }
            return texts;
        }

        static void Collect(Control control, List<string> texts)
        {
            foreach (Control child in control.Controls)
            {
                texts.Add(child.Text);
                Collect(child, texts);
            }
        }
    }
}
