using System.Globalization;
using UnityEngine;

namespace BabilonTower
{
	public class kSupport  
	{
		/// <summary>
		/// Needs "x,y,z" with '.' decimals whatever the locale; fewer parts throw and extra parts are
		/// ignored. Vector3ToString writes this same format.
		/// </summary>
		public static Vector3 StringToVector3(string str)
		{
			Vector3 vec;
			string[] position = str.Split (',');
			vec.x = float.Parse (position [0], CultureInfo.InvariantCulture);
			vec.y = float.Parse (position [1], CultureInfo.InvariantCulture);
			vec.z = float.Parse (position [2], CultureInfo.InvariantCulture);
			return vec;
		}

		public static string Vector3ToString(Vector3 vec)
		{
			return vec.x.ToString (CultureInfo.InvariantCulture) + "," + vec.y.ToString (CultureInfo.InvariantCulture) + "," + vec.z.ToString (CultureInfo.InvariantCulture);
		}
	}	
}
