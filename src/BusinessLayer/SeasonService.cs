/*
 * Passes every season and game-week operation straight through to an ISeasonRepository and returns
 * its results unchanged. The repository comes from the constructor, or is a new
 * DiskSeasonRepository by default. It can be replaced later through the public property, which
 * redirects every later call. No validation, caching or transactions are added here.
 */
using System.Linq;
using AjaxLoadedGridEditing.Data;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.BusinessLayer
{
    public class SeasonService : ISeasonService
    {
        /// <summary>
        /// Read on every call rather than captured, so assigning a different repository takes
        /// effect at once; if it is null, every method throws a NullReferenceException.
        /// </summary>
        public ISeasonRepository SeasonRepository { get; set; }
        public SeasonService()
        {
            SeasonRepository = new DiskSeasonRepository();
        }
        public SeasonService(ISeasonRepository seasonRepository)
        {
            SeasonRepository = seasonRepository;
        }

        #region ISeasonService Members

        public IQueryable<Season> Seasons()
        {
            return SeasonRepository.All();
        }

        public int Insert(Season toInsert)
        {
            return SeasonRepository.Insert(toInsert);
        }

        public int Update(Season toUpdate)
        {
            return SeasonRepository.Update(toUpdate);
        }

        public int Delete(Season toDelete)
        {
            return SeasonRepository.Delete(toDelete);
        }

        public Season FindSeasonByFullName(string seasonFullName)
        {
            return SeasonRepository.FindByFullName(seasonFullName);
        }

        public Season FindSeasonById(int id)
        {
            return SeasonRepository.FindById(id);
        }

        public IQueryable<GameWeek> GameWeeks(Season season)
        {
            return SeasonRepository.GameWeeks(season);
        }

        /// <summary>
        /// These three overloads take a GameWeek and are chosen at compile time by argument type
        /// over the Season overloads above.
        /// </summary>
        public int Insert(GameWeek toInsert)
        {
            return SeasonRepository.Insert(toInsert);
        }

        public int Update(GameWeek toUpdate)
        {
            return SeasonRepository.Update(toUpdate);
        }

        public int Delete(GameWeek toDelete)
        {
            return SeasonRepository.Delete(toDelete);
        }

        public GameWeek FindGameWeekByWeekNumber(Season season, int weekNumber)
        {
            return SeasonRepository.FindGameWeekByWeekNumber(season, weekNumber);
        }

        public GameWeek FindGameWeekById(int id)
        {
            return SeasonRepository.FindGameWeekById(id);
        }
        #endregion ISeasonService Members
    }
}
