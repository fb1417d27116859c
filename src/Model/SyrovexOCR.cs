/*
 * Plain data shapes for OCR output. OCRTextBlock is what SyrovexOCRBase fills from the engine: the
 * recognised text plus the four corners of its box. ModuleCalculate reads only the Text of each
 * block. SyrovexOCR with OCRText, and HospitalOCRResult, are further result shapes with no
 * behaviour of their own.
 */
using System;
using System.Collections.Generic;

namespace Syrovex.OCR.Core.Model
{
    public class SyrovexOCR
    {
        public string fileId { get; set; }
        public string filename { get; set; }
        public List<OCRText> ocr { get; set; }


    }

    public class OCRText
    {
        public double[][] coords { get; set; }
        public string text { get; set; }
        public Double score { get; set; }
    }

    public class HospitalOCRResult
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public string ImageID { get; set; }
        /// <summary>
        /// 返回结果集
        /// </summary>
        public List<OCRTextBlock> OCRTextBlocks { get; set; }
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool ResultStatus { get; set; }
    }

    /// <summary>
    /// Rate is never set by SyrovexOCRBase.OCRPaddleSharp, so blocks from that path carry 0.
    /// </summary>
    public class OCRTextBlock
    {
        /// <summary>
        /// 识别文字
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// OCR文本环 左上角坐标(x,y)
        /// </summary>
        public ResultPoint TopLeft { get; set; }
        /// <summary>
        /// 右上角坐标(x1,y1)
        /// </summary>
        public ResultPoint TopRight { get; set; }
        /// <summary>
        /// OCR文本环 左下角坐标(x,y)
        /// </summary>
        public ResultPoint BottomLeft { get; set; }

        /// <summary>
        /// OCR文本环 右下角坐标(x,y)
        /// </summary>
        public ResultPoint BottomRight { get; set; }
        /// <summary>
        /// 文字置信度
        /// </summary>
        public double Rate { get; set; }

    }

    public class ResultPoint
    {
        /// <summary>
        /// Integer corner coordinates copied one-to-one from the engine's box points.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
    }
}
