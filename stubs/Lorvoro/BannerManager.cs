// Stands in for Lorvoro.BannerManager, the client of the banner service: no server here, so it holds one
// banner (the game's BANNER, src/Lorvoro/BannerDataStruct.cs, built into this library) whose blank placeholder
// image sits in the cache (temporaryCachePath/Md5Sum(banner_url)) as a downloaded one would; a caller may set
// lastBanner to another.
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Lorvoro
{
    public class BannerManager
    {
        static BannerManager instance;
        static BannerManager() { EngineHost.Resetting += () => instance = null; }
        public static BannerManager Instance { get { return instance ?? (instance = new BannerManager()); } }

        public BANNER lastBanner;

        BannerManager()
        {
            lastBanner = new BANNER { banner_url = "http://127.0.0.1/banner.png", target_url = "http://127.0.0.1/" };
            File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, Md5Sum(lastBanner.banner_url)), new byte[0]);
        }

        public static string Md5Sum(string text)
        {
            return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>Reads the cached image file into a texture; false when it is not cached.</summary>
        public static bool LoadTextureToFile(string file, out Texture2D texture)
        {
            string path = Path.Combine(Application.temporaryCachePath, file);
            texture = File.Exists(path) ? new Texture2D(1, 1) { name = file } : null;
            return texture != null;
        }
    }
}
