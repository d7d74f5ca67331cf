// Stands in for Lean Localization: the current language and phrase lookups in the game's phrase table,
// the Resources text asset "Localization": { "languages": [names], "phrases": [{ "key", "texts": [one per language] }] }.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        [Serializable]
        class Table { public string[] languages; public Phrase[] phrases; }

        [Serializable]
        class Phrase { public string key; public string[] texts; }

        static Table table;
        static Dictionary<string, string[]> phrases;

        static LeanLocalization() { EngineHost.Resetting += () => { table = null; CurrentLanguage = "English"; }; }

        /// <summary>A language name of the table (a SystemLanguage name).</summary>
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The phrase's text in the current language, or null if the table has none.</summary>
        public static string GetTranslationText(string phraseName)
        {
            if (table == null)
            {
                var asset = Resources.Load<TextAsset>("Localization");
                table = asset != null ? JsonUtility.FromJson<Table>(asset.text) : new Table { languages = new string[0], phrases = new Phrase[0] };
                phrases = new Dictionary<string, string[]>();
                foreach (var p in table.phrases) phrases[p.key] = p.texts;
            }
            int i = Array.IndexOf(table.languages, CurrentLanguage);
            return phraseName != null && i >= 0 && phrases.TryGetValue(phraseName, out var texts) && i < texts.Length ? texts[i] : null;
        }
    }
}
