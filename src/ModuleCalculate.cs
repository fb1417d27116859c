/*
 * Classifies an OCR'd page into a leaf of a catalogue tree by testing text rules against the
 * recognised blocks. One instance is created from either an encrypted rule file or a ready
 * CatalogueModule. Creation flattens the tree into leaves sorted by order and keeps them in a
 * static list shared by every caller, and all later calls reuse that first tree. CalculateMain
 * runs each leaf's rules over the OCR blocks. GetCatalogueName maps a leaf code from a result back
 * to its name or an ancestor's name.
 */
using Syrovex.OCR.Core.CalculateHelper;
using Syrovex.OCR.Core.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Syrovex.OCR.Core
{
    /// <summary>
    /// 电子病历目录归属类
    /// </summary>
    public sealed class ModuleCalculate
    {
        /// <summary>
        /// Holds leaf catalogues only, sorted by CatalogueOrder. Set once, under the lock in
        /// GetModuleCalculate(CatalogueModule).
        /// </summary>
        private static List<CatalogueModule> moduls;

        /// <summary>
        /// Used in place of akey and aiv when those arguments are empty strings.
        /// </summary>
        private static readonly string key = "YOUR_AES_KEY";
        /// <summary>
        /// 向量
        /// </summary>
        private static readonly string iv = "YOUR_AES_IV";

        /// <summary>
        /// 功能目录计算规则数量
        /// </summary>
        public int RuleCount
        {
            get
            {
                if (moduls != null && moduls.Count > 0)
                {
                    // Counts rules on leaves only; the sample tree gives 1 + 2 = 3.
                    return moduls.Sum(s => s.CatalogueCalculateRule == null ? 0 : s.CatalogueCalculateRule.Count);
                }
                return 0;
            }
        }

        /// <summary>
        /// Number of leading OCR blocks searched by title conditions.
        /// </summary>
        private static int titleline = 5;

        /// <summary>
        /// 单例
        /// </summary>
        private static ModuleCalculate moduleCalculate;
        /// <summary>
        /// 禁止通过new方式创建实例
        /// </summary>
        private ModuleCalculate() { }

        /// <summary>
        /// The first call loads and decrypts the rule text and builds the instance. Later calls
        /// return that instance and ignore every argument. An empty module means the resource or
        /// file named by modulePath is read. A null akey or aiv is passed through unchanged, since
        /// only "" selects the default.
        /// </summary>
        public static ModuleCalculate GetModuleCalculate(string akey, string aiv, string modulePath = "", string module = "")
        {
            try
            {
                // This check takes no lock, but the synchronized overload checks again, so
                // concurrent first calls still end with one instance.
                if (moduleCalculate == null)
                {
                    module= string.IsNullOrEmpty(module) ? ModuleFileHelper.GetModuleFile(modulePath): module;
                    string akey_ = akey == "" ? key : akey;
                    string aiv_ = aiv == "" ? iv : aiv;
                    // The decrypted text is itself Base64: it is decoded to UTF-8 JSON and
                    // deserialized into the root CatalogueModule.
                    var rule = CalculateHelper.EncryptUtils.AesDecrypt(akey_, aiv_, module, "utf-8", 32, 16);
                    //并发存储到内存
                    return GetModuleCalculate(JsonConvert.DeserializeObject<CatalogueModule>(Encoding.UTF8.GetString(Convert.FromBase64String(rule))));
                }
                return moduleCalculate;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ModuleCalculate GetModuleCalculate(CatalogueModule module)
        {
            // Runs under the type-wide lock of MethodImplOptions.Synchronized. Once the instance
            // exists, the module argument is ignored.
            if (moduleCalculate == null)
            {
                //整理遍历并发的计算对象
                moduls = module.GetCalculateModule(module).OrderBy(o => o.CatalogueOrder).ToList();
                moduleCalculate = new ModuleCalculate();
            }
            return moduleCalculate;
        }

        /// <summary>
        /// 扫描OCR结果快速计算目录
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="successBack"></param>
        /// <returns></returns>
        public List<SucessModule> CalculateMain(string imagePath, bool successBack =false) {
            // Uses the shared OCR engine. If none exists yet, it is created with an empty path,
            // which gives the engine a null model config.
            var ocr = SyrovexOCRBase.CreateOCRBase();
            List<OCRTextBlock> result;
            using (FileStream fileRead = new System.IO.FileStream(imagePath, FileMode.Open, FileAccess.Read))
            {
                // OCRPaddleSharp takes Base64 text, so the whole image is read into memory and
                // encoded; OCRPaddleSharp decodes it back to bytes.
                byte[] buffer = new byte[fileRead.Length];
                fileRead.Read(buffer, 0, buffer.Length);
                result = ocr.OCRPaddleSharp(Convert.ToBase64String(buffer));
            }

            // Each result is reduced to two codes: the leaf's CatalogueCode, which
            // GetCatalogueName accepts, and the rule's RuleContentCode rather than its RuleCode.
            return CalculateMain(result, successBack).Select(s => new SucessModule() { CatalogueCode = s.CatalogueModule.CatalogueCode, ModulRuleCode = s.ModuleRule.RuleContentCode }).ToList();
        }

        /// <summary>
        /// 根据目录编码获取目录名称
        /// </summary>
        /// <param name="catalogueCode"></param>
        /// <param name="returnParent"></param>
        /// <param name="parentLevel"></param>
        /// <returns></returns>
        public string GetCatalogueName(string catalogueCode, bool returnParent = false, int parentLevel = 1) {
            // Returns "" when the list is empty or no leaf has the code.
            string name = "";
            if (moduls != null && moduls.Count > 0)
            {
                var catalogueModule = moduls.FirstOrDefault(f => f.CatalogueCode == catalogueCode);
                if (catalogueModule != null) {
                    name = catalogueModule.CatalogueName;
                    if (returnParent && catalogueModule.ParentCatalogue != null) {
                        // ParentCatalogue runs root first, so parentLevel 1 gives the nearest
                        // parent. For a leaf with ancestors [root, homepage], level 1 gives index
                        // 1 (homepage). Level 2 or higher is at or above the count and gives index
                        // 0 (root).
                        if (catalogueModule.ParentCatalogue.Count <= parentLevel)
                        {
                            name = catalogueModule.ParentCatalogue[0].CatalogueName;
                        }
                        else {
                            var index = catalogueModule.ParentCatalogue.Count - parentLevel;
                            name = catalogueModule.ParentCatalogue[index].CatalogueName;
                        }
                    }
                }
            }
            return name;
        }
       
        /// <summary>
        /// Leaves are tried in sorted order, and every rule of a leaf is tested. A rule matches
        /// when all its conditions pass, and a rule with no conditions always matches. With
        /// successBack set, later leaves are skipped once any match exists. All rules of the
        /// matching leaf are still tested, so the list can hold several entries.
        /// </summary>
        public List<SucessModule> CalculateMain(List<OCRTextBlock> ocrResult,bool successBack = false) {
            try
            {
                List<SucessModule> catalogues = new List<SucessModule>();
                if (moduls != null && moduls.Count > 0)
                {
                    moduls.ForEach(f => {
                        if (catalogues.Count > 0 & successBack) { return; }
                        if (f.CatalogueCalculateRule != null && f.CatalogueCalculateRule.Count > 0) {
                            f.CatalogueCalculateRule.ForEach(c =>
                            {
                                // Conditions run in list order. Once one fails, check stays false
                                // and the rest are skipped.
                                bool check = true;
                                if (c.RuleContent != null && c.RuleContent.Count > 0) {
                                    c.RuleContent.ForEach(r => {
                                        // Enum.Parse is case-sensitive and throws for unknown
                                        // names, and the catch rethrows, so one bad condition
                                        // stops the whole call.
                                        if (check)
                                        {
                                            //计算那个块
                                            Model.CatalogueEnum.CalculateLocationEnum calculateLocation = (CatalogueEnum.CalculateLocationEnum)Enum.Parse(typeof(Model.CatalogueEnum.CalculateLocationEnum), r.CalculateLocation);
                                            //计算关系类型
                                            Model.CatalogueEnum.CalculateEnum calculateEnum = (CatalogueEnum.CalculateEnum)Enum.Parse(typeof(Model.CatalogueEnum.CalculateEnum), r.CalculateType);
                                            switch (calculateLocation)
                                            {
                                                case CatalogueEnum.CalculateLocationEnum.title:
                                                    // Passes if any of the first titleline blocks
                                                    // satisfies the condition; check ends as the result
                                                    // of the last block tested. A not condition here
                                                    // passes if any of those blocks lacks the text. With
                                                    // no blocks at all, nothing is assigned and check
                                                    // keeps its value, true.
                                                    for (int line = 0; line < titleline; line++)
                                                    {
                                                        if (line < ocrResult.Count)
                                                        {
                                                            var block = ocrResult[line];
                                                            check = CheckRule(r, calculateEnum, block);
                                                            if(check)
                                                            break;
                                                        }
                                                    }
                                                    break;
                                                case CatalogueEnum.CalculateLocationEnum.content:
                                                default:                                                    
                                                    check = CheckRule(ocrResult, r, calculateEnum);                                                
                                                    break;
                                            }

                                        }
                                    });
                                }
                                if (check)
                                {
                                    catalogues.Add(new SucessModule() {CatalogueModule = f, ModuleRule = c });
                                }
                            });
                        }
                    });

                }
                return catalogues;
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Tests one block. equal needs the whole text to match exactly, not needs the block to
        /// lack the content, and and needs it to contain the content.
        /// </summary>
        private bool CheckRule(RuleCalculate r, CatalogueEnum.CalculateEnum ctype, OCRTextBlock block)
        {
            switch (ctype)
            {
                case CatalogueEnum.CalculateEnum.equal:
                    return (block.Text == r.CalculateContent);
                case CatalogueEnum.CalculateEnum.not:
                    return (!block.Text.Contains(r.CalculateContent));
                case CatalogueEnum.CalculateEnum.and:
                default:
                    return (block.Text.Contains(r.CalculateContent));
            }
        }
        /// <summary>
        /// Page-wide form: equal and and pass if any block matches. not passes only if no block
        /// contains the content, so it excludes the whole page.
        /// </summary>
        private bool CheckRule(List<OCRTextBlock> ocrResult,RuleCalculate r, Model.CatalogueEnum.CalculateEnum ctype)
        {
            //规则计算类型
            switch (ctype)
            {
                case CatalogueEnum.CalculateEnum.equal:
                    return ocrResult.Any(a => a.Text == r.CalculateContent);
                case CatalogueEnum.CalculateEnum.not:
                    return !ocrResult.Any(a => a.Text.Contains(r.CalculateContent));
                case CatalogueEnum.CalculateEnum.and:
                default:
                    return ocrResult.Any(a => a.Text.Contains(r.CalculateContent));
            }
        }
    }
}
