/*
 * Keeps project settings as static fields shared across the app: languages, resolutions, banner
 * method and position, orientation, a loaded flag and quality presets, plus an enum naming two
 * kinds of JSON.
 */
using UnityEngine;

namespace AMConfigsParser
{
internal static class AMProjectInfoInside
{
	public static string[] availableLanguages;
	public static string[] resolutions;
	
	public struct banPos{
		/// <summary>
		/// Banner coordinates are held as strings, not numbers.
		/// </summary>
		public string x;
		public string y;
	}
	
	public struct CustomQualitySetting
	{
        /// <summary>
        /// Each preset pairs a RAM figure with a quality level and a texture limit.
        /// </summary>
        public int ram;
        public int qualityLevel;
        public int masterTextureLimit;
    }
    
    public static string bannerMethod;
    public static banPos bannerPosition;
    public static string orientation;
	
	public static bool _loaded;
	
	
	
	public static CustomQualitySetting[] customQualitySettings;
}

public enum TypeJson{
	ProjectInfo, BuildParams
}
}
