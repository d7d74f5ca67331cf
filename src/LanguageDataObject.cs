/*
 * ScriptableObject asset that holds an array of localization entries.
 */
using UnityEngine;

public class LanguageDataObject : ScriptableObject
{
    public LanguageData[] dataArray;
}
