/*
 * Carries a season list, one selected season and that season's game weeks as queryables for the
 * views.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.ComponentModel.DataAnnotations;

namespace AjaxLoadedGridEditing.Models
{
    public class GameWeekViewModel
    {
        public IQueryable<Season> Seasons { get; set; }
        public IQueryable<GameWeek> GameWeeks { get; set; }

        public Season ThisSeason { get; set; }
    }
}
