/*
 * Describes one bundle room; its url and version together select the cached download.
 */
namespace GSLibrary.Game.Bundle
{
	public class BundleRoomModel
	{
		public string id;
		public string code;
		public string url;
		public string scene;
		public int version;
	}
}
