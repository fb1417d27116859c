namespace Syrovex.OCR.Core.Model
{
    public class CatalogueEnum
    {
        /// <summary>
        /// 计算规则逻辑
        /// </summary>
        public enum CalculateEnum { and, not, equal }

        /// <summary>
        /// 计算内容位置
        /// </summary>
        public enum CalculateLocationEnum { title, content }
    }
}
