/*
 * Builds a four-tab settings dialog for the clock widget and pushes most edits to the widget as
 * soon as a control changes, not when the dialog closes. Dial options are edited on a clone of the
 * passed DialModel. ApplyChanges copies the current control values into that clone, hands the
 * widget a fresh clone and asks it to save. Alarm options are written straight into the
 * AlarmSettings object the caller passed, then reported through the widget's alarm methods or
 * SaveSettings. A WAV or MP3 preview keeps its player in a field, and the form stops it when it
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DralaVel.Controls;
using DralaVel.Models;

namespace DralaVel.Forms {
    /// <summary>
    /// The dialog keeps no OK/Cancel state, because edits reach the widget while it is open, so
    /// closing only stops a running preview. The constructor reads the widget and both settings
    /// objects at once, so they must exist before the form is built.
    /// </summary>
    public class SettingsForm : Form {
        /// <summary>
        /// Receives applied changes through UpdateSettings, SaveSettings, SetWidgetSize, the alarm
        /// methods and the three system setters.
        /// </summary>
        MainWidget parentWidget;
        /// <summary>
        /// Working copy made in the constructor. Controls write into it, and ApplyChanges sends
        /// clones of it, so the widget is never handed this instance itself.
        /// </summary>
        DialModel currentSettings;
        /// <summary>
        /// Not copied: this is the object the caller passed, so alarm-tab handlers change the
        /// caller's data directly. That includes the browse and reset buttons, which tell the
        /// widget nothing.
        /// </summary>
        AlarmSettings alarmSettings;

        TabControl tabControl;
        ComboBox cboTheme;
        Button btnDialColor, btnBorderColor1, btnBorderColor2, btnNumbersColor;
        Button btnHourHandColor, btnMinuteHandColor, btnSecondHandColor;
        ComboBox cboFont;
        CheckBox chk3DNumbers, chkShowSecondHand;
        /// <summary>
        /// ApplyChanges reads both boxes again on every call, so what they show is what gets saved,
        /// whichever control triggered the save.
        /// </summary>
        NumericUpDown numTimeOffsetHours, numTimeOffsetMinutes;
        Button btnResetTime;
        DateTimePicker dtpAlarmTime;
        TextBox txtSoundPath;
        Button btnBrowseSound, btnPreviewSound;
        NumericUpDown numPlayDuration;
        CheckBox chkLoopSound;
        /// <summary>
        /// Holds the last WAV preview until StopPreview or a new WAV preview stops and disposes it.
        /// </summary>
        System.Media.SoundPlayer previewPlayer;
        /// <summary>
        /// Late-bound COM player for MP3 preview. It is dynamic because its type comes from a
        /// ProgID at run time, not from a referenced assembly. It is null when no MP3 preview is
        /// held.
        /// </summary>
        dynamic previewPlayerWmp = null;

        public SettingsForm(MainWidget widget, DialModel dialSettings, AlarmSettings alarmSettingsData) {
            this.parentWidget = widget;
            // The clone keeps unapplied edits off the caller's DialModel, which is not written by
            // this form at all.
            this.currentSettings = dialSettings.Clone();
            this.alarmSettings = alarmSettingsData;
            // No handler fires during construction, because every control gets its starting value
            // before its handler is attached. So ApplyChanges cannot run before all the controls
            // it reads exist.
            this.InitializeComponent();
            this.SetupModernUI();
            // A running preview is halted and its players are released whenever the dialog closes,
            // whether by the close button or the window frame.
            this.FormClosing += new FormClosingEventHandler(this.SettingsForm_FormClosing);
        }

        private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e) { this.StopPreview(); }

        /// <summary>
        /// Sets only window-level properties. FixedDialog with both boxes off stops the user from
        /// resizing, so the pixel positions used by the tab builders do not have to adapt.
        /// </summary>
        private void InitializeComponent() {
            this.Text = "Настройки DralaVel";
            this.Size = new Size(550, 600);
            this.MinimumSize = new Size(500, 550);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.FromArgb(28, 28, 48);
        }

        /// <summary>
        /// Builds three stacked regions: a header docked top, a bottom bar holding the close
        /// button, and a scrolling content panel that fills the rest. The content panel wraps a
        /// fixed 515x440 panel holding the tab control. The four pages are added to the tab control
        /// before their builders fill them with absolutely positioned controls.
        /// </summary>
        private void SetupModernUI() {
            // ШАПКА
            Panel headerPanel = new Panel() {
                Height = 50, 
                Dock = DockStyle.Top,
                BackColor = Color.FromArgb(35, 35, 55)
            };

            Label headerTitle = new Label() {
                Text = "⚙ НАСТРОЙКИ DralaVel",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(15, 12),
                Size = new Size(300, 30)
            };
            headerPanel.Controls.Add(headerTitle);

            // КОНТЕНТ - БЕЗ ГОРИЗОНТАЛЬНОЙ ПРОКРУТКИ
            Panel contentPanel = new Panel() {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                BackColor = Color.FromArgb(28, 28, 48)
            };
            
            // ОТКЛЮЧАЕМ ГОРИЗОНТАЛЬНУЮ ПРОКРУТКУ
            contentPanel.HorizontalScroll.Enabled = false;
            // Only vertical scrolling is wanted. A zero-width AutoScrollMinSize asks for no
            // horizontal extent. Its 400-pixel height is below the inner panel's bottom edge at
            // 450 (10 + 440), so the inner panel's bounds decide when a vertical bar appears.
            contentPanel.HorizontalScroll.Visible = false;
            contentPanel.HorizontalScroll.Maximum = 0;
            contentPanel.AutoScrollMinSize = new Size(0, 400);

            // Fixed width and height keep the tab control at one size. It fills this panel, not
            // the form.
            Panel mainLayoutPanel = new Panel() {
                Width = 515, 
                Height = 440,
                Location = new Point(10, 10),
                AutoSize = false
            };

            // TabControl с кастомной отрисовкой
            this.tabControl = new TabControl() {
                Dock = DockStyle.Fill, 
                Font = new Font("Segoe UI", 9F),
                Padding = new Point(10, 5)
            };

            // Owner drawing hands each tab header to TabControl_DrawItem. With SizeMode Fixed
            // every header is 120x35, so the four headers take 480 pixels and fit in one row of
            // the 515-pixel panel.
            this.tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
            this.tabControl.DrawItem += new DrawItemEventHandler(this.TabControl_DrawItem);
            this.tabControl.SizeMode = TabSizeMode.Fixed;
            this.tabControl.ItemSize = new Size(120, 35);

            // Вкладки
            TabPage tabAppearance = new TabPage(" ВНЕШНИЙ ВИД ");
            tabAppearance.BackColor = Color.FromArgb(35, 35, 55);
            tabAppearance.AutoScroll = true;

            TabPage tabAlarm = new TabPage(" БУДИЛЬНИК ");
            tabAlarm.BackColor = Color.FromArgb(35, 35, 55);
            tabAlarm.AutoScroll = true;

            TabPage tabSystem = new TabPage(" СИСТЕМНЫЕ ");
            tabSystem.BackColor = Color.FromArgb(35, 35, 55);
            tabSystem.AutoScroll = true;

            // This page gets no AutoScroll here because SetupAboutTab turns it on and sets its own
            // scroll height.
            TabPage tabAbout = new TabPage(" О ПРОГРАММЕ ");
            tabAbout.BackColor = Color.FromArgb(35, 35, 55);

            this.tabControl.TabPages.Add(tabAppearance);
            this.tabControl.TabPages.Add(tabAlarm);
            this.tabControl.TabPages.Add(tabSystem);
            this.tabControl.TabPages.Add(tabAbout);

            // Each builder clears its page first and sets its own scroll size before adding
            // controls.
            SetupAppearanceTabCompact(tabAppearance);
            SetupAlarmTabCompact(tabAlarm);
            SetupSystemTab(tabSystem);
            SetupAboutTab(tabAbout);

            mainLayoutPanel.Controls.Add(this.tabControl);
            contentPanel.Controls.Add(mainLayoutPanel);

            // ПАНЕЛЬ КНОПОК
            Panel buttonPanel = new Panel() {
                Height = 50, 
                Dock = DockStyle.Bottom,
                BackColor = Color.FromArgb(28, 28, 48)
            };

            // КНОПКА ЗАКРЫТИЯ
                Button btnClose = new Button() {
                    Text = "ЗАКРЫТЬ",
                    Size = new Size(90, 32),
                    BackColor = Color.FromArgb(100, 100, 180),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    Anchor = AnchorStyles.Bottom | AnchorStyles.Right
                };

                btnClose.FlatAppearance.BorderSize = 0;
                // Close raises FormClosing, so on this path too the preview is stopped by
                // SettingsForm_FormClosing.
                btnClose.Click += delegate(object s, EventArgs e) {
                    this.Close();
                };

                // Позиция кнопки (справа от панели)
                btnClose.Location = new Point(buttonPanel.Width - 100, 9);
                buttonPanel.Controls.Add(btnClose);

                this.Controls.Add(buttonPanel);

            this.Controls.Add(contentPanel);
            this.Controls.Add(headerPanel);

            // Событие для позиционирования кнопки
            this.Resize += delegate(object s, EventArgs eventArgs) {
                // The bar is docked to the bottom, so its width follows the form. Width minus 100
                // leaves the 90-pixel button 10 pixels from the right edge; for example, a
                // 534-pixel bar puts it at x = 434.
                btnClose.Location = new Point(buttonPanel.Width - 100, 9);
            };
            
            this.Controls.Add(buttonPanel);
        }

        private void BtnClose_Click(object sender, EventArgs eventArgs) {
            this.Close();
        }

        /// <summary>
        /// Lays out the appearance controls top to bottom by advancing a y cursor after each row,
        /// with AddLine rules between groups. Each control starts from currentSettings and writes
        /// back to it. Most then call ApplyChanges, while widget size goes straight to
        /// SetWidgetSize.
        /// </summary>
        private void SetupAppearanceTabCompact(TabPage tab) {
            tab.Controls.Clear();
            tab.AutoScroll = true;
            // Provisional height, replaced at the end by the final cursor value.
            tab.AutoScrollMinSize = new Size(0, 600);
            tab.Padding = new Padding(5, 0, 5, 0);

            int y = 10, x = 20, labelWidth = 80, controlHeight = 30;

            // Секундная стрелка
            this.chkShowSecondHand = new CheckBox() {
                Text = "Показывать секундную стрелку",
                Location = new Point(x, y), Size = new Size(250, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F),
                Checked = this.currentSettings.ShowSecondHand
            };

            this.chkShowSecondHand.CheckedChanged += delegate(object s, EventArgs e) {
                this.currentSettings.ShowSecondHand = this.chkShowSecondHand.Checked;
                this.ApplyChanges();
            };

            tab.Controls.Add(this.chkShowSecondHand);
            y += 35;
            AddLine(tab, x, y);
            y += 15;

            // Смещение времени
            Label lblOffset = new Label() {
                Text = "Смещение:", 
                Location = new Point(x, y), Size = new Size(labelWidth + 15, controlHeight), 
                ForeColor = Color.White, Font = new Font("Segoe UI", 11F)
            };

            // The initializer sets Minimum and Maximum before Value. This matters because
            // NumericUpDown checks Value against the range, so a stored offset outside -12..12
            // throws here instead of being clamped.
            this.numTimeOffsetHours = new NumericUpDown() {
                Location = new Point(x + labelWidth + 25, y), 
                Size = new Size(45, controlHeight),
                Minimum = -12, Maximum = 12, 
                Value = this.currentSettings.TimeOffsetHours,
                Font = new Font("Segoe UI", 10F), 
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            Label lblHours = new Label() { 
                Text = "ч", 
                Location = new Point(x + labelWidth + 72, y),
                Size = new Size(20, controlHeight), 
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            // The minutes box has no negative range, so any sign of the offset can only come from
            // the hours box.
            this.numTimeOffsetMinutes = new NumericUpDown() {
                Location = new Point(x + labelWidth + 110, y), 
                Size = new Size(45, controlHeight),
                Minimum = 0, Maximum = 59, 
                Value = this.currentSettings.TimeOffsetMinutes,
                Font = new Font("Segoe UI", 10F), 
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            Label lblMinutes = new Label() { 
                Text = "мин", 
                Location = new Point(x + labelWidth + 158, y),
                Size = new Size(45, controlHeight), 
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            this.btnResetTime = new Button() {
                Text = "Сброс", 
                Location = new Point(x + labelWidth + 220, y),
                Size = new Size(70, controlHeight - 2),
                BackColor = Color.FromArgb(80, 80, 120), 
                ForeColor = Color.White, 
                FlatStyle = FlatStyle.Flat, 
                Font = new Font("Segoe UI", 10F), 
                Cursor = Cursors.Hand
            };

            this.btnResetTime.FlatAppearance.BorderSize = 0;

            // Setting both boxes raises offsetChanged for each box whose value actually changes,
            // so one click can run ApplyChanges up to three times. Each run reads both boxes, so
            // every run sends the same values.
            this.btnResetTime.Click += delegate(object s, EventArgs e) {
                this.numTimeOffsetHours.Value = 0;
                this.numTimeOffsetMinutes.Value = 0;
                this.ApplyChanges();
            };

            // ApplyChanges reads both offset boxes, so a change in either one is applied and saved
            // at once.
            EventHandler offsetChanged = delegate(object s, EventArgs e) {
                this.ApplyChanges();
            };
            this.numTimeOffsetHours.ValueChanged += offsetChanged;
            this.numTimeOffsetMinutes.ValueChanged += offsetChanged;

            tab.Controls.Add(lblOffset);
            tab.Controls.Add(this.numTimeOffsetHours);
            tab.Controls.Add(lblHours);
            tab.Controls.Add(this.numTimeOffsetMinutes);
            tab.Controls.Add(lblMinutes);
            tab.Controls.Add(this.btnResetTime);
            y += 38;
            AddLine(tab, x, y);
            y += 15;

            // Размер виджета
            Label lblWidgetSize = new Label() { 
                Text = "Размер виджета:", 
                Location = new Point(x, y), Size = new Size(180, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 12F, FontStyle.Bold)
            };

            ComboBox cboWidgetSize = new ComboBox() {
                Location = new Point(x + 180, y), Size = new Size(150, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList, 
                Font = new Font("Segoe UI", 10F),
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            cboWidgetSize.Items.Clear();
            cboWidgetSize.Items.Add("Стандартный");
            cboWidgetSize.Items.Add("Маленький");
            cboWidgetSize.Items.Add("Супермаленький");

            // The index must match the three items just added, in that order. Any stored value
            // outside 0..2, such as 5, falls back to index 0.
            if (this.currentSettings.WidgetSize >= 0 && this.currentSettings.WidgetSize <= 2) {
                cboWidgetSize.SelectedIndex = this.currentSettings.WidgetSize;
            } else {
                cboWidgetSize.SelectedIndex = 0;
            }

            // Unlike the other appearance controls, this handler calls neither ApplyChanges nor
            // SaveSettings. The new size stays only in currentSettings until a later ApplyChanges
            // sends a clone.
            cboWidgetSize.SelectedIndexChanged += delegate(object s, EventArgs e) {
                int selectedIndex = cboWidgetSize.SelectedIndex;
                this.currentSettings.WidgetSize = selectedIndex;
                this.parentWidget.SetWidgetSize(selectedIndex);
            };

            tab.Controls.Add(lblWidgetSize);
            tab.Controls.Add(cboWidgetSize);
            y += 40;
            AddLine(tab, x, y);
            y += 15;

            // Тема
            Label lblTheme = new Label() { 
                Text = "Тема:",
                Location = new Point(x, y), Size = new Size(60, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 12F, FontStyle.Bold)
            };

            this.cboTheme = new ComboBox() {
                Location = new Point(x + 70, y), Size = new Size(150, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList, 
                Font = new Font("Segoe UI", 10F),
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            // Combo index and preset list index line up because the names are added in list order.
            // ThemeChanged relies on this when it indexes GetPresetThemes() with SelectedIndex.
            foreach (DialTheme theme in DialTheme.GetPresetThemes()) {
                this.cboTheme.Items.Add(theme.Name);
            }

            // The first preset is selected before the handler is attached, so opening the dialog
            // does not overwrite the stored colors with that preset.
            this.cboTheme.SelectedIndex = 0;
            this.cboTheme.SelectedIndexChanged += new EventHandler(this.ThemeChanged);

            tab.Controls.Add(lblTheme);
            tab.Controls.Add(this.cboTheme);
            y += 45;
            AddLine(tab, x, y);
            y += 15;

            // ЦВЕТА
            Label lblColors = new Label() { 
                Text = "ЦВЕТА", 
                Location = new Point(x, y), Size = new Size(100, 22),
                ForeColor = Color.FromArgb(150, 150, 220), Font = new Font("Segoe UI", 9F, FontStyle.Bold) 
            };

            tab.Controls.Add(lblColors);
            y += 25;

            // Левая колонка
            int x1 = x;
            // Two columns 200 pixels apart. AddColorRow puts each label at x and its swatch at x +
            // 88, so with x = 20 the right column's swatches sit at x = 308.
            int x2 = x + 200;
            
            // Passing the field by ref lets AddColorRow create the button and store it in this
            // field. ThemeChanged later uses the field to repaint the swatch.
            AddColorRow(tab, "Фон:", x1, y, ref this.btnDialColor, this.currentSettings.DialBackgroundColor);
            AddColorRow(tab, "Граница 1:", x2, y, ref this.btnBorderColor1, this.currentSettings.DialBorderColor1);
            y += 30;
            AddColorRow(tab, "Граница 2:", x1, y, ref this.btnBorderColor2, this.currentSettings.DialBorderColor2);
            AddColorRow(tab, "Цифры:", x2, y, ref this.btnNumbersColor, this.currentSettings.NumbersColor);
            y += 30;
            AddColorRow(tab, "Часовая:", x1, y, ref this.btnHourHandColor, this.currentSettings.HourHandColor);
            AddColorRow(tab, "Минутная:", x2, y, ref this.btnMinuteHandColor, this.currentSettings.MinuteHandColor);
            y += 30;
            AddColorRow(tab, "Секундная:", x1, y, ref this.btnSecondHandColor, this.currentSettings.SecondHandColor);

            y += 45;
            AddLine(tab, x, y);
            y += 15;

            // Толщина рамки
            Label lblBorderWidth = new Label() {
                Text = "Толщина рамки:", 
                Location = new Point(x, y), Size = new Size(130, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            // Range 1..7 is set before Value, so a stored width outside it throws instead of being
            // clamped.
            NumericUpDown numBorderWidth = new NumericUpDown() {
                Location = new Point(x + 150, y), Size = new Size(60, controlHeight),
                Minimum = 1, Maximum = 7,
                Value = this.currentSettings.BorderWidth,
                Font = new Font("Segoe UI", 10F), 
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            numBorderWidth.ValueChanged += delegate(object s, EventArgs e) {
                this.currentSettings.BorderWidth = (int)numBorderWidth.Value;
                this.ApplyChanges();
            };

            tab.Controls.Add(lblBorderWidth);
            tab.Controls.Add(numBorderWidth);
            y += 40;
            AddLine(tab, x, y);
            y += 15;

            // Шрифт
            Label lblFont = new Label() { 
                Text = "Шрифт:", 
                Location = new Point(x, y + 2), Size = new Size(80, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            this.cboFont = new ComboBox() { 
                Location = new Point(x + 90, y), Size = new Size(180, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList, 
                Font = new Font("Segoe UI", 10F),
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            // Lists every installed family by its name, and the stored font is then matched
            // against these names exactly.
            System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();

            foreach (FontFamily fontFamily in fonts.Families) {
                this.cboFont.Items.Add(fontFamily.Name);
            }

            // If the stored name is not in the list, the combo ends up with no selection.
            // ApplyChanges then leaves FontName as it is, because SelectedItem is null.
            this.cboFont.SelectedItem = this.currentSettings.FontName ?? "Segoe UI";

            this.cboFont.SelectedIndexChanged += delegate(object s, EventArgs e) {
                this.currentSettings.FontName = this.cboFont.SelectedItem.ToString();
                this.ApplyChanges();
            };

            tab.Controls.Add(lblFont);
            tab.Controls.Add(this.cboFont);
            y += 38;

            // Чекбокс 3D
            this.chk3DNumbers = new CheckBox() {
                Text = "Объёмные цифры",
                Location = new Point(x, y), Size = new Size(150, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Checked = this.currentSettings.Is3DNumbers
            };

            this.chk3DNumbers.CheckedChanged += delegate(object s, EventArgs e) {
                this.currentSettings.Is3DNumbers = this.chk3DNumbers.Checked;
                this.ApplyChanges();
            };

            tab.Controls.Add(this.chk3DNumbers);
            // The cursor ends at 496 for the 3D row, so adding 60 gives 556. That becomes the
            // page's scroll height and replaces the provisional 600.
            y += 60;
            tab.AutoScrollMinSize = new Size(0, y);
        }

        /// <summary>
        /// One-pixel-high panel used as a horizontal rule, 380 pixels wide, starting at x.
        /// </summary>
        private void AddLine(TabPage tab, int x, int y) {
            Panel line = new Panel() {
                Location = new Point(x, y),
                Size = new Size(380, 1),
                BackColor = Color.FromArgb(80, 80, 120)
            };

            tab.Controls.Add(line);
        }

        /// <summary>
        /// The button's Tag carries the row caption, and ColorButton_Click matches that caption to
        /// choose which color field to change. So any caption changed here needs the matching check
        /// there changed too.
        /// </summary>
        private void AddColorRow(TabPage tab, string text, int x, int y, ref Button btn, Color defaultColor) {
            Label lbl = new Label() { 
                Text = text,
                Location = new Point(x, y), Size = new Size(90, 28),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            // Back and fore color are the same, so the dot glyph blends into the swatch and only
            // the color shows.
            btn = new Button() { 
                Text = "●",
                Location = new Point(x + 88, y), Size = new Size(40, 28),
                BackColor = defaultColor, ForeColor = defaultColor, 
                FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F),
                Cursor = Cursors.Hand, Tag = text
            };

            btn.FlatAppearance.BorderSize = 0;
            btn.Click += new EventHandler(this.ColorButton_Click);

            tab.Controls.Add(lbl);
            tab.Controls.Add(btn);
        }

        /// <summary>
        /// Paints every header the same way, with no check of the selected state: a vertical
        /// gradient fill, a one-pixel border and the page text centered in bold.
        /// </summary>
        private void TabControl_DrawItem(object sender, DrawItemEventArgs eventArgs) {
            TabControl tc = (TabControl)sender;
            Rectangle rect = tc.GetTabRect(eventArgs.Index);

            using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                rect, Color.FromArgb(55, 55, 85), Color.FromArgb(45, 45, 75), System.Drawing.Drawing2D.LinearGradientMode.Vertical)) {
                eventArgs.Graphics.FillRectangle(brush, rect);
            }

            using (Pen pen = new Pen(Color.FromArgb(100, 100, 150), 1)) {
                eventArgs.Graphics.DrawRectangle(pen, rect);
            }

            StringFormat sf = new StringFormat() { 
                Alignment = StringAlignment.Center, 
                LineAlignment = StringAlignment.Center 
            };

            using (Brush textBrush = new SolidBrush(Color.FromArgb(200, 200, 255)))
            using (Font font = new Font("Segoe UI", 9F, FontStyle.Bold)) {
                eventArgs.Graphics.DrawString(tc.TabPages[eventArgs.Index].Text, 
                    font, textBrush, rect, sf);
            }
            sf.Dispose();
        }

        /// <summary>
        /// Edits go into the shared alarmSettings object. Enabling and the alarm time go through
        /// dedicated widget methods, duration and looping call SaveSettings, and the sound path is
        /// only written into the object.
        /// </summary>
        private void SetupAlarmTabCompact(TabPage tab) {
            tab.Controls.Clear();
            tab.AutoScroll = true;
            // This minimum sits just under the info label, which starts at y = 324 and ends at
            // 404. AutoScroll also counts child bounds, so the label still scrolls into view.
            tab.AutoScrollMinSize = new Size(0, 400);

            int y = 15, x = 15, controlHeight = 30;

            CheckBox chkAlarmEnabled = new CheckBox() { 
                Text = "Активирован", 
                Location = new Point(x, y + 5), Size = new Size(130, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold), 
                Checked = this.alarmSettings.IsEnabled
            };

            chkAlarmEnabled.CheckedChanged += delegate(object s, EventArgs e) {
                this.alarmSettings.IsEnabled = chkAlarmEnabled.Checked;
                this.parentWidget.UpdateAlarmEnabled(this.alarmSettings.IsEnabled);
            };

            tab.Controls.Add(chkAlarmEnabled);
            y += 40;
            AddLine(tab, x, y);
            y += 15;

            Label lblTime = new Label() { 
                Text = "Время:", 
                Location = new Point(x, y), Size = new Size(58, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            this.dtpAlarmTime = new DateTimePicker() { 
                Location = new Point(x + 70, y), Size = new Size(65, controlHeight),
                Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true,
                Value = this.alarmSettings.AlarmTime, 
                BackColor = Color.FromArgb(50, 50, 75), 
                Font = new Font("Segoe UI", 10F)
            };

            // Declared as null first so the delegate can refer to itself, which it needs to unhook
            // and rehook around its own write to the picker.
            EventHandler alarmTimeChanged = null;
            alarmTimeChanged = delegate(object s, EventArgs e) {
                DateTime selected = this.dtpAlarmTime.Value;

                // A minute of 0 when the stored minute is 59 is taken as an upward roll-over, so
                // one hour is added. A 59 after a stored 0 is taken as a downward one. For
                // example, stored 07:59 with the picker at 07:00 gives 08:00, and stored 08:00
                // with 08:59 gives 07:59. Other changes are kept as shown.
                if (selected.Minute == 0) {
                    if (this.alarmSettings.AlarmTime.Minute == 59) {
                        // At 23:59 the added hour moves the date forward to 00:00 of the next day.
                        // The picker shows only HH:mm, so only the stored date reveals this.
                        selected = selected.AddHours(1);
                    }
                }
                else if (selected.Minute == 59) {
                    if (this.alarmSettings.AlarmTime.Minute == 0) {
                        selected = selected.AddHours(-1);
                    }
                }

                // Seconds and milliseconds are dropped, so the stored value and the comparison
                // below depend only on date, hour and minute; for example, 07:30:42.5 becomes
                // 07:30:00.
                DateTime fixedTime = new DateTime(selected.Year, selected.Month, selected.Day, 
                    selected.Hour, selected.Minute, 0);

                // The widget is updated only when the time really changed. The handler is taken
                // off while the adjusted value is written back into the picker, so that write does
                // not run it again.
                if (fixedTime != this.alarmSettings.AlarmTime) {
                    this.alarmSettings.AlarmTime = fixedTime;
                    this.parentWidget.UpdateAlarmTime(this.alarmSettings.AlarmTime);

                    this.dtpAlarmTime.ValueChanged -= alarmTimeChanged;
                    this.dtpAlarmTime.Value = fixedTime;
                    this.dtpAlarmTime.ValueChanged += alarmTimeChanged;
                }
            };
            this.dtpAlarmTime.ValueChanged += alarmTimeChanged;

            y += 42;
            AddLine(tab, x, y);
            y += 15;

            Label lblSound = new Label() { 
                Text = "Звук:", 
                Location = new Point(x, y), Size = new Size(55, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            // ReadOnly means the path changes only through the browse and reset buttons.
            this.txtSoundPath = new TextBox() { 
                Location = new Point(x + 70, y), Size = new Size(250, controlHeight),
                Text = this.alarmSettings.SoundPath,
                ReadOnly = true, 
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9F)
            };

            // The three buttons go on their own row, 32 pixels below the path box and drawn 5
            // pixels lower still.
            y += 32;
            this.btnBrowseSound = new Button() {
                Text = "Обзор",
                Location = new Point(x + 70, y + 5), Size = new Size(70, 28),
                BackColor = Color.FromArgb(100, 100, 180), 
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F),
                Cursor = Cursors.Hand
            };

            this.btnBrowseSound.FlatAppearance.BorderSize = 0;
            this.btnBrowseSound.Click += new EventHandler(this.BtnBrowseSound_Click);

            this.btnPreviewSound = new Button() { 
                Text = "Прослушать",
                Location = new Point(x + 150, y + 5), Size = new Size(85, 28),
                BackColor = Color.FromArgb(80, 80, 120), 
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F),
                Cursor = Cursors.Hand
            };

            this.btnPreviewSound.FlatAppearance.BorderSize = 0;
            this.btnPreviewSound.Click += new EventHandler(this.BtnPreviewSound_Click);

            Button btnResetSound = new Button() {
                Text = "Сброс",
                Location = new Point(x + 245, y + 5), Size = new Size(70, 28),
                BackColor = Color.FromArgb(180, 120, 80),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };

            btnResetSound.FlatAppearance.BorderSize = 0;

            // Empties the path in the box and in the shared settings. No widget method or
            // SaveSettings is called here.
            btnResetSound.Click += delegate(object s, EventArgs e) {
                this.txtSoundPath.Text = "";
                this.alarmSettings.SoundPath = "";
                MessageBox.Show("Мелодия будильника сброшена на стандартную", "Сброс", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            y += 45;
            AddLine(tab, x, y);
            y += 15;

            Label lblDuration = new Label() { 
                Text = "Длительность (мин):", 
                Location = new Point(x, y + 2), Size = new Size(160, controlHeight),
                ForeColor = Color.White, Font = new Font("Segoe UI", 10F)
            };

            // Range 1..10 is set before Value, so a stored duration outside it throws instead of
            // being clamped.
            this.numPlayDuration = new NumericUpDown() { 
                Location = new Point(x + 170, y), Size = new Size(50, controlHeight),
                Minimum = 1, Maximum = 10, 
                Value = this.alarmSettings.PlayDurationMinutes,
                Font = new Font("Segoe UI", 10F), 
                BackColor = Color.FromArgb(50, 50, 75), 
                ForeColor = Color.White
            };

            // Duration and looping change the widget's own alarm settings object, then the widget
            // saves them.
            this.numPlayDuration.ValueChanged += delegate(object s, EventArgs e) {
                this.alarmSettings.PlayDurationMinutes = (int)this.numPlayDuration.Value;
                this.parentWidget.SaveSettings();
            };

            y += 45;
            AddLine(tab, x, y);
            y += 15;

            this.chkLoopSound = new CheckBox() { 
                Text = "Зацикливать звук", 
                Location = new Point(x, y), Size = new Size(150, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F), 
                Checked = this.alarmSettings.IsLooping
            };

            this.chkLoopSound.CheckedChanged += delegate(object s, EventArgs e) {
                this.alarmSettings.IsLooping = this.chkLoopSound.Checked;
                this.parentWidget.SaveSettings();
            };

            y += 45;

            Label lblInfo = new Label() {
                Text = "ℹ️ Для будильника можно использовать WAV и MP3. Чтобы активировать будильник - нужно нажать соответствующую кнопку рядом с часами. Кнопка при этом станет зелёной, что значт - будильник активирован.",
                Location = new Point(x, y), Size = new Size(400, 80),
                ForeColor = Color.FromArgb(180, 180, 220), Font = new Font("Segoe UI", 8F)
            };

            tab.Controls.Add(lblTime);
            tab.Controls.Add(this.dtpAlarmTime);
            tab.Controls.Add(lblSound);
            tab.Controls.Add(this.txtSoundPath);
            tab.Controls.Add(this.btnBrowseSound);
            tab.Controls.Add(this.btnPreviewSound);
            tab.Controls.Add(btnResetSound);
            tab.Controls.Add(lblDuration);
            tab.Controls.Add(this.numPlayDuration);
            tab.Controls.Add(this.chkLoopSound);
            tab.Controls.Add(lblInfo);
        }

        /// <summary>
        /// Only OK stores the path; Cancel leaves the box and the settings as they were. The choice
        /// goes into the shared alarmSettings and is written to the console, but SaveSettings is
        /// not called here.
        /// </summary>
        private void BtnBrowseSound_Click(object sender, EventArgs eventArgs) {
            OpenFileDialog openFileDialog = new OpenFileDialog() {
                Filter = "Аудио файлы|*.wav;*.mp3|WAV файлы|*.wav|MP3 файлы|*.mp3",
                Title = "Выберите звук для будильника"
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                string soundPath = openFileDialog.FileName;
                this.txtSoundPath.Text = soundPath;
                this.alarmSettings.SoundPath = soundPath;
                Console.WriteLine("Выбран звуковой файл: " + soundPath);
            }
        }

        /// <summary>
        /// The button's own caption doubles as the play/stop state: while it reads the stop
        /// caption, a click stops the preview and returns. Otherwise the path is taken from the
        /// text box, checked to exist, and handled by its lower-cased extension.
        /// </summary>
        private void BtnPreviewSound_Click(object sender, EventArgs eventArgs) {
            string soundPath = this.txtSoundPath.Text;

            if (this.btnPreviewSound.Text == "🔊 ОСТАНОВИТЬ") {
                this.StopPreview();
                return;
            }

            if (!string.IsNullOrEmpty(soundPath) && System.IO.File.Exists(soundPath)) {
                try {
                    // ToLower makes .MP3 match too. An extension that is neither .mp3 nor .wav
                    // falls through both branches, so nothing plays and no message is shown.
                    string extension = System.IO.Path.GetExtension(soundPath).ToLower();

                    if (extension == ".mp3") {
                        // Останавливаем предыдущий плеер
                        if (this.previewPlayerWmp != null) {
                            try {
                                this.previewPlayerWmp.controls.stop();
                            } catch { }
                            this.previewPlayerWmp = null;
                        }

                        // The player is created from its registered ProgID. When that ProgID is
                        // not registered, wmpType is null, nothing plays and the button keeps its
                        // caption.
                        Type wmpType = Type.GetTypeFromProgID("WMPlayer.OCX");
                        if (wmpType != null) {
                            dynamic wmp = Activator.CreateInstance(wmpType);
                            wmp.URL = soundPath;
                            // Loop mode is turned off so the preview plays once.
                            wmp.settings.setMode("loop", false);
                            wmp.controls.play();

                            this.previewPlayerWmp = wmp;
                            this.btnPreviewSound.Text = "🔊 ОСТАНОВИТЬ";
                        }
                    }
                    else if (extension == ".wav") {
                        // SoundPlayer.Play plays on another thread, so the old player is stopped
                        // and disposed before the new one replaces it.
                        if (this.previewPlayer != null) {
                            this.previewPlayer.Stop();
                            this.previewPlayer.Dispose();
                            this.previewPlayer = null;
                        }

                        this.previewPlayer = new System.Media.SoundPlayer(soundPath);
                        this.previewPlayer.Play();
                        this.btnPreviewSound.Text = "🔊 ОСТАНОВИТЬ";
                    }
                } catch (Exception ex) {
                    // Any failure, from reading the extension to starting either player, shows
                    // this message and puts the caption back to the play state.
                    MessageBox.Show("Ошибка: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.btnPreviewSound.Text = "▶ ПРОСЛУШАТЬ";
                }
            } else {
                MessageBox.Show("Выберите звуковой файл", "Нет звука", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Both null checks let this run when nothing is playing, as happens when the form closes
        /// without a preview. The caption is reset in every case.
        /// </summary>
        private void StopPreview() {
            // Останавливаем WMP плеер
            if (this.previewPlayerWmp != null) {
                try {
                    this.previewPlayerWmp.controls.stop();
                } catch { }
                this.previewPlayerWmp = null;
            }

            // Останавливаем WAV плеер
            if (this.previewPlayer != null) {
                this.previewPlayer.Stop();
                this.previewPlayer.Dispose();
                this.previewPlayer = null;
            }

            this.btnPreviewSound.Text = "▶ ПРОСЛУШАТЬ";
        }

        /// <summary>
        /// The swatch is repainted before the caption is matched, and ApplyChanges runs even if no
        /// caption matches. Matching uses Contains on the Tag text, so "Цифр" catches the "Цифры:"
        /// row. Cancel changes nothing.
        /// </summary>
        private void ColorButton_Click(object sender, EventArgs eventArgs) {
            Button clickedBtn = sender as Button;
            ColorDialog colorDialog = new ColorDialog();

            if (colorDialog.ShowDialog() == DialogResult.OK) {
                clickedBtn.BackColor = colorDialog.Color;
                string colorType = clickedBtn.Tag?.ToString() ?? "";

                if (colorType.Contains("Фон")) {
                    this.currentSettings.DialBackgroundColor = colorDialog.Color;
                } else if (colorType.Contains("Граница 1")) {
                    this.currentSettings.DialBorderColor1 = colorDialog.Color;
                } else if (colorType.Contains("Граница 2")) {
                    this.currentSettings.DialBorderColor2 = colorDialog.Color;
                } else if (colorType.Contains("Цифр")) {
                    this.currentSettings.NumbersColor = colorDialog.Color;
                } else if (colorType.Contains("Часовая")) {
                    this.currentSettings.HourHandColor = colorDialog.Color;
                } else if (colorType.Contains("Минутная")) {
                    this.currentSettings.MinuteHandColor = colorDialog.Color;
                } else if (colorType.Contains("Секундная")) {
                    this.currentSettings.SecondHandColor = colorDialog.Color;
                }

                this.ApplyChanges();
            }
        }

        /// <summary>
        /// Copies the preset's seven colors into currentSettings, repaints the matching swatches,
        /// then applies. Font, border width and the other options keep their values. The preset
        /// list is fetched again here, so its order must match the order used when the combo was
        /// filled.
        /// </summary>
        private void ThemeChanged(object sender, EventArgs eventArgs) {
            DialTheme selectedTheme = DialTheme.GetPresetThemes()[this.cboTheme.SelectedIndex];

            this.currentSettings.DialBackgroundColor = selectedTheme.DialBackgroundColor;
            this.currentSettings.DialBorderColor1 = selectedTheme.DialBorderColor1;
            this.currentSettings.DialBorderColor2 = selectedTheme.DialBorderColor2;
            this.currentSettings.NumbersColor = selectedTheme.NumbersColor;
            this.currentSettings.HourHandColor = selectedTheme.HourHandColor;
            this.currentSettings.MinuteHandColor = selectedTheme.MinuteHandColor;
            this.currentSettings.SecondHandColor = selectedTheme.SecondHandColor;

            this.btnDialColor.BackColor = selectedTheme.DialBackgroundColor;
            this.btnBorderColor1.BackColor = selectedTheme.DialBorderColor1;
            this.btnBorderColor2.BackColor = selectedTheme.DialBorderColor2;
            this.btnNumbersColor.BackColor = selectedTheme.NumbersColor;
            this.btnHourHandColor.BackColor = selectedTheme.HourHandColor;
            this.btnMinuteHandColor.BackColor = selectedTheme.MinuteHandColor;
            this.btnSecondHandColor.BackColor = selectedTheme.SecondHandColor;

            this.ApplyChanges();
        }

        /// <summary>
        /// Each checkbox first calls its own widget setter, then ApplyChanges, which sends a clone
        /// carrying the new flag and saves.
        /// </summary>
        private void SetupSystemTab(TabPage tab) {
            tab.Controls.Clear();
            tab.AutoScroll = true;
            tab.Padding = new Padding(15, 15, 15, 15);

            int y = 20, x = 20, controlHeight = 35;

            // ОТОБРАЖАТЬ НА ПАНЕЛИ ЗАДАЧ
            CheckBox chkShowInTaskbar = new CheckBox() {
                Text = "Отображать на панели задач",
                Location = new Point(x, y), Size = new Size(200, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F),
                Checked = this.currentSettings.ShowInTaskbar
            };

            chkShowInTaskbar.CheckedChanged += delegate(object s, EventArgs e) {
                this.currentSettings.ShowInTaskbar = chkShowInTaskbar.Checked;
                this.parentWidget.SetShowInTaskbar(this.currentSettings.ShowInTaskbar);
                this.ApplyChanges();
            };

            tab.Controls.Add(chkShowInTaskbar);
            y += 45;
            AddSystemSeparator(tab, x, y);
            y += 25;

            // АВТОЗАПУСК
            CheckBox chkRunAtStartup = new CheckBox() {
                Text = "Запускать при загрузке Windows",
                Location = new Point(x, y), Size = new Size(220, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F),
                Checked = this.currentSettings.RunAtStartup
            };

            chkRunAtStartup.CheckedChanged += delegate(object s, EventArgs e) {
                this.currentSettings.RunAtStartup = chkRunAtStartup.Checked;
                this.parentWidget.SetRunAtStartup(this.currentSettings.RunAtStartup);
                this.ApplyChanges();
            };

            tab.Controls.Add(chkRunAtStartup);
            y += 45;
            AddSystemSeparator(tab, x, y);
            y += 25;

            // ПОКАЗЫВАТЬ ДАТУ
            CheckBox chkShowDate = new CheckBox() {
                Text = "Показывать дату на циферблате",
                Location = new Point(x, y), Size = new Size(260, controlHeight),
                ForeColor = Color.White, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10F),
                Checked = this.currentSettings.ShowDate
            };

            chkShowDate.CheckedChanged += delegate(object s, EventArgs e) {
                this.currentSettings.ShowDate = chkShowDate.Checked;
                this.parentWidget.SetShowDate(this.currentSettings.ShowDate);
                this.ApplyChanges();
            };

            tab.Controls.Add(chkShowDate);
            y += 45;
            AddSystemSeparator(tab, x, y);
            y += 25;

            // ИНФОРМАЦИЯ
            Label lblInfo = new Label() {
                Text = "ℹ️ Изменения вступят в силу после перезапуска приложения",
                Location = new Point(x, y), Size = new Size(350, 30),
                ForeColor = Color.FromArgb(180, 180, 220), Font = new Font("Segoe UI", 9F)
            };

            tab.Controls.Add(lblInfo);
        }

        /// <summary>
        /// Same shape as AddLine: a 380x1 panel used as a rule.
        /// </summary>
        private void AddSystemSeparator(TabPage tab, int x, int y) {
            Panel line = new Panel() { 
                Location = new Point(x, y), Size = new Size(380, 1), 
                BackColor = Color.FromArgb(80, 80, 120) 
            };

            tab.Controls.Add(line);
        }

        /// <summary>
        /// Collects every change, applies it to the widget and saves it. The offset, second hand,
        /// 3D and font values are read from their controls, and each of those controls calls this
        /// when it changes.
        /// </summary>
        private void ApplyChanges() {
            // Needs these controls and cboFont to exist. SetupAppearanceTabCompact creates them
            // during construction, before any handler can run.
            this.currentSettings.TimeOffsetHours = (int)this.numTimeOffsetHours.Value;
            this.currentSettings.TimeOffsetMinutes = (int)this.numTimeOffsetMinutes.Value;
            this.currentSettings.ShowSecondHand = this.chkShowSecondHand.Checked;
            this.currentSettings.Is3DNumbers = this.chk3DNumbers.Checked;

            if (this.cboFont.SelectedItem != null) {
                this.currentSettings.FontName = this.cboFont.SelectedItem.ToString();
            }

            // The widget gets a new clone on each call, so later edits here do not reach an
            // instance it already holds. alarmSettings, by contrast, is passed as the shared
            // object itself. UpdateSettings runs first, so the widget has the new values when
            // SaveSettings runs.
            this.parentWidget.UpdateSettings(this.currentSettings.Clone(), this.alarmSettings);
            this.parentWidget.SaveSettings();
        }

        // ============================================================
        // ВКЛАДКА "О ПРОГРАММЕ"
        // ============================================================
        private void SetupAboutTab(TabPage tab) {
            tab.Controls.Clear();
            tab.BackColor = Color.FromArgb(35, 35, 55);
            tab.Padding = new Padding(20, 20, 20, 20);
            tab.AutoScroll = true;
            // The fixed scroll height of 550 covers the last label, which starts at y = 290 and is
            // 180 high, ending at 470.
            tab.AutoScrollMinSize = new Size(0, 550);

            int y = 30;
            int x = 20;

            // НАЗВАНИЕ ПРИЛОЖЕНИЯ
            Label lblAppName = new Label() {
                Text = "DralaVel",
                Location = new Point(x, y),
                Size = new Size(300, 40),
                ForeColor = Color.FromArgb(200, 200, 255),
                Font = new Font("Segoe UI", 22F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            tab.Controls.Add(lblAppName);

            // ВЕРСИЯ
            y += 50;
            Label lblVersionLabel = new Label() {
                Text = "Версия: 1.3.2",
                Location = new Point(x, y),
                Size = new Size(200, 25),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 12F, FontStyle.Bold)
            };
            tab.Controls.Add(lblVersionLabel);

            // РАЗДЕЛИТЕЛЬ
            y += 40;
            AddAboutSeparator(tab, x, y);

            // ОПИСАНИЕ
            y += 15;
            Label lblDescription = new Label() {
                Text = "Это простое минималистичное и удобное приложение-виджет для рабочего стола Windows, с минимальными настройками и встроенным будильником.",
                Location = new Point(x, y),
                Size = new Size(450, 80),
                ForeColor = Color.FromArgb(220, 220, 240),
                Font = new Font("Segoe UI", 10F),
                TextAlign = ContentAlignment.TopLeft
            };
            tab.Controls.Add(lblDescription);

            // РАЗДЕЛИТЕЛЬ
            y += 80;
            AddAboutSeparator(tab, x, y);

            // ОФИЦИАЛЬНЫЙ САЙТ
            y += 15;
            LinkLabel lblWebsiteLink = new LinkLabel() {
                Text = "Официальный сайт: deskclock.example",
                Location = new Point(x, y),
                Size = new Size(300, 25),
                ForeColor = Color.FromArgb(100, 150, 255),
                LinkColor = Color.FromArgb(100, 150, 255),
                ActiveLinkColor = Color.FromArgb(200, 200, 255),
                VisitedLinkColor = Color.FromArgb(150, 100, 200),
                Font = new Font("Segoe UI", 10F)
            };

            // Errors from starting the browser are caught and shown in a message box, so they do
            // not escape the event handler.
            lblWebsiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(delegate(object sender, LinkLabelLinkClickedEventArgs e) {
                try {
                    System.Diagnostics.Process.Start("https://deskclock.example/widget");
                } catch (Exception ex) {
                    MessageBox.Show("Не удалось открыть ссылку: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            });

            tab.Controls.Add(lblWebsiteLink);

            // РАЗДЕЛИТЕЛЬ
            y += 35;
            AddAboutSeparator(tab, x, y);

            // ПОДРОБНОСТИ
            y += 25;
            Label lblDetails = new Label() {
                Text = "© 2026 DralaVel\nРазработчик: Northwind Studio\n\nОсобенности:\n• Простой и минималистичный аналоговый циферблат\n• Настраиваемые цвета и шрифты\n• Встроенный будильник\n• Поддержка пользовательских мелодий MP3 и WAV\n• Возможность отображать поверх всех окон",
                Location = new Point(x, y),
                Size = new Size(440, 180),
                ForeColor = Color.FromArgb(180, 180, 220),
                Font = new Font("Segoe UI", 9F)
            };
            tab.Controls.Add(lblDetails);
        }

        /// <summary>
        /// Same rule shape as the other tabs, but 400 pixels wide instead of 380.
        /// </summary>
        private void AddAboutSeparator(TabPage tab, int x, int y) {
            Panel line = new Panel() {
                Location = new Point(x, y),
                Size = new Size(400, 1),
                BackColor = Color.FromArgb(80, 80, 120)
            };
            tab.Controls.Add(line);
        }
    }
}
