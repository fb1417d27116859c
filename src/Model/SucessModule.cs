namespace Syrovex.OCR.Core.Model
{
    /// <summary>
    /// The list-based CalculateMain sets only the two objects, while the image-path one sets only
    /// the two codes.
    /// </summary>
    public class SucessModule
    {
        /// <summary>
        /// 归属的目录
        /// </summary>
        public CatalogueModule CatalogueModule { get; set; }
        /// <summary>
        /// 命中的规则
        /// </summary>
        public ModuleRule  ModuleRule { get; set; }
        /// <summary>
        /// 目录编码
        /// </summary>
        public string CatalogueCode { get; set; }
        /// <summary>
        /// 规则编码
        /// </summary>
        public string ModulRuleCode { get; set; }
    }
}
