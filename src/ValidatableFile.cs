/*
 * Holds an attachment's path and its size for validation. The title, image check and existence
 * check are derived from the path on each read.
 */
using PublicHousingApp.Validation;

namespace PublicHousingApp
{
	/// <summary>
	/// An attachment stored with a form; FileName is its full path.
	/// </summary>
	public class ValidatableFile
	{
		static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".heic" };

		public string FileName { get; set; }
		public ValidatableObject<long> FileSize { get; set; } = new ValidatableObject<long>();
		public Command DeleteCommand { get; set; }

		public string Title => Path.GetFileName(FileName);
		/// <summary>
		/// Bytes to mebibytes: 1048576 gives 1.0 and 524288 gives 0.5.
		/// </summary>
		public double FileSizeInMb => FileSize.Value / 1048576.0;
		/// <summary>
		/// Case is ignored, so photo.JPG counts as an image, while a name with no extension matches
		/// nothing.
		/// </summary>
		public bool IsImage => ImageExtensions.Contains(Path.GetExtension(FileName)?.ToLowerInvariant());
		public bool Missing => !File.Exists(FileName);
	}
}
