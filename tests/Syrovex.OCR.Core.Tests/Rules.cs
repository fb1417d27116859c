using Newtonsoft.Json;
using Syrovex.OCR.Core.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// ModuleCalculate and SyrovexOCRBase keep one instance per process, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syrovex.OCR.Core.Tests
{
    /// <summary>
    /// Makes the rules and pages the tests feed to the library.
    /// </summary>
    public static class Rules
    {
        /// <summary>
        /// Clears the loaded rules, so that the next GetModuleCalculate loads again.
        /// </summary>
        public static void Reset()
        {
            foreach (string name in new[] { "moduleCalculate", "moduls" })
            {
                typeof(ModuleCalculate).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        public static CatalogueModule Tree(params CatalogueModule[] children)
        {
            return new CatalogueModule { CatalogueName = "root", SubCatalogueModule = children.ToList() };
        }

        public static ModuleCalculate Load(params CatalogueModule[] children)
        {
            Reset();
            return ModuleCalculate.GetModuleCalculate(Tree(children));
        }

        /// <summary>
        /// A leaf with one rule; each part is "location type content".
        /// </summary>
        public static CatalogueModule Leaf(string name, params string[] parts)
        {
            var rule = new ModuleRule
            {
                RuleName = name,
                RuleContent = parts.Select(p => p.Split(' ', 3)).Select(p => new RuleCalculate { CalculateLocation = p[0], CalculateType = p[1], CalculateContent = p[2] }).ToList()
            };
            return new CatalogueModule { CatalogueName = name, CatalogueCalculateRule = new List<ModuleRule> { rule } };
        }

        public static List<OCRTextBlock> Page(params string[] lines)
        {
            return lines.Select(l => new OCRTextBlock { Text = l }).ToList();
        }

        /// <summary>
        /// A rule module in the format ModuleCalculate reads.
        /// </summary>
        public static string Module(CatalogueModule root, string key = "YOUR_AES_KEY", string iv = "YOUR_AES_IV")
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key), ivBytes = Encoding.UTF8.GetBytes(iv);
            Array.Resize(ref keyBytes, 32);
            Array.Resize(ref ivBytes, 16);
            string text = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(root)));
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), ivBytes));
            }
        }

        public static string[] Names(IEnumerable<SucessModule> matches)
        {
            return matches.Select(s => s.CatalogueModule.CatalogueName).ToArray();
        }
    }
}
