using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web.Script.Serialization;

namespace PxUtils
{
    /// <summary>
    /// Draws the signature that the pad's script keeps as JSON: a list of stroke segments, each
    /// from (mx, my) to (lx, ly) in canvas pixels, e.g. [{"lx":20,"ly":34,"mx":20,"my":33}].
    /// </summary>
    public class SigToImage
    {
        public int CanvasWidth { get; set; }
        public int CanvasHeight { get; set; }

        public Bitmap SigJsonToImage(string json)
        {
            var bitmap = new Bitmap(CanvasWidth, CanvasHeight);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var pen = new Pen(Color.Black, 2) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                graphics.Clear(Color.White);
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var segments = new JavaScriptSerializer().Deserialize<List<Dictionary<string, float>>>(string.IsNullOrEmpty(json) ? "[]" : json);
                foreach (Dictionary<string, float> s in segments)
                {
                    graphics.DrawLine(pen, s["mx"], s["my"], s["lx"], s["ly"]);
                }
            }
            return bitmap;
        }
    }
}
