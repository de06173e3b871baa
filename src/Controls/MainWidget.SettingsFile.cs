/*
 * Reads and writes the widget's settings as a JSON file. GetSettingsPath picks the file's
 * location, and SaveSettings writes the current dial, alarm and window state there. ParseColor
 * turns colour text back into a Color and falls back to white on any bad input. SetDefaultSize
 * resets both the form and the dial's stored size to the smallest standard size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;

namespace DralaVel.Controls
{
    public partial class MainWidget : Form
    {
        /// <summary>
        /// Takes either a colour name or comma-separated "r, g, b" text and never throws, because
        /// every failure ends in Color.White.
        /// </summary>
        private Color ParseColor(string colorStr)
        {
            try
            {
                // Text without a comma goes to FromName, which does not throw on an unknown name
                // but returns an empty colour, so only a known name is kept.
                if (!colorStr.Contains(","))
                {
                    Color namedColor = Color.FromName(colorStr);
                    return namedColor.IsKnownColor ? namedColor : Color.White;
                }

                string[] parts = colorStr.Split(',');
                // For example, "255, 128, 0" gives the colour (255, 128, 0). Any parts after the
                // third are ignored, so "10,20,30,40" reads as (10, 20, 30). Fewer than three
                // parts, such as "10,20", drops through to white.
                if (parts.Length >= 3)
                {
                    int r = int.Parse(parts[0].Trim());
                    int g = int.Parse(parts[1].Trim());
                    int b = int.Parse(parts[2].Trim());
                    // The three-argument FromArgb always sets alpha to 255, so the colour comes
                    // back fully opaque.
                    return Color.FromArgb(r, g, b);
                }

                return Color.White;
            }
            catch (Exception ex)
            {
                // This catch covers non-numeric parts that int.Parse rejects and channel values
                // outside 0–255 that FromArgb rejects. A null input also lands here, because
                // Contains fails on it.
                Console.WriteLine($"Ошибка парсинга цвета '{colorStr}': {ex.Message}");
                return Color.White;
            }
        }

        /// <summary>
        /// An existing file in the program folder wins over one in AppData\DralaVel. The same path
        /// is used for both reading and writing.
        /// </summary>
        private string GetSettingsPath()
        {
            // 1. СНАЧАЛА проверяем папку программы
            string exeSettingsPath = Path.Combine(Application.StartupPath, "dralavel_settings.json");
            if (File.Exists(exeSettingsPath))
            {
                Console.WriteLine($"Найден файл настроек в папке программы: {exeSettingsPath}");
                return exeSettingsPath;
            }

            // 2. Если нет - проверяем AppData
            string appDataSettingsPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "DralaVel",
                "dralavel_settings.json");

            if (File.Exists(appDataSettingsPath))
            {
                Console.WriteLine($"Найден файл настроек в AppData: {appDataSettingsPath}");
                return appDataSettingsPath;
            }

            // 3. Если нет ни там ни там - сохраняем в папку программы
            Console.WriteLine($"Файл настроек не найден, будет создан в: {exeSettingsPath}");
            // When neither file exists, the program folder is the default. A write there can fail
            // if that folder is not writable, and SaveSettings only logs that failure.
            return exeSettingsPath;
        }

        /// <summary>
        /// Writes a snapshot of currentDial, alarmSettings and the form's state over the file
        /// chosen by GetSettingsPath. The JSON groups these under the CurrentDial and AlarmSettings
        /// keys.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                // 1. Выбираем подходящий путь для сохранения
                string settingsPath = GetSettingsPath();
                Console.WriteLine($"=== СОХРАНЕНИЕ НАСТРОЕК ===");
                Console.WriteLine($"Путь: {settingsPath}");
                Console.WriteLine($"Размер виджета: {currentDial.WidgetSize}");
                Console.WriteLine($"Время будильника: {alarmSettings.AlarmTime:HH:mm}");
                Console.WriteLine($"Будильник активен: {alarmSettings.IsEnabled}");
                Console.WriteLine($"Показывать секундную: {currentDial.ShowSecondHand}");

                // 2. Формируем JSON
                string json = JsonConvert.SerializeObject(new
                {
                    CurrentDial = new
                    {
                        NumbersColor = currentDial.NumbersColor,
                        HourHandColor = currentDial.HourHandColor,
                        MinuteHandColor = currentDial.MinuteHandColor,
                        SecondHandColor = currentDial.SecondHandColor,
                        Is3DNumbers = currentDial.Is3DNumbers,
                        DialBackgroundColor = currentDial.DialBackgroundColor,
                        DialBorderColor1 = currentDial.DialBorderColor1,
                        DialBorderColor2 = currentDial.DialBorderColor2,
                        FontName = currentDial.FontName,
                        ShowSecondHand = currentDial.ShowSecondHand,
                        TimeOffsetHours = currentDial.TimeOffsetHours,
                        TimeOffsetMinutes = currentDial.TimeOffsetMinutes,
                        ShowInTaskbar = currentDial.ShowInTaskbar,
                        RunAtStartup = currentDial.RunAtStartup,
                        WidgetSize = currentDial.WidgetSize,
                        BorderWidth = currentDial.BorderWidth,
                        ShowDate = currentDial.ShowDate
                    },
                    AlarmSettings = new
                    {
                        IsEnabled = alarmSettings.IsEnabled,
                        AlarmTime = new DateTime(2000, 1, 1,
                            alarmSettings.AlarmTime.Hour,
                            alarmSettings.AlarmTime.Minute, 0),
                        SoundPath = alarmSettings.SoundPath,
                        PlayDurationMinutes = alarmSettings.PlayDurationMinutes,
                        IsLooping = alarmSettings.IsLooping
                    },
                    IsTopMost = isTopMost,
                    WindowLocation = $"{Location.X}, {Location.Y}",
                    ShowInTaskbar ,
                }, Formatting.Indented);

                // The saved alarm time keeps only its hour and minute, placed on a fixed date. For
                // example, 07:30:45 is stored as 2000-01-01 07:30:00. ShowInTaskbar is written
                // twice: once inside CurrentDial from the dial, and once at the top level from the
                // form's own property.
                File.WriteAllText(settingsPath, json);
                Console.WriteLine("Настройки успешно сохранены");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a caller cannot tell whether the save
                // succeeded.
                Console.WriteLine($"Ошибка сохранения: {ex.Message}");
            }
        }

        /// <summary>
        /// Resets the widget to its standard size.
        /// </summary>
        private void SetDefaultSize()
        {
            // Используем минимальный размер (450x450 по умолчанию)
            this.Size = new Size(450, 450);
            // Zero marks the standard size, and it must match the 450x450 set on the form just
            // above it.
            currentDial.WidgetSize = 0; // 0 = минимальный размер
        }
    }
}
