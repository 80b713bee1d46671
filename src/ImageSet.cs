/*
 * Works on image files, and on HTML that references images, through System.Drawing. SaveBeyondImg
 * finds remote image URLs in HTML, downloads each one through Remote.SaveRemoteFile into a dated
 * folder and rewrites the HTML to point at the local copies, while GetAllPicUrl lists src image
 * paths. GetResizeImg derives a "_s" thumbnail name and calls MakeThumbnail, which crops, scales
 * and saves the image in the format GetFormat picks from the extension. The two watermark methods
 * overwrite the source file with a marked copy, and GetImageUrlFromThumbnail reverses the "_s"
 * naming.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Talnevia.fun
{
    public class ImageSet
    {
        /// <summary>
        /// 把字符串中的图片保存到本地，并返回替换字符后的字符串
        /// </summary>
        /// <param name="HtmlCode">待保存图片路径的字符串</param>
        /// <param name="SaveFileRootPath">图片的保存路径，存放文件的目录路径(相对路径 "/UpFile/Pic/"，绝对路径 @"D:\pic\")</param>
        /// <returns>返回HtmlCode中被替换相对路径后的字符串</returns>
        public static string SaveBeyondImg(string HtmlCode, string SaveFileRootPath)
        {
            // Files go into a subfolder named from the last digit of the year and the day of the
            // year. For example, root "/UpFile/Pic" on the 42nd day of a year ending in 5 becomes
            // "/UpFile/Pic/5/42".
            SaveFileRootPath += "/" + Convert.ToString(DateTime.Today.Year % 10) + "/" + DateTime.Today.DayOfYear.ToString();
            FileSet.CreateDirectory(SaveFileRootPath);

            string RegexStr = @"http://([\w\-]+[.])+(net|com|cn|org|la|cc|hk|mo|tv|ru|by|ca|de|fr|in|jp|mx|my|nl|nu|sg|uk|us|tw|kr)(/[\w\-\?\.&%= ]+)+[.](gif|jpg|jpeg|jpe|bmp|png)";//来自 互联网的支持HTTP://得文件 正则表达式
            List<string> al = new List<string>();
            Regex r = new Regex(RegexStr, RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(HtmlCode);

            int n = 0;
            foreach (Match m in mc)
            {
                string uploadUrl = m.Value;
                // Each distinct URL is handled only once, and n counts the distinct URLs so that
                // two downloads in the same second still get different file names.
                if (al.IndexOf(uploadUrl) == -1)
                {
                    al.Add(uploadUrl);
                    n++;
                    // Hour, minute and second are joined without padding, so 9:05:07 gives "957",
                    // which is then followed by the Rand.IntAndChar(2) result and n.
                    string FileName = DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + Rand.IntAndChar(2) + n.ToString();
                    FileName += "." + FileSet.GetFileExt(uploadUrl);

                    try
                    {
                        string uploadPath = FileSet.GetMapPath(SaveFileRootPath) + "\\" + FileName;
                        // On success, every occurrence of the URL in HtmlCode is replaced with the
                        // virtual path. After a failed download or an exception, the URL is left
                        // as it was and the loop goes on.
                        if (Talnevia.fun.Remote.SaveRemoteFile(uploadUrl, uploadPath))
                        {
                            uploadPath = SaveFileRootPath + "/" + FileName;
                            HtmlCode = HtmlCode.Replace(uploadUrl, uploadPath);
                        }
                    }
                    catch
                    {
                    }
                    // Pauses 100 ms after each distinct URL, so a page with many images takes at
                    // least that long per image.
                    System.Threading.Thread.Sleep(100);
                }
            }

            return HtmlCode;
        }

        /// <summary>
        /// 取得内容中所有图片地址
        /// </summary>
        /// <param name="Content"></param>
        /// <returns></returns>
        public static string GetAllPicUrl(string Content)
        {
            String sTemp;
            string PicUrl = "";
            List<string> al = new List<string>();
            // Lazily matches from "src=" to the first .gif, .jpg, .bmp or .png, ignoring case. A
            // .jpeg path is therefore not picked up, and any opening quote is part of the match.
            String sreg = @"src=.+?\.(gif|jpg|bmp|png)";
            Regex oreg = new Regex(sreg, RegexOptions.IgnoreCase);
            MatchCollection matches = oreg.Matches(Content);
            foreach (Match match in matches)
            {
                sTemp = match.Value;
                // Strips the attribute name in the two casings shown, both kinds of quote and
                // surrounding spaces, leaving the bare path.
                sTemp = sTemp.Replace("src=", "");
                sTemp = sTemp.Replace("SRC=", "");
                sTemp = sTemp.Replace("\"", "");
                sTemp = sTemp.Replace("'", "");
                sTemp = sTemp.Trim();
                // Duplicates are skipped, so each path appears only once in the comma-separated
                // result.
                if (al.LastIndexOf(sTemp) < 0)
                {
                    al.Add(sTemp);
                    PicUrl += sTemp + ",";
                }
            }
            int len = PicUrl.Length;
            // Drops the trailing comma, so "/a.jpg,/b.png," becomes "/a.jpg,/b.png". A total of
            // three characters or fewer counts as no result and returns "".
            if (len > 3)
            {
                PicUrl = PicUrl.Substring(0, len - 1);
            }
            else
            {
                PicUrl = "";
            }

            return PicUrl;
        }

        /// <summary>
        /// 获取一个缩略图片路径
        /// </summary>
        /// <param name="ImgFile">二级路径以下的图片路径无目录形式</param>
        /// <param name="ResizeWidth">缩略后的宽度</param>
        /// <param name="ResizeHeight">缩略后的高度</param>
        /// <param name="ImgNews">结束后返回缩略结果代码（见MakeThumbnail的返回值）</param>
        /// <param name="mode">模式 0=默认 1=按指定宽度比例缩小 2=按指定高度比例缩小 3=按固定宽度高度居中截取缩小 4=按指定范围进行等比缩小（包括空白）</param>
        /// <returns>返回小图的访问路径，范例 /UpFile/Pic/1234563.jpg 传入高度宽度，返回推荐图片路径“1234563_s.jpg”</returns>
        public static String GetResizeImg(string ImgFile, int ResizeWidth, int ResizeHeight, ref string ImgNews, int mode)
        {
            // Returns "" and leaves ImgNews unchanged for an empty name, a name without a dot, an
            // extension outside gif/jpg/png/bmp (compared in lower case), or a file missing on
            // disk.
            if (ImgFile == null || ImgFile == "") return "";
            int tmppos = ImgFile.LastIndexOf('.');
            string type = "";
            if (tmppos > -1)
            {
                type = ImgFile.Substring(tmppos + 1);
            }
            else
            {
                return "";
            }
            type = type.ToLower();
            if (type == "gif" || type == "jpg" || type == "png" || type == "bmp")
            {
                string str = FileSet.GetMapPath(ImgFile);
                if (System.IO.File.Exists(str))
                {
                    // "_s" goes before the last dot, so "/UpFile/Pic/1234563.jpg" becomes
                    // "/UpFile/Pic/1234563_s.jpg".
                    string newFileName = ImgFile.Insert(tmppos, "_s");

                    // The new name is returned whatever MakeThumbnail reports, so callers must
                    // check ImgNews, which is "0" on failure, to know whether the file was
                    // written.
                    ImgNews = MakeThumbnail(str, FileSet.GetMapPath(newFileName), ResizeWidth, ResizeHeight, mode).ToString();

                    return newFileName;
                }
            }
            return "";
        }

        /// <summary>
        /// 生成缩略图(图片格式由缩略图路径的扩展名决定)
        /// </summary>
        /// <param name="originalImagePath">源图路径（物理路径）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">指定宽度</param>
        /// <param name="height">指定高度</param>
        /// <param name="mode">
        /// 模式: 0=默认 
        /// 1=按指定宽度比例缩小 
        /// 2=按指定高度比例缩小 
        /// 3=按固定宽度高度居中截取缩小 (剪切部份图像)
        /// 4=按指定范围进行等比缩小（包括空白）
        /// </param>
        /// <returns>返回是否缩小 0=原始文件缩主失败 1=宽缩小了 2=高缩小了 3=宽高全缩略 4=原图本身就比缩略图小</returns>
        public static int MakeThumbnail(string originalImagePath, string thumbnailPath, int width, int height, int mode)
        {
            // Always generates the thumbnail, even when the source is narrower than the requested
            // width.
            return MakeThumbnail(originalImagePath, thumbnailPath, width, height, mode, true);
        }

        /// <summary>
        /// 生成缩略图(图片格式由缩略图路径的扩展名决定)
        /// </summary>
        /// <param name="originalImagePath">源图路径（物理路径）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">指定宽度</param>
        /// <param name="height">指定高度</param>
        /// <param name="mode">
        /// 模式: 0=默认 
        /// 1=按指定宽度比例缩小 
        /// 2=按指定高度比例缩小 
        /// 3=按固定宽度高度居中截取缩小 (剪切部份图像)
        /// 4=按指定范围进行等比缩小（包括空白）
        /// </param>
        /// <param name="IsSmallToo">缩小的原图对于缩略图 0=不生成原图本身比缩略图小的 1=生成原图本身比缩略图小的</param>
        /// <returns>返回是否缩小 0=原始文件缩主失败 1=宽缩小了 2=高缩小了 3=宽高全缩略 4=原图本身就比缩略图小</returns>
        public static int MakeThumbnail(string originalImagePath, string thumbnailPath, int width, int height, int mode, bool IsSmallToo)
        {
            int LittleMode = 0;
            Image originalImage = null;
            try
            {
                // Any load failure, such as a missing file or an unsupported format, returns 0
                // without writing anything.
                originalImage = Image.FromFile(originalImagePath);
            }
            catch
            {
                return 0;
            }

            int towidth = width;
            int toheight = height;
            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;
            // Before sizing, dil pixels are cut from the top and bottom and oil from each side,
            // with oil scaled by the width-to-height ratio. For 800×600, oil = 36*800/600/2 = 24,
            // so the source area becomes x=24, y=36, 752×528.
            int dil = 36;
            int oil = dil * ow / oh / 2;

            oh = oh - dil - dil;
            if (oh > 0)
            {
                y += dil;
                x += oil;
                ow = ow - oil - oil;

            }
            else
            {
                // For an image 72 pixels tall or less, the height is restored and nothing is
                // cropped: x, y and ow keep their starting values.
                oh = originalImage.Height;
            }
            if (!IsSmallToo)
            {
                // With IsSmallToo false, a requested width larger than the cropped width returns 4
                // and writes no file.
                if (towidth > ow)
                {
                    originalImage.Dispose();
                    return 4;
                }
            }

            // LittleMode describes the shape of the cropped source, not the mode used. It is 3
            // when width and height differ by less than 10% of the larger, otherwise 1 for
            // landscape and 2 for portrait. For 752×528, 224*10/752 ≈ 2.98, which is not below 1,
            // so the result is 1.
            if ((float)(Math.Abs(ow - oh) * 10) / Math.Max(ow, oh) < 1)
            {
                LittleMode = 3;
            }
            else
            {
                if (ow > oh)
                {
                    LittleMode = 1;
                }
                else
                {
                    LittleMode = 2;
                }
            }
            // A computed size of zero or less, for example width 0 in mode 0, makes the Bitmap
            // constructor below throw an ArgumentException, which this method does not catch.
            switch (mode)
            {
                case 1://指定宽度，高度按比例	
                    // Keeps the aspect of the cropped area: width 200 on 752×528 gives toheight =
                    // 528*200/752 = 140 after integer division.
                    toheight = oh * width / ow;
                    break;
                case 2://指定高度，宽度按比例			
                    // For example, height 100 on 752×528 gives towidth = 752*100/528 = 142.
                    towidth = ow * height / oh;
                    break;
                case 3://指定高宽裁減（不变形）正中以横或竖 向上中割取 
                    // Compares aspects by cross-multiplying. When the target is relatively taller
                    // than the source, the source width is narrowed to match and centred on the
                    // full original width. Otherwise the source height is cut, and the top offset
                    // is one fifth of the leftover height, keeping more of the upper part.
                    if (toheight * ow > towidth * oh)
                    {
                        ow = oh * towidth / toheight;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        oh = ow * height / towidth;
                        y = (originalImage.Height - oh) / 5;
                    }

                    break;
                case 4://在指定宽高范围内按比例缩放				
                    // Shrinks one side so the whole cropped source fits inside width×height
                    // without distortion. For 752×528 into 200×200, 200*752 > 200*528, so toheight
                    // = 528*200/752 = 140, giving 200×140.
                    if (toheight * ow > towidth * oh)
                    {
                        toheight = oh * width / ow;
                    }
                    else
                    {
                        towidth = ow * height / oh;
                    }

                    break;
                // Mode 0 and any unknown value stretch the source area to exactly width×height.
                default:
                    break;
            }

            //新建一个bmp图片
            Image bitmap = new System.Drawing.Bitmap(towidth, toheight);

            //新建一个画板
            Graphics g = System.Drawing.Graphics.FromImage(bitmap);

            //设置高质量插值法
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            //清空画布并以透明背景色填充

            g.Clear(System.Drawing.Color.Transparent);

            //在指定位置并且按指定大小绘制原图片的指定部分
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh),
                GraphicsUnit.Pixel);
            // The source image and the drawing surface are released before the save, so only the
            // new bitmap remains open.
            originalImage.Dispose();
            g.Dispose();

            //按扩展名对应的格式保存缩略图
            try
            {
                // The output format follows the thumbnail path's extension through GetFormat. A
                // save failure turns the result into 0, and the bitmap is disposed either way.
                bitmap.Save(thumbnailPath, GetFormat(thumbnailPath));
            }
            catch
            {
                LittleMode = 0;
            }
            finally
            {
                bitmap.Dispose();
            }
            return LittleMode;
        }

        /// <summary>
        /// 得到图片格式
        /// </summary>
        /// <param name="name">文件名称</param>
        /// <returns></returns>
        public static System.Drawing.Imaging.ImageFormat GetFormat(string name)
        {
            // Any extension other than the four listed falls back to JPEG.
            string ext = FileSet.GetFileExt(name).ToLower();
            switch (ext)
            {
                case "jpg":
                case "jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case "bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case "png":
                    return System.Drawing.Imaging.ImageFormat.Png;
                case "gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
            }

            return System.Drawing.Imaging.ImageFormat.Jpeg;
        }

        /// <summary>
        /// 给图片添加水印 不支持gif动画 水印中纯绿色(#00FF00)的部分变为透明
        /// </summary>
        /// <param name="filename">服务器图片文件路径</param>
        /// <param name="watermarkFilename">水印文件路径</param>
        /// <param name="watermarkStatus">水印位置 图片水印位置，1=左上 2=中上 3=右上 4=左中 5=正中 6=右中 7=左下 8=中下 9=右下</param>
        /// <param name="watermarkTransparency">水印的透明度 1-10</param>
        /// <param name="DaYuShuiYin">图片大于水印才加水印</param>
        public static void AddImageSignPic(string filename, string watermarkFilename, int watermarkStatus, int watermarkTransparency, int DaYuShuiYin)
        {

            Image img = null;
            try
            {
                img = Image.FromFile(filename);
            }
            catch
            {
                return;
            }
            // Images with more than one frame in their first frame dimension, such as animated
            // GIFs, are left untouched.
            FrameDimension fd = new FrameDimension(img.FrameDimensionsList[0]);

            //gif
            if (img.GetFrameCount(fd) > 1)
            {
                img.Dispose();
                return;
            }

            int imgWidth = img.Width;
            int imgHeight = img.Height;

            Image waterImg = null;

            try
            {
                waterImg = Image.FromFile(watermarkFilename);
            }
            catch
            {
                img.Dispose();
                return;
            }
            // Skips when the watermark plus the DaYuShuiYin margin exceeds either side of the
            // image; for example, a 100-wide mark with margin 20 needs an image at least 120 wide.
            if (waterImg.Height + DaYuShuiYin > imgHeight || waterImg.Width + DaYuShuiYin > imgWidth)
            {
                img.Dispose();
                waterImg.Dispose();
                return;
            }

            // The picture is copied into a new bitmap and the original is disposed. This releases
            // the lock Image.FromFile holds on the file, so the result can be saved over the same
            // filename.
            Image WatermarkImg = new Bitmap(imgWidth, imgHeight);
            Graphics g = Graphics.FromImage(WatermarkImg);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            g.DrawImage(img, 0, 0, imgWidth, imgHeight);
            img.Dispose();

            ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();

            ColorMap colorMap = new ColorMap();

            // Opaque pure green in the watermark is remapped to fully transparent black.
            colorMap.OldColor = Color.FromArgb(255, 0, 255, 0);
            colorMap.NewColor = Color.FromArgb(0, 0, 0, 0);
            ColorMap[] remapTable = { colorMap };

            imageAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
            float transparency = 0.8F;
            // Values from 1 to 10 become an alpha scale of 0.1 to 1.0; anything else falls back to
            // 0.8.
            if (watermarkTransparency >= 1 && watermarkTransparency <= 10)
            {
                transparency = (watermarkTransparency / 10F);
            }


            // An identity matrix except for the alpha entry, which multiplies each watermark
            // pixel's alpha by transparency; a setting of 5 halves it.
            float[][] colorMatrixElements = {
														new float[] {1.0f,  0.0f,  0.0f,  0.0f, 0.0f},
														new float[] {0.0f,  1.0f,  0.0f,  0.0f, 0.0f},
														new float[] {0.0f,  0.0f,  1.0f,  0.0f, 0.0f},
														new float[] {0.0f,  0.0f,  0.0f,  transparency, 0.0f},
														new float[] {0.0f,  0.0f,  0.0f,  0.0f, 1.0f}
													};

            ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

            imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);



            int xpos = 0;
            int ypos = 0;
            // Positions form a 3×3 grid numbered row by row from the top left, and any other value
            // keeps 0,0, the top-left corner. Centre example: an 800-wide image with a 100-wide
            // mark gives xpos = 400 - 50 = 350.
            switch (watermarkStatus)
            {
                case 1:
                    xpos = 0;
                    ypos = 0;
                    break;
                case 2:
                    xpos = (int)((WatermarkImg.Width * .50F) - (waterImg.Width / 2));
                    ypos = 0;
                    break;
                case 3:
                    xpos = WatermarkImg.Width - waterImg.Width;
                    ypos = 0;
                    break;
                case 4:
                    xpos = 0;
                    ypos = (int)((WatermarkImg.Height * .50F) - (waterImg.Height / 2));
                    break;
                case 5:
                    xpos = (int)((WatermarkImg.Width * .50F) - (waterImg.Width / 2));
                    ypos = (int)((WatermarkImg.Height * .50F) - (waterImg.Height / 2));
                    break;
                case 6:
                    xpos = WatermarkImg.Width - waterImg.Width;
                    ypos = (int)((WatermarkImg.Height * .50F) - (waterImg.Height / 2));
                    break;
                case 7:
                    xpos = 0;
                    ypos = WatermarkImg.Height - waterImg.Height;
                    break;
                case 8:
                    xpos = (int)((WatermarkImg.Width * .50F) - (waterImg.Width / 2));
                    ypos = WatermarkImg.Height - waterImg.Height;
                    break;
                case 9:
                    xpos = WatermarkImg.Width - waterImg.Width;
                    ypos = WatermarkImg.Height - waterImg.Height;
                    break;
            }

            // Draws the mark at its own size, and the remap table and colour matrix apply only to
            // this draw.
            g.DrawImage(waterImg, new Rectangle(xpos, ypos, waterImg.Width, waterImg.Height), 0, 0, waterImg.Width, waterImg.Height, GraphicsUnit.Pixel, imageAttributes);


            imageAttributes.Dispose();
            waterImg.Dispose();
            g.Dispose();

            try
            {
                // Overwrites the original file in the format of its extension, and any save error
                // is swallowed.
                WatermarkImg.Save(filename, GetFormat(filename));
            }
            catch
            {
            }
            finally
            {
                WatermarkImg.Dispose();
            }
        }

        /// <summary>
        /// 给图片添加文字水印
        /// </summary>
        /// <param name="filename">服务器图片文件路径</param>
        /// <param name="text">水印文字</param>
        /// <param name="FontSize">水印大小</param>
        public static void AddImageSignText(string filename, string text, float FontSize)
        {
            // Null or empty text, an unreadable file or a multi-frame image leaves the file
            // unchanged.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Image img = null;
            try
            {
                img = Image.FromFile(filename);
            }
            catch
            {
                return;
            }
            FrameDimension fd = new FrameDimension(img.FrameDimensionsList[0]);

            //gif
            if (img.GetFrameCount(fd) > 1)
            {
                img.Dispose();
                return;
            }
            int imgWidth = img.Width;
            int imgHeight = img.Height;
            // One copy of the text is estimated at FontSize pixels per character, and the image
            // must be at least 100 pixels wider than that estimate; 10 characters at size 12 need
            // a width of at least 220.
            float maxWidth = text.Length * FontSize;
            if (imgWidth - 100 < maxWidth)
            {
                img.Dispose();
                return;
            }
            float fWidth = imgWidth;
            // The band is FontSize plus two thirds of it, so size 12 gives 20. It sits flush with
            // the bottom edge and spans the full width.
            float fHeight = FontSize + (FontSize + FontSize) / 3;
            float XPos = 0;
            float YPos = imgHeight - fHeight;

            Font drawFont = new Font("Arial", FontSize);
            Brush drawBrush = new SolidBrush(Color.White);
            Brush BrushBg = new SolidBrush(Color.Black);
            Pen penBg = new Pen(Color.Black);

            Image WatermarkImg = new Bitmap(imgWidth, imgHeight);
            Graphics g = Graphics.FromImage(WatermarkImg);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            g.DrawImage(img, 0, 0, imgWidth, imgHeight);
            img.Dispose();
            // The black band is outlined and then filled to lie under the white text.
            g.DrawRectangle(penBg, XPos, YPos, fWidth, fHeight);
            g.FillRectangle(BrushBg, XPos, YPos, fWidth, fHeight);
            int i = 1;
            do
            {

                // Copies repeat from right to left, each starting one estimated text width further
                // left, until the next start would be negative. Width 500 with maxWidth 120 gives
                // starts at 380, 260, 140 and 20.
                XPos = imgWidth - i * maxWidth;
                if (XPos < 0)
                {
                    break;
                }
                g.DrawString(text, drawFont, drawBrush, XPos, YPos);
                i++;
            } while (true);


            g.Dispose();
            drawFont.Dispose();
            drawBrush.Dispose();
            BrushBg.Dispose();
            penBg.Dispose();

            try
            {
                WatermarkImg.Save(filename, GetFormat(filename));
            }
            catch
            {
            }
            finally
            {
                WatermarkImg.Dispose();
            }
        }

        /// <summary> 
        /// c#中RGB颜色值转换成颜色 
        /// </summary> 
        public static Color GetRGB(string strRGB)
        {
            // Expects "#RRGGBB": the first character is skipped and each following pair is parsed
            // as hex, so "#FF8000" gives 255, 128, 0. Shorter strings or non-hex digits throw.
            int r = int.Parse(strRGB.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            int g = int.Parse(strRGB.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            int b = int.Parse(strRGB.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            return System.Drawing.Color.FromArgb(r, g, b);//创建Color对象
        }

        /// <summary>
        /// 通过缩略图推算出原始图片完整路径
        /// </summary>
        /// <param name="ThumbnailUrl">相对路径，例如： /upfile/32434_s.jpg</param>
        /// <returns>例如返回 /upfile/32434.jpg </returns>
        public static string GetImageUrlFromThumbnail(string ThumbnailUrl)
        {
            // Removes the last "_s" anywhere in the string, so "/a_s/b.jpg" becomes "/a/b.jpg"
            // even though the file name itself has none. A string without "_s" is returned
            // unchanged.
            int tmppos = ThumbnailUrl.LastIndexOf("_s");
            if (tmppos > -1)
            {
                ThumbnailUrl = ThumbnailUrl.Substring(0, tmppos) + ThumbnailUrl.Substring(tmppos + 2);
            }
            return ThumbnailUrl;
        }
    }
}
