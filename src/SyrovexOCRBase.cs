/*
 * Wraps a single PaddleOCR engine behind a lazily created shared instance and converts its
 * detections into OCRTextBlock lists. CreateOCRBase builds the engine on the first call. It points
 * the engine at model files under the given folder, or passes a null config when the path is
 * empty. OCRPaddleSharp then takes Base64 image bytes and returns one block per detected text
 * region, in the engine's order.
 */
using Syrovex.OCR.Core.Model;
using PaddleOCRSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Syrovex.OCR.Core
{
    public class SyrovexOCRBase : IDisposable
    {
        private PaddleOCREngine ocrCore;
        private static SyrovexOCRBase _ocrBase;
        /// <summary>
        /// Private, so CreateOCRBase is the only way to get an instance.
        /// </summary>
        private SyrovexOCRBase(string path)
        {
            try
            {
                {
                    if (ocrCore == null)
                    {
                        OCRParameter oCRParameter = new OCRParameter();
                        oCRParameter.numThread = 10; //预测并发线程数
                        oCRParameter.Enable_mkldnn = 1;  //web部署该值建议设置为0,否则出错，此处如果不添加，则高性能cpu机器（例如I7-13代）耗时10s多
                        oCRParameter.rec_batch_num = 10;
                        OCRModelConfig config = new OCRModelConfig();
                        if (!String.IsNullOrEmpty(path))
                        {
                            // Paths are joined with backslashes; a path of "models" gives
                            // models\inference\ppocr_keys.txt for the keys file.
                            var modelPath = path + "\\inference";
                            config.det_infer = modelPath + @"\ch_PP-OCRv3_det_infer";
                            config.cls_infer = modelPath + @"\ch_ppocr_mobile_v2.0_cls_infer";
                            config.rec_infer = modelPath + @"\ch_PP-OCRv3_rec_infer";
                            config.keys = modelPath + @"\ppocr_keys.txt";
                        }
                        else {
                            config = null;
                        }


                        ocrCore = new PaddleOCREngine(config, oCRParameter);
                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static SyrovexOCRBase CreateOCRBase(string path = "")
        {
            // Synchronized on the type, so concurrent first calls build one engine. The path
            // passed on later calls is ignored.
            if (_ocrBase == null) {
                _ocrBase = new SyrovexOCRBase(path);
            }
            return _ocrBase;

        }

        public List<OCRTextBlock> OCRPaddleSharp(string imageContent)
        {
            List<OCRTextBlock> blocks = new List<OCRTextBlock>();
            try
            {
                // Invalid Base64 throws FormatException, which the catch rethrows.
                var buffer = Convert.FromBase64String(imageContent);

                //调用OCR
                OCRResult ocrResult = ocrCore.DetectText(buffer);
                if (ocrResult != null && ocrResult.TextBlocks.Count > 0)
                {
                    // BoxPoints 0 to 3 are read as top-left, top-right, bottom-right and
                    // bottom-left. ModuleCalculate treats the first blocks of this list as the
                    // page title, so results depend on this order.
                    blocks = ocrResult.TextBlocks.Select(s =>
                        new OCRTextBlock()
                        {
                            Text = s.Text,
                            TopLeft = new ResultPoint() { X = s.BoxPoints[0].X, Y = s.BoxPoints[0].Y },
                            TopRight = new ResultPoint() { X = s.BoxPoints[1].X, Y = s.BoxPoints[1].Y },
                            BottomRight = new ResultPoint() { X = s.BoxPoints[2].X, Y = s.BoxPoints[2].Y },
                            BottomLeft = new ResultPoint() { X = s.BoxPoints[3].X, Y = s.BoxPoints[3].Y }

                        }
                    ).ToList();
                }
                return blocks;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Releases the engine held by this instance.
        /// </summary>
        public void Dispose()
        {
            if (ocrCore != null) {
                ocrCore.Dispose();
            }
        }
    }
}
