using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// Drives a real form the way its user does: its controls and its own event handlers, with the
    /// message boxes it opens read and closed.
    /// </summary>
    public static class FormDriver
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        public static T Call<T>(Form form, string method, params object[] args)
        {
            return (T)form.GetType().GetMethod(method, Private).Invoke(form, args);
        }

        /// <summary>
        /// Calls the form's own handler as its control would.
        /// </summary>
        public static List<string> Click(Form form, string handler, DialogResult answer = DialogResult.OK, object args = null)
        {
            MethodInfo method = form.GetType().GetMethod(handler, Private);
            return ClosingMessageBoxes(() => method.Invoke(form, new object[] { form, args ?? EventArgs.Empty }), answer);
        }

        /// <summary>
        /// Runs the action and returns the texts of the message boxes it showed, each closed with
        /// the given answer.
        /// </summary>
        public static List<string> ClosingMessageBoxes(Action action, DialogResult answer = DialogResult.OK)
        {
            List<string> shown = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm").ToList())
                {
                    shown.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                    box.DialogResult = answer;
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return shown;
        }
    }
}
