/*
 * Holds one week of a season's schedule as a plain data object. Its attributes drive MVC
 * scaffolding, labels, validation and template choice, and SeasonId ties it to its Season. Nothing
 * here computes or checks how the Sunday date, the day offset and the start times relate.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace AjaxLoadedGridEditing.Models
{
    public class GameWeek
    {
        /// <summary>
        /// Ordered from Sunday backwards, so index n names the day n days before a Sunday: index 0
        /// is Sunday, index 2 is Friday and index 6 is Monday.
        /// </summary>
        public static string[] WeekDayNames = new string[] { "Sunday", "Saturday", "Friday", "Thursday", "Wednesday", "Tuesday", "Monday" };

        private int _gameWeekId;
        private int _weekNumber;
        private DateTime _gameWeekSunday;
        private int _daysFirstGamePriorToSunday;
        private int _gameStartHourET;
        private DateTime _gameStartTimeET;

        private int _seasonId;
        [ScaffoldColumn(false)]
        public int SeasonId
        {
            get { return _seasonId; }
            set { _seasonId = value; }
        }

        [ScaffoldColumn(false)]
        public int GameWeekId
        {
            get { return _gameWeekId; }
            set { _gameWeekId = value; }
        }
        
        /// <summary>
        /// The custom data type name "Integer" lets MVC look up a display or editor template of
        /// that name.
        /// </summary>
        [Required()]
        [DisplayName("Week#")]
        [DataType("Integer")]
        public int WeekNumber
        {
            get { return _weekNumber; }
            set { _weekNumber = value; }
        }

        [Required()]
        [DataType(DataType.Date)]
        [DisplayName("Game Week Sunday")]
        public DateTime GameWeekSunday
        {
            get { return _gameWeekSunday; }
            set { _gameWeekSunday = value; }
        }

        [DisplayName("First Game")]
        public int DaysFirstGamePriorToSunday
        {
            get { return _daysFirstGamePriorToSunday; }
            set { _daysFirstGamePriorToSunday = value; }
        }

        /// <summary>
        /// Hidden from scaffolded views; the visible start-time property below carries the same
        /// label.
        /// </summary>
        [ScaffoldColumn(false)]
        [DataType(DataType.Time)]
        [DisplayName("Game Start ET")]
        public int GameStartHourET
        {
            get { return _gameStartHourET; }
            set { _gameStartHourET = value; }
        }

        [DataType(DataType.Time)]
        [DisplayName("Game Start ET")]
        public DateTime GameStartTimeET
        {
            get { return _gameStartTimeET; }
            set { _gameStartTimeET = value; }
        }
    }
}
