/*
 * Every request follows one path: getUri joins a relative path to the configured base address, and
 * get<T> downloads the body with one shared HttpClient and turns the JSON into T with Json.NET.
 * Each request method catches any failure, logs it and returns an empty result instead of
 * throwing. The list calls give an empty list; the ApiData calls give an empty list with Status
 * -1. SendFeedback is the one POST and gives 1 or -1.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuranApp.sqliteModal;

namespace QuranApp.Utilities
{
    /// <summary>
    /// Reads news, videos, translations, i'rab, majaz and dictionary entries from the content
    /// server at App.config appSettings "ApiBaseUrl", and sends it the user's feedback.
    /// A failed request is logged and gives an empty list, with Status -1 for the *ApiData
    /// replies, which the callers show as "check your connection".
    /// </summary>
    internal static class ApiService
    {
        /// <summary>
        /// One static instance serves every request; HttpClient supports concurrent calls, and
        /// reusing it avoids setting up new connections for each request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The address of path on the content server; the pages take the reciters' audio from it too.
        /// </summary>
        public static Uri getUri(string path)
        {
            // Read on each call, so the address can change while the program runs.
            return new Uri(new Uri(ConfigurationManager.AppSettings["ApiBaseUrl"]), path);
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, and Json.NET throws on malformed JSON;
        /// both pass up to the caller's catch. A body holding JSON null deserializes to null, which
        /// is returned as is.
        /// </summary>
        private static async Task<T> get<T>(string path)
        {
            // Standard relative resolution applies: the path must not start with '/', and a base
            // path without a trailing '/' loses its last segment. A base path /app with api/news
            // gives /api/news, while /app/ gives /app/api/news.
            string json = await client.GetStringAsync(getUri(path));
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static async Task<List<News>> GetNews()
        {
            try
            {
                return await get<List<News>>("api/news");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetNews", ex, Settings.LogTypes.ERROR);
            }
            return new List<News>();
        }

        public static async Task<List<Video>> GetVideos()
        {
            try
            {
                return await get<List<Video>>("api/videos");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetVideos", ex, Settings.LogTypes.ERROR);
            }
            return new List<Video>();
        }

        public static async Task<List<Translation_Names>> GetTranslationsNames()
        {
            try
            {
                return await get<List<Translation_Names>>("api/translations");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetTranslationsNames", ex, Settings.LogTypes.ERROR);
            }
            return new List<Translation_Names>();
        }

        public static async Task<TranslationsApiData> GetTranslationsDetails(int translationId, int suraId, int ayahId)
        {
            try
            {
                // The ids are ints, so they need no escaping in the query string.
                return await get<TranslationsApiData>($"api/translations/{translationId}?sura={suraId}&ayah={ayahId}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetTranslationsDetails", ex, Settings.LogTypes.ERROR);
            }
            // Status -1 marks the failure, and the list is empty rather than null, so callers can
            // enumerate it either way.
            return new TranslationsApiData { TranslationsApi = new List<Translations>(), Status = -1 };
        }

        /// <summary>direction 1 gives the next verse, 2 the previous one.</summary>
        public static async Task<TranslationsApiData> GetTranslationsPagination(int translationId, int suraId, int ayahId, int direction)
        {
            try
            {
                // direction is passed through unchanged; the summary gives its values.
                return await get<TranslationsApiData>($"api/translations/{translationId}/pagination?sura={suraId}&ayah={ayahId}&direction={direction}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetTranslationsPagination", ex, Settings.LogTypes.ERROR);
            }
            return new TranslationsApiData { TranslationsApi = new List<Translations>(), Status = -1 };
        }

        public static async Task<IrabApiData> GetIrabDetails(int suraId, int ayahId)
        {
            try
            {
                return await get<IrabApiData>($"api/irab?sura={suraId}&ayah={ayahId}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetIrabDetails", ex, Settings.LogTypes.ERROR);
            }
            return new IrabApiData { irabApi = new List<IrabApi>(), Status = -1 };
        }

        public static async Task<IrabApiData> GetIrabPagination(int suraId, int ayahId, int direction)
        {
            try
            {
                return await get<IrabApiData>($"api/irab/pagination?sura={suraId}&ayah={ayahId}&direction={direction}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetIrabPagination", ex, Settings.LogTypes.ERROR);
            }
            return new IrabApiData { irabApi = new List<IrabApi>(), Status = -1 };
        }

        public static async Task<MajazApiData> GetMajazDetails(int suraId, int ayahId)
        {
            try
            {
                return await get<MajazApiData>($"api/majaz?sura={suraId}&ayah={ayahId}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetMajazDetails", ex, Settings.LogTypes.ERROR);
            }
            return new MajazApiData { majazApi = new List<MajazApi>(), Status = -1 };
        }

        public static async Task<MajazApiData> GetMajazPagination(int suraId, int ayahId, int direction)
        {
            try
            {
                return await get<MajazApiData>($"api/majaz/pagination?sura={suraId}&ayah={ayahId}&direction={direction}");
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetMajazPagination", ex, Settings.LogTypes.ERROR);
            }
            return new MajazApiData { majazApi = new List<MajazApi>(), Status = -1 };
        }

        /// <summary>The entries of a root in every dictionary, grouped by dictionary.</summary>
        public static async Task<MojamApiData> GetMajamDetails(string root)
        {
            try
            {
                // The root is escaped because Arabic letters, spaces or '&' would otherwise break
                // the query string.
                return await get<MojamApiData>("api/mojam?root=" + Uri.EscapeDataString(root));
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService GetMajamDetails", ex, Settings.LogTypes.ERROR);
            }
            return new MojamApiData { mojamApi = new List<MojamApi>(), Status = -1 };
        }

        /// <summary>1 when the server took the text, -1 when the request failed.</summary>
        public static async Task<int> SendFeedback(string text)
        {
            try
            {
                // The body is a JSON object with the single property Text.
                string json = JsonConvert.SerializeObject(new { Text = text });
                using (HttpResponseMessage response = await client.PostAsync(getUri("api/feedback"), new StringContent(json, Encoding.UTF8, "application/json")))
                {
                    // A non-success reply throws here, so a refused text also gives -1; the using
                    // disposes the reply once it is checked.
                    response.EnsureSuccessStatusCode();
                }
                return 1;
            }
            catch (Exception ex)
            {
                Settings.setLog("ApiService SendFeedback", ex, Settings.LogTypes.ERROR);
            }
            return -1;
        }
    }
}
