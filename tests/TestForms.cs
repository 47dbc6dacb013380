using System;
using System.Reflection;
using System.Windows.Forms;

namespace Syromex.Tests
{
    /// <summary>Reaching into the app's forms as a user would: their controls, and a form once it shows.</summary>
    static class TestForms
    {
        /// <summary>A form's private field, such as one of its controls.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Once a form of the type shows, hands it to the action, once.</summary>
        public static void WhenShown<TForm>(Action<TForm> action) where TForm : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is TForm && form.Visible)
                    {
                        timer.Stop();
                        action((TForm)form);
                        return;
                    }
                }
            };
            timer.Start();
        }
    }
}
