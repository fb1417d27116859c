/*
 * Describes one node of a catalogue tree: a name, an order string, matching rules and child nodes.
 * Its code is derived lazily from the name. GetCalculateModule flattens the tree into its leaf
 * nodes. It gives each leaf a combined order string and a list of ancestor copies, so a leaf can
 * be handled without walking back up the tree.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Syrovex.OCR.Core.Model
{
    /// <summary>
    /// 电子病历科室目录
    /// </summary>
    public class CatalogueModule
    {
        /// <summary>
        /// 目录编码（只读）
        /// </summary>
        private string _code;
        /// <summary>
        /// Computed from CatalogueName on first read and then cached, so renaming a node afterwards
        /// keeps the old code. With no name, it returns null.
        /// </summary>
        public string CatalogueCode
        {
            get
            {
                if (!string.IsNullOrEmpty(CatalogueName) && string.IsNullOrEmpty(_code))
                {
                    _code = CalculateCode.GetCode(CatalogueName);
                }
                return _code;
            }
        }

        /// <summary>
        /// 目录名称
        /// </summary>
        public string CatalogueName { get; set; }

        /// <summary>
        /// 目录排序
        /// </summary>
        public string CatalogueOrder { get; set; }

        /// <summary>
        /// 目录的识别规则
        /// </summary>
        public List<ModuleRule> CatalogueCalculateRule { get; set; }

        /// <summary>
        /// 子目录
        /// </summary>
        public List<CatalogueModule> SubCatalogueModule { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public List<CatalogueModule> ParentCatalogue  { get; set; }

        /// <summary>
        /// 递归实现所有子级生成并发运算单元
        /// </summary>
        /// <param name="catalogue"></param>
        /// <returns></returns>
        public List<CatalogueModule> GetCalculateModule(CatalogueModule catalogue)
        {
            // Walks the tree depth first and returns only leaves. A node whose child list is null
            // or empty is returned as itself, so a childless root yields a list of one.
            List<CatalogueModule> modules = new List<CatalogueModule>();
            if (catalogue.SubCatalogueModule!=null && catalogue.SubCatalogueModule.Count > 0)
            {
                catalogue.SubCatalogueModule.ForEach(f => 
                {
                    if (f.ParentCatalogue == null) { f.ParentCatalogue = new List<CatalogueModule>(); }
                    // The ancestor entry holds only the parent's name and padded order, not its
                    // rules or children.
                    CatalogueModule parentCopy = new CatalogueModule();
                    parentCopy.CatalogueName = catalogue.CatalogueName;
                    // The child's order is rewritten before recursing, so its own children receive
                    // the already combined prefix. PadLeft never shortens, so parts longer than
                    // four characters are kept whole.
                    if (!string.IsNullOrEmpty(f.CatalogueOrder))
                    {
                        // For example, an order of "7" under a parent ordered "3" becomes "00030007".
                        f.CatalogueOrder = catalogue.CatalogueOrder?.PadLeft(4, '0') + f.CatalogueOrder.PadLeft(4, '0');
                    }
                    if (!string.IsNullOrEmpty(catalogue.CatalogueOrder))
                    {
                        parentCopy.CatalogueOrder = catalogue.CatalogueOrder.PadLeft(4, '0');
                    }
                    
                    // Ancestors are appended root first and the direct parent last, so the final
                    // entry is always the nearest parent.
                    if (catalogue.ParentCatalogue != null && catalogue.ParentCatalogue.Count > 0) {
                        f.ParentCatalogue.AddRange(catalogue.ParentCatalogue);
                    }
                    f.ParentCatalogue.Add(parentCopy);
                    //迭代
                    modules.AddRange(GetCalculateModule(f));
                });
            }else
            {
                modules.Add(catalogue);

            }
            return modules;
        }

    }
}
