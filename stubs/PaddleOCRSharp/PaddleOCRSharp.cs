// Stand-in for the PaddleOCRSharp package, which no registry here serves. It keeps only the
// members that Syrovex.OCR.Core calls and hands the OCR itself on to RapidOcrNet.
using RapidOcrNet;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PaddleOCRSharp
{
    /// <summary>
    /// numThread sets the ONNX session's threads. Enable_mkldnn and rec_batch_num have no
    /// counterpart in RapidOcrNet and are ignored.
    /// </summary>
    public class OCRParameter
    {
        public int numThread { get; set; }
        public int Enable_mkldnn { get; set; }
        public int rec_batch_num { get; set; }
    }

    /// <summary>
    /// Paths of the ONNX detector, classifier and recogniser models and of the recogniser's
    /// dictionary. A backslash is read as the directory separator.
    /// </summary>
    public class OCRModelConfig
    {
        public string det_infer { get; set; }
        public string cls_infer { get; set; }
        public string rec_infer { get; set; }
        public string keys { get; set; }
    }

    public class OCRPoint
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class TextBlock
    {
        public string Text { get; set; }
        /// <summary>
        /// Four corners, clockwise from the top left.
        /// </summary>
        public List<OCRPoint> BoxPoints { get; set; }
    }

    public class OCRResult
    {
        public List<TextBlock> TextBlocks { get; set; }
    }

    public class PaddleOCREngine : IDisposable
    {
        private readonly RapidOcr ocr = new RapidOcr();

        /// <summary>
        /// A null config loads the models that RapidOcrNet ships, from models/v5 under the app's
        /// base directory.
        /// </summary>
        public PaddleOCREngine(OCRModelConfig config, OCRParameter parameter)
        {
            if (config == null)
            {
                string models = Path.Combine(AppContext.BaseDirectory, "models", "v5");
                config = new OCRModelConfig
                {
                    det_infer = Path.Combine(models, RapidOcr.DefaultDetModelPath),
                    cls_infer = Path.Combine(models, RapidOcr.DefaultClsModelPath),
                    rec_infer = Path.Combine(models, RapidOcr.DefaultRecModelPath),
                    keys = Path.Combine(models, RapidOcr.DefaultKeysFilePath)
                };
            }
            ocr.InitModels(LocalPath(config.det_infer), LocalPath(config.cls_infer), LocalPath(config.rec_infer), LocalPath(config.keys), parameter.numThread);
        }

        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Decodes the image bytes and returns the text blocks in RapidOcrNet's order.
        /// </summary>
        public OCRResult DetectText(byte[] imagebyte)
        {
            using (SKBitmap bitmap = SKBitmap.Decode(imagebyte))
            {
                OcrResult result = ocr.Detect(bitmap, RapidOcrOptions.Default);
                return new OCRResult
                {
                    TextBlocks = result.TextBlocks.Select(b => new TextBlock
                    {
                        Text = b.Text,
                        BoxPoints = b.BoxPoints.Select(p => new OCRPoint { X = p.X, Y = p.Y }).ToList()
                    }).ToList()
                };
            }
        }

        public void Dispose()
        {
            ocr.Dispose();
        }
    }
}
