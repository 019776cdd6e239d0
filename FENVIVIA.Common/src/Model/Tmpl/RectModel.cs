/*
 * A rectangle on a paper that serializes to JSON under the keys x, y, width and height, and
 * converts to and from System.Drawing.RectangleF.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的矩形区域
    /// </summary>
    [System.Serializable]
    public class RectModel
    {
        [JsonProperty("x")]
        public float X { get; set; }

        [JsonProperty("y")]
        public float Y { get; set; }

        [JsonProperty("width")]
        public float Width { get; set; }

        [JsonProperty("height")]
        public float Height { get; set; }

        /// <summary>
        /// 将RectangleF转换为RectModel
        /// </summary>
        public static RectModel FromRect(RectangleF rect)
        {
            // The four float fields are copied one to one, so FromRect(r).ToRect() gives back r.
            return new RectModel() { X = rect.X, Y = rect.Y, Width = rect.Width, Height = rect.Height };
        }

        /// <summary>
        /// 将RectModel转换为RectangleF
        /// </summary>
        public RectangleF ToRect()
        {
            return new RectangleF(X, Y, Width, Height);
        }
    }
}
