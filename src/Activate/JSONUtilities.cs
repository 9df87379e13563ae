/*
 * Reads string and int fields from SimpleJSON nodes, returning null for a missing string and 0 for
 * a missing or non-integer value. The out overloads also hand back an FNError naming the failing
 * key, or null on success. The overloads without it return the same values but report no error.
 */
using SimpleJSON;

namespace Activate
{
	public static class JSONUtilities
	{
		public const string kJsonErrorPrefix = "数据错误，请重试。";
		
		public static string GetString(JSONNode node, string key, out FNError error)
		{
			var result = node [key];
			if (result == null) {
				error = new FNError ("数据错误，请重试。Failed to get " + key + " value in json!");
				return null;
			} else {
				error = null;
				return result;
			}
		}
		
		public static int GetInt(JSONNode node, string key, out FNError error)
		{
			// When the key is present but its value does not parse, for example 12a, the error is
			// replaced by a parse error and 0 is returned.
			var strValue = GetString (node, key, out error);
			if (strValue == null) {
				// Error has be appended in GetString method
				return default(int);
			}
			
			int result;
			if (int.TryParse (strValue, out result)) {
				return result;
			} else {
				error = new FNError ("数据错误，请重试。Failed to parse " + key + " value in json. The value is NOT int.");
				return default(int);
			}
		}

		public static string GetString(JSONNode node, string key)
		{
			FNError error;
			var result = node [key];
			if (result == null) {
				error = new FNError ("数据错误，请重试。Failed to get " + key + " value in json!");
				return null;
			} else {
				error = null;
				return result;
			}
		}
		
		public static int GetInt(JSONNode node, string key)
		{
			FNError error;
			var strValue = GetString (node, key, out error);
			if (strValue == null) {
				// Error has be appended in GetString method
				return default(int);
			}
			
			int result;
			if (int.TryParse (strValue, out result)) {
				return result;
			} else {
				error = new FNError ("数据错误，请重试。Failed to parse " + key + " value in json. The value is NOT int.");
				return default(int);
			}
		}
	}
}
