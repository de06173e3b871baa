/*
 * Shared fixture for the widget tests. xUnit creates a new instance for each test, so the
 * constructor and Dispose surround every test with a deleted settings file and disposed forms. The
 * helpers reach private fields and methods by name through reflection, search control trees, read
 * the saved JSON, and pump the message loop so timers and queued events run on the test thread.
 * WhenDialogOpens is armed before the call that shows a modal dialog, because that call does not
 * return until the dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DralaVel.Controls;
using DralaVel.Forms;
using DralaVel.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DralaVel.Tests
{
    /// <summary>
    /// Каждый тест начинает без файла настроек, а в конце закрывает свои окна и удаляет файл,
    /// который записал виджет (dralavel_settings.json в Application.StartupPath).
    /// </summary>
    public abstract class WidgetTestBase : IDisposable
    {
        protected static readonly string SettingsPath = Path.Combine(Application.StartupPath, "dralavel_settings.json");

        protected WidgetTestBase()
        {
            // File.Delete does not throw when the file is absent, so a test may start either way.
            File.Delete(SettingsPath);
        }

        public void Dispose()
        {
            // ToList copies the collection first, because disposing a form removes it from
            // OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            File.Delete(SettingsPath);
        }

        // Виджет, как его создаёт Program.Main, на экране Xvfb.
        protected static MainWidget StartWidget()
        {
            MainWidget widget = new MainWidget();
            widget.Show();
            // DoEvents processes the show and load messages before the test reads any state.
            Application.DoEvents();
            return widget;
        }

        // Окно настроек, как его создаёт SettingsButton_Click.
        protected static SettingsForm OpenSettings(MainWidget widget)
        {
            SettingsForm form = new SettingsForm(widget, Dial(widget), Alarm(widget));
            form.Show();
            Application.DoEvents();
            return form;
        }

        protected static DialModel Dial(MainWidget widget) => Field<DialModel>(widget, "currentDial");

        protected static AlarmSettings Alarm(MainWidget widget) => Field<AlarmSettings>(widget, "alarmSettings");

        /// <summary>
        /// Only instance non-public fields of the runtime type are found; a wrong name makes
        /// GetField return null and fails here with a NullReferenceException.
        /// </summary>
        protected static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// An overloaded name makes GetMethod throw an ambiguity error; exceptions thrown by the
        /// method itself arrive wrapped in TargetInvocationException.
        /// </summary>
        protected static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);

        protected static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                // Depth-first in Controls order: a matching child wins, otherwise its subtree is
                // searched before the next sibling; null means nothing matched.
                T found = child is T typed && match(typed) ? typed : Find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        protected static JObject Saved() => JObject.Parse(File.ReadAllText(SettingsPath));

        protected static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                // The short sleep keeps the loop from spinning while Forms timers fire during
                // DoEvents.
                Thread.Sleep(10);
            }
        }

        // Ждёт секунду 0 на часах виджета (со смещением), не дольше минуты.
        protected static DateTime WaitForSecondZero(MainWidget widget)
        {
            DateTime now = widget.GetCurrentTimeWithOffset();
            // Polls every 50 ms, so the returned time is at second 0 but can be up to about 50 ms
            // past it.
            while (now.Second != 0)
            {
                Pump(50);
                now = widget.GetCurrentTimeWithOffset();
            }
            return now;
        }

        // Когда откроется модальное окно, отдаёт его inspect и закрывает с результатом OK.
        protected static void WhenDialogOpens(Action<Form> inspect)
        {
            // A Forms timer ticks on the UI thread, including inside the modal dialog's own
            // message loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                // Disposing the timer first means only the first modal dialog is handled.
                timer.Dispose();
                inspect(dialog);
                // Setting DialogResult on a modal form closes it, and the blocked call returns OK.
                dialog.DialogResult = DialogResult.OK;
            };
            timer.Start();
        }
    }
}
