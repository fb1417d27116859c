/*
 * Builds a small sample catalogue tree in code, and every read of Module builds a fresh tree. The
 * root has two children. One child has a single leaf child carrying one rule, and the other is
 * itself a leaf carrying two rules. Passed to ModuleCalculate.GetModuleCalculate(CatalogueModule),
 * it flattens to two leaves and gives a RuleCount of 3.
 */
using System.Collections.Generic;

namespace Syrovex.OCR.Core.Model
{
    public static class TestCatalogue
    {
        public static CatalogueModule Module
        {
            // No node sets CatalogueOrder, so all flattened orders stay null. The sort in
            // ModuleCalculate therefore keeps traversal order: homepageFirst first, then
            // checkReport.
            get
            {
                //根目录
                CatalogueModule root = new CatalogueModule
                {
                    CatalogueName = "住院",
                    SubCatalogueModule = new List<CatalogueModule>()
                };
                //病案首页主键
                CatalogueModule homepage = new CatalogueModule
                    {
                        CatalogueName = "病案首页",
                        SubCatalogueModule = new List<CatalogueModule>()
                };

                //病案首页节点目录
                Model.CatalogueModule homepageFirst = new Model.CatalogueModule
                {
                    CatalogueName = "病案首页正面",
                    CatalogueCalculateRule = new List<ModuleRule>()
                };
                // This rule passes only if one of the first five OCR blocks equals the first text
                // exactly and one of the first five contains the second.
                Model.ModuleRule moduleRuleFirst = new Model.ModuleRule
                {
                    RuleName = "病案首页正面1",
                    RuleContent = new List<RuleCalculate>()
                };
                // The rule is attached before its conditions are added. This works because the
                // list is held by reference and only read later.
                homepageFirst.CatalogueCalculateRule.Add(moduleRuleFirst);
                RuleCalculate ruleCalculateTitel = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.equal.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.title.ToString()
              ,
                    CalculateContent = "住院病案首页"
                };
                moduleRuleFirst.RuleContent.Add(ruleCalculateTitel);
                RuleCalculate ruleCalculateAnd = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.and.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.title.ToString()
              ,
                    CalculateContent = "病案首页"
                };
                moduleRuleFirst.RuleContent.Add(ruleCalculateAnd);
                // homepage gets no rules of its own, and since it has a child it is not a leaf, so
                // rules placed on it would never be checked.
                homepage.SubCatalogueModule.Add(homepageFirst);

                //检验单主键
                CatalogueModule checkReport = new CatalogueModule
                {
                    CatalogueName = "临床检验单",
                    SubCatalogueModule = new List<CatalogueModule>(),
                    CatalogueCalculateRule = new List<ModuleRule>()
                };

                //检验单规则
                Model.ModuleRule moduleRuleCheckReport = new Model.ModuleRule
                {
                    RuleName = "检验报告单",
                    RuleContent = new List<RuleCalculate>()
                };
                checkReport.CatalogueCalculateRule.Add(moduleRuleCheckReport);
                RuleCalculate ruleCalculateCheckReport = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.equal.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.title.ToString()
              ,
                    CalculateContent = "临床检验报告单"
                };
                moduleRuleCheckReport.RuleContent.Add(ruleCalculateCheckReport);
                RuleCalculate ruleCalculateAndCheckReport = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.and.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.content.ToString()
              ,
                    CalculateContent = "检验报告单"
                };
                moduleRuleCheckReport.RuleContent.Add(ruleCalculateAndCheckReport);

                //检验单规则2
                Model.ModuleRule moduleRuleCheckReport2 = new Model.ModuleRule
                {
                    RuleName = "检验报告单",
                    RuleContent = new List<RuleCalculate>()
                };
                checkReport.CatalogueCalculateRule.Add(moduleRuleCheckReport2);
                RuleCalculate ruleCalculateAndCheckReport2 = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.and.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.content.ToString()
              ,
                    CalculateContent = "临床检验报告单"
                };
                moduleRuleCheckReport2.RuleContent.Add(ruleCalculateAndCheckReport2);
                // A not condition on content passes only when no OCR block anywhere on the page
                // contains the text.
                RuleCalculate ruleCalculateAndCheckReport3 = new RuleCalculate
                {
                    CalculateType = CatalogueEnum.CalculateEnum.not.ToString()
              ,
                    CalculateLocation = CatalogueEnum.CalculateLocationEnum.content.ToString()
              ,
                    CalculateContent = "病案首页"
                };
                moduleRuleCheckReport2.RuleContent.Add(ruleCalculateAndCheckReport3);


                // The order of children here fixes the order in which leaves are checked. That
                // matters when CalculateMain stops at the first matching leaf.
                root.SubCatalogueModule.Add(homepage);
                root.SubCatalogueModule.Add(checkReport);
                return root;
            }
        }
    }
}
