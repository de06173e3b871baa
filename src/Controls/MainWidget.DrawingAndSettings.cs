/*
 * Paints an analog clock face onto the form and handles the widget's alarm, size, settings window
 * and startup options. DrawClock is the paint entry point: it lays out the dial from the form
 * size, then calls the marker, hand and alarm-hand helpers in back-to-front order. The look comes
 * from the shared currentDial model, and the alarm hand's visibility comes from alarmSettings and
 * alarmOpacity. The public setters change that shared state, call Invalidate so the next paint
 * shows it, and call SaveSettings to persist it. StopAlarm releases whichever playback objects and
 * timer are active.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DralaVel.Forms;
using DralaVel.Models;
using Microsoft.Win32; // для реестра

namespace DralaVel.Controls
{
    public partial class MainWidget : Form
    {
        /// <summary>
        /// Typed as dynamic, so its members are bound at run time. In this file its only use is in
        /// StopAlarm, which calls controls.stop() on it and then clears it.
        /// </summary>
        dynamic currentWmp;

        /// <summary>
        /// Everything is drawn in painter's order, so later shapes cover earlier ones. That order
        /// is shadow, face, border, badges, numbers, alarm hand, hour, minute and second hands,
        /// then the centre cap over the roots of the hands.
        /// </summary>
        private void DrawClock(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Black);

            int cx = Width / 2;
            int cy = Height / 2;
            // The 80 px margin leaves room for the shadow, the border and the corner buttons. For
            // a 450 px widget the radius is 225 - 80 = 145; for 300 px it is 150 - 80 = 70.
            int radius = Math.Min(Width, Height) / 2 - 80;
            Rectangle clockRect = new Rectangle(cx - radius, cy - radius, radius * 2, radius * 2);

            // Тень
            for (int i = 0; i < 12; i++)
            {
                // Draws twelve outlines, each shifted i px right and down with alpha falling from
                // 15 to 4. The face is filled afterwards and covers the overlap, so the fading
                // edge only shows toward the bottom-right.
                using (GraphicsPath shadowPath = new GraphicsPath())
                {
                    shadowPath.AddEllipse(clockRect.X + i, clockRect.Y + i, clockRect.Width, clockRect.Height);
                    using (Pen shadowPen = new Pen(Color.FromArgb(15 - i, 0, 0, 0), 1f))
                    {
                        g.DrawPath(shadowPen, shadowPath);
                    }
                }
            }

            // Фон циферблата цвета
            using (GraphicsPath circlePath = new GraphicsPath())
            {
                circlePath.AddEllipse(clockRect);
                using (LinearGradientBrush bgBrush = new LinearGradientBrush(
                    clockRect,
                    currentDial.DialBackgroundColor,
                    ControlPaint.Dark(currentDial.DialBackgroundColor, 0.4f),
                    45f))
                {
                    g.FillPath(bgBrush, circlePath);
                }
            }

            // Рамка циферблата
            using (LinearGradientBrush borderBrush = new LinearGradientBrush(
                clockRect,
                currentDial.DialBorderColor1,
                currentDial.DialBorderColor2,
                45f))
            using (Pen borderPen = new Pen(borderBrush, currentDial.BorderWidth))
            {
                g.DrawEllipse(borderPen, clockRect);
            }

            // Бляшка для дня
            DrawDateBadge(g, cx, cy);

            // Бляшка
            DrawWebsiteBadge(g, cx, cy);

            // Часовые метки
            DrawHourMarkers(g, cx, cy, radius);

            // Стрелки
            DateTime now = GetCurrentTimeWithOffset();
            int hour = now.Hour % 12;
            // Mapping 0 to 12 does not change the angle, because 12 * 30 = 360 points the same way
            // as 0.
            if (hour == 0) hour = 12;

            // Будильник
            if (alarmSettings.IsEnabled && alarmOpacity > 0)
            {
                int alarmHour = alarmSettings.AlarmTime.Hour % 12;
                if (alarmHour == 0) alarmHour = 12;
                // Angles are in degrees with 0 pointing right, and they grow clockwise because
                // screen Y grows downward, so -90 points to 12. An alarm at 07:30 gives 7 * 30 +
                // 15 - 90 = 135 degrees, which points down-left toward half past seven.
                float alarmHourAngle = alarmHour * 30 + alarmSettings.AlarmTime.Minute * 0.5f - 90;
                // The alarm hand is drawn before the real hands so they pass over it, and it is
                // hidden once the fade reaches 0.
                DrawAlarmHand(g, cx, cy, radius * 0.55f, alarmHourAngle, alarmOpacity);
            }

            // Часовая стрелка
            float hourAngle = hour * 30 + now.Minute * 0.5f - 90;
            DrawHand(g, cx, cy, radius * 0.4f, hourAngle, currentDial.HourHandColor, 7, true);

            // Минутная стрелка
            float minuteAngle = now.Minute * 6 + now.Second * 0.1f - 90;
            DrawHand(g, cx, cy, radius * 0.60f, minuteAngle, currentDial.MinuteHandColor, 5, true);

            // Секундная стрелка
            if (currentDial.ShowSecondHand)
            {
                // Only whole seconds are used, so the second hand jumps 6 degrees at a time.
                float secondAngle = now.Second * 6 - 90;
                DrawHand(g, cx, cy, radius * 0.7f, secondAngle, currentDial.SecondHandColor, 2, false);
            }

            // Центр часов
            int centerSize;
            int innerSize;
            // Unknown size values fall back to the large-widget centre sizes.
            switch (currentDial.WidgetSize)
            {
                case 0: centerSize = 28; innerSize = 8; break;
                case 1: centerSize = 22; innerSize = 6; break;
                case 2: centerSize = 18; innerSize = 5; break;
                default: centerSize = 28; innerSize = 8; break;
            }

            // Внешний круг центра
            using (GraphicsPath centerPath = new GraphicsPath())
            {
                // Integer halving means odd sizes sit half a pixel off centre. For example,
                // innerSize 5 gives an offset of 2.
                centerPath.AddEllipse(cx - centerSize / 2, cy - centerSize / 2, centerSize, centerSize);
                using (LinearGradientBrush centerBrush = new LinearGradientBrush(
                    new Rectangle(cx - centerSize / 2, cy - centerSize / 2, centerSize, centerSize),
                    Color.FromArgb(200, 220, 255),
                    Color.FromArgb(100, 100, 180),
                    45f))
                {
                    g.FillPath(centerBrush, centerPath);
                }
            }

            // Внутренний круг центра
            using (Brush innerBrush = new SolidBrush(Color.FromArgb(180, 255, 255, 255)))
            {
                g.FillEllipse(innerBrush, cx - innerSize / 2, cy - innerSize / 2, innerSize, innerSize);
            }
        }

        /// <summary>
        /// Places the numerals 1 to 12 on a circle inside the border. Text size, boldness and inset
        /// follow WidgetSize and Is3DNumbers. For an unknown size the font is 14 pt even when 3D
        /// numbers are on.
        /// </summary>
        private void DrawHourMarkers(Graphics g, int cx, int cy, int radius)
        {
            int fontSize;
            switch (currentDial.WidgetSize)
            {
                case 0: fontSize = currentDial.Is3DNumbers ? 18 : 14; break;
                case 1: fontSize = currentDial.Is3DNumbers ? 14 : 11; break;
                case 2: fontSize = currentDial.Is3DNumbers ? 12 : 9; break;
                default: fontSize = 14; break;
            }

            Font font = new Font(
                currentDial.FontName ?? "Segoe UI",
                fontSize,
                currentDial.Is3DNumbers ? FontStyle.Bold : FontStyle.Regular);

            for (int i = 1; i <= 12; i++)
            {
                // Uses the same convention as the hands: i = 3 gives 0 radians, which points
                // right, and i = 12 gives 270 degrees, which points up.
                double angle = i * 30 * Math.PI / 180 - Math.PI / 2;
                int numInset;
                switch (currentDial.WidgetSize)
                {
                    case 0: numInset = 25; break;
                    case 1: numInset = 20; break;
                    case 2: numInset = 16; break;
                    default: numInset = 25; break;
                }
                // Smaller widgets use a smaller inset so the digits stay inside the border.
                int numX = (int)(cx + (radius - numInset) * Math.Cos(angle));
                // On the large widget the numeral centres sit 145 - 25 = 120 px from the middle.
                int numY = (int)(cy + (radius - numInset) * Math.Sin(angle));
                string numText = i.ToString();
                // Half of the measured text size is subtracted below, so each numeral is centred
                // on its point rather than hung from its top-left corner.
                SizeF textSize = g.MeasureString(numText, font);

                if (currentDial.Is3DNumbers)
                {
                    // The 3D shadow is drawn first, 2 px down and right, so the coloured numeral
                    // lands on top of it.
                    using (Brush shadowBrush = new SolidBrush(Color.FromArgb(120, 0, 0, 0)))
                    {
                        g.DrawString(numText, font, shadowBrush,
                            numX - textSize.Width / 2 + 2,
                            numY - textSize.Height / 2 + 2);
                    }
                }

                // The gradient spans a fixed 50 px square around each numeral, so every digit gets
                // the same shading.
                using (LinearGradientBrush gradBrush = new LinearGradientBrush(
                    new Rectangle(numX - 25, numY - 25, 50, 50),
                    currentDial.NumbersColor,
                    ControlPaint.Light(currentDial.NumbersColor, 0.5f),
                    45f))
                {
                    g.DrawString(numText, font, gradBrush,
                        numX - textSize.Width / 2,
                        numY - textSize.Height / 2);
                }
            }
            font.Dispose();
        }

        /// <summary>
        /// Converts the degree angle into an end point at the given length and draws a rounded
        /// line. The line shades from the given colour at the centre to a lighter tint at the tip.
        /// End points are truncated to whole pixels.
        /// </summary>
        private void DrawHand(Graphics g, int cx, int cy, float length, float angle, Color color, float width, bool withShadow)
        {
            double rad = angle * Math.PI / 180;
            int x2 = (int)(cx + length * Math.Cos(rad));
            int y2 = (int)(cy + length * Math.Sin(rad));

            if (withShadow)
            {
                // The shadow is 2 px wider and offset 2 px down-right, so it peeks out from one
                // side of the hand.
                using (Pen shadowPen = new Pen(Color.FromArgb(100, 0, 0, 0), width + 2))
                {
                    shadowPen.StartCap = LineCap.Round;
                    shadowPen.EndCap = LineCap.Round;
                    g.DrawLine(shadowPen, cx + 2, cy + 2, x2 + 2, y2 + 2);
                }
            }

            using (LinearGradientBrush gradBrush = new LinearGradientBrush(
                new Point(cx, cy), new Point(x2, y2), color, ControlPaint.Light(color, 0.5f)))
            using (Pen handPen = new Pen(gradBrush, width))
            {
                handPen.StartCap = LineCap.Round;
                handPen.EndCap = LineCap.Round;
                g.DrawLine(handPen, cx, cy, x2, y2);
            }

            // Only hands at least 4 px wide get a round tip in the full colour. That means the
            // hour hand (7) and minute hand (5) get one, but not the 2 px second hand.
            if (width >= 4)
            {
                using (Brush dotBrush = new SolidBrush(color))
                {
                    g.FillEllipse(dotBrush, x2 - width / 2, y2 - width / 2, width, width);
                }
            }
        }

        /// <summary>
        /// Draws the alarm hand as a plain 2 px green line whose alpha is opacity * 200. Opacity 1
        /// gives alpha 200 and 0.5 gives 100. Color.FromArgb throws for alpha outside 0 to 255, so
        /// opacity is expected between 0 and 1.
        /// </summary>
        private void DrawAlarmHand(Graphics g, int cx, int cy, float length, float angle, float opacity)
        {
            double rad = angle * Math.PI / 180;
            int x2 = (int)(cx + length * Math.Cos(rad));
            int y2 = (int)(cy + length * Math.Sin(rad));

            using (Pen alarmPen = new Pen(Color.FromArgb((int)(opacity * 200), 0, 255, 100), 2))
            {
                alarmPen.StartCap = LineCap.Round;
                alarmPen.EndCap = LineCap.Round;
                g.DrawLine(alarmPen, cx, cy, x2, y2);
            }
        }

        private void AlarmButton_Click(object sender, EventArgs e)
        {
            // Each click flips the setting. Turning it off also calls StopAlarm, whether or not
            // the alarm is ringing.
            alarmSettings.IsEnabled = !alarmSettings.IsEnabled;
            if (alarmSettings.IsEnabled)
            {
                alarmButton.BackColor = Color.FromArgb(0, 150, 0);
                AnimateAlarmHand(true);
            }
            else
            {
                alarmButton.BackColor = Color.FromArgb(80, 80, 110);
                AnimateAlarmHand(false);
                StopAlarm();
            }
            Invalidate();
            SaveSettings();
        }

        /// <summary>
        /// Brings the button colour and hand fade in line with the current IsEnabled value without
        /// changing it. The fade runs only when opacity is far from its target. Otherwise the value
        /// is snapped to exactly 1 or 0, so a nearly finished fade does not restart.
        /// </summary>
        public void UpdateAlarmButtonState()
        {
            if (alarmSettings.IsEnabled)
            {
                alarmButton.BackColor = Color.FromArgb(0, 150, 0);
                if (alarmOpacity < 0.9)
                {
                    AnimateAlarmHand(true);
                }
                else
                {
                    alarmOpacity = 1F;
                }
                Console.WriteLine($"Будильник включён, alarmOpacity = {alarmOpacity}");
            }
            else
            {
                alarmButton.BackColor = Color.FromArgb(80, 80, 110);
                if (alarmOpacity > 0.1)
                {
                    AnimateAlarmHand(false);
                }
                else
                {
                    alarmOpacity = 0F;
                }
                Console.WriteLine($"Будильник выключен, alarmOpacity = {alarmOpacity}");
            }
            Invalidate();
            SaveSettings();
        }

        /// <summary>
        /// Same as the button toggle but takes an explicit value. StopAlarm is called only while
        /// the alarm is actually ringing.
        /// </summary>
        public void UpdateAlarmEnabled(bool enabled)
        {
            alarmSettings.IsEnabled = enabled;
            if (alarmSettings.IsEnabled)
            {
                alarmButton.BackColor = Color.FromArgb(0, 150, 0);
                AnimateAlarmHand(true);
            }
            else
            {
                alarmButton.BackColor = Color.FromArgb(80, 80, 110);
                AnimateAlarmHand(false);
                if (isAlarmRinging)
                {
                    StopAlarm();
                }
            }
            Invalidate();
            SaveSettings();
        }

        public void UpdateAlarmTime(DateTime newTime)
        {
            // Seconds and milliseconds are dropped and the date part is kept. For example,
            // 07:45:33.5 is stored as 07:45:00.
            alarmSettings.AlarmTime = new DateTime(newTime.Year, newTime.Month, newTime.Day, newTime.Hour, newTime.Minute, 0);
            Invalidate();
            SaveSettings();
        }

        /// <summary>
        /// Clears the ringing flag first, then stops, disposes and nulls each playback object and
        /// the duration timer. Objects that are already null are skipped, so calling it again does
        /// nothing.
        /// </summary>
        public void StopAlarm()
        {
            isAlarmRinging = false;

            if (alarmSound != null)
            {
                alarmSound.Stop();
                alarmSound.Dispose();
                alarmSound = null;
            }

            if (currentWaveOut != null)
            {
                currentWaveOut.Stop();
                currentWaveOut.Dispose();
                currentWaveOut = null;
            }

            if (currentWmp != null)
            {
                try
                {
                    // If stop() throws, the exception is discarded and currentWmp keeps its
                    // reference, because the null assignment comes after the call.
                    currentWmp.controls.stop();
                    currentWmp = null;
                }
                catch (Exception)
                {

                }
            }

            if (alarmDurationTimer != null)
            {
                alarmDurationTimer.Stop();
                alarmDurationTimer.Dispose();
                alarmDurationTimer = null;
            }
        }

        public void SetWidgetSize(int sizeType)
        {
            // In WinForms a size of (0, 0) means no limit. Clearing both limits keeps the new Size
            // from being clamped by earlier bounds.
            this.MinimumSize = new Size(0, 0);
            this.MaximumSize = new Size(0, 0);

            // Unknown values get the 450 px layout, but the raw value is still stored in
            // WidgetSize below. The drawing switches also fall back to their large-widget values.
            switch (sizeType)
            {
                case 0:
                    this.Size = new Size(450, 450);
                    break;
                case 1:
                    this.Size = new Size(350, 350);
                    break;
                case 2:
                    this.Size = new Size(300, 300);
                    break;
                default:
                    this.Size = new Size(450, 450);
                    break;
            }

            // The button positions below are measured from ClientSize edges, so ClientSize is set
            // before they are placed.
            this.ClientSize = this.Size;
            UpdateButtonsForSize(sizeType);
            currentDial.WidgetSize = sizeType;
            Invalidate();
            // Invalidate alone only queues a repaint. Update and Refresh make the new size paint
            // at once.
            Update();
            Refresh();
            SaveSettings();
        }

        /// <summary>
        /// Anchors the close button to the top-right and the alarm and settings buttons to the
        /// bottom-left of the client area. For example, at size 0 and 450 px wide, the close button
        /// sits at x = 450 - 125 = 325, y = 75. A size value other than 0, 1 or 2 leaves the
        /// buttons unchanged.
        /// </summary>
        private void UpdateButtonsForSize(int sizeType)
        {
            if (closeButton != null)
            {
                switch (sizeType)
                {
                    case 0: // большой
                        closeButton.Size = new Size(40, 40);
                        closeButton.Font = new Font("Segoe UI", 14, FontStyle.Bold);
                        closeButton.Location = new Point(ClientSize.Width - 125, 75);
                        break;
                    case 1: // средний
                        closeButton.Size = new Size(32, 32);
                        closeButton.Font = new Font("Segoe UI", 12, FontStyle.Bold);
                        closeButton.Location = new Point(ClientSize.Width - 108, 73);
                        break;
                    case 2: // малый
                        closeButton.Size = new Size(28, 28);
                        closeButton.Font = new Font("Segoe UI", 10, FontStyle.Bold);
                        closeButton.Location = new Point(ClientSize.Width - 100, 70);
                        break;
                }
            }

            if (alarmButton != null)
            {
                switch (sizeType)
                {
                    case 0:
                        alarmButton.Size = new Size(60, 60);
                        alarmButton.Font = new Font("Segoe UI", 24);
                        alarmButton.Location = new Point(49, ClientSize.Height - 135);
                        break;
                    case 1:
                        alarmButton.Size = new Size(48, 48);
                        alarmButton.Font = new Font("Segoe UI", 20);
                        alarmButton.Location = new Point(51, ClientSize.Height - 115);
                        break;
                    case 2:
                        alarmButton.Size = new Size(40, 40);
                        alarmButton.Font = new Font("Segoe UI", 16);
                        alarmButton.Location = new Point(51, ClientSize.Height - 105);
                        break;
                }
            }

            if (settingsButton != null)
            {
                switch (sizeType)
                {
                    case 0:
                        settingsButton.Size = new Size(60, 60);
                        settingsButton.Font = new Font("Segoe UI", 22);
                        settingsButton.Location = new Point(106, ClientSize.Height - 87);
                        break;
                    case 1:
                        settingsButton.Size = new Size(48, 48);
                        settingsButton.Font = new Font("Segoe UI", 18);
                        settingsButton.Location = new Point(96, ClientSize.Height - 81);
                        break;
                    case 2:
                        settingsButton.Size = new Size(40, 40);
                        settingsButton.Font = new Font("Segoe UI", 14);
                        settingsButton.Location = new Point(92, ClientSize.Height - 76);
                        break;
                }
            }

            closeButton.Refresh();
            alarmButton.Refresh();
            settingsButton.Refresh();
        }

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            // The form gets the live currentDial and alarmSettings objects. It reports back
            // through the public setters, such as UpdateSettings.
            SettingsForm settingsForm = new SettingsForm(this, currentDial, alarmSettings);

            // The preferred spot is 10 pixels to the right of the widget. If that overflows, the
            // window goes to the left. If that overflows too, it goes above, and if above is off
            // screen it goes below. The working area of the widget's own screen is checked.
            Point preferredLocation = new Point(this.Location.X + this.Width + 10, this.Location.Y);

            // проверка, не выходит ли за экран, вправо
            var workingArea = Screen.FromControl(this).WorkingArea;

            // Worked case: a widget at X 1500 that is 450 wide, with a 400 wide form and a screen
            // right edge of 1920. The preferred right edge is 1500 + 460 + 400 = 2360, which is
            // past 1920. The form therefore moves to 1500 - 400 - 10 = 1090.
            if (preferredLocation.X + settingsForm.Width > workingArea.Right)
            {
                preferredLocation = new Point(this.Location.X - settingsForm.Width - 10, this.Location.Y);
            }

            if (preferredLocation.X < workingArea.Left)
            {
                preferredLocation = new Point(this.Location.X, this.Location.Y - settingsForm.Height - 10);
            }

            if (preferredLocation.Y < workingArea.Top)
            {
                preferredLocation = new Point(this.Location.X, this.Location.Y + this.Height + 10);
            }
            settingsForm.StartPosition = FormStartPosition.Manual;
            settingsForm.Location = preferredLocation;
            // ShowDialog blocks until the settings form closes, so it is disposed right after.
            settingsForm.ShowDialog(this);
            settingsForm.Dispose();
        }

        /// <summary>
        /// The new models replace the current ones by reference before SetWidgetSize runs, because
        /// SetWidgetSize writes WidgetSize into currentDial. UpdateAlarmButtonState then brings the
        /// button and alarm hand in line with the new alarm state.
        /// </summary>
        public void UpdateSettings(DialModel newSettings, AlarmSettings newAlarmSettings)
        {
            currentDial = newSettings;
            alarmSettings = newAlarmSettings;
            SetWidgetSize(currentDial.WidgetSize);
            Invalidate();
            UpdateAlarmButtonState();
            SaveSettings();
        }

        public void SetShowDate(bool show)
        {
            // The showDate field and currentDial.ShowDate are kept equal, so the change is both
            // drawn and saved.
            showDate = show;
            currentDial.ShowDate = show;
            Invalidate();
            SaveSettings();
        }

        public void SetShowInTaskbar(bool show)
        {
            this.ShowInTaskbar = show;
            SaveSettings();
        }

        public void SetRunAtStartup(bool run)
        {
            try
            {
                // The per-user Run key starts the executable at logon under the value name
                // DralaVel. Any registry failure is ignored, so the setting may silently not apply.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (run)
                {
                    rk.SetValue("DralaVel", Application.ExecutablePath);
                }
                else
                {
                    // DeleteValue throws when the value is absent. The existence check lets
                    // disabling run even when startup was never enabled.
                    if (rk.GetValue("DralaVel") != null)
                    {
                        rk.DeleteValue("DralaVel");
                    }
                }
                rk.Close();
            }
            catch (Exception)
            {

            }
        }
    }
}
