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
			var pswText = string.Empty;

			using (StreamReader r = new(Assembly.GetExecutingAssembly().GetManifestResourceStream($"Velbezo.Data.Json.{filename}.json")))
			{
				pswText = r.ReadToEnd();
			}

			return pswText;
		}
	}
}
