/*
 * Drives the widget through its own buttons, context menu and settings dialog the way a user
 * would. It then checks the widget's private state through the base class's reflection helpers and
 * through the JSON file the widget writes. Each test starts a fresh widget with no settings file,
 * and Pump gives queued events and timers time to run before state is read. A modal dialog blocks
 * the call that opens it, so WhenDialogOpens is armed before that click. WriteSilentWav supplies a
 * playable sound file for the alarm and preview tests, which delete it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DralaVel.Forms;
using Microsoft.Win32;
using Xunit;

namespace DralaVel.Tests
{
    /// <summary>
    /// По одному тесту на каждое задание J1–J11 из shared/JOBS.md: через кнопки виджета и
    /// элементы окна настроек, с проверкой состояния виджета и сохранённого файла.
    /// </summary>
    public class JobTests : WidgetTestBase
    {
        [Fact]
        public void J1_StartShowsTheClockWithDateBadgeAndThreeButtonsAndRedrawsEverySecond()
        {
            var widget = StartWidget();

            // With no settings file the widget uses size index 0, which is 450 by 450; other tests
            // show index 1 as 350 and index 2 as 300.
            Assert.Equal(new Size(450, 450), widget.Size);
            Assert.Equal(FormBorderStyle.None, widget.FormBorderStyle);
            Assert.Equal(new[] { "✕", "⏰", "⚙" }, widget.Controls.OfType<Button>().Select(b => b.Text));
            // clockTimer is the once-per-second redraw source named in the test title, so it must
            // be running with a 1000 ms interval.
            var clockTimer = Field<Timer>(widget, "clockTimer");
            Assert.True(clockTimer.Enabled);
            Assert.Equal(1000, clockTimer.Interval);

            using (var bitmap = new Bitmap(450, 450))
            {
                // DrawToBitmap renders the form into memory, so the pixel check does not depend on
                // what the screen currently shows.
                widget.DrawToBitmap(bitmap, new Rectangle(0, 0, 450, 450));
                // Фон циферблата между цифрами 7 и 8, за пределами прозрачного чёрного.
                Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(150, 260).ToArgb());
            }
            // The badge text is built with the ru-RU culture whatever the machine culture is:
            // abbreviated day, two-digit day, abbreviated month.
            Assert.Equal(DateTime.Now.ToString("ddd dd MMM", new CultureInfo("ru-RU")), Field<string>(widget, "dateText"));
        }

        [Fact]
        public void J2_LeftDragKeepsRunningAndAMoveIsConstrainedToTheScreenAndSaved()
        {
            var widget = StartWidget();

            // A left press starts the drag; the test then sets Location itself instead of sending
            // mouse moves.
            Call(widget, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 200, 200, 0));
            widget.Location = new Point(-500, -500);
            // Pumping lets the widget handle the move, which both clamps the position and writes
            // it to the file.
            Pump(200);

            // -45, -30 is the furthest up-left the clamp allows on a working area at the origin:
            // 45 px may hang past the left edge and 30 px past the top.
            Assert.Equal(new Point(-45, -30), widget.Location);
            // The location is stored as text in the form "X, Y".
            Assert.Equal("-45, -30", (string)Saved()["WindowLocation"]);
        }

        [Fact]
        public void J3_ContextMenuTogglesTopMostAndSavesIt()
        {
            var widget = StartWidget();
            // TopMost starts on when no settings file exists.
            Assert.True(widget.TopMost);

            Call(widget, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 200, 200, 0));
            // Меню создаётся заново при каждом щелчке; Mono держит открытые меню в ToolStripManager.
            var strips = (List<WeakReference>)typeof(ToolStripManager)
                .GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Last(m => m.Visible) picks the menu opened by this click, since menus from earlier
            // clicks can still sit in the weak list.
            var item = strips.Select(r => r.Target).OfType<ContextMenuStrip>().Last(m => m.Visible)
                .Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Поверх всех окон");
            Assert.True(item.Checked);
            item.PerformClick();
            Pump(200);

            Assert.False(widget.TopMost);
            // The toggle is written to the file straight away, not only on close.
            Assert.False((bool)Saved()["IsTopMost"]);
        }

        [Fact]
        public void J4_CloseButtonExitsAndFormClosingSavesTheSettings()
        {
            var widget = StartWidget();
            // Deleting the file after startup means its reappearance can only come from the close
            // path.
            File.Delete(SettingsPath);

            widget.Controls.OfType<Button>().Single(b => b.Text == "✕").PerformClick();
            Pump(200);

            // The close button hides the form; the save happens in FormClosing, so the file exists
            // again.
            Assert.False(widget.Visible);
            Assert.True(File.Exists(SettingsPath));
        }

        [Fact]
        public void J5_AlarmButtonTurnsTheAlarmOnAndOffWithItsMarkerAndSavesIt()
        {
            var widget = StartWidget();
            var alarmButton = widget.Controls.OfType<Button>().Single(b => b.Text == "⏰");

            alarmButton.PerformClick();
            // The wait lets the alarm marker finish changing; alarmOpacity is expected to reach 1
            // when on and 0 when off.
            Pump(700);
            Assert.True(Alarm(widget).IsEnabled);
            // Green marks the alarm as on, and 80, 80, 110 is the off colour asserted below.
            Assert.Equal(Color.FromArgb(0, 150, 0), alarmButton.BackColor);
            Assert.Equal(1f, Field<float>(widget, "alarmOpacity"));
            Assert.True((bool)Saved()["AlarmSettings"]["IsEnabled"]);

            alarmButton.PerformClick();
            Pump(700);
            Assert.False(Alarm(widget).IsEnabled);
            Assert.Equal(Color.FromArgb(80, 80, 110), alarmButton.BackColor);
            Assert.Equal(0f, Field<float>(widget, "alarmOpacity"));
            Assert.False((bool)Saved()["AlarmSettings"]["IsEnabled"]);
        }

        [Fact]
        public void J6_AlarmRingsAtSecondZeroOfItsMinuteAndTheAlarmButtonStopsIt()
        {
            var widget = StartWidget();
            string wav = Path.Combine(Path.GetTempPath(), "dralavel_test_alarm.wav");
            WriteSilentWav(wav);
            Alarm(widget).SoundPath = wav;
            // UpdateAlarmEnabled turns the alarm on directly, without going through the button.
            widget.UpdateAlarmEnabled(true);

            // Setting the alarm to the time just observed at second 0 makes the direct check below
            // fall on the first second of the alarm's own minute.
            widget.UpdateAlarmTime(WaitForSecondZero(widget));
            // CheckAlarm is invoked directly so the result does not depend on when clockTimer
            // happens to tick.
            Call(widget, "CheckAlarm");

            Assert.True(Field<bool>(widget, "isAlarmRinging"));
            Assert.NotNull(Field<System.Media.SoundPlayer>(widget, "alarmSound"));
            // 3 × 60 × 1000 ms: the default PlayDurationMinutes of 3 becomes the interval of the
            // timer that ends the ringing.
            Assert.Equal(3 * 60 * 1000, Field<Timer>(widget, "alarmDurationTimer").Interval);

            // While it is ringing, the alarm button stops the sound and releases the player.
            widget.Controls.OfType<Button>().Single(b => b.Text == "⏰").PerformClick();
            Assert.False(Field<bool>(widget, "isAlarmRinging"));
            Assert.Null(Field<System.Media.SoundPlayer>(widget, "alarmSound"));
            File.Delete(wav);
        }

        [Fact]
        public void J7_SettingsButtonOpensTheDialogBesideTheWidget()
        {
            var widget = StartWidget();
            widget.Location = new Point(10, 10);
            Form opened = null;
            int tabs = 0;
            Button close = null;
            // После закрытия окно освобождается, поэтому его элементы читаются, пока оно открыто.
            WhenDialogOpens(dialog =>
            {
                opened = dialog;
                tabs = Find<TabControl>(dialog, t => true).TabPages.Count;
                close = Find<Button>(dialog, b => b.Text == "ЗАКРЫТЬ");
            });

            // This click returns only after the armed timer has inspected and closed the modal
            // dialog.
            widget.Controls.OfType<Button>().Single(b => b.Text == "⚙").PerformClick();

            Assert.IsType<SettingsForm>(opened);
            Assert.Equal(4, tabs);
            // With the widget at 10, 10 and 450 wide, the dialog is expected at 470, 10: ten
            // pixels right of the widget with the top edges aligned.
            Assert.Equal(new Point(widget.Right + 10, widget.Top), opened.Location);
            Assert.NotNull(close);
        }

        [Fact]
        public void J8_AppearanceTabChangesShowOnTheWidgetAndAreSaved()
        {
            var widget = StartWidget();
            // OpenSettings shows the form non-modally, so each control change below reaches the
            // widget immediately.
            var form = OpenSettings(widget);

            Find<CheckBox>(form, c => c.Text == "Показывать секундную стрелку").Checked = false;
            // Index 2 of the size list is the 300 by 300 size asserted below.
            Find<ComboBox>(form, c => c.Items.Contains("Маленький")).SelectedIndex = 2;
            Find<ComboBox>(form, c => c.Items.Contains("Золотой")).SelectedItem = "Золотой";
            // The only NumericUpDown with Maximum 7 is taken to be the border width box.
            Find<NumericUpDown>(form, n => n.Maximum == 7).Value = 2;
            Find<CheckBox>(form, c => c.Text == "Объёмные цифры").Checked = true;
            var fonts = Find<ComboBox>(form, c => c.Items.Contains("DejaVu Sans"));
            fonts.SelectedItem = "DejaVu Sans";
            // The offset is set to 5 only so that the 'Сброс' click can be seen to put it back to
            // 0.
            Field<NumericUpDown>(form, "numTimeOffsetHours").Value = 5;
            Find<Button>(form, b => b.Text == "Сброс").PerformClick();
            // This is armed before the background button opens its modal colour dialog, which is
            // then accepted unchanged; the assertion below expects black.
            WhenDialogOpens(dialog => { });
            Find<Button>(form, b => (string)b.Tag == "Фон:").PerformClick();

            var dial = Dial(widget);
            Assert.False(dial.ShowSecondHand);
            Assert.Equal(new Size(300, 300), widget.Size);
            // The item 'Золотой' maps to RGB 255, 215, 0, and the file stores that colour as "255,
            // 215, 0".
            Assert.Equal(Color.FromArgb(255, 215, 0), dial.NumbersColor);
            Assert.Equal(2, dial.BorderWidth);
            Assert.True(dial.Is3DNumbers);
            Assert.Equal("DejaVu Sans", dial.FontName);
            Assert.Equal(0, dial.TimeOffsetHours);
            // The colours are compared by ToArgb because Color equality also compares whether a
            // colour is named.
            Assert.Equal(Color.Black.ToArgb(), dial.DialBackgroundColor.ToArgb());
            var saved = Saved()["CurrentDial"];
            // The file keeps the size index, not the pixel size.
            Assert.Equal(2, (int)saved["WidgetSize"]);
            Assert.Equal("255, 215, 0", (string)saved["NumbersColor"]);
            Assert.Equal(2, (int)saved["BorderWidth"]);
            Assert.True((bool)saved["Is3DNumbers"]);
            Assert.False((bool)saved["ShowSecondHand"]);
            Assert.Equal("DejaVu Sans", (string)saved["FontName"]);
        }

        [Fact]
        public void J9_AlarmTabReachesTheWidgetsAlarmAndPreviewPlaysTheFileOnce()
        {
            var widget = StartWidget();
            var form = OpenSettings(widget);
            // Tab 1 holds the alarm controls searched for below.
            Find<TabControl>(form, t => true).SelectedIndex = 1;
            string wav = Path.Combine(Path.GetTempPath(), "dralavel_test_preview.wav");
            WriteSilentWav(wav);

            Find<CheckBox>(form, c => c.Text == "Активирован").Checked = true;
            var picker = Find<DateTimePicker>(form, p => true);
            // The 30 seconds are dropped, so the widget's alarm reads 06:45:00.
            picker.Value = new DateTime(2026, 1, 1, 6, 45, 30);
            // The sound path lives in the read-only box; the test writes it directly.
            Find<TextBox>(form, t => t.ReadOnly).Text = wav;
            var preview = Find<Button>(form, b => b.Text == "Прослушать");
            preview.PerformClick();

            Assert.True(Alarm(widget).IsEnabled);
            Assert.Equal("06:45:00", Alarm(widget).AlarmTime.ToString("HH:mm:ss"));
            // While the preview plays, the button text switches to the stop label and
            // previewPlayer is kept on the form.
            Assert.Equal("🔊 ОСТАНОВИТЬ", preview.Text);
            Assert.NotNull(Field<System.Media.SoundPlayer>(form, "previewPlayer"));
            var saved = Saved()["AlarmSettings"];
            Assert.True((bool)saved["IsEnabled"]);
            Assert.Equal("06:45", ((DateTime)saved["AlarmTime"]).ToString("HH:mm"));

            // A second click stops the preview and restores the play label.
            preview.PerformClick();
            Assert.Equal("▶ ПРОСЛУШАТЬ", preview.Text);
            File.Delete(wav);
        }

        [Fact]
        public void J10_SystemTabSetsTaskbarStartupAndDate()
        {
            const string runKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            // CreateSubKey ensures the Run key exists, so the OpenSubKey calls below do not return
            // null on a fresh registry.
            Registry.CurrentUser.CreateSubKey(runKey).Dispose();
            var widget = StartWidget();
            var form = OpenSettings(widget);

            Find<CheckBox>(form, c => c.Text == "Отображать на панели задач").Checked = false;
            var startup = Find<CheckBox>(form, c => c.Text == "Запускать при загрузке Windows");
            // Checking the box writes a 'DralaVel' value holding the executable path to the
            // current user's Run key.
            startup.Checked = true;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(runKey))
            {
                Assert.Equal(Application.ExecutablePath, key.GetValue("DralaVel"));
            }
            Find<CheckBox>(form, c => c.Text == "Показывать дату на циферблате").Checked = false;

            Assert.False(widget.ShowInTaskbar);
            Assert.False(Field<bool>(widget, "showDate"));
            var saved = Saved();
            Assert.False((bool)saved["ShowInTaskbar"]);
            // RunAtStartup and ShowDate are stored in the dial section, while ShowInTaskbar is
            // stored at the top level of the file.
            Assert.True((bool)saved["CurrentDial"]["RunAtStartup"]);
            Assert.False((bool)saved["CurrentDial"]["ShowDate"]);

            // Unchecking the box removes the Run value again.
            startup.Checked = false;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(runKey))
            {
                Assert.Null(key.GetValue("DralaVel"));
            }
        }

        [Fact]
        public void J11_AboutTabShowsNameVersionAndTheLinkReportsAFailureToOpen()
        {
            var widget = StartWidget();
            var form = OpenSettings(widget);
            Assert.NotNull(Find<Label>(form, l => l.Text == "DralaVel"));
            Assert.NotNull(Find<Label>(form, l => l.Text == "Версия: 1.3.2"));
            var link = Find<LinkLabel>(form, l => l.Text.Contains("deskclock.example"));
            // If no message box appears, message stays null and the StartsWith check fails.
            string message = null;
            // Текст окна сообщения Mono хранит в поле msgbox_text.
            WhenDialogOpens(dialog => message = Field<string>(dialog, "msgbox_text"));

            // Здесь нет браузера, поэтому Process.Start падает и окно показывает сообщение.
            Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));

            // Only the fixed prefix is checked; the rest of the message is not.
            Assert.StartsWith("Не удалось открыть ссылку", message);
        }

        // Короткий WAV с тишиной (PCM 8 кГц, 8 бит, моно).
        internal static void WriteSilentWav(string path)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // At 8000 one-byte samples per second, 800 samples is a tenth of a second.
                int samples = 800;
                // ToCharArray writes the bare characters, without the length prefix BinaryWriter
                // adds to a string.
                writer.Write("RIFF".ToCharArray());
                // The RIFF chunk size is the 36 header bytes that follow this field plus the data
                // bytes: 836 here.
                writer.Write(36 + samples);
                // The "WAVE" form type, followed directly by the "fmt " chunk id.
                writer.Write("WAVEfmt ".ToCharArray());
                // The fmt chunk is 16 bytes long; format 1 is PCM, and one channel follows.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                // The sample rate is 8000 and the byte rate is also 8000 = 8000 × 1 channel × 1
                // byte.
                writer.Write(8000);
                writer.Write(8000);
                // Block align is 1 byte and there are 8 bits per sample.
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write("data".ToCharArray());
                writer.Write(samples);
                // 128 is the midpoint of unsigned 8-bit PCM, so every sample is silence.
                writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            }
        }
    }
}
