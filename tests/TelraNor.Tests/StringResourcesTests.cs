/*
 * Checks that every resource key the app looks up has a non-blank value in each localized string
 * dictionary. It finds the src folder by walking up from the test output directory. It collects
 * keys with regular expressions over C# sources and XAML markup, then reads each child element's
 * x:Key and text from StringResources.<culture>.xaml. The test runs once per culture code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace TelraNor.Tests
{
    public class StringResourcesTests
    {
        /// <summary>
        /// The x:Key attribute is in this namespace, so a plain "Key" lookup would not find it.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        // Папка src/ рядом с тестами
        private static string SourceDirectory()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Moves up one parent folder at a time and stops at the first one that holds
            // src/TelraNor.csproj.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "TelraNor.csproj")))
                dir = dir.Parent!;
            return Path.Combine(dir.FullName, "src");
        }

        // Ключи, которые ищут код (Application.Current.Resources["…"], TryFindResource("…")) и разметка (DynamicResource …)
        private static string[] UsedKeys(string src)
        {
            var code = Directory.GetFiles(src, "*.cs").SelectMany(f =>
                Regex.Matches(File.ReadAllText(f), @"Current\.Resources\[""(\w+)""\]|TryFindResource\(""(\w+)""\)"));
            var markup = Directory.GetFiles(src, "*.xaml").SelectMany(f =>
                Regex.Matches(File.ReadAllText(f), @"\{DynamicResource (\w+)\}"));
            return code.Concat(markup)
                .Select(m => m.Groups.Cast<Group>().Skip(1).First(g => g.Success).Value)
                .Distinct().ToArray();
        }

        [Theory]
        [InlineData("en")]
        [InlineData("zh")]
        [InlineData("ru")]
        [InlineData("ar")]
        public void DictionaryDefinesEveryUsedKey(string cultureCode)
        {
            string src = SourceDirectory();
            string path = Path.Combine(src, "Resources", $"StringResources.{cultureCode}.xaml");
            Assert.True(File.Exists(path), path);

            var strings = XDocument.Load(path).Root!.Elements()
                .ToDictionary(e => (string)e.Attribute(Xaml + "Key")!, e => e.Value);

            string[] keys = UsedKeys(src);
            // Guards against a scan that finds nothing, which would let the loop below pass with
            // no checks.
            Assert.Contains("Registering", keys);
            foreach (string key in keys)
                Assert.False(string.IsNullOrWhiteSpace(strings.GetValueOrDefault(key)), $"{cultureCode}: {key}");
        }
    }
}
