/*
 * Runs the web site as a separate process and drives it over HTTP, checking its pages and its grid
 * JSON against the files that SeasonService reads. Site starts the process once for the whole
 * class, waits until it answers, and stops it on dispose. Each SiteTests instance starts from
 * freshly seeded files. It sets up state through the service for the site to read, then rereads
 * what the site saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using AjaxLoadedGridEditing.BusinessLayer;
using AjaxLoadedGridEditing.Models;
using Xunit;

namespace AjaxLoadedGridEditing.Tests
{
    // The site started with the README's start command on free loopback ports; it shares this
    // process's scratch HOME.
    public class Site : IDisposable
    {
        readonly Process process;
        readonly HttpClient client = new HttpClient();

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the first folder that holds start.sh.
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root);
            var start = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = root, UseShellExecute = false };
            // Both ports go to the site through the environment, and the client's base address is
            // built from PORT.
            start.EnvironmentVariables["PORT"] = FreePort().ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
            process = Process.Start(start);
            client.BaseAddress = new Uri("http://127.0.0.1:" + start.EnvironmentVariables["PORT"] + "/");
            // Marks every request as Ajax, which makes the grid actions answer with JSON instead
            // of a view.
            client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
            // Polls the About page once a second. The filter swallows a failure only while the
            // three-minute deadline holds and the process is alive; after that the exception
            // escapes the constructor.
            for (DateTime deadline = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
            {
                try { Get("Home/About"); break; }
                catch (Exception) when (DateTime.Now < deadline && !process.HasExited) { }
            }
        }

        static int FreePort()
        {
            // Binding port 0 lets the OS pick a free port, which is read and released at once so
            // the site can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public HttpResponseMessage Send(string url, params string[] fields)
        {
            // Fields alternate name and value, so their count must be even, and a repeated name
            // keeps its last value.
            var form = new Dictionary<string, string>();
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            // Unlike Post, returns the response whatever its status, for tests that expect errors.
            return client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        }

        public string Get(string url)
        {
            return client.GetAsync(url).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        public string Post(string url, params string[] fields)
        {
            return Send(url, fields).EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        public T Post<T>(string url, params string[] fields)
        {
            return new JavaScriptSerializer().Deserialize<T>(Post(url, fields));
        }

        public void Dispose()
        {
            // Sends SIGTERM to the started process, then waits up to 30 seconds for it to end.
            Process.Start("bash", "-c \"kill -TERM " + process.Id + "\"").WaitForExit();
            process.WaitForExit(30000);
        }
    }

    /// <summary>
    /// The lower-case property names match the data and total keys of the grid JSON.
    /// </summary>
    public class GridResult
    {
        public List<GameWeek> data { get; set; }
        public int total { get; set; }
    }

    public class SiteTests : IClassFixture<Site>
    {
        readonly Site site;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from freshly seeded
        /// files.
        /// </summary>
        readonly SeasonService service = SeasonServiceTests.FreshService();

        public SiteTests(Site site)
        {
            this.site = site;
        }

        static List<string> Rows(string html)
        {
            return Regex.Matches(html, "<tr data-id=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        [Fact]
        public void AboutAndErrorPages()
        {
            Assert.Contains("<h2>About</h2>", site.Get("Home/About"));
            // An insert posted without seasonId fails, and the site answers 500 with its error
            // page.
            HttpResponseMessage error = site.Send("Home/_InsertAjax");
            Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
            Assert.Contains("Sorry, an error occurred", error.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void HomePageShowsTheCurrentSeasonInTheChosenMode()
        {
            // No seeded season is current, so the page shows the season picker and no grid rows.
            string noCurrent = site.Get("?mode=PopUp&type=BareImage");
            Assert.Contains("<option selected=\"selected\">PopUp</option>", noCurrent);
            Assert.Contains("seasonPicker", noCurrent);
            Assert.Empty(Rows(noCurrent));

            Season season = service.FindSeasonById(2);
            season.IsCurrent = true;
            service.Update(season);
            string page = site.Get("?mode=InLine&type=Text");
            Assert.Contains("data-season=\"2\" data-mode=\"InLine\"", page);
            Assert.Contains("class=\"Edit Text\"", page);
            Assert.Equal(17, Rows(page).Count);
        }

        [Fact]
        public void PickerListsTheSeasonsThatStartWithTheText()
        {
            Season season = service.FindSeasonById(4);
            season.IsCurrent = true;
            service.Update(season);
            var all = site.Post<List<SelectListItem>>("Home/_AjaxSeasonsLoading", "text", "");
            // The current season, 4, comes first and the rest follow by id; an empty text matches
            // all of them.
            Assert.Equal(new[] { "4", "1", "2", "3" }, all.Select(s => s.Value));
            var found = site.Post<List<SelectListItem>>("Home/_AjaxSeasonsLoading", "text", "2011");
            Assert.Equal("2011 Regular Season", found.Single().Text);
        }

        [Fact]
        public void SeasonGameWeeksIsTheGridByWeekNumber()
        {
            // Week 18 is week 1 of season 2, so renumbering it to 18 moves it last: the rows run
            // through ids 19 to 34 and then 18.
            GameWeek week = service.FindGameWeekById(18);
            week.WeekNumber = 18;
            service.Update(week);
            // With no mode or type given, the grid shows InForm and ImageAndText.
            string grid = site.Post("Home/SeasonGameWeeks?seasonId=2");
            Assert.Contains("data-season=\"2\" data-mode=\"InForm\"", grid);
            Assert.Contains("class=\"Edit ImageAndText\"", grid);
            Assert.Equal(Enumerable.Range(19, 16).Select(id => id.ToString()).Concat(new[] { "18" }), Rows(grid));
        }

        [Fact]
        public void RefreshGivesTheWeeksOfTheSeasonByWeekNumber()
        {
            GameWeek week = service.FindGameWeekById(18);
            week.WeekNumber = 18;
            service.Update(week);
            // Id 20 belongs to season 2, so the answer holds that season's 17 weeks, numbered 2 to
            // 18 in order.
            GridResult result = site.Post<GridResult>("Home/_SelectAjax/20");
            Assert.Equal(17, result.total);
            Assert.Equal(Enumerable.Range(2, 17), result.data.Select(w => w.WeekNumber));
            Assert.Equal(HttpStatusCode.NotFound, site.Send("Home/_SelectAjax/99999").StatusCode);
        }

        [Fact]
        public void EditIsSavedToTheSeasonsFile()
        {
            GridResult result = site.Post<GridResult>("Home/_SaveAjax/20", "WeekNumber", "3", "GameWeekSunday", "2011-09-25",
                "DaysFirstGamePriorToSunday", "3", "GameStartTimeET", "2011-09-25 20:30");
            Assert.Equal(3, result.data.Single(w => w.GameWeekId == 20).DaysFirstGamePriorToSunday);
            // A fresh service reads the edit from the files, proving that it was written.
            GameWeek saved = new SeasonService().FindGameWeekById(20);
            Assert.Equal(new DateTime(2011, 9, 25, 20, 30, 0), saved.GameStartTimeET);
            Assert.Equal(3, saved.WeekNumber);
            Assert.Equal(HttpStatusCode.NotFound, site.Send("Home/_SaveAjax/99999", "WeekNumber", "3").StatusCode);
        }

        [Fact]
        public void InsertAddsAWeekOnlyWhenTheFieldsBind()
        {
            // An empty WeekNumber fails to bind, so nothing is added and season 1 keeps 17 weeks.
            Assert.Equal(17, site.Post<GridResult>("Home/_InsertAjax?seasonId=1", "WeekNumber", "", "GameWeekSunday", "2011-01-02").total);
            GridResult result = site.Post<GridResult>("Home/_InsertAjax?seasonId=1", "WeekNumber", "18", "GameWeekSunday", "2011-01-02",
                "DaysFirstGamePriorToSunday", "1", "GameStartTimeET", "2011-01-02 16:00");
            Assert.Equal(18, result.total);
            // The new week takes id 69, one above the 68 seeded ids.
            Assert.Equal(18, new SeasonService().FindGameWeekById(69).WeekNumber);
        }

        [Fact]
        public void DeleteRemovesTheWeekFromTheSeasonsFile()
        {
            Assert.Equal(16, site.Post<GridResult>("Home/_DeleteAjax/20").total);
            Assert.Null(new SeasonService().FindGameWeekById(20));
            // Deleting the same id again finds nothing and answers 404.
            Assert.Equal(HttpStatusCode.NotFound, site.Send("Home/_DeleteAjax/20").StatusCode);
        }
    }
}
