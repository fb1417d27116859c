namespace Syrovex.OCR.Core.Model
{
    /// <summary>
    /// CalculateLocation and CalculateType must be exact CatalogueEnum names, or matching throws.
    /// </summary>
    public class RuleCalculate
    {
        /// <summary>
        /// 计算位置
        /// </summary>
        public string CalculateLocation { get; set; }

        /// <summary>
        /// 计算类型
        /// </summary>
        public string CalculateType { get; set; }

        /// <summary>
        /// 目标计算文案
        /// </summary>
        public string CalculateContent { get; set; }
    }
}
