using System.Reflection;

namespace Velbezo.Data
{
	public class DataManager
	{
		/// <summary>
		/// Reads an embedded resource named Velbezo.Data.Json.&lt;filename&gt;.json; pass the
		/// bare file name without the extension.
		/// </summary>
		public static string GetJsonData(string filename)
		{
			using (StreamReader r = new(Assembly.GetExecutingAssembly().GetManifestResourceStream($"Velbezo.Data.Json.{filename}.json")))
			{
				return r.ReadToEnd();
			}
		}
	}
}
