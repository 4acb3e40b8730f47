/*
 * Callback delegate that receives a path string pointing to an image.
 */
namespace ElicitIce
{
	public delegate void ImageResultFunc(string pathToImg);
}
