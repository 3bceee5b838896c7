/*
 * Serves a CAPTCHA image. Page_Load asks GenCode for five random letters. CreateCheckCodeImage
 * stores their lowercase form under the session key vCode, draws them over noise, and writes the
 * result as a GIF. The session value is set before the image is sent, so every request for the
 * image replaces the code the session expects.
 */
namespace renveNia.CMS
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;

    public class common_SecurityCode : Page, IRequiresSessionState
    {
        /// <summary>
        /// Each character uses four bytes from a cryptographic generator, read as an unsigned int;
        /// the remainder by the alphabet length picks the letter. The alphabet has 25 letters (no
        /// L), so a value of 30 gives index 5, 'F'.
        /// </summary>
        private string GenCode(int num)
        {
            string chars = "ABCDEFGHIJKMNOPQRSTUVWXYZ";
            string code = "";
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                for (int i = 0; i < num; i++)
                {
                    random.GetBytes(bytes);
                    int index = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)chars.Length);
                    code = code + chars.Substring(index, 1);
                }
            }
            return code;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CreateCheckCodeImage(this.GenCode(5));
        }

        private void CreateCheckCodeImage(string checkCode)
        {
            // Only a non-blank code produces an image; otherwise nothing is written.
            if ((checkCode.Trim() != "") && (checkCode != null))
            {
                // The code is kept in lower case, so whatever checks it must compare lowercased
                // input.
                HttpContext.Current.Session["vCode"] = checkCode.ToLower();
                Random random = new Random();
                // 15 pixels per character: five characters give a 75×22 bitmap.
                int width = checkCode.Length * 15;
                Bitmap image = new Bitmap(width, 22);
                Graphics graphics = Graphics.FromImage(image);
                graphics.Clear(Color.White);
                // Eight silver lines between random points act as background noise.
                for (int i = 0; i < 8; i++)
                {
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);
                    graphics.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }
                Color[] colorArray = new Color[] { Color.Red, Color.Green, Color.Blue, Color.Black, Color.Orange };
                string[] fontNames = new string[] { "Arial", "Helvetica", "sans-serif", "Times" };
                // Twelve 1×1 light gray rectangles add speckle noise.
                for (int j = 0; j < 12; j++)
                {
                    int pointX = random.Next(image.Width);
                    int pointY = random.Next(image.Height);
                    graphics.DrawRectangle(new Pen(Color.LightGray, 0f), pointX, pointY, 1, 1);
                }
                for (int k = 0; k < checkCode.Length; k++)
                {
                    int colorIndex = random.Next(5);
                    int fontIndex = random.Next(4);
                    Font font = new Font(fontNames[fontIndex], 12f, FontStyle.Bold);
                    Brush brush = new SolidBrush(colorArray[colorIndex]);
                    int top = 4;
                    // Characters at odd positions (k = 1, 3) sit at y 2 and the rest at y 4, so
                    // the text zigzags; x is 3 + 12k, so the fifth character starts at 51.
                    if (((k + 1) % 2) == 0)
                    {
                        top = 2;
                    }
                    graphics.DrawString(checkCode.Substring(k, 1), font, brush, 3 + (k * 12), top);
                }
                // A one-pixel silver border frames the image.
                graphics.DrawRectangle(new Pen(Color.Silver, 0f), 0, 0, image.Width - 1, image.Height - 1);
                MemoryStream stream = new MemoryStream();
                image.Save(stream, ImageFormat.Gif);
                // Clearing the content first keeps page output out of the GIF bytes.
                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.ContentType = "image/gif";
                HttpContext.Current.Response.BinaryWrite(stream.ToArray());
                graphics.Dispose();
                image.Dispose();
            }
        }
    }
}
