/*
 * Restores the clock widget's saved state from a JSON settings file onto the form: dial
 * appearance, alarm settings, window position and the topmost and taskbar flags. LoadSettings
 * reads the file at GetSettingsPath and parses it untyped with Newtonsoft's dynamic objects. It
 * then copies each property that is present onto a fresh DialModel, the existing alarmSettings
 * object and form fields such as showDate, alarmOpacity and isTopMost. It returns false when the
 * file is missing or an uncaught exception occurs, and true otherwise.
 */
using DralaVel.Models;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DralaVel.Controls
{
    public partial class MainWidget : Form
    {
        /// <summary>
        /// Returns true only if the file exists and every step finishes. An exception raised
        /// partway through still returns false, but any field already assigned before it keeps its
        /// new value.
        /// </summary>
        private bool LoadSettings()
        {
            Console.WriteLine("=== LoadSettings ВЫЗВАН ===");
            var settingsPath = GetSettingsPath();
            Console.WriteLine($"Загрузка настроек из: {settingsPath}");

            // A missing file returns before anything is assigned, so every field keeps the value
            // it had before the call.
            if (!File.Exists(settingsPath))
            {
                Console.WriteLine("Файл настроек НЕ СУЩЕСТВУЕТ");
                return false;
            }

            try
            {
                var json = File.ReadAllText(settingsPath);
                Console.WriteLine($"Файл найден, размер: {json.Length} символов");

                // Without a target type the result is a dynamic JSON object on which a missing
                // property reads as null, which is why each block below tests for null before
                // reading.
                dynamic allSettings = JsonConvert.DeserializeObject(json);
                // The model starts from DialModel's own defaults, so a property absent from the
                // file gets that default rather than the value in the previous currentDial.
                var settingsDial = new DialModel();

                // Загрузка CurrentDial
                if (allSettings.CurrentDial != null)
                {
                    // This inner try covers only the colours. A bad colour string stops the
                    // colours after it: if HourHandColor fails, NumbersColor stays parsed while
                    // the later colours keep their defaults. The settings below are still read.
                    try
                    {
                        // Загрузка цветов чисел
                        if (allSettings.CurrentDial.NumbersColor != null)
                        {
                            // ToString on the JSON value gives the text stored in the file, which
                            // ParseColor turns into a Color.
                            string numbersColorStr = allSettings.CurrentDial.NumbersColor.ToString();
                            Console.WriteLine($"Загрузка NumbersColor: {numbersColorStr}");
                            settingsDial.NumbersColor = ParseColor(numbersColorStr);
                        }

                        // Загрузка цветов стрелок
                        if (allSettings.CurrentDial.HourHandColor != null)
                            settingsDial.HourHandColor = ParseColor(allSettings.CurrentDial.HourHandColor.ToString());

                        if (allSettings.CurrentDial.MinuteHandColor != null)
                            settingsDial.MinuteHandColor = ParseColor(allSettings.CurrentDial.MinuteHandColor.ToString());

                        if (allSettings.CurrentDial.SecondHandColor != null)
                            settingsDial.SecondHandColor = ParseColor(allSettings.CurrentDial.SecondHandColor.ToString());

                        // Загрузка цветов циферблата
                        if (allSettings.CurrentDial.DialBackgroundColor != null)
                            settingsDial.DialBackgroundColor = ParseColor(allSettings.CurrentDial.DialBackgroundColor.ToString());

                        if (allSettings.CurrentDial.DialBorderColor1 != null)
                            settingsDial.DialBorderColor1 = ParseColor(allSettings.CurrentDial.DialBorderColor1.ToString());

                        if (allSettings.CurrentDial.DialBorderColor2 != null)
                            settingsDial.DialBorderColor2 = ParseColor(allSettings.CurrentDial.DialBorderColor2.ToString());
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Ошибка загрузки цветов: {ex.Message}");
                    }

                    // Загрузка остальных настроек
                    if (allSettings.CurrentDial.Is3DNumbers != null)
                        settingsDial.Is3DNumbers = allSettings.CurrentDial.Is3DNumbers;

                    // These assignments convert the JSON value through dynamic binding. A value of
                    // the wrong JSON type throws into the outer catch, which returns false before
                    // currentDial is replaced.
                    if (allSettings.CurrentDial.ShowSecondHand != null)
                        settingsDial.ShowSecondHand = allSettings.CurrentDial.ShowSecondHand;

                    if (allSettings.CurrentDial.FontName != null)
                        settingsDial.FontName = allSettings.CurrentDial.FontName;

                    if (allSettings.CurrentDial.ShowInTaskbar != null)
                        settingsDial.ShowInTaskbar = allSettings.CurrentDial.ShowInTaskbar;

                    if (allSettings.CurrentDial.RunAtStartup != null)
                        settingsDial.RunAtStartup = allSettings.CurrentDial.RunAtStartup;

                    // The date flag goes to the form field, which draws the badge, and to the dial
                    // model, which the settings dialog shows and the next save writes.
                    if (allSettings.CurrentDial.ShowDate != null)
                        showDate = settingsDial.ShowDate = allSettings.CurrentDial.ShowDate;

                    // A width below 1 is replaced with 5, so 0 or -3 become 5 while 2 stays 2.
                    if (allSettings.CurrentDial.BorderWidth != null)
                    {
                        int borderWidth = allSettings.CurrentDial.BorderWidth;
                        if (borderWidth < 1) borderWidth = 5;
                        settingsDial.BorderWidth = borderWidth;
                    }

                    // Minutes are read only when hours are present, so a file holding only
                    // TimeOffsetMinutes leaves both offsets at their defaults.
                    if (allSettings.CurrentDial.TimeOffsetHours != null)
                    {
                        settingsDial.TimeOffsetHours = allSettings.CurrentDial.TimeOffsetHours;
                        settingsDial.TimeOffsetMinutes = allSettings.CurrentDial.TimeOffsetMinutes;
                    }

                    if (allSettings.CurrentDial.WidgetSize != null)
                    {
                        settingsDial.WidgetSize = allSettings.CurrentDial.WidgetSize;
                        Console.WriteLine($"Загружен размер виджета: {settingsDial.WidgetSize}");

                        // Maps the stored index to a square form size: 0 gives 450, 1 gives 350
                        // and 2 gives 300. Any other value, for example 7, also gives 450, but the
                        // model keeps the raw 7.
                        switch (settingsDial.WidgetSize)
                        {
                            case 0: this.Size = new Size(450, 450); break;
                            case 1: this.Size = new Size(350, 350); break;
                            case 2: this.Size = new Size(300, 300); break;
                            default: this.Size = new Size(450, 450); break;
                        }
                    }

                    // currentDial is swapped in only after every CurrentDial field has been read,
                    // so an earlier throw leaves the previous model in place.
                    currentDial = settingsDial;
                    Console.WriteLine($"currentDial после загрузки: WidgetSize={currentDial.WidgetSize}");
                }

                // Загрузка настроек будильника
                if (allSettings.AlarmSettings != null)
                {
                    // The alarm object is updated in place rather than replaced, so properties
                    // missing from the file keep their current values.
                    if (allSettings.AlarmSettings.IsEnabled != null)
                    {
                        alarmSettings.IsEnabled = allSettings.AlarmSettings.IsEnabled;
                        Console.WriteLine($"Загружено состояние будильника: {alarmSettings.IsEnabled}");

                        // Ties alarmOpacity to the loaded flag: enabled gives 1.0 and disabled
                        // gives 0.0.
                        if (alarmSettings.IsEnabled)
                        {
                            alarmOpacity = 1.0f;
                            Console.WriteLine("Будильник включён, установлен alarmOpacity = 1");
                        }
                        else
                        {
                            alarmOpacity = 0.0f;
                        }
                    }

                    if (allSettings.AlarmSettings.AlarmTime != null)
                    {
                        DateTime alarmTime = allSettings.AlarmSettings.AlarmTime;
                        // Only the hour and minute are kept, rebased onto today's date with
                        // seconds set to zero, so a stored 07:30:45 on any day becomes 07:30:00
                        // today.
                        alarmSettings.AlarmTime = new DateTime(
                            DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                            alarmTime.Hour, alarmTime.Minute, 0);
                        Console.WriteLine($"Загружено время будильника: {alarmSettings.AlarmTime:HH:mm}");
                    }

                    if (allSettings.AlarmSettings.SoundPath != null)
                    {
                        alarmSettings.SoundPath = allSettings.AlarmSettings.SoundPath;
                        Console.WriteLine($"Загружен путь к звуку: {alarmSettings.SoundPath}");
                    }

                    if (allSettings.AlarmSettings.PlayDurationMinutes != null)
                        alarmSettings.PlayDurationMinutes = allSettings.AlarmSettings.PlayDurationMinutes;

                    if (allSettings.AlarmSettings.IsLooping != null)
                        alarmSettings.IsLooping = allSettings.AlarmSettings.IsLooping;
                }

                // Позиция окна
                if (allSettings.WindowLocation != null)
                {
                    try
                    {
                        string locationStr = allSettings.WindowLocation.ToString();
                        Console.WriteLine($"Загрузка позиции окна из строки: '{locationStr}'");

                        // Spaces are stripped before splitting, so "120, 45" becomes ("120", "45")
                        // and places the form at (120, 45). Any other number of parts is ignored
                        // silently.
                        var parts = locationStr.Replace(" ", "").Split(',');
                        if (parts.Length == 2)
                        {
                            int x = int.Parse(parts[0]);
                            int y = int.Parse(parts[1]);
                            Location = new Point(x, y);
                            Console.WriteLine($"Позиция окна установлена: ({x}, {y})");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A non-numeric coordinate makes int.Parse throw. That is caught here, and
                        // the start position is set to centre screen instead of failing the whole
                        // load.
                        Console.WriteLine($"Ошибка загрузки позиции: {ex.Message}");
                        StartPosition = FormStartPosition.CenterScreen;
                    }
                }

                // Другие настройки
                if (allSettings.IsTopMost != null)
                    isTopMost = allSettings.IsTopMost;

                // These root-level flags apply to the form itself. The CurrentDial ShowInTaskbar
                // value read earlier only goes into the dial model, and isTopMost only sets the
                // field.
                if (allSettings.ShowInTaskbar != null)
                    ShowInTaskbar = allSettings.ShowInTaskbar;

                Console.WriteLine("Настройки УСПЕШНО загружены");
                return true;
            }
            catch (Exception ex)
            {
                // Any uncaught failure, such as malformed JSON or a type mismatch in a dynamic
                // conversion, ends up here, is logged with its stack trace and reported as false.
                Console.WriteLine($"Ошибка загрузки: {ex.Message}");
                Console.WriteLine($"Стек вызовов: {ex.StackTrace}");
                return false;
            }
        }
    }
}
