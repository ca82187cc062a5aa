/*
 * Extends the generic season CRUD contract with lookup by full name and with game-week storage, so
 * one repository persists both seasons and their game weeks.
 */
using System.Linq;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.Data
{
    public interface ISeasonRepository : IDPMRepository<Season>
    {
        Season FindByFullName(string fullName);
        IQueryable<GameWeek> GameWeeks(Season season);
        int Insert(GameWeek gameWeek);
        int Update(GameWeek gameWeek);
        int Delete(GameWeek gameWeek);
        GameWeek FindGameWeekByWeekNumber(Season season, int gameWeekNumber);
        GameWeek FindGameWeekById(int gameWeekId);
    }
}
