/*
 * Serializable shapes for downloaded JSON: an FCMData message, and BannerData wrapping RESDATA,
 * which holds a list of BANNER entries. Every banner field is kept as a string. Use is true only
 * for use_yn "Y". HasTextureOnDisk and Texture look in the temporary cache path for a file named
 * by the MD5 sum of banner_url.
 */
using System;
using System.Collections.Generic;

/*
 * Json 파일의 형태로 다운 받는 Class들
 * */

[Serializable]
public class FCMData
{
	public string type;
	public string msg;
	public string value;
}

namespace Lorvoro
{

	[Serializable]
	public class BANNER
	{
		public string banner_seq_app;
		public string market_div;
		public string bundle_id;
		public string use_yn;
		public string sort_period;
		public string app_url;
		public string banner_type;
		public string banner_url;
		public string target_url;
		public string start_date;
		public string expire_date;
		public string reg_datetime;

		public bool Use { get { return use_yn == "Y"; } }
		public bool HasTextureOnDisk { get { return System.IO.File.Exists(System.IO.Path.Combine(UnityEngine.Application.temporaryCachePath, BannerManager.Md5Sum(banner_url))); } }

		/// <summary>
		/// Excluded from serialization, so parsed JSON never sets it.
		/// </summary>
		[NonSerialized]
		public bool fileCheck;

		public UnityEngine.Texture2D Texture
		{
			get
			{
				// The texture is loaded from disk again on each access; the property keeps no
				// copy.
				UnityEngine.Texture2D ret;
				BannerManager.LoadTextureToFile(BannerManager.Md5Sum(banner_url), out ret);
				return ret;
			}
		}

	}


	[Serializable]
	public class RESDATA
	{
		public List<BANNER> BANNERS;
	}

	[Serializable]
	public class BannerData
	{
		public RESDATA RESDATA;
		public bool STATUS;
	}
}
