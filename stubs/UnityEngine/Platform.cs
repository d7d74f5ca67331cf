// Stands in for UnityEngine's platform services: Social (not signed in), AndroidJavaClass (calls go nowhere), GUI,
// SystemLanguage, and one type each in namespaces the game imports but does not use.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return ""; } }
            /// <summary>
            /// Authenticate reports failure at once here and authenticated stays false, whereas
            /// Unity hands the request to the active platform's social service.
            /// </summary>
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
        public static void ShowAchievementsUI() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Nothing is created or called here, whereas Unity builds a Java object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class GUI
    {
        public static string TextArea(Rect position, string text) { return text; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public enum UserScope { Global, FriendsOnly }

    public enum TimeScope { Today, Week, AllTime }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStore { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}

namespace Unity.Linq
{
    public static class GameObjectExtensions { }
}
