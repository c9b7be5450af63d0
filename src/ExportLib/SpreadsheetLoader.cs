/*
 * Downloads a resource by URI with WebClient, either to a file or into a byte array, bypassing the
 * request cache on each call.
 */
namespace ExportLib {
	using System.Net;
	using System.Net.Cache;

	/// <summary>
	/// Loads spreadsheet data by uri
	/// </summary>
	public class SpreadsheetLoader {

		public SpreadsheetLoader() {

		}

		public void Load(string uri, string fileName) {

			using (var client = new WebClient()) {
				// NoCacheNoStore forces a fresh request and keeps the response out of the cache,
				// so changes show up on the next load.
				client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
				client.DownloadFile(uri, fileName);
			}
		}

		public void Load(string uri, out byte[] result) {

			using (var client = new WebClient()) {
				client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
				result = client.DownloadData(uri);
			}

		}

	}

}
