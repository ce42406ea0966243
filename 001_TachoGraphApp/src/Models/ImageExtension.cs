/*
 * Extension method that copies a media file's stream into a byte array.
 */
using System.IO;
using Plugin.Media.Abstractions;

namespace TachoGraphApp.Models
{
	public static class ImageExtension
	{
		public static byte[] ToByteArray(this MediaFile file)
		{
			if (file == null)
				return null;

			byte[] bytesFile = null;
			// Null is returned, not an empty array, when the album path is blank or no file exists
			// there.
			if (!string.IsNullOrWhiteSpace(file.AlbumPath) && File.Exists(file.AlbumPath))
			{
				using (var memory = new MemoryStream())
				{
					file.GetStream().CopyTo(memory);
					bytesFile = memory.ToArray();
				}
			}
			return bytesFile;
		}
	}
}
