using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using QuranApp.Utilities;
using Xunit;

namespace QuranApp.Tests
{
    /// <summary>
    /// Starts the stand-in content server (stubs/ApiServer, built before the tests) on a free
    /// loopback port and points ApiBaseUrl at it.
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
#if DEBUG
        private const string Configuration = "Debug";
#else
        private const string Configuration = "Release";
#endif
        private readonly Process server;

        public string ContentRoot { get; }

        public ApiServerFixture()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "QuranApp.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            ContentRoot = Path.Combine(root, "stubs", "ApiServer", "bin", Configuration, "net10.0");
            string baseUrl = $"http://127.0.0.1:{FreePort()}/";

            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = ContentRoot,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (string arg in new[] { Path.Combine(ContentRoot, "ApiServer.dll"), "--urls", baseUrl, "--contentRoot", ContentRoot })
            {
                start.ArgumentList.Add(arg);
            }
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            using (var client = new HttpClient())
            {
                for (int i = 0; ; i++)
                {
                    try
                    {
                        client.GetStringAsync(baseUrl + "api/news").GetAwaiter().GetResult();
                        break;
                    }
                    catch (HttpRequestException) when (i < 150 && !server.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            ConfigurationManager.AppSettings["ApiBaseUrl"] = baseUrl;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill(true);
            server.WaitForExit();
            server.Dispose();
        }
    }

    [CollectionDefinition("ApiServer")]
    public class ApiServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }

    [Collection("ApiServer")]
    public class ApiServiceTests
    {
        private readonly ApiServerFixture server;

        public ApiServiceTests(ApiServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task GetNews_GivesTheDatedItems()
        {
            var news = await ApiService.GetNews();

            Assert.Equal(3, news.Count);
            Assert.Equal(new DateTime(2024, 4, 20, 18, 45, 0), news.Max(r => r.DATE));
            Assert.All(news, r => Assert.False(string.IsNullOrEmpty(r.ID) || string.IsNullOrEmpty(r.TITLE_AR)));
        }

        [Fact]
        public async Task GetVideos_GivesTheDatedItems()
        {
            var videos = await ApiService.GetVideos();

            Assert.Equal(2, videos.Count);
            Assert.Equal(new DateTime(2024, 3, 18, 16, 20, 0), videos.Max(r => r.DATE));
            Assert.All(videos, r => Assert.StartsWith("https://", r.URL));
        }

        [Fact]
        public async Task Translation_OfAVerse()
        {
            var names = await ApiService.GetTranslationsNames();
            var english = names.Single(r => r.ID == 1);
            Assert.Equal("English", english.Language);
            Assert.True(english.Is_LTR);

            var data = await ApiService.GetTranslationsDetails(1, 1, 2);

            Assert.Equal(1, data.Status);
            var verse = Assert.Single(data.TranslationsApi);
            Assert.Equal((1, 1, 2), (verse.Translation_ID, verse.Sura_ID, verse.Ayah_ID));
            Assert.StartsWith("All praise", verse.Translation);
        }

        [Fact]
        public async Task TranslationPagination_PreviousAndNext()
        {
            var next = Assert.Single((await ApiService.GetTranslationsPagination(1, 1, 2, 1)).TranslationsApi);
            Assert.Equal((1, 1, 3), (next.Translation_ID, next.Sura_ID, next.Ayah_ID));

            var previous = Assert.Single((await ApiService.GetTranslationsPagination(1, 1, 2, 2)).TranslationsApi);
            Assert.Equal((1, 1), (previous.Sura_ID, previous.Ayah_ID));
        }

        [Fact]
        public async Task Irab_OfAVerse_FromEachBook()
        {
            var data = await ApiService.GetIrabDetails(1, 2);

            Assert.Equal(1, data.Status);
            Assert.Equal(new[] { "إعراب القرآن للنحاس", "الجدول في إعراب القرآن" }, data.irabApi.Select(r => r.Irab_Name));
            Assert.All(data.irabApi, r => Assert.Equal(("1", "2"), (r.Sura_ID, r.Ayah_ID)));
        }

        [Fact]
        public async Task Majaz_OfAVerse()
        {
            var data = await ApiService.GetMajazDetails(113, 1);

            var entry = Assert.Single(data.majazApi);
            Assert.Equal("تلخيص البيان في مجازات القرآن", entry.Majaz_Name);
            Assert.Contains("الفلق", entry.Majaz_Text);
        }

        [Fact]
        public async Task Dictionary_EntriesOfARoot_GroupedByDictionary()
        {
            var data = await ApiService.GetMajamDetails("رحم");

            Assert.Equal(1, data.Status);
            Assert.Equal(new[] { "1", "1", "2" }, data.mojamApi.Select(r => r.Mojam_ID));
            Assert.Equal(new[] { "لسان العرب", "مقاييس اللغة" }, data.mojamApi.Select(r => r.Mojam_Name).Distinct());
            Assert.All(data.mojamApi, r => Assert.Equal("رحم", r.Root));

            var none = await ApiService.GetMajamDetails("زلزل");
            Assert.Empty(none.mojamApi);
            Assert.Equal(0, none.Status);
        }

        [Fact]
        public async Task SendFeedback_ReachesTheServer()
        {
            string text = "ملاحظة تجريبية " + Guid.NewGuid();

            Assert.Equal(1, await ApiService.SendFeedback(text));
            Assert.Contains(text, File.ReadAllText(Path.Combine(server.ContentRoot, "data", "feedback.txt")));
        }

        [Fact]
        public async Task ReaderArchive_AtTheConfiguredAddress_ExtractsItsSoundFiles()
        {
            // ReadersPage.GetReadersList builds the address so, and the download handler extracts
            // the archive into the reader's folder.
            string url = new Uri(new Uri(ConfigurationManager.AppSettings["ApiBaseUrl"]), string.Format(ConfigurationManager.AppSettings["ReadersPath"], 7)).ToString();
            string folder = Path.Combine(Path.GetTempPath(), "QuranAppTests-" + Guid.NewGuid().ToString("N"), "07");
            Directory.CreateDirectory(folder);
            string archive = Path.Combine(folder, Guid.NewGuid() + ".zip");
            using (var client = new HttpClient())
                File.WriteAllBytes(archive, await client.GetByteArrayAsync(url + "?q=" + Guid.NewGuid()));

            GeneralFunctions.ExtractZipFile(archive, string.Empty, folder);

            Assert.True(new FileInfo(Path.Combine(folder, "001001.mp3")).Length > 0);
        }

        [Fact]
        public async Task NoServer_GivesTheCallersFailureValues()
        {
            string baseUrl = ConfigurationManager.AppSettings["ApiBaseUrl"];
            ConfigurationManager.AppSettings["ApiBaseUrl"] = $"http://127.0.0.1:{ApiServerFixture.FreePort()}/";
            try
            {
                var translation = await ApiService.GetTranslationsPagination(1, 1, 1, 1);
                Assert.Equal((-1, 0), (translation.Status, translation.TranslationsApi.Count));
            }
            finally
            {
                ConfigurationManager.AppSettings["ApiBaseUrl"] = baseUrl;
            }
        }
    }
}
