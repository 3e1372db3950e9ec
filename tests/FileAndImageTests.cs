/*
 * Tests file sizes, paths and URLs, extension-based file types and the image code. FreeImageHelper
 * resizes JPEG files in place and reports whether it changed them, ImageResize and ImageHelper
 * work on an in-memory Image passed by ref, ImageDimensions parses "WxH" text, and
 * renderTagResized writes a resized copy into a folder named after the size. Jpeg gives each
 * resize test a fresh solid-colour file of known size and SizeOf reads the result back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>Files and URLs, and image resizing.</summary>
    public class FileAndImageTests
    {
        /// <summary>
        /// Fills with RGB 30, 60, 90 so the padding check below can tell picture (red about 30)
        /// from white (red near 255).
        /// </summary>
        private static string Jpeg(string path, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.FromArgb(30, 60, 90));
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        private static Size SizeOf(string path)
        {
            // Disposed at once because Image.FromFile keeps the file locked, and the next resize
            // rewrites the same file.
            using (Image image = Image.FromFile(path))
                return image.Size;
        }

        [Fact]
        public void FilesAndUrls()
        {
            Site.Run(p =>
            {
                // 1536 bytes is 1536 / 1024 = 1.5 Kb and 1048576 is 1 Mb; with false the unit is
                // dropped, giving "1.5".
                Assert.Equal(new[] { "500 bytes", "1.5 Kb", "1 Mb", "1.5" }, new[] { FileHelper.PrettySize(500, true), FileHelper.PrettySize(1536, true), FileHelper.PrettySize(1048576, true), FileHelper.PrettySize(1536, false) });
                string folder = FileHelper.PhysicalDirectory("~/files");
                Assert.True(Directory.Exists(folder));
                string file = FileHelper.PhysicalFile("~/files/a.txt");
                Assert.Equal(Path.Combine(folder, "a.txt"), file);
                File.WriteAllText(file, "12345");
                File.WriteAllText(Path.Combine(FileHelper.EnsureFolder(Path.Combine(folder, "sub")), "b.txt"), "123");
                // 5 bytes in a.txt plus 3 in sub/b.txt: the size includes subfolders.
                Assert.Equal(8, FileHelper.FolderSize(folder));
                Assert.True(FileHelper.Delete(file));
                Assert.False(File.Exists(file));
                Assert.Equal("/a.aspx?x=1", FileHelper.ResolveUrl("~/a.aspx?x=1"));
                Assert.Equal("http://127.0.0.1/a.aspx", FileHelper.ResolveServerUrl("~/a.aspx"));
                // true switches the scheme to https; an already absolute URL comes back unchanged
                // even then.
                Assert.Equal("https://127.0.0.1/a.aspx", FileHelper.ResolveServerUrl("~/a.aspx", true));
                Assert.Equal("http://elsewhere/a", FileHelper.ResolveServerUrl("http://elsewhere/a", true));
            });
        }

        [Fact]
        public void FileTypesFollowTheExtension()
        {
            Assert.True(FileHelper.IsImageType(new FileInfo("a.JPG")));
            Assert.False(FileHelper.IsImageType(new FileInfo("a.pdf")));
            Assert.True(FileHelper.IsFileType(new FileInfo("a.pdf")));
            Assert.False(FileHelper.IsFileType(new FileInfo("a.jpg")));
            Assert.True(FileHelper.IsAllowedType(new FileInfo("a.zip")));
            Assert.False(FileHelper.IsAllowedType(new FileInfo("a.exe")));
        }

        [Fact]
        public void ImageResizing()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Site.Dir, "resized")).FullName;
            string clipped = Jpeg(Path.Combine(dir, "clipped.jpg"), 800, 600);
            Assert.True(FreeImageHelper.ResizeClipped(clipped, 200, 100, true));
            Assert.Equal(new Size(200, 100), SizeOf(clipped));
            // The file is already 200×100, so a second call is expected to change nothing and
            // return false.
            Assert.False(FreeImageHelper.ResizeClipped(clipped, 200, 100, true));
            string resized = Jpeg(Path.Combine(dir, "resized.jpg"), 800, 600);
            // 800×600 fitted into 200×200 keeps the 4:3 shape: factor 200 / 800 = 0.25 gives
            // 200×150.
            Assert.True(FreeImageHelper.Resize(resized, 200, 200, false, false));
            Assert.Equal(new Size(200, 150), SizeOf(resized));
            Assert.False(FreeImageHelper.Resize(resized, 400, 400, false, false, true));
            // 533×400 shows the larger factor, 400 / 150 ≈ 2.67, was used, so the 200×150 picture
            // covers the 400×400 box (200 × 2.67 = 533) instead of fitting inside it as 400×300.
            Assert.True(FreeImageHelper.Resize(resized, 400, 400, true, false));
            Assert.Equal(new Size(533, 400), SizeOf(resized));
            string white = Jpeg(Path.Combine(dir, "white.jpg"), 800, 600);
            // 800×600 scaled into 200×200 becomes 200×150 centred on white, 25 rows of padding
            // above and below, so pixels near the top and bottom edges are white and the centre
            // keeps the dark fill.
            Assert.True(FreeImageHelper.ResizeWhite(white, 200, 200, true));
            using (Bitmap bitmap = new Bitmap(white))
            {
                Assert.Equal(new Size(200, 200), bitmap.Size);
                Assert.True(bitmap.GetPixel(100, 5).R > 240 && bitmap.GetPixel(100, 195).R > 240);
                Assert.True(bitmap.GetPixel(100, 100).R < 60);
            }

            // The hatch pattern gives JPEG detail to compress, so the quality setting shows in the
            // file sizes compared below.
            Bitmap bitmap800 = new Bitmap(800, 600);
            bitmap800.SetResolution(72, 72);
            using (Graphics graphics = Graphics.FromImage(bitmap800))
                graphics.FillRectangle(new HatchBrush(HatchStyle.DiagonalCross, Color.White, Color.Black), 0, 0, 800, 600);
            Image photo = bitmap800;
            Assert.Equal(new Size(100, 75), ImageResize.GetThumb(photo, 100, 100).Size);
            Assert.True(ImageResize.Resize(ref photo, 400, 400, false, false));
            Assert.Equal(new Size(400, 300), photo.Size);
            ImageHelper.SavePhoto(ref photo, Path.Combine(dir, "saved.jpg"), false);
            ImageHelper.CompressAndSavePhoto(ref photo, Path.Combine(dir, "low.jpg"), 5, false);
            ImageHelper.CompressAndSavePhotoV2(ref photo, Path.Combine(dir, "high.jpg"), 95, true);
            Assert.Equal(new Size(400, 300), SizeOf(Path.Combine(dir, "saved.jpg")));
            Assert.True(new FileInfo(Path.Combine(dir, "low.jpg")).Length < new FileInfo(Path.Combine(dir, "high.jpg")).Length);
            Assert.Equal("640x480", new ImageDimensions("640x480").Text);
            Assert.Equal("10x20", new ImageDimensions(null, 10, 20).Text);
            Assert.Equal("50x40", new ImageDimensions("wide", 50, 40).Text);
            // Unparsable text falls back to the given width and height, and "90x" keeps its width
            // 90 while the missing height falls back to 40.
            Assert.Equal("90x40", new ImageDimensions("90x", 50, 40).Text);

            Site.Run(p =>
            {
                Jpeg(Path.Combine(FileHelper.PhysicalDirectory("~/img"), "a.jpg"), 800, 600);
                // Also writes img/100x100/a.jpg, checked next; a border argument of 0 gives
                // border="0", and -1 leaves the attribute out.
                Assert.Equal("<img src=\"/img/100x100/a.jpg\" border=\"0\" alt=\"\" />", ImageHelper.renderTagResized("~/img/a.jpg", 0, p, 100, 100));
                Assert.Equal(new Size(100, 100), SizeOf(p.Server.MapPath("~/img/100x100/a.jpg")));
                Assert.Equal("<img src=\"/img/60x40/a.jpg\" alt=\"\" />", ImageHelper.renderTagResized("~/img/a.jpg", -1, 60, 40));
                Assert.Equal(new Size(60, 40), SizeOf(p.Server.MapPath("~/img/60x40/a.jpg")));
                // A URL off the site gives "" from both overloads.
                Assert.Equal("", ImageHelper.renderTagResized("https://cdn.example/a.jpg", 0, p, 100, 100));
                Assert.Equal("", ImageHelper.renderTagResized("https://cdn.example/a.jpg", 0, 100, 100));
            });
        }
    }
}
