/*
 * Describes one season as a plain data object. Its attributes give MVC scaffolding its labels,
 * hide the SeasonId key, and mark the name, duration, first Sunday and year as required. GameWeek
 * records point back to it through their SeasonId.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace AjaxLoadedGridEditing.Models
{
    public class Season
    {
        

        private int _seasonId;
        private string _seasonName;
        private bool _isCurrent;
        /// <summary>
        /// A 16-bit field, so Duration holds at most 32767.
        /// </summary>
        private Int16 _duration;
        private DateTime _firstSunday;
        private int _year;


        [Required]
        [DisplayName("Season")]
        public string SeasonName
        {
            get { return _seasonName; }
            set { _seasonName = value; }
        }

        /// <summary>
        /// Hidden from scaffolded forms; GameWeek.SeasonId refers to this value.
        /// </summary>
        [ScaffoldColumn(false)]
        public int SeasonId
        {
            get { return _seasonId; }
            set { _seasonId = value; }
        }

        [DisplayName("Current")]
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set { _isCurrent = value; }
        }
        
        [Required]
        [DisplayName("Duration")]
        public Int16 Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        [Required]
        [DataType(DataType.Date)]
        [DisplayName("First Sunday")]
        public DateTime FirstSunday
        {
            get { return _firstSunday; }
            set { _firstSunday = value; }
        }
        
        [Required]
        [DisplayName("Year")]
        public int Year
        {
            get { return _year; }
            set { _year = value; }
        }
    }
}
