// Stand-in for Lean Localization (working): phrases of each language come from Resources/Localization/<Language>.txt,
// one `Name = Text` a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        public static string CurrentLanguage { get; set; } = "English";

        // Null when the current language has no such phrase (Lean's default fallback).
        public static string GetTranslationText(string name)
        {
            if (!languages.TryGetValue(CurrentLanguage, out var phrases))
            {
                languages[CurrentLanguage] = phrases = Load(CurrentLanguage);
            }
            return phrases.TryGetValue(name, out string text) ? text : null;
        }

        static Dictionary<string, string> Load(string language)
        {
            var phrases = new Dictionary<string, string>();
            // Phrases come from this file, read on a language's first lookup; Lean itself gathers
            // them from its phrase components in the scene.
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", language + ".txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int split = line.IndexOf(" = ", StringComparison.Ordinal);
                    if (split > 0)
                    {
                        phrases[line.Substring(0, split)] = line.Substring(split + 3);
                    }
                }
            }
            return phrases;
        }
    }
}
