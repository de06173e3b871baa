using System;

namespace DralaVel.Models
{
    /// <summary>
    /// Plain settings holder for one alarm. It does no validation, so callers must handle an empty
    /// SoundPath or a zero or negative PlayDurationMinutes.
    /// </summary>
    public class AlarmSettings
    {
        public bool IsEnabled { get; set; }
        public DateTime AlarmTime { get; set; }
        public string SoundPath { get; set; }
        public int PlayDurationMinutes { get; set; } // Сколько минут играть
        public bool IsLooping { get; set; } // Зациклить звук
        
        public AlarmSettings()
        {
            IsEnabled = false;
            // The date part is the current local day at construction time and the Kind is
            // Unspecified. Only the 12:00:00 time of day is a fixed default.
            AlarmTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0); // 12:00 по умолчанию
            SoundPath = ""; // По умолчанию без звука
            PlayDurationMinutes = 3; // Играть 3 минуты по умолчанию
            IsLooping = true; // Зациклить по умолчанию
        }
    }
}
