/*
 * Runs OCR end to end on a page that SkiaSharp draws. The tests check that text blocks come back
 * in page order with their corners placed correctly, that models are read from a folder given by
 * path, and that an image file is classified by its text against rules built here.
 */
using SkiaSharp;
using Syrovex.OCR.Core.Model;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using static Syrovex.OCR.Core.Tests.Rules;

namespace Syrovex.OCR.Core.Tests
{
    public class OcrTests
    {
        /// <summary>
        /// The tests compare blocks to these lines word for word, and the classification rules
        /// below look for the first and third, so editing one changes those expectations.
        /// </summary>
        private static readonly string[] lines = { "Discharge Summary", "Patient name John Smith", "Blood test report" };

        /// <summary>
        /// Draws the lines onto a white page and saves it as a temporary PNG.
        /// </summary>
        private static string DrawPage()
        {
            // A fresh Guid name keeps one page from overwriting another left behind in the temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new SKBitmap(800, 400))
            using (var canvas = new SKCanvas(bitmap))
            using (var font = new SKFont(SKTypeface.Default, 40))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            using (var file = File.Create(path))
            {
                canvas.Clear(SKColors.White);
                for (int i = 0; i < lines.Length; i++)
                {
                    // Baselines fall at 80, 170 and 260, which leaves 90 px between 40-px lines,
                    // so the blocks cannot overlap and the check on the first two blocks holds.
                    canvas.DrawText(lines[i], 40, 80 + i * 90, SKTextAlign.Left, font, paint);
                }
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            return path;
        }

        [Fact]
        public void OCRPaddleSharpGivesLinesInPageOrderWithCorners()
        {
            var ocr = SyrovexOCRBase.CreateOCRBase();
            // OCRPaddleSharp takes the image bytes as Base64, not a path.
            var blocks = ocr.OCRPaddleSharp(Convert.ToBase64String(File.ReadAllBytes(DrawPage())));

            Assert.Equal(lines, blocks.Select(b => b.Text));
            foreach (var b in blocks)
            {
                Assert.True(b.TopLeft.X < b.TopRight.X && b.BottomLeft.X < b.BottomRight.X);
                // With a 40-px font each box must be more than 20 px tall on both sides, so a
                // flattened or flipped box fails.
                Assert.True(b.BottomLeft.Y > b.TopLeft.Y + 20 && b.BottomRight.Y > b.TopRight.Y + 20);
            }
            Assert.True(blocks[0].BottomLeft.Y < blocks[1].TopLeft.Y);
            // Text that is not Base64 throws FormatException before any OCR runs.
            Assert.Throws<FormatException>(() => ocr.OCRPaddleSharp("not base64!"));
        }

        [Fact]
        public void ModelFolderIsReadFromTheGivenPath()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string inference = Directory.CreateDirectory(Path.Combine(folder, "inference")).FullName;
            string models = Path.Combine(AppContext.BaseDirectory, "models", "v5");
            // The bundled models are copied under the file names that an "inference" subfolder of
            // the given folder must hold.
            File.Copy(Path.Combine(models, "ch_PP-OCRv5_mobile_det.onnx"), Path.Combine(inference, "ch_PP-OCRv3_det_infer"));
            File.Copy(Path.Combine(models, "ch_PP-LCNet_x0_25_textline_ori_cls_mobile.onnx"), Path.Combine(inference, "ch_ppocr_mobile_v2.0_cls_infer"));
            File.Copy(Path.Combine(models, "latin_PP-OCRv5_rec_mobile_infer.onnx"), Path.Combine(inference, "ch_PP-OCRv3_rec_infer"));
            File.Copy(Path.Combine(models, "ppocrv5_latin_dict.txt"), Path.Combine(inference, "ppocr_keys.txt"));
            // The per-process OCR instance is disposed and cleared by reflection, so
            // CreateOCRBase(folder) builds a new engine from the folder instead of returning the
            // one an earlier test made.
            var instance = typeof(SyrovexOCRBase).GetField("_ocrBase", BindingFlags.NonPublic | BindingFlags.Static);
            (instance.GetValue(null) as IDisposable)?.Dispose();
            instance.SetValue(null, null);

            var blocks = SyrovexOCRBase.CreateOCRBase(folder).OCRPaddleSharp(Convert.ToBase64String(File.ReadAllBytes(DrawPage())));

            Assert.Equal(lines, blocks.Select(b => b.Text));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ImageFileIsClassifiedByItsText()
        {
            // The page has both "Discharge Summary" and "Blood test report", so summary and blood
            // match, while invoice fails because no line contains "Invoice".
            var summary = Leaf("summary", "title equal Discharge Summary", "content and Blood test");
            var blood = Leaf("blood", "content and Blood test");
            var calculate = Load(Leaf("invoice", "content and Invoice"), summary, blood);
            string page = DrawPage();

            var matches = calculate.CalculateMain(page);
            Assert.Equal(new[] { summary.CatalogueCode, blood.CatalogueCode }, matches.Select(m => m.CatalogueCode));
            // ModulRuleCode carries the RuleContentCode of the rule that matched.
            Assert.Equal(summary.CatalogueCalculateRule[0].RuleContentCode, matches[0].ModulRuleCode);
            // With true, matching stops after summary, the first leaf that matched.
            Assert.Equal(new[] { summary.CatalogueCode }, calculate.CalculateMain(page, true).Select(m => m.CatalogueCode));
        }
    }
}
