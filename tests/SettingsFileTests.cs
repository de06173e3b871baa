/*
 * Checks what LoadSettings restores. Values set through the widget's public setters survive Close
 * and a new StartWidget. JSON written directly to SettingsPath that is partial, invalid or
 * unparseable yields defaults only where a value is missing or bad. Close writes the file, and the
 * next widget reads it while StartWidget creates and shows it, before any assertion runs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DralaVel.Models;
using Xunit;

namespace DralaVel.Tests
{
    /// <summary>
    /// J12: настройки переживают перезапуск, и ветви LoadSettings для неполного, испорченного
    /// и нечитаемого файла.
    /// </summary>
    public class SettingsFileTests : WidgetTestBase
    {
        [Fact]
        public void J12_EverySavedValueComesBackAfterARestart()
        {
            var widget = StartWidget();
            var dial = Dial(widget).Clone();
            dial.NumbersColor = Color.FromArgb(10, 20, 30);
            dial.HourHandColor = Color.Red;
            dial.MinuteHandColor = Color.FromArgb(40, 50, 60);
            dial.SecondHandColor = Color.FromArgb(70, 80, 90);
            dial.DialBackgroundColor = Color.FromArgb(1, 2, 3);
            dial.DialBorderColor1 = Color.FromArgb(4, 5, 6);
            dial.DialBorderColor2 = Color.FromArgb(7, 8, 9);
            dial.FontName = "DejaVu Sans";
            dial.Is3DNumbers = true;
            dial.ShowSecondHand = false;
            dial.TimeOffsetHours = -2;
            dial.TimeOffsetMinutes = 30;
            dial.BorderWidth = 3;
            dial.RunAtStartup = true;
            var alarm = new AlarmSettings { SoundPath = "/tmp/alarm.wav", PlayDurationMinutes = 7, IsLooping = false };
            // The dial and alarm settings are applied together; the alarm time, enabled flag,
            // size, date and taskbar setters follow separately.
            widget.UpdateSettings(dial, alarm);
            // The 10 seconds are not compared later; only hours and minutes are.
            widget.UpdateAlarmTime(new DateTime(2026, 3, 4, 7, 35, 10));
            widget.UpdateAlarmEnabled(true);
            widget.SetWidgetSize(1);
            widget.SetShowDate(false);
            widget.SetShowInTaskbar(false);
            // 120, 80 lies inside the working area, so the clamp keeps it and the same point must
            // come back.
            widget.Location = new Point(120, 80);
            // Close writes the settings file that the restarted widget reads.
            widget.Close();

            var restarted = StartWidget();
            var loaded = Dial(restarted);
            // The colours are compared by ToArgb because a named colour such as Red does not equal
            // an unnamed one with the same ARGB.
            Assert.Equal(
                new[] { dial.NumbersColor, dial.HourHandColor, dial.MinuteHandColor, dial.SecondHandColor, dial.DialBackgroundColor, dial.DialBorderColor1, dial.DialBorderColor2 }.Select(c => c.ToArgb()),
                new[] { loaded.NumbersColor, loaded.HourHandColor, loaded.MinuteHandColor, loaded.SecondHandColor, loaded.DialBackgroundColor, loaded.DialBorderColor1, loaded.DialBorderColor2 }.Select(c => c.ToArgb()));
            Assert.Equal("DejaVu Sans", loaded.FontName);
            Assert.True(loaded.Is3DNumbers);
            Assert.False(loaded.ShowSecondHand);
            Assert.Equal(-2, loaded.TimeOffsetHours);
            Assert.Equal(30, loaded.TimeOffsetMinutes);
            Assert.Equal(3, loaded.BorderWidth);
            Assert.True(loaded.RunAtStartup);
            Assert.Equal(1, loaded.WidgetSize);
            // Size index 1 restores to 350 by 350.
            Assert.Equal(new Size(350, 350), restarted.Size);
            var loadedAlarm = Alarm(restarted);
            Assert.True(loadedAlarm.IsEnabled);
            Assert.Equal("07:35", loadedAlarm.AlarmTime.ToString("HH:mm"));
            Assert.Equal("/tmp/alarm.wav", loadedAlarm.SoundPath);
            Assert.Equal(7, loadedAlarm.PlayDurationMinutes);
            Assert.False(loadedAlarm.IsLooping);
            Assert.Equal(new Point(120, 80), restarted.Location);
            Assert.False(Field<bool>(restarted, "showDate"));
            Assert.False(restarted.ShowInTaskbar);
        }

        [Fact]
        public void HiddenDateAndTaskbarStayHiddenOverTwoRestarts()
        {
            var widget = StartWidget();
            widget.SetShowDate(false);
            widget.SetShowInTaskbar(false);
            widget.Close();

            // Two rounds: the first load must keep the hidden flags, and the Close after that load
            // must write them again for the second round.
            for (int start = 0; start < 2; start++)
            {
                widget = StartWidget();
                Assert.False(Field<bool>(widget, "showDate"));
                Assert.False(Dial(widget).ShowDate);
                Assert.False(widget.ShowInTaskbar);
                widget.Close();
            }
        }

        [Fact]
        public void AFileWithoutTheAlarmSectionStillLoadsTheRest()
        {
            // The JSON has no AlarmSettings key and only two dial fields.
            File.WriteAllText(SettingsPath,
                "{ \"CurrentDial\": { \"BorderWidth\": 2, \"WidgetSize\": 2 }, \"WindowLocation\": \"200, 100\" }");

            var widget = StartWidget();

            Assert.Equal(2, Dial(widget).BorderWidth);
            Assert.Equal(new Size(300, 300), widget.Size);
            Assert.Equal(new Point(200, 100), widget.Location);
            Assert.False(Alarm(widget).IsEnabled);
            // The missing alarm section leaves the defaults: the alarm off and a 3-minute
            // duration.
            Assert.Equal(3, Alarm(widget).PlayDurationMinutes);
        }

        [Fact]
        public void BadValuesFallBackAndTheLaterSettingsStillLoad()
        {
            // "1,2" has only two parts, while "0, 0, 255" is a full RGB triple.
            File.WriteAllText(SettingsPath,
                "{ \"CurrentDial\": { \"NumbersColor\": \"1,2\", \"HourHandColor\": \"0, 0, 255\", \"BorderWidth\": 0, \"FontName\": \"DejaVu Sans\" } }");

            var dial = Dial(StartWidget());

            Assert.Equal(Color.White.ToArgb(), dial.NumbersColor.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), dial.HourHandColor.ToArgb());
            // A BorderWidth of 0 is replaced by 5, the same value an unreadable file gives below.
            Assert.Equal(5, dial.BorderWidth);
            // FontName comes after the bad values and still loads, so one bad value does not stop
            // the rest.
            Assert.Equal("DejaVu Sans", dial.FontName);
        }

        [Fact]
        public void AnUnreadableFileFallsBackToTheDefaultsAndIsWrittenAnew()
        {
            File.WriteAllText(SettingsPath, "{ not json");

            var widget = StartWidget();

            Assert.Equal(new Size(450, 450), widget.Size);
            Assert.Equal(5, Dial(widget).BorderWidth);
            // The file is read back without closing the widget, so the defaults were written
            // during startup.
            Assert.Equal(0, (int)Saved()["CurrentDial"]["WidgetSize"]);
        }
    }
}
