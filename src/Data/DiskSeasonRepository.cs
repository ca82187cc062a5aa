/*
 * Stores seasons and their game weeks as XML files in the current user's Personal special folder,
 * and keeps both in memory. Seasons live in one file, SeasonRespository.xml. Game weeks live in
 * one file per season, GameWeek{seasonId}Repository.xml, and in memory as a list of lists, where
 * each inner list is identified only by the SeasonId of its first element. The constructor loads
 * both kinds of file, or writes generated sample data when none are found. Each insert, update or
 * delete first changes the in-memory lists and then rewrites the whole file of the season it
 * touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using AjaxLoadedGridEditing.Models;

namespace AjaxLoadedGridEditing.Data
{
    public class DiskSeasonRepository : ISeasonRepository, IDPMRepository<Season>
    {
        // IDPMRepository
        List<Season> _seasons;
        /// <summary>
        /// Full path of the seasons file, set once by the constructor and used by every season save
        /// and load.
        /// </summary>
        string _seasonRepositoryFile;

        // IGameWeekRepository
        List<List<GameWeek>> _gameWeeks;

        public DiskSeasonRepository()
        {
            string repositoryPath = GetRepositoryLocation();

            // The trailing separator lets file names be appended directly to this path.
            string initialRepositoryPath = repositoryPath.Trim() + Path.DirectorySeparatorChar;
            string seasonPath         = "SeasonRespository.xml";
            _seasonRepositoryFile = initialRepositoryPath + seasonPath.Trim();
            // When the file does not exist, sample seasons are generated and written; otherwise
            // they are read from it.
            if (!File.Exists(_seasonRepositoryFile))
            {
                SetupSeasons(initialRepositoryPath);
                SaveSeasons();
            }
            else
                _seasons = LoadSeasons(initialRepositoryPath);

            // The pattern matches files such as GameWeek3Repository.xml; if none are found, sample
            // weeks are generated for four season ids, whatever the seasons file holds.
            string[] repositories = Directory.GetFiles(initialRepositoryPath, "GameWeek*Repository.xml");
            
            if (repositories.Length == 0)
            {
                SetupGameWeeks(initialRepositoryPath);
                SaveGameWeeks();
            }
            else
                LoadGameWeeks(initialRepositoryPath);
        }

        #region IDPMRepository

        public Season FindByFullName(string fullName)
        {
            // Exact, case-sensitive name match; returns null when nothing matches.
            return _seasons.FirstOrDefault(s => s.SeasonName == fullName);
        }

        public IQueryable<Season> All()
        {
            // The queryable wraps the live list, so queries run in memory and see later changes.
            return _seasons.AsQueryable();
        }

        public int Insert(Season toInsert)
        {
            // The new id is the highest existing id plus one, so seasons 1 to 4 give 5. Max throws
            // InvalidOperationException when the list is empty. The method returns the new count,
            // not the id.
            int maxId = _seasons.Select(s=>s.SeasonId).Max();
            toInsert.SeasonId = maxId + 1;
            _seasons.Add(toInsert);
            SaveSeasons();

            return _seasons.Count;
        }

        public int Update(Season toUpdate)
        {
            Season cached = FindById(toUpdate.SeasonId);
            if (cached == null)
                return 0;

            // AutoMapper copies the mapped properties of toUpdate onto the cached instance, so the
            // object held in the list is changed in place before it is saved.
            new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<Season, Season>()).CreateMapper().Map(toUpdate, cached);

            SaveSeasons();

            return 1;
        }

        public int Delete(Season toDelete)
        {
            Season cached = FindById(toDelete.SeasonId);
            if (cached == null)
                return 0;

            _seasons.Remove(cached);

            // delete the season game repository
            DeleteGameRepository(cached.SeasonId);

            SaveSeasons();

            return _seasons.Count;
        }
        #endregion

        public Season FindById(int id)
        {
            return _seasons.FirstOrDefault(s => s.SeasonId == id);
        }

        #region IGameWeekRepository

        public IQueryable<GameWeek> GameWeeks(Season season)
        {
            // A season with no game-week list gets an empty query instead of null.
            List<GameWeek> gameWeeks =  GetSeasonGameWeeks(season.SeasonId) ?? new List<GameWeek>();

            return gameWeeks.AsQueryable<GameWeek>();
        }
        
       #region save/update

        public int Insert(GameWeek gameWeek)
        {
            List<GameWeek> seasonGameWeeks = GetSeasonGameWeeks(gameWeek.SeasonId);
            // ids are unique over all seasons
            int maxId = _gameWeeks.SelectMany(gw => gw).Select(gw => gw.GameWeekId).DefaultIfEmpty().Max() + 1;
            // The DefaultIfEmpty above makes the first id 1 when no game weeks exist; with a
            // highest id of 68 the new one is 69. A season with no list yet gets a new one, which
            // becomes findable once this week is added as its first element.
            if (seasonGameWeeks == null)
            {
                seasonGameWeeks = new List<GameWeek>();
                _gameWeeks.Add(seasonGameWeeks);
            }
            gameWeek.GameWeekId = maxId;
            seasonGameWeeks.Add(gameWeek);

            // Only this season's file is rewritten.
            SaveGameWeeks(gameWeek.SeasonId);

            return maxId;
        }

        public int Update(GameWeek gameWeek)
        {
            GameWeek cached = FindGameWeekById(gameWeek.GameWeekId);
            if (cached != null)
            {
                new AutoMapper.MapperConfiguration(cfg => cfg.CreateMap<GameWeek, GameWeek>()).CreateMapper().Map(gameWeek, cached);

                SaveGameWeeks(gameWeek.SeasonId);

                // Returns the game week's id on success and 0 when no stored week has that id.
                return gameWeek.GameWeekId;
            }
            else
                return 0;
        }

        #endregion

        public int Delete(GameWeek gameWeek)
        {
            List<GameWeek> seasonGameWeeks = GetSeasonGameWeeks(gameWeek.SeasonId);

            if (seasonGameWeeks != null && seasonGameWeeks.Count > 0)
            {
                GameWeek cached = seasonGameWeeks.Find(gw => gw.GameWeekId == gameWeek.GameWeekId);
                if (cached != null)
                {
                    seasonGameWeeks.Remove(cached);
                    // The list can become empty here and stays in _gameWeeks; empty lists never
                    // match GetSeasonGameWeeks, so a later Insert for this season starts a new
                    // list.
                    SaveGameWeeks(gameWeek.SeasonId);
                    return 1;
                }
            }
            return 0;
        }

        public GameWeek FindGameWeekByWeekNumber(Season season, int weekNumber)
        {
            // Returns null when the season has no list or no week with that number.
            List<GameWeek> seasonGameWeeks = GetSeasonGameWeeks(season.SeasonId);
            GameWeek gameWeek = null;
            if (seasonGameWeeks != null)
                gameWeek = seasonGameWeeks.Find(gw => gw.WeekNumber == weekNumber);

            return gameWeek;
        }

        public GameWeek FindGameWeekById(int gameWeekId)
        {
            GameWeek gameWeek = null;
            // Searches season by season and stops at the first match, because game week ids are
            // unique across all seasons.
            foreach (List<GameWeek> seasonGameWeeks in _gameWeeks)
            {
                gameWeek = seasonGameWeeks.Find(g => g.GameWeekId == gameWeekId);
                if (gameWeek != null)
                    break;
            }
            return gameWeek;
        }

        #endregion

        #region IDPMRepository
        private void SaveSeasons()
        {
            // StreamWriter truncates any existing file, so the whole season list is rewritten each
            // time.
            using (TextWriter writer = new StreamWriter(_seasonRepositoryFile))
            {
                var serializer = new XmlSerializer(typeof(List<Season>));
                serializer.Serialize(writer, _seasons);
            }
        }

        private List<Season> LoadSeasons(string repositoryPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<Season>));
            List<Season> seasons;

            using (TextReader reader = new StreamReader(_seasonRepositoryFile))
            {
                seasons = (List<Season>)serializer.Deserialize(reader);
            }
            // An empty file is treated like a missing one. SetupSeasons assigns _seasons and
            // SaveSeasons writes it, so the generated list is the one returned.
            if (seasons.Count == 0)
            {
                SetupSeasons(repositoryPath);
                SaveSeasons();
                seasons = _seasons;
            }

            return seasons;
        }

        private void SetupSeasons(string repositoryPath)
        {
             // create repository for test
            _seasons = new List<Season>();

            DateTime firstSunday = new DateTime(2010, 9, 12);
            // Generates four seasons with ids 1 to 4, one year apart, each named "<year> Regular
            // Season" with a duration of 17.
            for (int i=0; i<4; i++)
            {
                int id = i+1;
                DateTime tmpSunday = firstSunday.AddYears(i);
                // Only the season whose year equals the current year is flagged current; if no
                // generated year matches, no season is current.
                bool isCurrentSeason = (tmpSunday.Year == DateTime.Now.Year);
                int year = tmpSunday.Year;
                string name = year.ToString().Trim() + " Regular Season";

                Season season = new Season { SeasonId = id, 
                    SeasonName = name, 
                    IsCurrent = isCurrentSeason,
                    FirstSunday = tmpSunday,
                    Year = year,
                    Duration = 17
                };
                _seasons.Add(season);
            }

        }

        #endregion

        #region GameWeek Repository methods
        /// <summary>
        /// For season 3 this writes GameWeek3Repository.xml, the same name DeleteGameRepository
        /// removes.
        /// </summary>
        private void SaveGameWeeks(int seasonId)
        {
            // a season whose last week is deleted keeps an empty file
            List<GameWeek> gameWeeks = GetSeasonGameWeeks(seasonId) ?? new List<GameWeek>();

            // currently UI update all the weeks for a season
            // so no need to serialize to check for each week's existence
            string path = GetRepositoryLocation()
                + Path.DirectorySeparatorChar
                + "GameWeek" + seasonId.ToString().Trim()
                + "Repository.xml";
            
            using (TextWriter writer = new StreamWriter(path))
            {
                var serializer = new XmlSerializer(typeof(List<GameWeek>));
                serializer.Serialize(writer, gameWeeks);
            }

        }

        private List<GameWeek> GetSeasonGameWeeks(int seasonId)
        {
            List<GameWeek> seasonGames = null;

            foreach (List<GameWeek> seasonGameWeeks in _gameWeeks)
            {
                // Lists are keyed by their first element, so empty lists are skipped and an
                // unmatched id returns null.
                if (seasonGameWeeks.Count > 0 && seasonGameWeeks.ElementAt(0).SeasonId == seasonId)
                {
                    seasonGames = seasonGameWeeks;
                    break;
                }
            }
            return seasonGames;
        }

        private static string GetRepositoryLocation()
        {
            string path;

            // Personal is the current user's documents folder; every repository file lives
            // directly in it.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            
            return path;
        }

        private void SetupGameWeeks(string repositoryPath)
        {
            // create repository for test
            _gameWeeks = new List<List<GameWeek>>();

            DateTime firstSunday = new DateTime(2010, 9, 12);
            int id = 1;
            // Ids run on across seasons, so season 1 gets 1 to 17 and season 2 gets 18 to 34, up
            // to 68. Each season has weeks 1 to 17, each a week after the last, starting at hour
            // 13 of its Sunday.
            for (int i=0; i<4; i++)
            {
                int seasonId = i+1;

                DateTime tmpSunday = firstSunday.AddYears(i);

                List<GameWeek> gameWeeks = new List<GameWeek>();
                for (int j=1; j<18; j++)
                {
                    gameWeeks.Add(new GameWeek {
                        GameWeekId = id++, 
                        SeasonId = seasonId, 
                        WeekNumber = j, 
                        GameWeekSunday = tmpSunday, 
                        DaysFirstGamePriorToSunday = 0, 
                        GameStartHourET = 13, 
                        GameStartTimeET = tmpSunday.AddHours(13)
                    }
                    );
                    tmpSunday = tmpSunday.AddDays(7);
                }
                _gameWeeks.Add(gameWeeks);
            }
        }

        /// <summary>
        /// Writes one file per non-empty season list; empty lists get no file.
        /// </summary>
        private void SaveGameWeeks()
        {
            foreach (List<GameWeek> seasonGameWeeks in _gameWeeks)
            {
                if (seasonGameWeeks.Count > 0)
                {
                    // all game weeks per season
                    SaveGameWeeks(seasonGameWeeks.ElementAt(0).SeasonId);
                }
            }
        }

        private void LoadGameWeeks(string repositoryPath)
        {
            string[] repositories = Directory.GetFiles(repositoryPath, "GameWeek*Repository.xml");

            #region load weeks

            if (_gameWeeks == null)
                _gameWeeks = new List<List<GameWeek>>();

            foreach (string repositoryFile in repositories)
            {
                // check if empty and if not does it serialize
                if (repositoryFile.EndsWith("xml") && new FileInfo(repositoryFile).Length > 0)
                {
                    try
                    {
                        var serializer = new XmlSerializer(typeof(List<GameWeek>));
                        List<GameWeek> seasonGameWeeks = null;
                        using (TextReader reader = new StreamReader(repositoryFile))
                        {
                            seasonGameWeeks = (List<GameWeek>)serializer.Deserialize(reader);
                        }
                        if (seasonGameWeeks != null)
                        {
                            _gameWeeks.Add(seasonGameWeeks);
                        }

                    }
                    catch (NullReferenceException)
                    {
                        throw;
                    }
                    catch(Exception)
                    {
                        // ignore
                    }
                }
            }

            // If no file yielded a list, sample weeks are generated, which replaces _gameWeeks,
            // and every season's file is rewritten.
            if (_gameWeeks.Count == 0)
            {
                SetupGameWeeks(repositoryPath);
                SaveGameWeeks();
            }

            #endregion

        }

        private void DeleteGameRepository(int seasonId)
        {
            // remove the game weeks for the season as well
            List<GameWeek> gameWeeks = GetSeasonGameWeeks(seasonId);
            // Drops the in-memory list first, so lookups for this season return null even when the
            // file is absent.
            if (gameWeeks != null)
                _gameWeeks.Remove(gameWeeks);

            string path = GetRepositoryLocation()
                + Path.DirectorySeparatorChar
                + "GameWeek" + seasonId.ToString().Trim()
                + "Repository.xml";

            if (File.Exists(path))
                File.Delete(path);
        }

        #endregion

    }
}
