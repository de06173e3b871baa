/*
 * Holds the full set of clock face settings: the colors of numbers, hands, background and two
 * borders, the font, visibility flags, time offsets, border width, widget size and window options.
 * The constructor gives every setting a default value. Clone copies those settings into a fresh
 * instance, so one copy can be edited without touching the other.
 */
using System.Drawing;
using System.Collections.Generic;

namespace DralaVel.Models
{
    public class DialModel
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public Color NumbersColor { get; set; }
        public Color HourHandColor { get; set; }
        public Color MinuteHandColor { get; set; }
        public Color SecondHandColor { get; set; }
        public bool Is3DNumbers { get; set; }
        public Color DialBackgroundColor { get; set; }
        public Color DialBorderColor1 { get; set; }
        public Color DialBorderColor2 { get; set; }
        public string FontName { get; set; }
        public bool ShowSecondHand { get; set; }
        public int TimeOffsetHours { get; set; } // Смещение часов
        public int TimeOffsetMinutes { get; set; } // Смещение минут
        public int BorderWidth { get; set; } // Ширина границы
        public bool ShowDate { get; set; } // Отображать дату
        public bool ShowInTaskbar { get; set; } // Отображать окно в панели задач
        public bool RunAtStartup { get; set; } // Запускать с Windows
        public int WidgetSize { get; set; } // Размер виджета
        
        // Доступные темы
        public List<DialTheme> AvailableThemes { get; set; }
        
        public DialModel()
        {
            // The list starts empty rather than null, so callers can add to it or loop over it on
            // a new instance without a null check.
            AvailableThemes = new List<DialTheme>();
            // Значения по умолчанию
            NumbersColor = Color.White;
            HourHandColor = Color.White;
            MinuteHandColor = Color.White;
            SecondHandColor = Color.FromArgb(255, 100, 100);
            DialBackgroundColor = Color.FromArgb(30, 30, 60);
            DialBorderColor1 = Color.FromArgb(100, 150, 255);
            DialBorderColor2 = Color.FromArgb(150, 100, 255);
            FontName = "Segoe UI";
            ShowSecondHand = true;
            TimeOffsetHours = 0;
            TimeOffsetMinutes = 0;
            ShowInTaskbar = true; // По умолчанию окно отображается в панели задач
            RunAtStartup = false; // По умолчанию не запускается с Windows
            WidgetSize = 0; // Базовый размер
            BorderWidth = 5; // Стандартная ширина границы
            ShowDate = true; // Дата показывается по умолчанию
        }
        
        /// <summary>
        /// Copies every setting except AvailableThemes. The object initializer runs after the
        /// constructor, so the clone keeps its own new empty theme list instead of sharing the
        /// original's. Color is a value type, so later color changes on either copy stay separate.
        /// Any property added later must also be listed here, or clones will fall back to its
        /// constructor default.
        /// </summary>
        public DialModel Clone()
        {
            return new DialModel
            {
                Name = this.Name,
                Author = this.Author,
                NumbersColor = this.NumbersColor,
                HourHandColor = this.HourHandColor,
                MinuteHandColor = this.MinuteHandColor,
                SecondHandColor = this.SecondHandColor,
                Is3DNumbers = this.Is3DNumbers,
                DialBackgroundColor = this.DialBackgroundColor,
                DialBorderColor1 = this.DialBorderColor1,
                DialBorderColor2 = this.DialBorderColor2,
                FontName = this.FontName,
                ShowSecondHand = this.ShowSecondHand,
                TimeOffsetHours = this.TimeOffsetHours,
                TimeOffsetMinutes = this.TimeOffsetMinutes,
                ShowInTaskbar = this.ShowInTaskbar,
                RunAtStartup = this.RunAtStartup,
                WidgetSize = this.WidgetSize,
                BorderWidth = this.BorderWidth,
                ShowDate = this.ShowDate
            };
        }
    }
}
