namespace Controller.Interfaces;

/// <summary>
/// Contains the database operations related to images (photo variants per master + code).
/// </summary>
public interface IImageRepository
{
	/// <summary>
	/// To check the existence of the image for the given Master Code.
	/// </summary>
	/// <param name="code">Master code.</param>
	/// <param name="variant">Image variant.</param>
	/// <returns>
	/// true
	/// if image for the given code exists in the database and false otherwise.
	/// </returns>
	bool imageExistsInDB(int code, short variant);

	/// <summary>
	/// Save image in database.
	/// </summary>
	/// <param name="code">Code for the image to be saved.</param>
	/// <param name="variant">Image variant.</param>
	/// <param name="image">Image to be saved in database.</param>
	/// <param name="fileName">File name associated with the image.</param>
	/// <returns>true if image is saved successfully and false otherwise.</returns>
	bool saveImageInDatabase(int code, short variant, byte[] image, string fileName);

	/// <summary>
	/// Loads an image from the database into a temporary file.
	/// </summary>
	/// <param name="code">Code of the master includes this image.</param>
	/// <param name="variant">Image variant to load.</param>
	/// <param name="fileName">Optional file name for the temp file.</param>
	/// <returns>Name of the created image file.</returns>
	string loadImageToTempFile(int code, short variant, string fileName = null);

	/// <summary>
	/// Deletes the image for the given code from the database.
	/// </summary>
	/// <param name="code">Code of image to be deleted.</param>
	/// <param name="variant">Image variant to delete.</param>
	void deleteImageFromDatabase(int code, short variant);
}
