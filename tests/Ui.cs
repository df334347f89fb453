using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UserAuthority.Tests
{
    /// <summary>
    /// Drives the library's forms as a user would: reads and sets their controls, clicks, and
    /// answers the message boxes and dialogs they open (Mono's MessageBoxForm).
    /// </summary>
    static class Ui
    {
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The private field of a form or of one of its base forms.</summary>
        public static T Get<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Type(Form form, string control, string text) { Get<Control>(form, control).Text = text; }

        /// <summary>Opens a form without blocking, as the program's WinForms thread would.</summary>
        public static T Open<T>(T form) where T : Form
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Lets the message loop run until the condition holds.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the action; the message boxes shown meanwhile are answered with their first
        /// button (OK, Yes) and their texts returned; any other dialog that opens is handed to
        /// onDialog.
        /// </summary>
        public static List<string> Run(Action action, Action<Form> onDialog = null)
        {
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            List<string> texts = new List<string>();
            List<Form> dialogs = new List<Form>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (seen.Contains(f) || !f.Visible) continue;
                        seen.Add(f);
                        Form form = f;
                        if (MessageText.DeclaringType.IsInstanceOfType(form))
                        {
                            texts.Add((string)MessageText.GetValue(form));
                            Button first = Get<Button[]>(form, "buttons").First(b => b != null);
                            form.BeginInvoke(new Action(first.PerformClick));
                        }
                        else if (onDialog != null)
                        {
                            dialogs.Add(form);
                            form.BeginInvoke(new Action(() => onDialog(form)));
                        }
                    }
                };
                timer.Start();
                action();
            }
            // Disposed here, since Mono can't finalize an undisposed dialog when the tests end.
            dialogs.ForEach(d => d.Dispose());
            return texts;
        }

        /// <summary>Clicks a button of the form and returns the messages it showed.</summary>
        public static List<string> Click(Form form, string button, Action<Form> onDialog = null)
        {
            return Run(() => Get<Button>(form, button).PerformClick(), onDialog);
        }
    }
}
