/*
 * Checks the season service against the XML files it keeps. Each test deletes those files through
 * FreshService, so the store starts from its seed, then makes changes. It then builds a second
 * SeasonService to prove that the changes were written to disk. The seed holds four seasons of
 * seventeen weeks, with week ids 1 to 68 in season order: season 2 holds 18 to 34 and season 3
 * starts at 35.
 */
using System;
using System.IO;
using System.Linq;
using AjaxLoadedGridEditing.BusinessLayer;
using AjaxLoadedGridEditing.Data;
using AjaxLoadedGridEditing.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AjaxLoadedGridEditing.Tests
{
    // The test command gives this process a scratch HOME, where DiskSeasonRepository keeps its files.
    public class SeasonServiceTests
    {
        public static string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        // Removes the XML files, so that the next store seeds them anew.
        public static SeasonService FreshService()
        {
            foreach (string file in Directory.GetFiles(Home, "*.xml"))
                File.Delete(file);
            return new SeasonService();
        }

        [Fact]
        public void SeedsFourSeasonsOfSeventeenWeeks()
        {
            var service = FreshService();
            Assert.Equal(new[] { "2010", "2011", "2012", "2013" }, service.Seasons().Select(s => s.Year.ToString()));
            // ToList fixes the season list before counting weeks, 4 × 17 = 68 weeks in all.
            Assert.All(service.Seasons().ToList(), s => Assert.Equal(17, service.GameWeeks(s).Count()));
            // Id 68 is the last seeded week, and a separate service must read it from the files.
            Assert.Equal(68, new SeasonService().FindGameWeekById(68).GameWeekId);
            // The week number is looked up inside the 2011 season, so week 2 there is not the week
            // with global id 2.
            Assert.Equal(2, service.FindGameWeekByWeekNumber(service.FindSeasonByFullName("2011 Regular Season"), 2).WeekNumber);
        }

        [Fact]
        public void SeasonUpdateAndDeleteAreKept()
        {
            var service = FreshService();
            Season season = service.FindSeasonById(2);
            season.SeasonName = "Renamed";
            season.IsCurrent = true;
            // The test expects Update of a season to return 1 and the delete of season 3 to return
            // 3.
            Assert.Equal(1, service.Update(season));
            Assert.Equal(3, service.Delete(service.FindSeasonById(3)));

            // A new service rereads the files, so the checks below see only what was saved.
            var reread = new SeasonService();
            Assert.True(reread.FindSeasonByFullName("Renamed").IsCurrent);
            Assert.Null(reread.FindSeasonById(3));
            // Deleting a season also removes its weeks' file, so week 35, the first week of season
            // 3, is gone too.
            Assert.False(File.Exists(Path.Combine(Home, "GameWeek3Repository.xml")));
            Assert.Null(reread.FindGameWeekById(35));
        }

        [Fact]
        public void WeekUpdateAndDeleteAreKept()
        {
            var service = FreshService();
            GameWeek week = service.FindGameWeekById(20);
            week.WeekNumber = 30;
            // The test expects Update of a week to return its id, 20, and the delete of week 21 to
            // return 1.
            Assert.Equal(20, service.Update(week));
            Assert.Equal(1, service.Delete(service.FindGameWeekById(21)));

            var reread = new SeasonService();
            Assert.Equal(30, reread.FindGameWeekById(20).WeekNumber);
            Assert.Null(reread.FindGameWeekById(21));
            // Season 2 had weeks 18 to 34, so removing 21 leaves 16.
            Assert.Equal(16, reread.GameWeeks(reread.FindSeasonById(2)).Count());
        }

        [Fact]
        public void InsertedWeekTakesAnIdAboveAllSeasons()
        {
            var service = FreshService();
            // The new id is one above the highest id across every season (68), not one above
            // season 1's own 17.
            Assert.Equal(69, service.Insert(new GameWeek { SeasonId = 1, WeekNumber = 18 }));

            var reread = new SeasonService();
            Assert.Equal(1, reread.FindGameWeekById(69).SeasonId);
            Assert.Equal(2, reread.FindGameWeekById(18).SeasonId);
        }

        [Fact]
        public void SeasonWithoutWeeksHasAnEmptyList()
        {
            var service = FreshService();
            // The fifth season takes id 5 and has no weeks yet.
            service.Insert(new Season { SeasonName = "2014 Regular Season", Year = 2014 });
            Season season = service.FindSeasonById(5);
            Assert.Empty(service.GameWeeks(season));
            // The count matches the five seasons, including the one with no weeks.
            Assert.Equal(5, new GameWeekRepository().GameWeekViewModels().Count());

            int id = service.Insert(new GameWeek { SeasonId = 5, WeekNumber = 1 });
            Assert.Single(new SeasonService().GameWeeks(season));
            Assert.Equal(1, service.Delete(service.FindGameWeekById(id)));
            Assert.Empty(new SeasonService().GameWeeks(season));
        }

        [Fact]
        public void UnknownIdsChangeNothing()
        {
            var service = FreshService();
            // Id 99 matches nothing, so updates and deletes return 0 rather than throwing.
            Assert.Equal(0, service.Update(new Season { SeasonId = 99 }));
            Assert.Equal(0, service.Delete(new Season { SeasonId = 99 }));
            Assert.Equal(0, service.Update(new GameWeek { GameWeekId = 99, SeasonId = 1 }));
            Assert.Equal(0, service.Delete(new GameWeek { GameWeekId = 99, SeasonId = 1 }));
            // A real week id under an unknown season changes nothing either, so the week is
            // matched within its SeasonId.
            Assert.Equal(0, service.Delete(new GameWeek { GameWeekId = 1, SeasonId = 99 }));
            Assert.Equal(4, new SeasonService().Seasons().Count());
        }
    }
}
