/*
 * Defines a named color scheme for the clock face and supplies a fixed catalogue of such schemes.
 * A theme carries only seven colors, which DialModel also has under the same names. It holds no
 * font, flags, offsets or sizes. GetPresetThemes builds the catalogue anew on each call from
 * literal values written in the code, so nothing is read from disk or cached between calls.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DralaVel.Models
{
    /// <summary>
    /// Name and Description are plain text set for each preset. Nothing in this class checks them
    /// for uniqueness or emptiness, and no property has validation.
    /// </summary>
    public class DialTheme
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// In every preset the numbers, the hour hand and the minute hand share one color, so each
        /// entry below sets all three to the same value.
        /// </summary>
        public Color NumbersColor { get; set; }
        public Color HourHandColor { get; set; }
        public Color MinuteHandColor { get; set; }
        /// <summary>
        /// Every preset uses the same second hand color, 255,100,100, so it is the one color that
        /// does not change from theme to theme.
        /// </summary>
        public Color SecondHandColor { get; set; }
        /// <summary>
        /// The background values in the presets are all dark, with each RGB component at most 60,
        /// as in 30,30,60 for the first entry.
        /// </summary>
        public Color DialBackgroundColor { get; set; }
        /// <summary>
        /// This class only stores the two border colors and does not combine or order them in any
        /// way.
        /// </summary>
        public Color DialBorderColor1 { get; set; }
        /// <summary>
        /// DialBorderColor2 differs from DialBorderColor1 in every preset, so the pair never
        /// reduces to a single color.
        /// </summary>
        public Color DialBorderColor2 { get; set; }
        
        /// <summary>
        /// Returns a list of eleven new DialTheme objects in a fixed order, with the classic theme
        /// first. Each call creates fresh instances and a fresh list. A caller may therefore change
        /// a returned theme, or add to and remove from the list, without affecting the result of
        /// later calls.
        /// </summary>
        public static List<DialTheme> GetPresetThemes()
        {
            // Color.FromArgb with three arguments sets red, green and blue and makes alpha 255, so
            // every preset color is fully opaque. Color.White is opaque as well.
            return new List<DialTheme>
            {
                new DialTheme
                {
                    // The colors of this first entry match the defaults set in the DialModel
                    // constructor, so a new DialModel already carries this theme's colors. Entries
                    // keep this order in the returned list, so inserting a new one shifts the
                    // index of every later entry.
                    Name = "Классический",
                    Description = "Элегантные сине-фиолетовые тона",
                    NumbersColor = Color.White,
                    HourHandColor = Color.White,
                    MinuteHandColor = Color.White,
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(30, 30, 60),
                    DialBorderColor1 = Color.FromArgb(100, 150, 255),
                    DialBorderColor2 = Color.FromArgb(150, 100, 255)
                },
                new DialTheme
                {
                    Name = "Золотой",
                    Description = "Роскошные золотые акценты",
                    NumbersColor = Color.FromArgb(255, 215, 0),
                    HourHandColor = Color.FromArgb(255, 215, 0),
                    MinuteHandColor = Color.FromArgb(255, 215, 0),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(20, 20, 40),
                    DialBorderColor1 = Color.FromArgb(255, 215, 0),
                    DialBorderColor2 = Color.FromArgb(255, 165, 0)
                },
                new DialTheme
                {
                    Name = "Ледяной",
                    Description = "Свежие голубые оттенки",
                    NumbersColor = Color.FromArgb(173, 216, 230),
                    HourHandColor = Color.FromArgb(173, 216, 230),
                    MinuteHandColor = Color.FromArgb(173, 216, 230),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(25, 25, 50),
                    DialBorderColor1 = Color.FromArgb(0, 191, 255),
                    DialBorderColor2 = Color.FromArgb(135, 206, 235)
                },
                new DialTheme
                {
                    Name = "Розовое золото",
                    Description = "Нежные розовые переливы",
                    NumbersColor = Color.FromArgb(255, 182, 193),
                    HourHandColor = Color.FromArgb(255, 182, 193),
                    MinuteHandColor = Color.FromArgb(255, 182, 193),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(40, 20, 35),
                    DialBorderColor1 = Color.FromArgb(255, 105, 180),
                    DialBorderColor2 = Color.FromArgb(219, 112, 147)
                },
                new DialTheme
                {
                    Name = "Космический",
                    Description = "Тёмные космические тона",
                    NumbersColor = Color.FromArgb(0, 255, 255),
                    HourHandColor = Color.FromArgb(0, 255, 255),
                    MinuteHandColor = Color.FromArgb(0, 255, 255),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(10, 10, 30),
                    DialBorderColor1 = Color.FromArgb(75, 0, 130),
                    DialBorderColor2 = Color.FromArgb(138, 43, 226)
                },
                new DialTheme
                {
                    Name = "Изумрудный",
                    Description = "Свежие зелёные оттенки",
                    NumbersColor = Color.FromArgb(144, 238, 144),
                    HourHandColor = Color.FromArgb(144, 238, 144),
                    MinuteHandColor = Color.FromArgb(144, 238, 144),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(20, 35, 20),
                    DialBorderColor1 = Color.FromArgb(0, 255, 127),
                    DialBorderColor2 = Color.FromArgb(50, 205, 50)
                },
                new DialTheme
                {
                    Name = "Рубиновый",
                    Description = "Насыщенные красные тона",
                    NumbersColor = Color.FromArgb(255, 200, 200),
                    HourHandColor = Color.FromArgb(255, 200, 200),
                    MinuteHandColor = Color.FromArgb(255, 200, 200),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(40, 20, 20),
                    DialBorderColor1 = Color.FromArgb(255, 69, 0),
                    DialBorderColor2 = Color.FromArgb(220, 20, 60)
                },
                new DialTheme
                {
                    Name = "Сапфировый",
                    Description = "Глубокие синие тона",
                    NumbersColor = Color.FromArgb(200, 200, 255),
                    HourHandColor = Color.FromArgb(200, 200, 255),
                    MinuteHandColor = Color.FromArgb(200, 200, 255),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(20, 20, 50),
                    DialBorderColor1 = Color.FromArgb(0, 0, 255),
                    DialBorderColor2 = Color.FromArgb(100, 149, 237)
                },
                new DialTheme
                {
                    Name = "Аметистовый",
                    Description = "Фиолетовые переливы",
                    NumbersColor = Color.FromArgb(230, 200, 255),
                    HourHandColor = Color.FromArgb(230, 200, 255),
                    MinuteHandColor = Color.FromArgb(230, 200, 255),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(30, 20, 45),
                    DialBorderColor1 = Color.FromArgb(156, 81, 182),
                    DialBorderColor2 = Color.FromArgb(218, 112, 214)
                },
                new DialTheme
                {
                    Name = "Тёплый закат",
                    Description = "Оранжево-розовые тона",
                    NumbersColor = Color.FromArgb(255, 240, 200),
                    HourHandColor = Color.FromArgb(255, 240, 200),
                    MinuteHandColor = Color.FromArgb(255, 240, 200),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(45, 25, 20),
                    DialBorderColor1 = Color.FromArgb(255, 140, 0),
                    DialBorderColor2 = Color.FromArgb(255, 69, 0)
                },
                new DialTheme
                {
                    Name = "Мятный",
                    Description = "Свежие мятные оттенки",
                    NumbersColor = Color.FromArgb(200, 255, 220),
                    HourHandColor = Color.FromArgb(200, 255, 220),
                    MinuteHandColor = Color.FromArgb(200, 255, 220),
                    SecondHandColor = Color.FromArgb(255, 100, 100),
                    DialBackgroundColor = Color.FromArgb(20, 40, 30),
                    DialBorderColor1 = Color.FromArgb(0, 255, 128),
                    DialBorderColor2 = Color.FromArgb(60, 179, 113)
                }
            };
        }
    }
}
