/*
 * Checks how ModuleCalculate loads a rule module, flattens its catalogue tree into leaves, matches
 * a page's text blocks against each leaf's rules and derives codes. Pages here are plain lists of
 * text from Rules.Page, so no OCR runs. Each test clears the per-process rules with Reset,
 * directly or through Load, before loading, because otherwise GetModuleCalculate would return the
 * rules already held.
 */
using Syrovex.OCR.Core.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xunit;
using static Syrovex.OCR.Core.Tests.Rules;

namespace Syrovex.OCR.Core.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EmbeddedDefaultModuleHoldsTheSampleTree()
        {
            // The same checks run on the module loaded with keys alone and on
            // TestCatalogue.Module, with a Reset before each.
            foreach (Func<ModuleCalculate> load in new Func<ModuleCalculate>[] { () => ModuleCalculate.GetModuleCalculate("", ""), () => ModuleCalculate.GetModuleCalculate(TestCatalogue.Module) })
            {
                Reset();
                var calculate = load();

                // RuleCount counts rules across all leaves, not leaves.
                Assert.Equal(3, calculate.RuleCount);
                Assert.Equal(new[] { "病案首页正面" }, Names(calculate.CalculateMain(Page("住院病案首页", "姓名"))));
                // Two matches come back, and both carry this catalogue name.
                Assert.Equal(new[] { "临床检验单", "临床检验单" }, Names(calculate.CalculateMain(Page("临床检验报告单"))));
            }
        }

        [Fact]
        public void ModuleIsReadFromPathOrTakenAsText()
        {
            string path = Path.GetTempFileName();
            // The path is the third argument, and it is read because no module text is given.
            File.WriteAllText(path, Module(Tree(Leaf("fromPath"))));
            Reset();
            Assert.Equal(new[] { "fromPath" }, Names(ModuleCalculate.GetModuleCalculate("", "", path).CalculateMain(Page())));

            // A non-empty module is the text itself, and modulePath is not read.
            Reset();
            string text = Module(Tree(Leaf("fromText")), "own key", "own iv");
            // No file named "missing.module" exists, so the success shows that the path was never
            // opened.
            Assert.Equal(new[] { "fromText" }, Names(ModuleCalculate.GetModuleCalculate("own key", "own iv", "missing.module", text).CalculateMain(Page())));

            Reset();
            // The text was encrypted with "own key" and "own iv", so decrypting it with other keys
            // throws.
            Assert.Throws<CryptographicException>(() => ModuleCalculate.GetModuleCalculate("", "", "", text));

            // A first load that fails leaves nothing loaded, so the next one loads.
            Assert.Throws<NullReferenceException>(() => ModuleCalculate.GetModuleCalculate("", "", "", Module(null)));
            // No Reset comes first, because the failed load stored nothing.
            Assert.Equal(new[] { "fromText" }, Names(ModuleCalculate.GetModuleCalculate("own key", "own iv", "", text).CalculateMain(Page())));
        }

        [Fact]
        public void TreeIsFlattenedToLeavesInCatalogueOrder()
        {
            var a1 = Leaf("a1");
            // Orders are set against tree order, and leaves come out sorted by them: a2 (1), a1
            // (3), b (5).
            a1.CatalogueOrder = "3";
            var a2 = Leaf("a2");
            a2.CatalogueOrder = "1";
            var b = Leaf("b");
            b.CatalogueOrder = "5";
            b.CatalogueCalculateRule.Add(new ModuleRule { RuleName = "second" });
            // A node with neither rules nor children adds nothing to the leaves or to RuleCount.
            var empty = new CatalogueModule { CatalogueName = "empty", CatalogueOrder = "9" };
            var a = new CatalogueModule { CatalogueName = "a", CatalogueOrder = "2", SubCatalogueModule = new List<CatalogueModule> { a1, a2 } };
            var calculate = Load(a, b, empty);

            // The count is 4: one rule each for a1 and a2, two for b and none for empty.
            Assert.Equal(4, calculate.RuleCount);
            // A rule with no parts matches any page, so every rule comes back, in leaf order.
            Assert.Equal(new[] { "a2", "a1", "b", "b" }, Names(calculate.CalculateMain(Page())));
            // Loading fills ParentCatalogue with the ancestors, from the root down.
            Assert.Equal(new[] { "root", "a" }, a1.ParentCatalogue.Select(p => p.CatalogueName));
            Assert.Equal(new[] { "root" }, b.ParentCatalogue.Select(p => p.CatalogueName));

            Assert.Equal("a1", calculate.GetCatalogueName(a1.CatalogueCode));
            Assert.Equal("a", calculate.GetCatalogueName(a1.CatalogueCode, true));
            // The third argument climbs that many levels, so 2 from a1 reaches root, and 5 stops
            // at root rather than failing.
            Assert.Equal("root", calculate.GetCatalogueName(a1.CatalogueCode, true, 2));
            Assert.Equal("root", calculate.GetCatalogueName(a1.CatalogueCode, true, 5));
            // An unknown code gives an empty name.
            Assert.Equal("", calculate.GetCatalogueName("unknown"));
        }

        [Fact]
        public void PageMatchesRulesWhosePartsAllHold()
        {
            var calculate = Load(
                Leaf("titleFifth", "title and b4"),
                Leaf("titleSixth", "title and Signature"),
                Leaf("contentSixth", "content and Signature"),
                Leaf("equalWhole", "title equal Blood Report"),
                Leaf("equalPart", "content equal Report"),
                Leaf("notAbsent", "content not Invoice"),
                Leaf("notPresent", "content not Patient"),
                Leaf("allParts", "content and Patient", "content and Invoice"));

            var page = Page("Blood Report", "Patient", "b2", "b3", "b4", "Signature");
            // "title" reaches b4 in the fifth block but not Signature in the sixth, while
            // "content" does. "equal" needs a whole block, so "Report" alone fails. "not" holds
            // only while the text is absent, and allParts fails because Invoice is missing.
            Assert.Equal(new[] { "titleFifth", "contentSixth", "equalWhole", "notAbsent" }, Names(calculate.CalculateMain(page)));
        }

        [Fact]
        public void SuccessBackStopsAfterTheFirstLeafThatMatched()
        {
            var first = Leaf("first", "content and x");
            // A rule with no parts matches any page, so first holds two rules that both match "x".
            first.CatalogueCalculateRule.Add(new ModuleRule { RuleName = "any" });
            var calculate = Load(Leaf("missed", "content and y"), first, Leaf("last"));

            // With true, missed fails, first returns both of its matching rules, and last is never
            // tried.
            Assert.Equal(new[] { "first", "first" }, Names(calculate.CalculateMain(Page("x"), true)));
            Assert.Equal(new[] { "first", "first", "last" }, Names(calculate.CalculateMain(Page("x"))));
        }

        [Fact]
        public void CodesComeFromNamesAndRuleParts()
        {
            // These fixed values pin the codes derived from CatalogueName and RuleName.
            Assert.Equal("Y82+FDYDWZKZDIOKI1OCQG==", new CatalogueModule { CatalogueName = "住院" }.CatalogueCode);
            Assert.Equal("TKEMGCMJBZNAV61TXDJYLG==", new ModuleRule { RuleName = "检验报告单" }.RuleCode);

            var rule = Leaf("r", "title equal A", "content and B").CatalogueCalculateRule[0];
            var swapped = Leaf("r", "content and B", "title equal A").CatalogueCalculateRule[0];
            var other = Leaf("r", "title and A", "content and B").CatalogueCalculateRule[0];
            // The order of parts does not change RuleContentCode, but changing one part's type
            // from equal to and does.
            Assert.Equal(rule.RuleContentCode, swapped.RuleContentCode);
            Assert.NotEqual(rule.RuleContentCode, other.RuleContentCode);
            // Pages classified on several threads at once get the same codes.
            Parallel.For(0, 10000, i => Assert.Equal(rule.RuleContentCode, swapped.RuleContentCode));
            // A rule with no parts has an empty content code.
            Assert.Equal("", new ModuleRule().RuleContentCode);
        }
    }
}
