/*
 * Builds per-season view models of game weeks and forwards single game-week edits to an
 * ISeasonService. GameWeekViewModels walks every season and pairs it with its game weeks sorted by
 * week number. It also attaches the complete season list, so a view can show one season while
 * offering all of them.
 */
using System.Collections.Generic;
using System.Linq;
using AjaxLoadedGridEditing.BusinessLayer;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.Data
{
    public class GameWeekRepository : IGameWeekRepository
    {
        public ISeasonService SeasonService { get; set; }

        public GameWeekRepository()
        {
            SeasonService = new SeasonService();
        }
        public GameWeekRepository(ISeasonService seasonService)
        {
            SeasonService = seasonService;
        }
        /// <summary>
        /// Produces one view model per season, in the order the season query yields them; no
        /// seasons gives an empty result. The list itself is filled at once, but each week-number
        /// sort is deferred until that view model's GameWeeks is enumerated.
        /// </summary>
        public IQueryable<GameWeekViewModel> GameWeekViewModels()
        {
            List<GameWeekViewModel> gameWeekViewModelsList = new List<GameWeekViewModel>();
            IQueryable<Season> seasons = SeasonService.Seasons();
            foreach(Season season in seasons)
            {
                var theseGameWeeks = from g in SeasonService.GameWeeks(season)
                                     orderby g.WeekNumber
                                     select g;
                var gameWeekViewModel = new GameWeekViewModel()
                {
                    Seasons = seasons,
                    ThisSeason = season,
                    GameWeeks = theseGameWeeks
                };
                gameWeekViewModelsList.Add(gameWeekViewModel);
            }
            return gameWeekViewModelsList.AsQueryable<GameWeekViewModel>();
        }

        public int Insert(GameWeek gameWeek)
        {
            return SeasonService.Insert(gameWeek);
        }

        public int Update(GameWeek gameWeek)
        {
            return SeasonService.Update(gameWeek);
        }

        public int Delete(GameWeek gameWeek)
        {
            return SeasonService.Delete(gameWeek);
        }

        public GameWeek FindGameWeekById(int id)
        {
            return SeasonService.FindGameWeekById(id);
        }

    }
}
