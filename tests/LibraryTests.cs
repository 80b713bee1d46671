/*
 * Calls the library's static helpers directly, without the web host, and pins their results on
 * small fixed inputs: path pieces, hashes, encryption round trips, text checks and extraction,
 * HTML tag clean-up, XML editing, and image thumbnails and watermarks. The image tests write
 * pictures to temp files with Host.Picture, whose left half is red and right half blue, so pixel
 * checks can tell which half shows through a mark.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Talnevia.fun.Tests
{
    /// <summary>
    /// 不需要宿主的工作：文件名、MD5、加密、文本、HTML、XML、缩略图与水印
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void FileNames_PathExtNameAndImageCheck()
        {
            string url = "http://www.example.com/asp.net/Pop/AddForm.aspx";
            // GetFilePath keeps what comes before the last slash or backslash, and GetFileName
            // takes the part between that separator and the last dot; with no separator, both give
            // an empty string, as a.jpg shows.
            Assert.Equal("http://www.example.com/asp.net/Pop", FileSet.GetFilePath(url));
            Assert.Equal(@"D:\pic", FileSet.GetFilePath(@"D:\pic\a.jpg"));
            Assert.Equal("", FileSet.GetFilePath("a.jpg"));
            Assert.Equal("aspx", FileSet.GetFileExt(url));
            Assert.Equal("", FileSet.GetFileExt("README"));
            Assert.Equal("AddForm", FileSet.GetFileName(url));
            Assert.Equal("a", FileSet.GetFileName(@"D:\pic\a.jpg"));
            Assert.Equal("", FileSet.GetFileName("a.jpg"));
            // Only the last extension counts, and its case does not matter.
            Assert.True(FileSet.IsImgByFileExt("/a/b.JPEG"));
            Assert.False(FileSet.IsImgByFileExt("/a/b.jpg.txt"));
        }

        [Fact]
        public void MD5_HalfIsTheMiddleOfTheFullHash()
        {
            Assert.Equal("21232f297a57a5a743894a0e4a801fc3", MD5.GetMD5("admin", false));
            // The default second argument gives a 16-character slice of the full lower-case hex
            // hash checked above.
            Assert.Equal("f297a57a5a743894", MD5.GetMD5("admin"));
        }

        [Fact]
        public void SymmetricMethod_DecryptsWhatItEncrypts()
        {
            // The test needs two separate instances to agree, so encryption may not depend on
            // per-instance state.
            string cipher = new SymmetricMethod().Encrypto("中文 text");
            Assert.NotEqual("中文 text", cipher);
            Assert.Equal("中文 text", new SymmetricMethod().Decrypto(cipher));
        }

        [Fact]
        public void TextChecks()
        {
            // A leading zero is accepted, and null gives false rather than throwing.
            Assert.True(TextSet.IsInteger("0123"));
            Assert.False(TextSet.IsInteger("12a"));
            Assert.False(TextSet.IsInteger(null));
            // A domain without a dot, as in a@b, is rejected.
            Assert.True(TextSet.IsEmail("a.b-c@mail.example.com"));
            Assert.False(TextSet.IsEmail("a@b"));
            // Both an 11-digit mobile number and an area-code-dash-number form count as phones;
            // five digits do not.
            Assert.True(TextSet.IsPhone("13912345678"));
            Assert.True(TextSet.IsPhone("010-62345678"));
            Assert.False(TextSet.IsPhone("12345"));
            // The last octet is replaced with the given mark, and an empty address gives the
            // unknown-IP text.
            Assert.Equal("192.0.2.*", TextSet.SetIPLastBit("192.0.2.7", "*"));
            Assert.Equal("未知IP", TextSet.SetIPLastBit("", "*"));
            // The empty entry in the list must not count as a match, or every text would be
            // flagged; the result is the word found, and a null list gives an empty string.
            Assert.Equal("坏", TextSet.IsHaveBadWordS("好坏", new[] { "", "差", "坏" }));
            Assert.Equal("", TextSet.IsHaveBadWordS("好", null));
        }

        [Fact]
        public void TextExtraction()
        {
            string html = "<B>a</b><b>b</b><b>a</b>";
            // The start marker is matched case-sensitively, so <B>a</b> is skipped and the first
            // lowercase pair gives b; no match gives null.
            Assert.Equal("b", TextSet.GetMidStr(html, "<b>", "</b>"));
            Assert.Null(TextSet.GetMidStr(html, "<i>", "</i>"));
            int left = 0, right = 0;
            // With false, the markers match ignoring case, so <B>a</b> is found. left comes back
            // as 0, where the start marker begins, and right as 8, just past the end marker.
            Assert.Equal("a", TextSet.GetMidStrAndLeftRight(ref left, ref right, ref html, "<b>", "</b>", false));
            Assert.Equal(new[] { 0, 8 }, new[] { left, right });
            // The uppercase pair is skipped again, and the matches come back in text order.
            Assert.Equal(new[] { "b", "a" }, TextSet.GetAllMidStr(html, "<b>", "</b>"));
            // With false, the repeated x is listed only once.
            Assert.Equal(new[] { "x", "y" }, TextSet.GetAllMidStr("[x][y][x]", "[", "]", false));
            // The href values lose their quotes and are resolved against the base. The duplicate
            // b.html is listed once, and the folder link /a/ is left out.
            Assert.Equal(new[] { "http://example.com/a/b.html", "http://example.com/c.html" },
                TextSet.GetAllMidUrlStr("<a href='b.html'><a href=\"/c.html\"><a href='/a/'><a href='b.html'>", "href=", ">", "http://example.com/a/"));
            // Tags are stripped and the line break becomes a space, but entities stay as written.
            Assert.Equal("a&amp;b c", TextSet.HtmlCode2Text("<p>a&amp;b</p>\r\nc"));
            // A limit of 2 keeps a and the whole &amp; entity, so the entity counts as one
            // character.
            Assert.Equal("a&amp;", TextSet.HtmlCode2Text("<p>a&amp;b</p>", 2));
            // Listed keywords found in the text are joined with commas in list order, and the
            // unmatched one is left out.
            Assert.Equal("北京,天安门", TextSet.GetKeywordsFromString("我爱北京，天安门", new List<string> { "北京", "天安门", "上海" }));
            // With an empty list, the text's own space-separated words are used and the lone
            // number 1 is dropped.
            Assert.Equal("我爱北京,Beijing", TextSet.GetKeywordsFromString("我爱北京 Beijing 1", new List<string>()));
        }

        [Fact]
        public void HtmlCleanUp_FormatsTags()
        {
            // Every br spelling, with or without a slash or extra spaces, becomes <br />.
            Assert.Equal("a<br />b<br />c<br />", XhtmlSet.FormatBr("a<br>b<BR/>c<br  />"));
            // The link keeps only its text, and the script goes with its contents.
            Assert.Equal("读<br />书", XhtmlSet.FormatNovelText("<a href='x'>读</a><script>x()</script><br>书"));
            // The class attribute is dropped, values get double quotes, alt takes the given text
            // after src, and the tags close themselves.
            Assert.Equal("<img src=\"a.jpg\" alt=\"图\" width=\"10\" /><br />",
                XhtmlSet.FormatXHTML("<img class=x src=a.jpg width='10'><br>", "图"));
            // An img without src is removed, and an existing alt is kept rather than replaced.
            Assert.Equal("<p><img src=\"b.png\" alt=\"原\" /></p>",
                XhtmlSet.FormatImg("<p><img alt=\"\"><img src=\"b.png\" alt=\"原\"></p>", "图"));
            // A relative src is resolved against the page's folder, and an img without src is
            // removed.
            Assert.Equal("<img src=\"http://example.com/p/a.jpg\" class=\"x\"><b></b>",
                XhtmlSet.FormatAllPicUrl("<img src=\"a.jpg\" class=\"x\"><b><img title=1></b>", "http://example.com/p/q.html"));
            // An empty src is left as it is.
            Assert.Equal("<img src=\"\"><img src=\"http://example.com/p/a.jpg\">",
                XhtmlSet.FormatAllPicUrl("<img src=\"\"><img src=\"a.jpg\">", "http://example.com/p/q.html"));
            // ../ climbs one folder above the page's folder.
            Assert.Equal("http://example.com/c.html", XhtmlSet.FormatRemoteUrl("../c.html", "http://example.com/a/b.html"));
        }

        [Fact]
        public void HtmlCleanUp_ReplacesLineBreaksAndRemovesTags()
        {
            // Each line break of either style becomes one space, and null gives an empty string.
            Assert.Equal("a b c", XhtmlSet.ReplaceEnter("a\r\nb\nc"));
            Assert.Equal("", XhtmlSet.ReplaceEnter(null));
            // \r\n and a lone \n each become the replacement, while a lone \r is simply removed:
            // "a\r\nb\rc\n" gives a<br>bc<br>.
            Assert.Equal("a<br>bc<br>", XhtmlSet.ReplaceEnter2("a\r\nb\rc\n", "<br>"));
            Assert.Equal("", XhtmlSet.ReplaceEnter2(null, "<br>"));
            string html = "<div class=\"c\" style='s'><table><tr><td><span><font>t</font></span></td></tr></table>"
                + "<a href=x>l</a><abbr>b</abbr><img src=i.jpg><imgx>"
                + "<script>1</script><iframe>2</iframe><object>3</object><applet>4</applet></div>";
            // Only the tags go; the text inside script, iframe, object and applet stays: "1234".
            Assert.Equal("tlb1234", XhtmlSet.RemoveHtmlTag(html));
            // Only the img tag itself is removed; <imgx> is a different tag and stays.
            Assert.DoesNotContain("<img src", XhtmlSet.RemoveImgTag(html));
            Assert.Contains("<imgx>", XhtmlSet.RemoveImgTag(html));
            // The attribute is removed but the space before it stays, which leaves two spaces here
            // and a space before > for style.
            Assert.StartsWith("<div  style='s'>", XhtmlSet.RemoveClassTag(html));
            Assert.StartsWith("<div class=\"c\" >", XhtmlSet.RemoveStyleTag(html));
            Assert.DoesNotContain("1", XhtmlSet.RemoveScriptTag(html));
            Assert.DoesNotContain("2", XhtmlSet.RemoveIframeTag(html));
            Assert.DoesNotContain("3", XhtmlSet.RemoveObjectTag(html));
            Assert.DoesNotContain("4", XhtmlSet.RemoveAppletTag(html));
            // 两段之间的文字保留
            Assert.Equal("读 书", XhtmlSet.FormatNovelText("读<script>1</script> <script>2</script>书"));
            Assert.Equal("a b", XhtmlSet.RemoveIframeTag("a<iframe>1</iframe> <iframe>2</iframe>b"));
            Assert.Equal("a b", XhtmlSet.RemoveObjectTag("a<object>1</object> <object>2</object>b"));
            Assert.Equal("a b", XhtmlSet.RemoveAppletTag("a<applet>1</applet> <applet>2</applet>b"));
            Assert.DoesNotContain("span>", XhtmlSet.RemoveSpanTag(html));
            Assert.DoesNotContain("font>", XhtmlSet.RemoveFontTag(html));
            Assert.DoesNotContain("table>", XhtmlSet.RemoveTableTag(html));
            Assert.DoesNotContain("tr>", XhtmlSet.RemoveTrTag(html));
            Assert.DoesNotContain("td>", XhtmlSet.RemoveTdTag(html));
            // Only a tags go; abbr, which also starts with a, is kept.
            Assert.Contains("l<abbr>b</abbr>", XhtmlSet.RemoveATag(html));
            // Both the opening and the closing div are removed.
            Assert.DoesNotContain("div", XhtmlSet.RemoveDivTag(html));
        }

        [Fact]
        public void XmlFiles_ReadInsertUpdateDelete()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<root><item id=\"1\">one</item></root>");
            // An empty attribute name reads the node's text, a name reads that attribute, and a
            // missing node gives an empty string.
            Assert.Equal("one", XmlSet.Read(path, "/root/item", ""));
            Assert.Equal("1", XmlSet.Read(path, "/root/item", "id"));
            Assert.Equal("", XmlSet.Read(path, "/root/none", ""));

            // A node name with no attribute adds a child with the value as its text; a node and an
            // attribute add a child with that attribute.
            Assert.True(XmlSet.Insert(path, "/root", "note", "", "two"));
            XmlSet.Insert(path, "/root", "link", "href", "x");
            // An empty node name sets the attribute on the selected node itself.
            XmlSet.Insert(path, "/root/item", "", "lang", "zh");
            // A null attribute name reads the text, the same as an empty one.
            Assert.Equal("two", XmlSet.Read(path, "/root/note", null));
            Assert.Equal("x", XmlSet.Read(path, "/root/link", "href"));
            Assert.Equal("zh", XmlSet.Read(path, "/root/item", "lang"));

            Assert.True(XmlSet.Update(path, "/root/item", "", "uno"));
            XmlSet.Update(path, "/root/item", "id", "9");
            Assert.Equal("uno", XmlSet.Read(path, "/root/item", ""));
            Assert.Equal("9", XmlSet.Read(path, "/root/item", "id"));

            Assert.True(XmlSet.Delete(path, "/root/item", "lang"));
            XmlSet.Delete(path, "/root/note", "");
            Assert.Equal("", XmlSet.Read(path, "/root/item", "lang"));
            Assert.Equal("", XmlSet.Read(path, "/root/note", ""));
            // The root's text is the text of its descendants: item gives "uno" and link gives
            // nothing.
            Assert.Equal("uno", XmlSet.Read(path, "/root", ""));

            // 找不到节点时报告失败，文件不变
            string before = File.ReadAllText(path);
            // A missing node or a missing file makes each editor return false.
            Assert.False(XmlSet.Insert(path, "/root/none", "note", "", "x"));
            Assert.False(XmlSet.Update(path, "/root/none", "", "x"));
            Assert.False(XmlSet.Delete(path, "/root/none", ""));
            Assert.False(XmlSet.Update(path + ".none", "/root/item", "", "x"));
            Assert.Equal(before, File.ReadAllText(path));
        }

        /// <summary>
        /// The extension chooses the encoder through ImageSet.GetFormat, so the bytes match the
        /// file name.
        /// </summary>
        static string Picture(int w, int h, string ext)
        {
            string path = Path.GetTempFileName() + "." + ext;
            File.WriteAllBytes(path, Host.Picture(w, h, ImageSet.GetFormat(path)));
            return path;
        }

        /// <summary>
        /// Disposing the image releases the lock that Image.FromFile keeps on the file, so the same
        /// path can be written again.
        /// </summary>
        static Size SizeOf(string path)
        {
            using (Image img = Image.FromFile(path))
                return img.Size;
        }

        [Fact]
        public void MakeThumbnail_SizesByMode()
        {
            // 400×300 的原图去掉上下各 36、左右各 24 像素后是 352×228
            string src = Picture(400, 300, "jpg"), thumb = Path.GetTempFileName() + ".png";
            // Modes 1 and 4 bind the width: height = 228 × 100 / 352 ≈ 64.8, truncated to 64. Mode
            // 2 binds the height: width = 352 × 100 / 228 ≈ 154.4, truncated to 154. Modes 0 and 3
            // fill the whole 100×100 box.
            Size[] sizes = { new Size(100, 100), new Size(100, 64), new Size(154, 100), new Size(100, 100), new Size(100, 64) };
            for (int mode = 0; mode < 5; mode++)
            {
                Assert.Equal(1, ImageSet.MakeThumbnail(src, thumb, 100, 100, mode));
                Assert.Equal(sizes[mode], SizeOf(thumb));
            }
            // The thumbnail follows its own .png extension, not the JPEG source.
            using (Image img = Image.FromFile(thumb))
                Assert.Equal(ImageFormat.Png, img.RawFormat);
        }

        [Fact]
        public void MakeThumbnail_ResultCodes()
        {
            string thumb = Path.GetTempFileName() + ".jpg";
            // The test expects a portrait 300×400 source to give code 2 and a 300×340 one code 3,
            // and a missing source to give 0.
            Assert.Equal(2, ImageSet.MakeThumbnail(Picture(300, 400, "jpg"), thumb, 50, 50, 0));
            Assert.Equal(3, ImageSet.MakeThumbnail(Picture(300, 340, "jpg"), thumb, 50, 50, 0));
            Assert.Equal(0, ImageSet.MakeThumbnail(thumb + ".none", thumb, 50, 50, 0));
            // With false, a 60×60 source smaller than the box gives 4, while a large source still
            // gives 1.
            Assert.Equal(4, ImageSet.MakeThumbnail(Picture(60, 60, "jpg"), thumb, 100, 100, 0, false));
            Assert.Equal(1, ImageSet.MakeThumbnail(Picture(400, 300, "jpg"), thumb, 100, 100, 0, false));
            // A destination folder that does not exist gives 0.
            Assert.Equal(0, ImageSet.MakeThumbnail(Picture(400, 300, "jpg"), "/none/t.jpg", 100, 100, 0));
        }

        [Fact]
        public void ImageNames_FormatAndOriginalOfThumbnail()
        {
            // The extension is matched ignoring case.
            Assert.Equal(ImageFormat.Gif, ImageSet.GetFormat("a.GIF"));
            Assert.Equal(ImageFormat.Bmp, ImageSet.GetFormat("a.bmp"));
            Assert.Equal(ImageFormat.Jpeg, ImageSet.GetFormat("a.jpeg"));
            // An extension that is not listed, such as tif, falls back to JPEG.
            Assert.Equal(ImageFormat.Jpeg, ImageSet.GetFormat("a.tif"));
            // The _s before the extension is removed, and a name without it passes through
            // unchanged.
            Assert.Equal("/upfile/32434.jpg", ImageSet.GetImageUrlFromThumbnail("/upfile/32434_s.jpg"));
            Assert.Equal("/upfile/32434.jpg", ImageSet.GetImageUrlFromThumbnail("/upfile/32434.jpg"));
            Assert.Equal("", ImageSet.GetAllPicUrl("<p>no pictures</p>"));
            // Addresses are joined with commas in first-seen order, each listed once; tag case and
            // either quote style are accepted.
            Assert.Equal("/a.jpg,b.PNG", ImageSet.GetAllPicUrl("<img src=\"/a.jpg\"><IMG SRC='b.PNG'><img src=\"/a.jpg\">"));
        }

        [Fact]
        public void AddImageSignPic_PlacesWatermarkWithTransparency()
        {
            string wm = Path.GetTempFileName() + ".png";
            using (Bitmap bmp = new Bitmap(10, 10))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Black);
                bmp.SetPixel(0, 0, Color.FromArgb(0, 255, 0));
                bmp.Save(wm, ImageFormat.Png);
            }
            // Each row is a position code and the expected top-left corner of a 10×10 mark on a
            // 100×100 picture with no margin: 45 = (100 − 10) / 2 and 90 = 100 − 10.
            int[,] corners = { { 1, 0, 0 }, { 2, 45, 0 }, { 3, 90, 0 }, { 4, 0, 45 }, { 5, 45, 45 }, { 6, 90, 45 }, { 7, 0, 90 }, { 8, 45, 90 }, { 9, 90, 90 } };
            for (int i = 0; i < 9; i++)
            {
                string file = Picture(100, 100, "png");
                ImageSet.AddImageSignPic(file, wm, corners[i, 0], 10, 0);
                using (Bitmap img = new Bitmap(file))
                {
                    // 纯绿色的角变为透明，露出原图（左半红，右半蓝）
                    Color clear = img.GetPixel(corners[i, 1], corners[i, 2]), black = img.GetPixel(corners[i, 1] + 1, corners[i, 2] + 1);
                    // Only corners at x 0 and 45 lie in the red half; x 90 lies in the blue half.
                    Assert.Equal((corners[i, 1] < 50 ? Color.Red : Color.Blue).ToArgb(), clear.ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), black.ToArgb());
                }
            }
            string half = Picture(100, 100, "png");
            // With 5 in place of 10, the black mark blends half-way over red: 255 / 2 ≈ 127,
            // inside 120 to 135.
            ImageSet.AddImageSignPic(half, wm, 1, 5, 0);
            using (Bitmap img = new Bitmap(half))
                Assert.InRange(img.GetPixel(5, 5).R, 120, 135);

            string small = Picture(15, 15, "png");
            byte[] before = File.ReadAllBytes(small);
            // A 15×15 picture with the last argument 10 is expected to stay byte-for-byte
            // unchanged.
            ImageSet.AddImageSignPic(small, wm, 1, 10, 10);
            Assert.Equal(before, File.ReadAllBytes(small));
        }

        [Fact]
        public void AddImageSignText_DrawsBandAtTheBottom()
        {
            string file = Picture(300, 100, "png");
            ImageSet.AddImageSignText(file, "ab", 10);
            // 黑底从 y = 100 - (10 + 20 / 3) 画到底：其上不变，其中大多是黑的，并有白字；字形随字体而变，不看哪一个像素
            int top = (int)(100 - (10 + 20f / 3)), dark = 0, light = 0;
            using (Bitmap img = new Bitmap(file))
            {
                for (int y = 0; y < 100; y++)
                    for (int x = 0; x < 300; x++)
                    {
                        Color pixel = img.GetPixel(x, y);
                        // top is (int)83.33 = 83; rows 82 and 83 are neither checked nor counted,
                        // leaving room for the band's fractional edge.
                        if (y < top - 1)
                            Assert.Equal((x < 150 ? Color.Red : Color.Blue).ToArgb(), pixel.ToArgb());
                        else if (y > top && pixel.GetBrightness() < 0.25f)
                            dark++;
                        else if (y > top && pixel.GetBrightness() > 0.75f)
                            light++;
                    }
            }
            // More than half of the 300 × 16 pixels in rows 84 to 99 must be dark, 2400 in all.
            Assert.True(dark > 300 * (99 - top) / 2, "dark: " + dark);
            Assert.True(light > 0);
            string narrow = Picture(110, 100, "png");
            byte[] before = File.ReadAllBytes(narrow);
            // A text too wide for a 110-pixel picture is expected to leave the file unchanged.
            ImageSet.AddImageSignText(narrow, "too long", 10);
            Assert.Equal(before, File.ReadAllBytes(narrow));
            // Hex pairs map to red, green and blue: FF, 80 and 00 are 255, 128 and 0.
            Assert.Equal(Color.FromArgb(255, 128, 0), ImageSet.GetRGB("#FF8000"));
        }
    }
}
