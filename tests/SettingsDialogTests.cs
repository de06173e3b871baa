/*
 * Checks that edits to the time offset, play duration and looping controls in an open non-modal
 * settings dialog reach the widget at once and are written to the saved file.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace DralaVel.Tests
{
    /// <summary>
    /// Смещение времени, длительность и зацикливание будильника из окна настроек доходят до
    /// виджета и сохраняются.
    /// </summary>
    public class SettingsDialogTests : WidgetTestBase
    {
        [Fact]
        public void TheTimeOffsetBoxesMoveTheClockAndAreSaved()
        {
            var widget = StartWidget();
            var form = OpenSettings(widget);

            Field<NumericUpDown>(form, "numTimeOffsetHours").Value = 3;
            Field<NumericUpDown>(form, "numTimeOffsetMinutes").Value = 15;

            TimeSpan offset = widget.GetCurrentTimeWithOffset() - DateTime.Now;
            // 3 h 15 min is 195 minutes; the ±0.1 minute window covers the time between the two
            // clock reads.
            Assert.InRange(offset.TotalMinutes, 194.9, 195.1);
            var saved = Saved()["CurrentDial"];
            Assert.Equal(3, (int)saved["TimeOffsetHours"]);
            Assert.Equal(15, (int)saved["TimeOffsetMinutes"]);
        }

        [Fact]
        public void DurationAndLoopingReachTheWidgetsAlarmAndAreSaved()
        {
            var widget = StartWidget();
            var form = OpenSettings(widget);

            Field<NumericUpDown>(form, "numPlayDuration").Value = 6;
            // Looping defaults to on, so clearing the box is what the assertions can detect.
            Field<CheckBox>(form, "chkLoopSound").Checked = false;

            Assert.Equal(6, Alarm(widget).PlayDurationMinutes);
            Assert.False(Alarm(widget).IsLooping);
            var saved = Saved()["AlarmSettings"];
            Assert.Equal(6, (int)saved["PlayDurationMinutes"]);
            Assert.False((bool)saved["IsLooping"]);
        }
    }
}
