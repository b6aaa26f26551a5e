// Stand-in for QuranApp's content server, which cannot be had. It answers the requests of the
// program's Utilities.ApiService from the JSON files in data/ (sample verses only: suras 1,
// 2:1-5, 112, 113 and 114), and keeps the feedback it receives in data/feedback.txt.
// Start: dotnet run --project stubs/ApiServer (http://localhost:5000; --urls to listen elsewhere).
//
// Routes (every reply uses the property names of the program's classes):
//   GET  api/news                                         news items, newest first
//   GET  api/videos                                       video items, newest first
//   GET  api/translations                                 the translations offered
//   GET  api/translations/{id}?sura=&ayah=                { TranslationsApi, Status }
//   GET  api/translations/{id}/pagination?sura=&ayah=&direction=
//   GET  api/irab?sura=&ayah=                             { irabApi, Status }
//   GET  api/irab/pagination?sura=&ayah=&direction=
//   GET  api/majaz?sura=&ayah=                            { majazApi, Status }
//   GET  api/majaz/pagination?sura=&ayah=&direction=
//   GET  api/mojam?root=                                  { mojamApi, Status }, grouped by dictionary
//   POST api/feedback   body { "Text": "..." }
//   GET  api/readers/{id}.zip                             a reciter's audio archive: data/silence.mp3
//                                                         as the first verse (001001.mp3)
//   GET  api/voices_ayat/{id}/{SSSAAA}.mp3                a verse recitation: data/silence.mp3 for each
//                                                         sample verse (404 for any other)
//   GET  api/voices_pages/{id}/{page}.wma                 a page recitation: data/silence.wma
// Status is 1 when the list has entries and 0 when it is empty.
// Pagination: direction 1 moves to the nearest verse after the given one, 2 to the nearest verse
// before it, in (sura, ayah) order, among the verses that have entries of that kind (for a
// translation: of that translation). So the verse after 1:7 is 2:1 and the one after 2:5 is 112:1.
// Past either end the list is empty.
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://localhost:5000");
}
// Json.NET in the program binds by property name: keep the names as they are.
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

string dataDir = Path.Combine(app.Environment.ContentRootPath, "data");
var fileOptions = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
T Load<T>(string name) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dataDir, name)), fileOptions);

var news = Load<List<NewsItem>>("news.json");
var videos = Load<List<VideoItem>>("videos.json");
var translationNames = Load<List<TranslationName>>("translation_names.json");
var translations = Load<List<TranslationText>>("translations.json");
var irab = Load<VerseBooks>("irab.json");
var majaz = Load<VerseBooks>("majaz.json");
var mojam = Load<RootBooks>("mojam.json");
var feedbackLock = new object();

app.MapGet("/api/news", () => news.OrderByDescending(n => n.DATE));
app.MapGet("/api/videos", () => videos.OrderByDescending(v => v.DATE));
app.MapGet("/api/translations", () => translationNames);

app.MapGet("/api/translations/{id:int}", (int id, int sura, int ayah) =>
    TranslationReply(translations.Where(t => t.Translation_ID == id && t.Sura_ID == sura && t.Ayah_ID == ayah)));
app.MapGet("/api/translations/{id:int}/pagination", (int id, int sura, int ayah, int direction) =>
{
    var ofId = translations.Where(t => t.Translation_ID == id).ToList();
    var verse = Pages.Step(ofId.Select(t => (t.Sura_ID, t.Ayah_ID)), sura, ayah, direction);
    return TranslationReply(ofId.Where(t => (t.Sura_ID, t.Ayah_ID) == verse));
});

app.MapGet("/api/irab", (int sura, int ayah) => IrabReply(irab, irab.At(sura, ayah)));
app.MapGet("/api/irab/pagination", (int sura, int ayah, int direction) => IrabReply(irab, irab.Step(sura, ayah, direction)));
app.MapGet("/api/majaz", (int sura, int ayah) => MajazReply(majaz, majaz.At(sura, ayah)));
app.MapGet("/api/majaz/pagination", (int sura, int ayah, int direction) => MajazReply(majaz, majaz.Step(sura, ayah, direction)));

app.MapGet("/api/mojam", (string root) =>
{
    var list = mojam.Entries.Where(e => e.Root == root.Trim())
        .OrderBy(e => e.Book_ID).ThenBy(e => e.ID)
        .Select(e => new
        {
            ID = e.ID.ToString(),
            e.Text,
            Mojam_ID = e.Book_ID.ToString(),
            e.Root,
            Mojam_Name = mojam.Books.First(b => b.ID == e.Book_ID).Name
        }).ToList();
    return new { mojamApi = list, Status = list.Count > 0 ? 1 : 0 };
});

app.MapGet("/api/readers/{id:int}.zip", (int id) =>
{
    using var archive = new MemoryStream();
    using (var zip = new System.IO.Compression.ZipArchive(archive, System.IO.Compression.ZipArchiveMode.Create, true))
    {
        using var entry = zip.CreateEntry("001001.mp3").Open();
        using var sound = File.OpenRead(Path.Combine(dataDir, "silence.mp3"));
        sound.CopyTo(entry);
    }
    return Results.File(archive.ToArray(), "application/zip", id.ToString("00") + ".zip");
});
app.MapGet("/api/voices_ayat/{id:int}/{verse:regex(^\\d{{6}}$)}.mp3", (int id, string verse) =>
    translations.Any(t => t.Sura_ID == int.Parse(verse.Substring(0, 3)) && t.Ayah_ID == int.Parse(verse.Substring(3)))
        ? Results.File(Path.Combine(dataDir, "silence.mp3"), "audio/mpeg")
        : Results.NotFound());
app.MapGet("/api/voices_pages/{id:int}/{page:int}.wma", (int id, int page) =>
    page >= 1 && page <= 604 ? Results.File(Path.Combine(dataDir, "silence.wma"), "audio/x-ms-wma") : Results.NotFound());
app.MapPost("/api/feedback", (Feedback feedback) =>
{
    lock (feedbackLock)
    {
        File.AppendAllText(Path.Combine(dataDir, "feedback.txt"),
            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}{Environment.NewLine}{feedback.Text}{Environment.NewLine}{Environment.NewLine}");
    }
    return Results.Ok();
});

app.Run();

static object TranslationReply(IEnumerable<TranslationText> found)
{
    var list = found.ToList();
    return new { TranslationsApi = list, Status = list.Count > 0 ? 1 : 0 };
}

static object IrabReply(VerseBooks books, List<VerseEntry> found) => new
{
    irabApi = found.Select(e => new
    {
        Irab_ID = e.Book_ID.ToString(),
        Sura_ID = e.Sura_ID.ToString(),
        Ayah_ID = e.Ayah_ID.ToString(),
        Irab_Text = e.Text,
        Irab_Name = books.Name(e.Book_ID)
    }),
    Status = found.Count > 0 ? 1 : 0
};

static object MajazReply(VerseBooks books, List<VerseEntry> found) => new
{
    majazApi = found.Select(e => new
    {
        Majaz_ID = e.Book_ID.ToString(),
        Sura_ID = e.Sura_ID.ToString(),
        Ayah_ID = e.Ayah_ID.ToString(),
        Majaz_Text = e.Text,
        Majaz_Name = books.Name(e.Book_ID)
    }),
    Status = found.Count > 0 ? 1 : 0
};

static class Pages
{
    // The verse that pagination moves to, or null past either end or for another direction.
    public static (int, int)? Step(IEnumerable<(int Sura, int Ayah)> verses, int sura, int ayah, int direction)
    {
        var ordered = verses.Distinct().OrderBy(v => v.Sura).ThenBy(v => v.Ayah).ToList();
        if (direction == 1)
        {
            return ordered.Where(v => v.Sura > sura || (v.Sura == sura && v.Ayah > ayah))
                .Select(v => ((int, int)?)v).FirstOrDefault();
        }
        if (direction == 2)
        {
            return ordered.Where(v => v.Sura < sura || (v.Sura == sura && v.Ayah < ayah))
                .Select(v => ((int, int)?)v).LastOrDefault();
        }
        return null;
    }
}

record NewsItem(string ID, string TITLE_AR, DateTime DATE);
record VideoItem(string ID, string TITLE, DateTime DATE, string URL, string IMAGE);
record TranslationName(int ID, string Name, string Language, string Author, string Author_Info, bool Is_LTR);
record TranslationText(int Translation_ID, int Sura_ID, int Ayah_ID, string Translation);
record Book(int ID, string Name);
record Feedback(string Text);

// An i'rab or majaz note on one verse, from the book Book_ID.
record VerseEntry(int Book_ID, int Sura_ID, int Ayah_ID, string Text);

// The books of one kind (i'rab or majaz) and their notes.
record VerseBooks(List<Book> Books, List<VerseEntry> Entries)
{
    public string Name(int bookId) => Books.First(b => b.ID == bookId).Name;

    public List<VerseEntry> At(int sura, int ayah) =>
        Entries.Where(e => e.Sura_ID == sura && e.Ayah_ID == ayah).OrderBy(e => e.Book_ID).ToList();

    public List<VerseEntry> Step(int sura, int ayah, int direction)
    {
        var verse = Pages.Step(Entries.Select(e => (e.Sura_ID, e.Ayah_ID)), sura, ayah, direction);
        return verse == null ? new List<VerseEntry>() : At(verse.Value.Item1, verse.Value.Item2);
    }
}

// A dictionary entry under a root, from the dictionary Book_ID.
record RootEntry(int ID, int Book_ID, string Root, string Text);

// The dictionaries and their entries.
record RootBooks(List<Book> Books, List<RootEntry> Entries);
