/*
 * Declares the season and game-week operations the business layer offers. SeasonService implements
 * it by forwarding each call to an ISeasonRepository, and GameWeekRepository consumes it.
 */
using System.Linq;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.BusinessLayer
{
    public interface ISeasonService
    {
        IQueryable<Season> Seasons();
        int Insert(Season toInsert);
        int Update(Season toUpdate);
        int Delete(Season toDelete);
        Season FindSeasonByFullName(string seasonFullName);
        Season FindSeasonById(int id);
        IQueryable<GameWeek> GameWeeks(Season season);
        int Insert(GameWeek toInsert);
        int Update(GameWeek toUpdate);
        int Delete(GameWeek toDelete);
        GameWeek FindGameWeekByWeekNumber(Season season, int weekNumber);
        GameWeek FindGameWeekById(int id);
    }
}
