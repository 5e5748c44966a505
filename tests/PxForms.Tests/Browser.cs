using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace PxForms.Tests
{
    /// <summary>
    /// Requests to the served site as a browser sends them: cookies, Accept-Language, and
    /// postbacks carrying every field of the page's form.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// PORT overrides the site's port, which is 8088 by default.
        /// </summary>
        public static readonly string Site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8088") + "/";
        public static readonly string Data = FindData();

        private readonly HttpClient _client;
        public string Html { get; private set; }
        public string Url { get; private set; }

        public Browser(string userAgent = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120")
        {
            // The cookie container keeps the session cookie, so postbacks reach the same
            // server-side session.
            _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            _client.DefaultRequestHeaders.Add("Accept-Language", "en-CA,en");
            _client.DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        public Browser Get(string path)
        {
            return Send(_client.GetAsync(Site + path).Result);
        }

        public byte[] GetBytes(string path)
        {
            return _client.GetByteArrayAsync(Site + path).Result;
        }

        /// <summary>
        /// Posts the page's form back. A change keyed by a radio button's or check box's label
        /// ticks it; any other key is the end of a field's or button's name (value null: left out).
        /// </summary>
        public Browser Post(IDictionary<string, string> changes)
        {
            // Only the first form tag's action is used.
            string action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
            var fields = new List<KeyValuePair<string, string>>();
            var names = new List<string>();
            // An input may be followed directly by its label; that label's text is group 2 and is
            // the key that ticks a radio button or check box.
            foreach (Match input in Regex.Matches(Html, "<input([^>]*)>(?:<label for=\"[^\"]*\">([^<]*)</label>)?"))
            {
                string name = Attr(input.Value, "name"), type = Attr(input.Value, "type");
                if (name == null)
                    continue;
                names.Add(name);
                // A box is sent when the markup marks it checked or when its label text is a key
                // in changes. For example, the key No ticks the radio button labelled No.
                bool ticked = input.Groups[1].Value.Contains("checked") || changes.ContainsKey(input.Groups[2].Value);
                // Buttons are skipped here but kept in names, so a button is sent only when
                // changes names it, and that is how the clicked one is chosen.
                if (type == "submit" || type == "button" || ((type == "radio" || type == "checkbox") && !ticked))
                    continue;
                // A check box without a value attribute posts on.
                fields.Add(new KeyValuePair<string, string>(name, Attr(input.Value, "value") ?? (type == "checkbox" ? "on" : "")));
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>"))
                fields.Add(new KeyValuePair<string, string>(area.Groups[1].Value, HttpUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\r', '\n')));
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
                fields.Add(new KeyValuePair<string, string>(select.Groups[1].Value, Attr(Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>").Value, "value")));
            // names now covers every input, including buttons and unticked boxes, plus the
            // textarea and select names, so a change can reach any field.
            names.AddRange(fields.Select(f => f.Key));
            foreach (var change in changes)
            {
                // A key matches the first name that ends with it, so SubmitButton finds a prefixed
                // server-side name. Keys that match no name, like radio labels, are skipped here.
                string name = names.FirstOrDefault(k => k.EndsWith(change.Key));
                if (name == null)
                    continue;
                // The old value is removed first so the field is posted once; a null value just
                // leaves the field out.
                fields.RemoveAll(f => f.Key == name);
                if (change.Value != null)
                    fields.Add(new KeyValuePair<string, string>(name, change.Value));
            }
            // The action is HTML-decoded, for example &amp; in its query, and resolved against the
            // current Url, so relative actions work.
            return Send(_client.PostAsync(new Uri(new Uri(Url), HttpUtility.HtmlDecode(action)), new FormUrlEncodedContent(fields)).Result);
        }

        private Browser Send(HttpResponseMessage response)
        {
            Html = response.Content.ReadAsStringAsync().Result;
            // RequestUri is the address of the last request, after any redirect, which is how
            // tests see where a post landed.
            Url = response.RequestMessage.RequestUri.ToString();
            return this;
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>Queues the sample form (or the given XML) for this machine's device.</summary>
        public static string QueueForm(string xml = null)
        {
            new Browser().Get("Default.aspx");
            string id = File.ReadAllLines(Path.Combine(Data, "devices.txt")).Select(l => l.Split('\t')).First(d => d[0] == "127.0.0.1")[1];
            string file = Path.Combine(Data, "forms", id + ".xml");
            // Writing forms/<id>.xml queues that form for the device. The path is returned so
            // tests can delete or check the file.
            File.WriteAllText(file, xml ?? File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-form.xml")));
            return file;
        }

        public static string[] Answers()
        {
            // Sorted by name; the tests take Last() as the answer file just written.
            return Directory.GetFiles(Path.Combine(Data, "answers")).OrderBy(f => f).ToArray();
        }

        private static string FindData()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "PracticeOffice.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Environment.GetEnvironmentVariable("SURVEY_DATA") ?? Path.Combine(dir, "stubs", "SurveyDataService", "data");
        }
    }
}
