/*
 * Contract GameWeekRepository fulfils: per-season game-week view models, plus insert, update,
 * delete and lookup by id of single game weeks.
 */
using System.Linq;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.Data
{
    public interface IGameWeekRepository
    {
        IQueryable<GameWeekViewModel> GameWeekViewModels();
        int Insert(GameWeek gameWeek);
        int Update(GameWeek gameWeek);
        int Delete(GameWeek gameWeek);
        GameWeek FindGameWeekById(int id);
    }
}
