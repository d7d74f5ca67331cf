/*
 * Serializable entry: a key, its text per language, and a type string.
 */
using UnityEngine;

[System.Serializable]
public class LanguageData
{
    public string key;
    public string[] languages;
    public string type;
}
