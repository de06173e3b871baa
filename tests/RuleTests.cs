/*
 * Pins down the rules the job tests depend on, by calling the widget's private members through
 * reflection and controlling time by hand. The alarm test stops clockTimer and calls CheckAlarm
 * itself, so it decides which second each check lands on. The clamp test moves the window beyond
 * the working area. The picker test walks the alarm time across minute wraps. ParseColor is fed
 * the kinds of strings the settings file holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DralaVel.Tests
{
    /// <summary>
    /// Правила, на которых стоят задания: когда звонит будильник, куда ConstrainToScreen пускает
    /// окно, перенос часа в поле времени будильника и разбор цвета из файла настроек.
    /// </summary>
    public class RuleTests : WidgetTestBase
    {
        [Fact]
        public void TheAlarmRingsOnlyOnTheFirstTickOfItsOwnHourAndMinute()
        {
            var widget = StartWidget();
            widget.UpdateAlarmEnabled(true);
            // Тики идут только из теста, как у таймера, который запаздывает.
            Field<Timer>(widget, "clockTimer").Stop();

            DateTime now = WaitForSecondZero(widget);
            // An alarm one hour ahead matches the minute and second but not the hour, so it must
            // not ring.
            widget.UpdateAlarmTime(now.AddHours(1));
            Call(widget, "CheckAlarm");
            Assert.False(Field<bool>(widget, "isAlarmRinging"));
            widget.UpdateAlarmTime(now.AddMinutes(1));
            Call(widget, "CheckAlarm");
            Assert.False(Field<bool>(widget, "isAlarmRinging"));

            // Now at second 1 of the minute that the checks above already visited.
            Pump(1100);
            widget.UpdateAlarmTime(now);
            Call(widget, "CheckAlarm");
            // The alarm matches the current hour and minute, but the checks above already ran in
            // this minute, and the assertion requires no ring at second 1.
            Assert.False(Field<bool>(widget, "isAlarmRinging"));

            // Тик пропустил секунду 0 минуты будильника и пришёл на секунде 1.
            widget.UpdateAlarmTime(now.AddMinutes(1));
            // This waits for second 0 of the alarm's minute; no check runs meanwhile because the
            // timer is stopped, so the check below is that minute's first.
            WaitForSecondZero(widget);
            Pump(1100);
            Call(widget, "CheckAlarm");
            Assert.True(Field<bool>(widget, "isAlarmRinging"));
        }

        [Fact]
        public void AMoveIsClampedToTheWorkingAreaAndAPlaceInsideIsKept()
        {
            var widget = StartWidget();
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;

            widget.Location = new Point(5000, 5000);
            Pump(200);
            // For example, a 1920 by 1080 working area gives 1540, 655: 70 px may hang past the
            // right edge and 25 px past the bottom.
            Assert.Equal(new Point(screen.Width - 450 + 70, screen.Height - 450 + 25), widget.Location);

            widget.Location = new Point(100, 60);
            Pump(200);
            // A position fully inside the working area is left unchanged.
            Assert.Equal(new Point(100, 60), widget.Location);
        }

        [Fact]
        public void TheAlarmTimePickerCarriesTheHourWhenTheMinuteWraps()
        {
            var widget = StartWidget();
            var form = OpenSettings(widget);
            var picker = Field<DateTimePicker>(form, "dtpAlarmTime");
            DateTime day = new DateTime(2026, 5, 10);

            picker.Value = day.AddHours(7).AddMinutes(30);
            picker.Value = day.AddHours(7).AddMinutes(59);
            // The minute goes 59 → 0 with the hour unchanged, so the alarm carries to 08:00.
            picker.Value = day.AddHours(7);
            Assert.Equal("08:00", Alarm(widget).AlarmTime.ToString("HH:mm"));

            // The minute goes 0 → 59, so the hour is taken back by one: 07:59, and the picker
            // itself is rewritten to 07:59.
            picker.Value = day.AddHours(8).AddMinutes(59);
            Assert.Equal("07:59", Alarm(widget).AlarmTime.ToString("HH:mm"));
            Assert.Equal("07:59", picker.Value.ToString("HH:mm"));

            // From 07:59 the minute stays at 59, so only the hour changes and 08:59 is taken as
            // entered.
            picker.Value = day.AddHours(8).AddMinutes(59);
            Assert.Equal("08:59", Alarm(widget).AlarmTime.ToString("HH:mm"));
        }

        [Fact]
        public void ParseColorReadsNamesAndRgbAndFallsBackToWhite()
        {
            var widget = StartWidget();
            Func<string, Color> parse = text => (Color)Call(widget, "ParseColor", text);

            Assert.Equal(Color.Red, parse("Red"));
            // Only the first three parts are used; the fourth, 40, is ignored and alpha stays 255.
            Assert.Equal(Color.FromArgb(10, 20, 30), parse("10, 20, 30, 40"));
            // 300 is out of the 0–255 range, so the result falls back to white, as it does for
            // null.
            Assert.Equal(Color.White, parse("300, 0, 0"));
            Assert.Equal(Color.White, parse(null));
        }
    }
}
