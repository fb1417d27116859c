/*
 * Holds one named matching rule as a list of conditions and derives two codes from it. One comes
 * from the name and is cached on first read. The other comes from the conditions and is recomputed
 * on every read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Syrovex.OCR.Core.Model
{
    public class ModuleRule
    {
        private string _code;
        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }
        /// <summary>
        /// 规则编码（只读）
        /// </summary>
        public string RuleCode
        {
            get
            {
                if (!string.IsNullOrEmpty(RuleName) && string.IsNullOrEmpty(_code))
                {
                    _code = CalculateCode.GetCode(RuleName);
                }
                return _code;
            }
        }

        /// <summary>
        /// 规则逻辑
        /// </summary>
        public List<RuleCalculate> RuleContent { get; set; }

        /// <summary>
        /// 规则逻辑编码（只读）
        /// </summary>
        public string RuleContentCode
        {
            get
            {
                string ruleCode = "";
                if (RuleContent != null && RuleContent.Count > 0)
                {
                    // Sorting by content makes the code independent of list order. For example,
                    // conditions (title, and, A) and (content, not, B) join as
                    // "title_and_A`content_not_B" in either order. An empty or null list gives an
                    // empty string.
                    string[] strings = RuleContent.OrderBy(o=>o.CalculateContent).Select(s => s.CalculateLocation + "_" + s.CalculateType + "_" + s.CalculateContent).ToArray();
                    ruleCode = CalculateCode.GetCode(string.Join("`", strings));
                    
                }
                return ruleCode;
            }
        }
       
    }
}
