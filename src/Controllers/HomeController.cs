/*
 * Serves the game-week editing page and the Ajax actions behind its Telerik grid and season combo
 * box. Each action reads through GameWeekRepository, which yields view models that each pair a
 * season with its game weeks. The edit actions find or create a GameWeek, change it through the
 * repository, then reload that season's game weeks through GetSeasonGameWeeks and return them
 * wrapped in a GridModel. Views receive their settings through the ViewData keys "mode", "type",
 * "weekDayNames" and "seasonId".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using System.ComponentModel.DataAnnotations;
using Telerik.Web.Mvc;
using Telerik.Web.Mvc.UI;
using Telerik.Web.Mvc.Extensions;
using System.Linq.Expressions;
using System.Web.Security;

using AjaxLoadedGridEditing.Data;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// The constructor sets a default repository, but the property is settable, so it can be
        /// replaced after construction; every action reads through it.
        /// </summary>
        public IGameWeekRepository GameWeekRepository { get; set; }

        public HomeController()
        {
            GameWeekRepository = new GameWeekRepository();

            // Filling ViewData here lets actions other than Index, such as the grid partial, see
            // the weekday names; Index fills it again.
            PopulateWeekDayNames();
        }

        /// <summary>
        /// Pairs a weekday's position with its name so the grid can bind a number to a readable
        /// label.
        /// </summary>
        private class WeekDayName
        {
            public int DayNumber { get; set; }
            public string DayName { get; set; }
        }

        public ActionResult Index(GridEditMode? mode, GridButtonType? type)
        {
            SetModeType(mode, type);
            PopulateWeekDayNames();

            IQueryable<GameWeekViewModel> gameWeekModelList = GameWeekRepository.GameWeekViewModels();
            // Picks the first view model whose season is flagged current; if none is, the view
            // gets a null model.
            GameWeekViewModel thisGameWeekModel = gameWeekModelList.FirstOrDefault(g => g.ThisSeason.IsCurrent == true);

            return View(thisGameWeekModel);
        }

        private void PopulateWeekDayNames()
        {
            // create weekday names in the ViewData for the grid
            int iDayName = 0;
            List<WeekDayName> weekDayNames = new List<WeekDayName>();
            // DayNumber is the zero-based position in GameWeek.WeekDayNames, so the first name
            // gets 0, the second 1, and so on.
            foreach (string weekDayName in GameWeek.WeekDayNames)
            {
                weekDayNames.Add(new WeekDayName { DayNumber = iDayName++, DayName = weekDayName });
            }
            ViewData["weekDayNames"] = weekDayNames.AsEnumerable<WeekDayName>();
        }

        // Setting the grid edit mode and button type in the View.
        private void SetModeType(GridEditMode? mode, GridButtonType? type)
        {
            // When the query string gives no value, the grid uses in-form editing and buttons with
            // both image and text.
            ViewData["mode"] = mode ?? GridEditMode.InForm;
            ViewData["type"] = type ?? GridButtonType.ImageAndText;
        }

        public ActionResult About()
        {
            return View();
        }

        [HttpPost]
        public ActionResult _AjaxSeasonsLoading(string text)
        {
            IQueryable<GameWeekViewModel> gameWeekModelList = GameWeekRepository.GameWeekViewModels();
            // Takes the season list from the first view model; ordering descending on a bool puts
            // the current season first.
            var seasons = gameWeekModelList.FirstOrDefault().Seasons.OrderByDescending(s => s.IsCurrent).ToList(); 
            if (text.HasValue())
            {
                // This is a case-sensitive prefix match, so typing "201" keeps names such as "2012
                // Regular Season".
                seasons = seasons.Where(s => s.SeasonName.StartsWith(text)).ToList();
            }
            // The client gets SeasonId as each item's value and SeasonName as its text.
            return new JsonResult { Data = new SelectList(seasons, "SeasonId", "SeasonName") };
        }

        [GridAction]
        public ActionResult SeasonGameWeeks(int? seasonId)
        {
            // A missing seasonId becomes 0; if no season has that id, GetSeasonGameWeeks returns
            // null and the partial view gets a null model.
            int sId = seasonId ?? 0;
            SetModeType(null, null);
            ViewData["seasonId"] = sId;

            return PartialView("_GameWeeksGrid", GetSeasonGameWeeks(sId));
        }


        [GridAction]
        public ActionResult _SelectAjax(int id)
        {
            GameWeek gameWeek = GameWeekRepository.FindGameWeekById(id);
            if (gameWeek == null)
            {
                return HttpNotFound();
            }
            // Only this action sorts by WeekNumber; the edit actions return the season's weeks in
            // stored order.
            IQueryable<GameWeek> gameWeeks = GetSeasonGameWeeks(gameWeek).OrderBy(g => g.WeekNumber);
            return View(new GridModel(gameWeeks));
        }

        [HttpPost]
        [GridAction]
        public ActionResult _SaveAjax(int id)
        {
            GameWeek gameWeek = GameWeekRepository.FindGameWeekById(id);
            if (gameWeek == null)
            {
                return HttpNotFound();
            }

            // Copies posted form values onto the loaded instance before it is passed to Update.
            TryUpdateModel(gameWeek);

            GameWeekRepository.Update(gameWeek);

            IQueryable<GameWeek> gameWeeks = GetSeasonGameWeeks(gameWeek);
            return View(new GridModel(gameWeeks));
        }

        [GridAction]
        [HttpPost]
        public ActionResult _InsertAjax(int seasonId)
        {
            GameWeek gameWeek = new GameWeek();

            gameWeek.SeasonId = seasonId;

            // The record is inserted only when binding succeeds, but the grid is refreshed either
            // way, so a failed insert returns the season's unchanged list.
            if ( TryUpdateModel(gameWeek))
            {
                GameWeekRepository.Insert(gameWeek);
            }

            IQueryable<GameWeek> gameWeeks = GetSeasonGameWeeks(gameWeek);
            return View(new GridModel(gameWeeks));
        }


        [GridAction]
        [HttpPost]
        public ActionResult _DeleteAjax(int id)
        {
            GameWeek gameWeek = GameWeekRepository.FindGameWeekById(id);

            if (gameWeek != null)
            {
                GameWeekRepository.Delete(gameWeek);
            }
            else
            {
                return HttpNotFound();
            }

            // The deleted object still carries its SeasonId, which is used here to reload the
            // remaining weeks of its season.
            IQueryable<GameWeek> gameWeeks = GetSeasonGameWeeks(gameWeek);

            return View(new GridModel(gameWeeks));
        }

        private IQueryable<GameWeek> GetSeasonGameWeeks(GameWeek gameWeek)
        {
            return GetSeasonGameWeeks(gameWeek.SeasonId);
        }
        private IQueryable<GameWeek> GetSeasonGameWeeks(int seasonId)
        {
            IQueryable<GameWeekViewModel> gameWeekModelList = GameWeekRepository.GameWeekViewModels();
            // Matches on each view model's own season id; an unknown id yields null rather than an
            // empty query.
            GameWeekViewModel gameWeekModel = gameWeekModelList.FirstOrDefault(g => g.ThisSeason.SeasonId == seasonId);
            IQueryable<GameWeek> gameWeeks = gameWeekModel == null ? null : gameWeekModel.GameWeeks;

            return gameWeeks;
        }

    }
}
