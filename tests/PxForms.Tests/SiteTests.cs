/*
 * End-to-end tests of the PxForms site through Browser, with the survey service reading queued
 * forms from the data folder and writing answers there. OpenForm queues the sample form and clicks
 * View form. Most tests then post answers built by Answers and compare the count of answer files
 * before and after to see whether anything was sent. The asserts on the saved XML tie each page
 * field to an answer ID. Other tests cover the locale switch, the picture page for an MSIE
 * browser, the error page, the setup pages and the signature renderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PxUtils;
using Xunit;

namespace PxForms.Tests
{
    /// <summary>
    /// Every request comes from 127.0.0.1, one device with one form queue, so these run one after
    /// another in one class.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// One stroke in the JSON form the signature pad posts; it is sent as the pad's input and
        /// expected back unchanged as answer 10.
        /// </summary>
        private const string Signature = "[{\"mx\":10,\"my\":10,\"lx\":90,\"ly\":10}]";

        /// <summary>
        /// Keys as Browser.Post reads them: No and Cleaning are label texts that tick a radio
        /// button and a check box, the TextArea and sigPad keys end field names, and SubmitButton
        /// is the button clicked. date becomes answer 8.
        /// </summary>
        private static Dictionary<string, string> Answers(string date)
        {
            return new Dictionary<string, string>
            {
                { "No", "" }, { "Cleaning", "" },
                { "AnswerPanel6TextArea", "Great service" }, { "AnswerPanel8TextArea", date },
                { "sigPad$input", Signature }, { "sigPad$hasSignature", "true" }, { "SubmitButton", "Submit" }
            };
        }

        private static Browser OpenForm()
        {
            Browser.QueueForm();
            // Posting with BtnViewForm clicks that button, and landing on FormView.aspx shows a
            // form was found.
            var browser = new Browser().Get("Default.aspx").Post(new Dictionary<string, string> { { "BtnViewForm", "View form" } });
            Assert.EndsWith("/FormView.aspx", browser.Url);
            return browser;
        }

        // P1
        [Fact]
        public void Default_WelcomesTheDeviceAndOpensItsFormOrSaysThereIsNone()
        {
            // Queueing and then deleting leaves the device registered with no form waiting.
            string queued = Browser.QueueForm();
            File.Delete(queued);
            var browser = new Browser().Get("Default.aspx");
            Assert.Contains("Welcome!", browser.Html);
            Assert.Contains("Your Current IP is: 127.0.0.1", browser.Html);
            browser.Post(new Dictionary<string, string> { { "BtnViewForm", "View form" } });
            Assert.Contains("alert('No forms to display.')", browser.Html);

            OpenForm();
            // A proxy given its addresses reaches the service through them, with no settings of its own.
            string device = Path.GetFileNameWithoutExtension(Browser.QueueForm());
            Assert.True(new WcfProxy(device, Browser.Site, "http://127.0.0.1:8089/SurveyDataService").HasSurveyForm());
        }

        // P2: the form drawn, answered and sent.
        [Fact]
        public void FormView_DrawsTheFormAndSendsTheAnswers()
        {
            int before = Browser.Answers().Length;
            var browser = OpenForm();
            string html = browser.Html;
            Assert.Contains("Patient survey", html);
            // Only the first page is visible when the form opens.
            Assert.Matches("id=\"Page0\"[^>]*display:block", html);
            Assert.Matches("id=\"Page1\"[^>]*display:none", html);
            Assert.Equal(2, Regex.Matches(html, "type=\"radio\"").Count);
            Assert.Equal(2, Regex.Matches(html, "type=\"checkbox\"").Count);
            Assert.Contains("src=\"data:image/bmp;base64,", html);
            // Under the default locale the date field shows the year first, as in 2027-01-15.
            Assert.Matches("class=\"Date\"[^>]*>\\d{4}-\\d{2}-\\d{2} ", html);
            Assert.Contains("setLineValues('#0000FF', 3, 10, 100, 390, 100)", html);

            browser.Post(Answers("2027-01-15"));
            // A successful submit redirects to default.aspx.
            Assert.EndsWith("/default.aspx", browser.Url);
            string answers = File.ReadAllText(Browser.Answers().Last());
            Assert.Equal(before + 1, Browser.Answers().Length);
            // Radio answers 21 and 22 and check box answers 31 and 32 record 1 for the ticked
            // choice and 0 for the other. Answer 8 stores the posted 2027-01-15 as 20270115.
            Assert.Contains("<Answer ID=\"21\">0</Answer>", answers);
            Assert.Contains("<Answer ID=\"22\">1</Answer>", answers);
            Assert.Contains("<Answer ID=\"31\">1</Answer>", answers);
            Assert.Contains("<Answer ID=\"32\">0</Answer>", answers);
            Assert.Contains("<Answer ID=\"6\">Great service</Answer>", answers);
            Assert.Contains("<Answer ID=\"8\">20270115</Answer>", answers);
            Assert.Contains("<Answer ID=\"10\">" + Signature + "</Answer>", answers);
        }

        /// <summary>
        /// Either a false hasSignature or a date that does not fit the current locale rejects the
        /// submit with an alert and saves nothing.
        /// </summary>
        [Theory]
        [InlineData("sigPad$hasSignature", "false", "signature is required!")]
        [InlineData("AnswerPanel8TextArea", "15/01/2027", "Some answers are not valid. Please check the form again.")]
        public void Submit_WithoutSignatureOrWithABadDate_AlertsAndSendsNothing(string field, string value, string alert)
        {
            int before = Browser.Answers().Length;
            var answers = Answers("2027-01-15");
            answers[field] = value;
            var browser = OpenForm().Post(answers);
            Assert.Contains("alert('" + alert + "')", browser.Html);
            Assert.Equal(before, Browser.Answers().Length);
        }

        [Fact]
        public void Submit_AfterTheFormWasReplaced_GoesBackAndSendsNothing()
        {
            int before = Browser.Answers().Length;
            var browser = OpenForm();
            // Replacing the queued form after it was opened sends the submit back to default.aspx
            // without saving, and the new form stays queued.
            string queued = Browser.QueueForm(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-form.xml")).Replace("Patient survey", "New survey"));
            browser.Post(Answers("2027-01-15"));
            Assert.EndsWith("/default.aspx", browser.Url);
            Assert.Equal(before, Browser.Answers().Length);
            Assert.True(File.Exists(queued));
        }

        // P3
        [Fact]
        public void Locale_FrenchChangesTheDateDisplayAndTheDateCheck()
        {
            // Posting Locale switches the page to fr-CA, after which dates show as two digits, two
            // digits and a four-digit year.
            var browser = OpenForm().Post(new Dictionary<string, string> { { "Locale", "fr-CA" }, { "AnswerPanel6TextArea", "Great service" } });
            Assert.Matches("class=\"Date\"[^>]*>\\d{2}/\\d{2}/\\d{4} ", browser.Html);
            // The text typed before the postbacks is posted back as the page rendered it.
            var answers = Answers("2027-01-15");
            answers.Remove("AnswerPanel6TextArea");
            browser.Post(answers);
            // Under fr-CA the date 2027-01-15 fails the check, while 15/01/2027 passes and is
            // saved as 20270115, as before.
            Assert.Contains("alert('Some answers are not valid. Please check the form again.')", browser.Html);
            answers["AnswerPanel8TextArea"] = "15/01/2027";
            browser.Post(answers);
            Assert.EndsWith("/default.aspx", browser.Url);
            string saved = File.ReadAllText(Browser.Answers().Last());
            Assert.Contains("<Answer ID=\"8\">20270115</Answer>", saved);
            Assert.Contains("<Answer ID=\"6\">Great service</Answer>", saved);
        }

        // P4
        [Fact]
        public void PictureViewer_GivesAnMsieBrowserThePicture()
        {
            Browser.QueueForm();
            // An MSIE 8 user agent gets an img that points at PictureViewer.aspx instead of an
            // inline data URI, and that page returns the image's decoded bytes.
            var browser = new Browser("Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)").Get("FormView.aspx");
            Assert.Contains("src=\"PictureViewer.aspx?index=0\"", browser.Html);
            string image = Regex.Match(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-form.xml")), "<Image>([^<]*)</Image>").Groups[1].Value;
            Assert.Equal(Convert.FromBase64String(image), browser.GetBytes("PictureViewer.aspx?index=0"));
        }

        // P5
        [Fact]
        public void ErrorPage_ShowsAnUnhandledError()
        {
            // Without an index PictureViewer.aspx throws, and the error page shows the exception
            // type, its message, the method it came from and a link back to Default.aspx.
            var browser = new Browser().Get("PictureViewer.aspx");
            Assert.Contains("id=\"ErrorTypeName\">System.ArgumentNullException", browser.Html);
            Assert.Contains("Value cannot be null.", browser.Html);
            Assert.Contains("PxForms.PictureViewer.Page_Load", browser.Html);
            Assert.Contains("href=\"Default.aspx\"", browser.Html);
        }

        // P6, P7
        [Fact]
        public void SetupPagesOpen()
        {
            Assert.Contains("6. Enter your IP (127.0.0.1) in the Device Name field", new Browser().Get("WebForm1.aspx").Html);
            Assert.Contains("<form", new Browser().Get("FormSelect.aspx").Html);
            Assert.Contains("<form", new Browser().Get("DeviceRegister.aspx").Html);
        }

        // P8: the strokes the pad keeps are drawn.
        [Fact]
        public void SigToImage_DrawsTheStrokes()
        {
            // Pixel (50,10) lies between the points Signature gives at height 10, so it must be
            // dark; (50,30) lies away from them and must stay light.
            Bitmap image = new SigToImage { CanvasWidth = 100, CanvasHeight = 40 }.SigJsonToImage(Signature);
            Assert.True(image.GetPixel(50, 10).GetBrightness() < 0.5);
            Assert.True(image.GetPixel(50, 30).GetBrightness() > 0.9);
        }
    }
}
