/*
 * Static helpers for reading layout values from comma-separated text using '.' decimals, for
 * scaling them, and for related GUI and texture chores. The same class also keeps the score, best
 * score and gem count in PlayerPrefs, and formats a seconds count as a clock string.
 */
using System.Globalization;
using UnityEngine;

class kCommon  
{
	private static float offsetColor = 50.0f / 255.0f;
	public static Vector2 convertPosistion(string strPos)
	{
		return convertPosistion(strPos, 1);
	}

	public static Vector2 convertPosistion(string strPos, float scale)
	{
		string[] arStr = strPos.Split(',');
		// Both overloads require exactly two parts and throw otherwise.
		if (arStr.Length != 2)
		{
			throw new System.ArgumentException("String input must be \"**,**\"");
		}
		Vector2 pos = new Vector2 ();
		pos.x = float.Parse (arStr [0], CultureInfo.InvariantCulture) * scale;
		pos.y = float.Parse (arStr [1], CultureInfo.InvariantCulture) * scale;
		return pos;
	}

	public static kSize convertSize(string strSize)
	{
		return convertSize (strSize, 1);
	}

	public static kSize convertSize(string strSize, float scale)
	{
		string[] arStr = strSize.Split(',');
		if (arStr.Length != 2)
		{
			throw new System.ArgumentException("String input must be \"**,**\"");
		}
		kSize kConvertSize = new kSize ();
		// A "*" width means the full screen; the height part is then ignored but must still be
		// present.
		if (arStr [0] == "*") {
			kConvertSize.width = Screen.width;
			kConvertSize.height = Screen.height;
		} else {
			kConvertSize.width = float.Parse (arStr [0], CultureInfo.InvariantCulture) * scale;
			kConvertSize.height = float.Parse (arStr [1], CultureInfo.InvariantCulture) * scale;
		}
		return kConvertSize;
	}

	public static Rect convertFrame(string rect)
	{
		return convertFrame (rect, 1, Vector2.zero);
	}

	public static Rect convertFrame(string rect, float scale, Vector2 offset)
	{
		string[] arStr = rect.Split(',');
		Rect kConvertRec = new Rect ();
		// With any count other than four parts, an all-zero Rect is returned and nothing is
		// thrown.
		if (arStr.Length == 4) {
			// The offset moves only the position, while the scale applies to all four values.
			kConvertRec.x = float.Parse (arStr [0], CultureInfo.InvariantCulture) * scale + offset.x;
			kConvertRec.y = float.Parse (arStr [1], CultureInfo.InvariantCulture) * scale + offset.y;
			if (arStr [2] == "*") {
				kConvertRec.width = Screen.width;
			} else {
				kConvertRec.width = float.Parse (arStr [2], CultureInfo.InvariantCulture) * scale;
			}

			if (arStr [3] == "*") {
				kConvertRec.height = Screen.height;
			} else {
				kConvertRec.height = float.Parse (arStr [3], CultureInfo.InvariantCulture) * scale;
			}
		} 
		return kConvertRec;
	}

	public static Rect fullScreen(Vector2 offset)
	{
		// The rect is widened by twice the offset on each axis: an offset of (-10,-5) on 320x480
		// gives a rect at (-10,-5) sized 340x490.
		return new Rect (offset.x, offset.y, Screen.width + Mathf.Abs (offset.x * 2), Screen.height + Mathf.Abs (offset.y * 2));
	}
	
	public static Texture2D createHighlight(Texture2D input)
	{
		// Works on a copy so the input is left untouched, and processes every mip level.
		Texture2D result = (Texture2D)GameObject.Instantiate(input);
		
		int mipMapCount = input.mipmapCount;
		for(int i = 0; i < mipMapCount; i ++)
		{
			Color[] clArray = result.GetPixels(i);
			int clLength = clArray.Length;
			for(int j = 0; j < clLength; j ++)
			{
				// Each colour channel is lowered by 50/255, which darkens the image; alpha is left
				// unchanged.
				clArray[j].r = clArray[j].r - offsetColor;
				clArray[j].b = clArray[j].b - offsetColor;
				clArray[j].g = clArray[j].g - offsetColor;
			}
			result.SetPixels(clArray, i);
		}
		result.Apply();
		return result;
	}

	public static Color convertColor(string data)
	{
		string[] arStr = data.Split(',');
		// Expects four parts, r,g,b,a, on a 0–1 scale.
		return new Color(float.Parse(arStr[0], CultureInfo.InvariantCulture), float.Parse(arStr[1], CultureInfo.InvariantCulture), float.Parse(arStr[2], CultureInfo.InvariantCulture), float.Parse(arStr[3], CultureInfo.InvariantCulture));
	}

	public static int getScore()
	{
		// PlayerPrefs.GetInt gives 0 for a key that was never set.
		return PlayerPrefs.GetInt ("kScore");
	}

	public static void saveScore(int score)
	{
		PlayerPrefs.SetInt ("kScore",score);
	}

	public static int getBestScore()
	{
		return PlayerPrefs.GetInt ("kBestScore");
	}

	public static void saveBestScore(int score)
	{
		int best = PlayerPrefs.GetInt ("kBestScore");
		// Only a higher score is stored.
		if (best < score) {
			PlayerPrefs.SetInt ("kBestScore", score);
		}
	}

	public static int getGem()
	{
		return PlayerPrefs.GetInt ("kGem");
	}

	public static void addGem(int nGem)
	{
		int gem = PlayerPrefs.GetInt ("kGem");
		gem += nGem;
		PlayerPrefs.SetInt ("kGem", gem);
	}

	/**
	* Convert gui place hoder to anchor
	*/
	public static Vector3 convertGUIPosition(float x, float y)
	{
		float fWidth = Screen.width;
		float fHeight = Screen.height;
		Vector3 vecRtn = Vector3.zero;
		// Converts pixels to a 0–1 fraction of the screen and flips y so it runs upward: (160,120)
		// on 320x480 gives (0.5, 0.75).
		vecRtn.x = x/fWidth;
		vecRtn.y = 1-y/fHeight;
		return vecRtn;
	}

	public static string DecodeFromUtf8(string str) {
		int strLen=str.Length;
		byte[] strVal=new byte[strLen];
		for(int i=0;i<strLen;i++){
			// Each char is taken as one byte (its low 8 bits), and the bytes are then read again
			// as UTF-8.
			strVal[i]=(byte)str[i];
		}
		return System.Text.Encoding.UTF8.GetString(strVal,0,strLen);
	}

	public static string ConvertIntToTime(int score)
	{
		string strHour = string.Empty;
		string strMin = string.Empty;
		string strSec = string.Empty;
		// Turns seconds into HH:MM:SS with two-digit padding: 3725 gives "01:02:05". Hours above
		// 99 print in full.
		int hour = score/3600;
		if(hour < 10)
		{
			strHour = "0" + hour;
		}else
		{
			strHour = hour.ToString();
		}
		score -= hour*3600;
		int min = (score/60);
		if(min < 10)
		{
			strMin = "0" + min;
		}else
		{
			strMin = min.ToString();
		}
		score -= min*60;
		int sec = score;
		if(sec < 10)
		{
			strSec = "0" + sec;
		}else
		{
			strSec = sec.ToString();
		}
		return strHour+":"+strMin+":"+strSec;
	}
}
