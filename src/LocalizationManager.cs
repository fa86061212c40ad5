/*
 * Loads a flat key-to-text table for one locale from StreamingAssets and answers lookups from it,
 * through one eagerly created instance and a string extension. The constructor scans the locale
 * folders, then applies the saved language or else the system language. Each locale change reloads
 * the table, notifies OnLanguageChanged and saves the choice.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LocalizationExtensions
{
    public static string Localize(this string str)
    {
        return LocalizationManager.Instance.GetLocalizedString(str);
    }
}

public class LocalizationManager
{
    private static LocalizationManager instance = new LocalizationManager();
    public static LocalizationManager Instance { get { return instance; } }

    public Action<string> OnLanguageChanged;

    public string currentLocale = "English";
    public string localizationFilesPath = "/Localization/";

    private string[] supportedLanguages;
    private Dictionary<string, string> localization;

    private LocalizationManager()
    {
        supportedLanguages = FindSupportedLanguages();
        // Application.systemLanguage names match a locale only when a folder carries exactly that
        // name; any other name falls back to English.
        if (!StreamedSaves.HasKey("Language"))
        {
            SetLocale( Application.systemLanguage.ToString() );
        }
        else
        {
            SetLocale( StreamedSaves.Get<string>("Language") );
        }
    }

    public string GetCurrentLocale()
    {
        return currentLocale;
    }

    public void SetLocale(string locale)
    {
        bool found = false;
        // This is an exact, case-sensitive comparison against folder names. A locale with no match
        // becomes English, so an English folder must exist for loading to succeed.
        foreach (string language in supportedLanguages)
        {
            if (locale == language)
            {
                found = true;
            }
        }

        if (!found)
        {
            locale = "English";
        }

        currentLocale = locale;
        LoadLocalization(locale);
        if (OnLanguageChanged != null)
        {
            OnLanguageChanged(locale);
        }

        // The locale is saved even when unchanged or replaced by English, so the fallback becomes
        // the stored choice.
        StreamedSaves.Set<string>("Language", locale);
    }

    public string[] GetSupportedLanguages()
    {
        return supportedLanguages;
    }

    public string GetLocalizedString(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return "!!!";
        }

        // A missing key returns a visible marker instead of throwing. For example, an absent id
        // "menu.play" shows as "!!! menu.play".
        if (localization.ContainsKey(id))
        {
            return localization[id];
        }

        return "!!! " + id;
    }

    public bool HasLocalizedString(string id)
    {
        return localization.ContainsKey(id);
    }

    private string[] FindSupportedLanguages()
    {
        // Each subfolder name under the localization path counts as one supported language. Files
        // that sit directly in that path are not listed.
        string[] directories = Directory.GetDirectories(Application.streamingAssetsPath + localizationFilesPath);
        string[] languages = new string[directories.Length];
        for (int i = 0; i < directories.Length; i++)
        {
            languages[i] = Path.GetFileName(directories[i]);
        }
        return languages;
    }

    private void LoadLocalization(string locale)
    {
        // For locale French this reads StreamingAssets/Localization/French/Base.json, which must
        // hold one JSON object of string keys to string values.
        string filePath = Application.streamingAssetsPath + localizationFilesPath + locale + "/Base.json";
        string dataAsJson = File.ReadAllText(filePath);
        var settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };
        localization = JsonConvert.DeserializeObject<Dictionary<string, string>>(dataAsJson, settings);
    }
}
