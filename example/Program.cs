/*
 * Builds the rule classifier and prints the name of each catalogue that the image file given first
 * matches, each followed by the name of the catalogue one level above it.
 */
using System;

namespace Syrovex.OCR.Core.Example
{
    /// <summary>
    /// Classifies one page image: dotnet run --project example -- IMAGE [MODULE]
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            // A second argument is a module file path, and without one an empty path is passed.
            var calculate = ModuleCalculate.GetModuleCalculate("", "", args.Length > 1 ? args[1] : "");
            var matches = calculate.CalculateMain(args[0]);
            if (matches.Count == 0)
            {
                Console.WriteLine("No catalogue matched.");
            }
            foreach (var match in matches)
            {
                Console.WriteLine(calculate.GetCatalogueName(match.CatalogueCode) + " (in " + calculate.GetCatalogueName(match.CatalogueCode, true) + ")");
            }
        }
    }
}
