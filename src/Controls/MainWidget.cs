/*
 * Runs a borderless desktop clock window that repaints its face every second and raises an alarm
 * at a set hour and minute. A one-second timer drives both the repaint and the alarm check. Both
 * the date badge and the alarm check read local time shifted by the dial's hour and minute offsets
 * through GetCurrentTimeWithOffset. The window is dragged with the Win32 caption message, clamped
 * to its screen's working area on every move, and saved on every location change and on closing.
 * Three round owner-drawn buttons (close, alarm, settings) and a right-click menu with a topmost
 * toggle sit on the form, and the dial's WidgetSize picks the measurements in each size switch.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Media;
using System.IO;
using System.Runtime.InteropServices;
using DralaVel.Models;

namespace DralaVel.Controls
{
    public partial class MainWidget : Form
    {
        /// <summary>
        /// Win32 values for the non-client left-button-down message and the title-bar hit-test
        /// code. Sent together, they make Windows treat a press anywhere on the borderless form as
        /// a press on a caption, and Windows then runs its own move loop.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HT_CAPTION = 0x2;

        /// <summary>
        /// Ends the mouse capture the form takes on a button press, so the system move loop started
        /// by SendMessage can take the mouse.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern bool SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Topmost flag, applied by SetTopMost in the constructor and toggled from the context
        /// menu, which also saves it.
        /// </summary>
        private bool isTopMost = true;
        /// <summary>
        /// Anything painted pure black becomes see-through, because the constructor makes black the
        /// transparency key. Badge and button colours are kept off pure black for that reason.
        /// </summary>
        private string websiteText = "clock-widget.example";
        /// <summary>
        /// One-second WinForms timer created in InitializeClock; each tick runs on the UI thread,
        /// repaints and checks the alarm.
        /// </summary>
        private Timer clockTimer;
        /// <summary>
        /// Active dial; every size switch reads its WidgetSize and the time offset reads its hour
        /// and minute fields. LoadDefaultDial sets it when LoadSettings returns false.
        /// </summary>
        private DialModel currentDial;
        /// <summary>
        /// Supplies the enable flag, alarm time, sound path, loop flag and play duration read by
        /// the alarm code; created in InitializeClock.
        /// </summary>
        private AlarmSettings alarmSettings;
        private Button alarmButton;
        private Button settingsButton;
        private Button closeButton;
        private SoundPlayer alarmSound;
        /// <summary>
        /// Set by TriggerAlarm; while true, CheckAlarm returns right after updating lastAlarmCheck.
        /// </summary>
        private bool isAlarmRinging;
        /// <summary>
        /// Offset time of the previous clock tick; it starts as default(DateTime), whose minute is
        /// 0.
        /// </summary>
        private DateTime lastAlarmCheck;
        private Timer alarmAnimationTimer;
        /// <summary>
        /// Alarm hand fade level from 0 to 1, moved by 0.05 on each 20 ms animation tick.
        /// </summary>
        private float alarmOpacity = 0f;
        /// <summary>
        /// Fade direction read by the animation timer: true fades in, false fades out.
        /// </summary>
        private bool alarmHandShow;
        /// <summary>
        /// Created anew by each TriggerAlarm; its tick calls StopAlarm after the configured
        /// minutes.
        /// </summary>
        private Timer alarmDurationTimer;
        private NAudio.Wave.WaveOutEvent currentWaveOut;
        /// <summary>
        /// DrawDateBadge checks this field, not the dial's ShowDate, to decide whether the date is
        /// drawn.
        /// </summary>
        private bool showDate = true;
        /// <summary>
        /// Rebuilt from the offset time each time the date badge is painted.
        /// </summary>
        private string dateText = "";

        public MainWidget()
        {
            // InitializeClock runs first, so clockTimer and alarmSettings exist before anything
            // later in the constructor uses them.
            InitializeClock();

            // When LoadSettings returns false, the built-in dial and a 450 × 450 window at size 0
            // are used instead.
            if (!LoadSettings())
            {
                LoadDefaultDial();
                this.Size = new Size(450, 450);
                currentDial.WidgetSize = 0;
            }

            CreateButtons();
            this.Controls.Add(closeButton);
            this.Controls.Add(alarmButton);
            this.Controls.Add(settingsButton);

            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.Black;
            this.TransparencyKey = Color.Black;
            // Double buffering keeps the full repaint on every second from flickering.
            this.DoubleBuffered = true;
            // Manual start position leaves placement to the Location property instead of letting
            // Windows choose it.
            this.StartPosition = FormStartPosition.Manual;
            this.FormClosing += MainWidget_FormClosing;

            SetTopMost(isTopMost);

            // The icon comes from alt-r_clock.ico beside the executable if that file exists,
            // otherwise from the icon associated with the executable itself.
            string iconPath = Path.Combine(Application.StartupPath, "alt-r_clock.ico");
            if (File.Exists(iconPath))
            {
                this.Icon = new Icon(iconPath);
            }
            else
            {
                this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            }

            // A left press anywhere on the form drags it; a right press opens the menu.
            this.MouseDown += Form_MouseDown;
            this.Load += MainWidget_Load;
            // Every move is clamped to the screen, and every location change saves settings, so a
            // drag saves once for each position step.
            this.Move += MainWidget_Move;
            this.LocationChanged += MainWidget_LocationChanged;
            this.Shown += MainWidget_Shown;

            // Button layout runs here and again on Load and Shown.
            UpdateButtonsForSize(currentDial.WidgetSize);
            UpdateAlarmButtonState();
            this.Invalidate();
            // The clock starts last, after the dial and buttons exist, because each tick repaints
            // and reads the dial.
            StartClockTimer();
        }

        /// <summary>
        /// Turning topmost on takes effect at once and raises the window. Turning it off clears
        /// TopMost immediately; then a one-shot 50 ms timer sends the window behind others and
        /// clears TopMost again. That timer stops itself after its first tick, and each call that
        /// turns topmost off creates a new one.
        /// </summary>
        private void SetTopMost(bool topMost)
        {
            if (topMost)
            {
                this.TopMost = true;
                this.BringToFront();
            }
            else
            {
                this.TopMost = false;
                Timer delayTimer = new Timer();
                delayTimer.Interval = 50;
                delayTimer.Tick += (s, e) =>
                {
                    this.SendToBack();
                    this.TopMost = false;
                    delayTimer.Stop();
                };
                delayTimer.Start();
            }
        }

        /// <summary>
        /// Runs on every position change, including drags and corrections made by
        /// ConstrainToScreen; it saves settings and writes the new position to the console.
        /// </summary>
        private void MainWidget_LocationChanged(object sender, EventArgs e)
        {
            SaveSettings();
            Console.WriteLine($"Позиция окна изменена: ({this.Location.X}, {this.Location.Y})");
        }

        /// <summary>
        /// Saving on close keeps the last position and options, including exits through the close
        /// button.
        /// </summary>
        private void MainWidget_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveSettings();
        }

        private void MainWidget_Shown(object sender, EventArgs e)
        {
            // Shown fires after the form is first displayed; layout is redone and the face
            // repainted at that point.
            UpdateButtonsForSize(currentDial.WidgetSize);
            this.Invalidate();
        }

        private void MainWidget_Load(object sender, EventArgs e)
        {
            UpdateButtonsForSize(currentDial.WidgetSize);
        }

        /// <summary>
        /// ConstrainToScreen may set Location, which raises Move again. The second pass finds the
        /// position in range and changes nothing, so the re-entry stops after one level.
        /// </summary>
        private void MainWidget_Move(object sender, EventArgs e)
        {
            ConstrainToScreen();
        }

        /// <summary>
        /// fontSize is in points, shiftX moves the badge sideways and offsetY is how far below the
        /// centre it sits. Example, default case with centerX 225: badgeX = 225 - 60 + 10 = 175,
        /// and badgeY = centerY + 60.
        /// </summary>
        private void DrawWebsiteBadge(Graphics g, int centerX, int centerY)
        {
            // Per-size badge measurements. Sizes 0–2 keep the badge centred horizontally with
            // shiftX 0 and move it closer to the centre as the dial shrinks, from 50 px down to 15
            // px below it.
            int width, height, fontSize, shiftX, offsetY;
            switch (currentDial.WidgetSize)
            {
                case 0: width = 80; height = 24; fontSize = 9; shiftX = 0; offsetY = 50; break;
                case 1: width = 63; height = 20; fontSize = 8; shiftX = 0; offsetY = 25; break;
                case 2: width = 50; height = 18; fontSize = 7; shiftX = 0; offsetY = 15; break;
                default: width = 120; height = 24; fontSize = 9; shiftX = 10; offsetY = 60; break;
            }
            int badgeX = centerX - width / 2 + shiftX;
            int badgeY = centerY + offsetY;
            Rectangle textRect = new Rectangle(badgeX, badgeY, width, height);
            // Save and Restore bracket the badge drawing and return the Graphics to the caller's
            // state afterwards.
            GraphicsState originalState = g.Save();
            using (GraphicsPath path = new GraphicsPath())
            {
                // Builds a rounded rectangle from four quarter arcs in 16 px boxes, going
                // clockwise from the top-left corner. Every case's width and height are at least
                // 16, so the arcs fit inside the rectangle.
                int cornerRadius = 8;
                path.AddArc(textRect.X, textRect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                path.AddArc(textRect.Right - cornerRadius * 2, textRect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                path.AddArc(textRect.Right - cornerRadius * 2, textRect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
                path.AddArc(textRect.X, textRect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
                path.CloseFigure();
                using (SolidBrush bgBrush = new SolidBrush(Color.FromArgb(30, 30, 50)))
                {
                    g.FillPath(bgBrush, path);
                }
                using (Pen borderPen = new Pen(Color.FromArgb(80, 100, 150), 1))
                {
                    g.DrawPath(borderPen, path);
                }
            }
            using (Font websiteFont = new Font("Segoe UI", fontSize, FontStyle.Bold))
            {
                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(150, 200, 255)))
                {
                    StringFormat textFormat = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
                    g.DrawString(websiteText, websiteFont, textBrush, textRect, textFormat);
                    textFormat.Dispose();
                }
            }
            g.Restore(originalState);
        }

        private void DrawDateBadge(Graphics g, int centerX, int centerY)
        {
            // Returns before any drawing when showDate is false, so dateText keeps its last value.
            if (!showDate) return;

            // The date comes from the offset time, so an offset that crosses midnight shows the
            // neighbouring day. For example, local 23:00 with a +2 h offset shows the next day's
            // date.
            DateTime now = GetCurrentTimeWithOffset();
            // Formatted with Russian culture names as abbreviated weekday, two-digit day and
            // abbreviated month; a new CultureInfo is built on each paint.
            dateText = now.ToString("ddd dd MMM", new System.Globalization.CultureInfo("ru-RU"));

            int width, height, fontSize, offsetX, offsetY;

            // The three numbered sizes centre the badge above the dial. The default case shifts it
            // 130 px left and 60 px down.
            switch (currentDial.WidgetSize)
            {
                case 0:
                    width = 120;
                    height = 24;
                    fontSize = 10;
                    offsetX = 0;   // по центру горизонтально
                    offsetY = -60; 
                    break;
                case 1:
                    width = 95;
                    height = 20;
                    fontSize = 9;
                    offsetX = 0;   // по центру горизонтально
                    offsetY = -45; 
                    break;
                case 2:
                    width = 80;
                    height = 18;
                    fontSize = 8;
                    offsetX = 0;   // по центру горизонтально
                    offsetY = -30; 
                    break;
                default:
                    width = 100;
                    height = 24;
                    fontSize = 10;
                    offsetX = -130; 
                    offsetY = 60;  
                    break;
            }

            // Example, size 0 with centre (225, 225): badgeX = 225 − 60 + 0 = 165 and badgeY = 225
            // − 60 = 165, so the badge sits above the centre. In the default case the badge lands
            // at 225 − 50 − 130 = 45 and 225 + 60 = 285.
            int badgeX = centerX - width / 2 + offsetX;
            int badgeY = centerY + offsetY;
            Rectangle textRect = new Rectangle(badgeX, badgeY, width, height);

            GraphicsState originalState = g.Save();
            using (GraphicsPath path = new GraphicsPath())
            {
                int cornerRadius = 8;
                // Uses the same rounded outline, fill and border colours as the website badge.
                path.AddArc(textRect.X, textRect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                path.AddArc(textRect.Right - cornerRadius * 2, textRect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                path.AddArc(textRect.Right - cornerRadius * 2, textRect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
                path.AddArc(textRect.X, textRect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
                path.CloseFigure();
                using (SolidBrush bgBrush = new SolidBrush(Color.FromArgb(30, 30, 50)))
                {
                    g.FillPath(bgBrush, path);
                }
                using (Pen borderPen = new Pen(Color.FromArgb(80, 100, 150), 1))
                {
                    g.DrawPath(borderPen, path);
                }
            }
            using (Font dateFont = new Font("Segoe UI", fontSize, FontStyle.Bold))
            {
                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(150, 200, 255)))
                {
                    StringFormat textFormat = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
                    g.DrawString(dateText, dateFont, textBrush, textRect, textFormat);
                    textFormat.Dispose();
                }
            }
            g.Restore(originalState);
        }

        /// <summary>
        /// The working area of the screen that holds most of the window bounds it, so the widget can
        /// sit on any monitor and beside a taskbar on any edge. The window may hang past the edges
        /// by the offsets, which lets transparent margins go off-screen. Example, 1920-wide area
        /// from 0 and 450-wide window: X is clamped to -45…1540.
        /// </summary>
        private void ConstrainToScreen()
        {
            // Example with a 1920 × 1040 working area at 0,0 and a 450 × 450 window at size 0: Y
            // is clamped to −30…615, since 1040 − 450 + 25 = 615.
            Rectangle screen = Screen.FromControl(this).WorkingArea;
            int newX = this.Location.X;
            int newY = this.Location.Y;

            int leftOffset, topOffset, rightOffset, bottomOffset;
            // Only the bottom allowance differs between sizes: 25, 30 and 35 px for sizes 0–2, and
            // 25 px for any other size.
            switch (currentDial.WidgetSize)
            {
                case 0: leftOffset = 45; topOffset = 30; rightOffset = 70; bottomOffset = 25; break;
                case 1: leftOffset = 45; topOffset = 30; rightOffset = 70; bottomOffset = 30; break;
                case 2: leftOffset = 45; topOffset = 30; rightOffset = 70; bottomOffset = 35; break;
                default: leftOffset = 45; topOffset = 30; rightOffset = 70; bottomOffset = 25; break;
            }

            int minX = screen.Left - leftOffset;
            int minY = screen.Top - topOffset;
            int maxX = screen.Right - this.Width + rightOffset;
            int maxY = screen.Bottom - this.Height + bottomOffset;

            // Max is applied last, so if the window is wider than the area plus both allowances,
            // the left limit wins; the same holds for the top limit.
            newX = Math.Max(minX, Math.Min(maxX, newX));
            newY = Math.Max(minY, Math.Min(maxY, newY));

            // A window that still lies more than 100 px outside the area on an axis is centred on
            // that axis.
            if (newX + this.Width < screen.Left - 100 || newX > screen.Right + 100)
                newX = screen.Left + (screen.Width - this.Width) / 2;
            if (newY + this.Height < screen.Top - 100 || newY > screen.Bottom + 100)
                newY = screen.Top + (screen.Height - this.Height) / 2;

            // Location is assigned only when it actually changes, which keeps the Move handler
            // from looping.
            if (newX != this.Location.X || newY != this.Location.Y)
            {
                this.Location = new Point(newX, newY);
                Console.WriteLine($"Позиция скорректирована: ({newX}, {newY})");
            }
        }

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu();
            }
        }

        /// <summary>
        /// Builds a fresh one-item menu on every right click. Checking or unchecking the item
        /// stores the flag, applies it through SetTopMost and saves settings at once.
        /// </summary>
        private void ShowContextMenu()
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            // Each menu is released once it has closed and its click has run.
            contextMenu.Closed += (s, e) => this.BeginInvoke((Action)contextMenu.Dispose);
            contextMenu.BackColor = Color.FromArgb(45, 45, 65);
            contextMenu.ForeColor = Color.White;
            ToolStripMenuItem topmostItem = new ToolStripMenuItem("Поверх всех окон");
            topmostItem.Checked = isTopMost;
            topmostItem.CheckOnClick = true;
            topmostItem.CheckedChanged += (s, e) =>
            {
                isTopMost = topmostItem.Checked;
                SetTopMost(isTopMost);
                SaveSettings();
            };
            contextMenu.Items.Add(topmostItem);

            // The centred X is kept only for sizes other than 0–2. Sizes 0–2 set X to the window's
            // left edge plus its height minus 240, 190 or 160. Every size puts the menu top 70 px
            // above the window's bottom. For example, a 450 × 450 window at (100, 100) at size 0
            // gives (310, 480).
            int showX = this.Location.X + (this.Width - contextMenu.Width) / 2;
            int showY ;
            switch (currentDial.WidgetSize)
            {
                case 0:
                    showY = this.Location.Y + this.Height - 70;
                    showX = this.Location.X + this.Height - 240;
                    break;
                case 1:
                    showY = this.Location.Y + this.Height - 70;
                    showX = this.Location.X + this.Height - 190;
                    break;
                case 2:
                    showY = this.Location.Y + this.Height - 70;
                    showX = this.Location.X + this.Height - 160;
                    break;
                default:
                    showY = this.Location.Y + this.Height - 70;
                    break;
            }
         
            // The menu is kept within the working area horizontally. If it would run past the
            // bottom, it is moved so its lower edge meets the window's top.
            Rectangle screen = Screen.FromControl(this).WorkingArea;
            if (showX + contextMenu.Width > screen.Right)
                showX = screen.Right - contextMenu.Width;
            if (showX < screen.Left)
                showX = screen.Left;
            if (showY + contextMenu.Height > screen.Bottom)
                showY = this.Location.Y - contextMenu.Height;

            contextMenu.Show(new Point(showX, showY));
        }

        private void CreateButtons()
        {
            closeButton = CreateRoundButton("✕", 14,
                Color.FromArgb(180, 60, 60), Color.FromArgb(140, 40, 40));
            // Ends the whole application, not only this form.
            closeButton.Click += (s, e) => Application.Exit();

            alarmButton = CreateRoundButton("⏰", 24,
                Color.FromArgb(80, 80, 110), Color.FromArgb(60, 60, 90));
            alarmButton.Click += AlarmButton_Click;

            settingsButton = CreateRoundButton("⚙", 22,
                Color.FromArgb(100, 100, 180), Color.FromArgb(70, 70, 140));
            settingsButton.Click += SettingsButton_Click;
        }

        /// <summary>
        /// Builds a flat, borderless button whose Paint handler draws over the whole client area.
        /// It paints a soft shadow disc, then a body disc with a vertical gradient from BackColor
        /// to a 30% darker shade, an upper gloss disc and a thin white rim, and finally the glyph.
        /// mainColor becomes BackColor and so drives the body gradient.
        /// </summary>
        private Button CreateRoundButton(string text, int fontSize, Color mainColor, Color shadowColor)
        {
            Button btn = new Button
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", fontSize),
                ForeColor = Color.White,
                Cursor = Cursors.Hand,
                BackColor = mainColor,
                FlatAppearance = { BorderSize = 0 }
            };

            btn.Paint += (sender, e) =>
            {
                Button b = sender as Button;
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.Transparent);

                // Width serves for both axes, so the button is drawn as a circle of its width
                // whatever its height.
                int size = b.Width;

                using (GraphicsPath shadowPath = new GraphicsPath())
                {
                    // The shadow fades from 60-alpha black at the centre to fully transparent at
                    // the edge.
                    shadowPath.AddEllipse(2, 2, size - 4, size - 4);
                    using (PathGradientBrush shadowBrush = new PathGradientBrush(shadowPath))
                    {
                        shadowBrush.CenterColor = Color.FromArgb(60, 0, 0, 0);
                        shadowBrush.SurroundColors = new[] { Color.FromArgb(0, 0, 0, 0) };
                        g.FillPath(shadowBrush, shadowPath);
                    }
                }

                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddEllipse(0, 0, size - 2, size - 2);
                    using (LinearGradientBrush brush = new LinearGradientBrush(
                        new Rectangle(0, 0, size, size),
                        b.BackColor,
                        ControlPaint.Dark(b.BackColor, 0.3f),
                        LinearGradientMode.Vertical))
                    {
                        g.FillPath(brush, path);
                    }

                    // The gloss disc sits 5 px in from the corner and is 14 px smaller than the
                    // button, so it is skipped for buttons 14 px wide or less.
                    int innerSize = size - 14;
                    if (innerSize > 0)
                    {
                        using (GraphicsPath innerPath = new GraphicsPath())
                        {
                            innerPath.AddEllipse(5, 5, innerSize, innerSize);
                            using (LinearGradientBrush glossBrush = new LinearGradientBrush(
                                new Rectangle(0, 0, size, size),
                                Color.FromArgb(100, 255, 255, 255),
                                Color.FromArgb(0, 255, 255, 255),
                                LinearGradientMode.Vertical))
                            {
                                g.FillPath(glossBrush, innerPath);
                            }
                        }
                    }

                    using (Pen rimPen = new Pen(Color.FromArgb(80, 255, 255, 255), 1))
                    {
                        g.DrawPath(rimPen, path);
                    }
                }

                StringFormat sf = new StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };

                using (Brush textBrush = new SolidBrush(Color.White))
                {
                    // Glyph size follows the width by integer division, with a floor of 10 pt: a
                    // 48 px button gives 16 pt, and a 24 px button gives 8, raised to 10 pt.
                    float textFontSize = Math.Max(10, size / 3);
                    using (Font font = new Font("Segoe UI", textFontSize))
                    {
                        g.DrawString(b.Text, font, textBrush, new Rectangle(0, 0, size, size), sf);
                    }
                }
                sf.Dispose();
            };

            return btn;
        }

        private void InitializeClock()
        {
            clockTimer = new Timer();
            // Ticks arrive once a second, so the first tick of the alarm minute comes within
            // about a second of its start.
            clockTimer.Interval = 1000;
            clockTimer.Tick += OnTimerTick;

            alarmSettings = new AlarmSettings();
        }

        private void StartClockTimer()
        {
            clockTimer.Start();
        }

        /// <summary>
        /// Adds the dial's hour and minute offsets to local time. For example, 10:00 with offsets 2
        /// and 30 gives 12:30. The date badge and the alarm check both use this value.
        /// </summary>
        public DateTime GetCurrentTimeWithOffset()
        {
            return DateTime.Now.AddHours(currentDial.TimeOffsetHours).AddMinutes(currentDial.TimeOffsetMinutes);
        }

        /// <summary>
        /// Invalidate only queues a repaint, so the alarm check runs before the face is redrawn.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            this.Invalidate();
            CheckAlarm();
        }

        /// <summary>
        /// The alarm fires on the first tick of the alarm minute: the one on second 0, or the one
        /// after a delayed tick skipped that second. The previous tick's time is kept even while the
        /// alarm is off, so turning it on later in that minute does not fire it. isAlarmRinging
        /// stops a second start while one is playing.
        /// </summary>
        private void CheckAlarm()
        {
            // Example with the alarm at 07:30: ticks at 07:29:59.6 and 07:30:01.1 fire on the
            // second tick, because its minute differs from the previous one; a later tick at
            // 07:30:02.1 does not fire. The first tick compares with default(DateTime), minute 0,
            // so starting the program inside the alarm minute fires at once unless the alarm
            // minute is 0.
            DateTime previousCheck = lastAlarmCheck;
            lastAlarmCheck = GetCurrentTimeWithOffset();
            if (!alarmSettings.IsEnabled || isAlarmRinging) return;

            var currentTime = lastAlarmCheck;

            if (currentTime.Hour == alarmSettings.AlarmTime.Hour &&
                currentTime.Minute == alarmSettings.AlarmTime.Minute &&
                (currentTime.Second == 0 || previousCheck.Minute != currentTime.Minute))
            {
                // Invoke runs TriggerAlarm synchronously on the form's thread and returns after it
                // finishes.
                this.Invoke((Action)(() => TriggerAlarm()));
            }
        }

        /// <summary>
        /// Marks the alarm as ringing, starts the sound and the hand fade-in, then schedules
        /// StopAlarm after PlayDurationMinutes. For example, 5 minutes gives 5 × 60 × 1000 = 300
        /// 000 ms.
        /// </summary>
        private void TriggerAlarm()
        {
            isAlarmRinging = true;
            PlayAlarmSound();
            AnimateAlarmHand(true);
            alarmDurationTimer = new Timer();
            alarmDurationTimer.Interval = alarmSettings.PlayDurationMinutes * 60 * 1000;
            alarmDurationTimer.Tick += (s, e) =>
            {
                StopAlarm();
            };
            alarmDurationTimer.Start();
        }

        /// <summary>
        /// Uses the configured file if it exists, else default_alarm.wav beside the executable,
        /// else a system beep. The lower-cased extension picks the player: .mp3 goes to Windows
        /// Media Player, .wav to SoundPlayer, and anything else beeps. Any exception thrown in here
        /// also ends in a beep.
        /// </summary>
        private void PlayAlarmSound()
        {
            try
            {
                string soundPath = alarmSettings.SoundPath;

                if (string.IsNullOrEmpty(soundPath) || !File.Exists(soundPath))
                {
                    string defaultPath = Path.Combine(Application.StartupPath, "default_alarm.wav");
                    if (File.Exists(defaultPath))
                    {
                        soundPath = defaultPath;
                    }
                    else
                    {
                        soundPath = null;
                    }
                }

                if (!string.IsNullOrEmpty(soundPath) && File.Exists(soundPath))
                {
                    string ext = Path.GetExtension(soundPath).ToLower();

                    // PlayMp3File catches its own errors and beeps, so this method returns after
                    // calling it. If it did throw, the file falls through to the final else and
                    // beeps.
                    if (ext == ".mp3")
                    {
                        try
                        {
                            PlayMp3File(soundPath, alarmSettings.IsLooping);
                            return;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("WMP ошибка: " + ex.Message);
                        }
                    }

                    if (ext == ".wav")
                    {
                        // SoundPlayer plays on its own thread, and the looping form repeats until
                        // stopped. The player is kept in alarmSound, which outlives this call.
                        alarmSound = new SoundPlayer(soundPath);
                        if (alarmSettings.IsLooping)
                        {
                            alarmSound.PlayLooping();
                        }
                        else
                        {
                            alarmSound.Play();
                        }
                    }
                    else
                    {
                        Console.WriteLine("Не удалось воспроизвести файл, использую Beep");
                        SystemSounds.Beep.Play();
                    }
                }
                else
                {
                    Console.WriteLine("Звуковой файл не найден, использую Beep");
                    SystemSounds.Beep.Play();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка воспроизведения: " + ex.Message);
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Creates Windows Media Player through its COM ProgID with late binding, so no interop
        /// assembly is referenced. The dynamic calls set the file and the loop mode, then start
        /// playback, and the player is stored in currentWmp. If the ProgID is not registered or any
        /// call fails, a system beep plays instead.
        /// </summary>
        private void PlayMp3File(string filePath, bool loop)
        {
            try
            {
                Type wmpType = Type.GetTypeFromProgID("WMPlayer.OCX");
                if (wmpType != null)
                {
                    dynamic player = Activator.CreateInstance(wmpType);
                    player.URL = filePath;
                    player.settings.setMode("loop", loop);
                    player.controls.play();
                    currentWmp = player;

                    Console.WriteLine($"MP3 воспроизводится через WMP: {filePath}");
                }
                else
                {
                    Console.WriteLine("WMP не доступен");
                    SystemSounds.Beep.Play();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"MP3 ошибка: {ex.Message}");
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// One timer serves both directions. Each call sets the direction and restarts the timer,
        /// and the fade continues from the current opacity, so reversing mid-fade causes no jump.
        /// At 0.05 per 20 ms tick a full fade takes 20 ticks, about 400 ms. Opacity is clamped to
        /// exactly 0 or 1, because repeated float steps of 0.05 need not land on them, and each
        /// tick repaints.
        /// </summary>
        private void AnimateAlarmHand(bool show)
        {
            Console.WriteLine($"AnimateAlarmHand: show={show}, текущая alarmOpacity={alarmOpacity}");

            alarmHandShow = show;
            if (alarmAnimationTimer == null)
            {
                alarmAnimationTimer = new Timer();
                alarmAnimationTimer.Interval = 20;
                alarmAnimationTimer.Tick += (s, e) =>
                {
                    if (alarmHandShow)
                    {
                        alarmOpacity += 0.05f;
                        if (alarmOpacity >= 1f)
                        {
                            alarmOpacity = 1f;
                            alarmAnimationTimer.Stop();
                            Console.WriteLine("Анимация появления завершена, alarmOpacity=1");
                        }
                    }
                    else
                    {
                        alarmOpacity -= 0.05f;
                        if (alarmOpacity <= 0f)
                        {
                            alarmOpacity = 0f;
                            alarmAnimationTimer.Stop();
                            Console.WriteLine("Анимация исчезновения завершена, alarmOpacity=0");
                        }
                    }
                    this.Invalidate();
                };
            }
            else
            {
                alarmAnimationTimer.Stop();
            }
            alarmAnimationTimer.Start();
        }

        /// <summary>
        /// Built-in dial used when no saved settings load. Size 0 selects the first case of every
        /// size switch, and the zero offsets make GetCurrentTimeWithOffset return local time.
        /// </summary>
        private void LoadDefaultDial()
        {
            currentDial = new DialModel
            {
                Name = "Classic",
                Author = "Default",
                NumbersColor = Color.White,
                HourHandColor = Color.White,
                MinuteHandColor = Color.White,
                SecondHandColor = Color.FromArgb(255, 100, 100),
                Is3DNumbers = false,
                DialBackgroundColor = Color.FromArgb(30, 30, 60),
                DialBorderColor1 = Color.FromArgb(100, 150, 255),
                DialBorderColor2 = Color.FromArgb(150, 100, 255),
                ShowSecondHand = true,
                BorderWidth = 5,
                WidgetSize = 0,
                ShowDate = true,
                ShowInTaskbar = true,
                RunAtStartup = false,
                TimeOffsetHours = 0,
                TimeOffsetMinutes = 0
            };
        }

        /// <summary>
        /// Every repaint ends here, whether queued by the clock tick, the alarm fade or
        /// RefreshTime, and redraws the whole clock through DrawClock after the base painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawClock(e.Graphics);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it marshals the repaint with Invoke,
        /// which waits until the UI thread has run it.
        /// </summary>
        public void RefreshTime()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((Action)(() => this.Invalidate()));
            }
            else
            {
                this.Invalidate();
            }
        }
    }
}
