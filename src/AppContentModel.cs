/*
 * Plain data shapes for a JSON content description: downloadable assets and language packs, each
 * with a URL and version, plus a download size and an analytics switch, all filled by
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Bravarex.MissionE.AR
{
    public class AppContentModel
    {
        public Asset[] Assets;
        public int MainSceneAssetIndex;
        public Language[] Languages;
        public double DownloadSize;
        public bool AnalyticsCollectionEnabled;

        public static AppContentModel FromJson(string json)
        {
            // Properties missing from the JSON leave their field at its default, such as a null
            // array.
            return JsonConvert.DeserializeObject<AppContentModel>(json);
        }
    }

    public class Asset
    {
        public string Name;
        public string Url;
        public string Version;
    }

    public class Language
    {
        public string Locale;
        public string Url;
        public string Version;
    }
}
