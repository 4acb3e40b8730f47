/*
 * Picker: Init reports a bool through its callback; it also lists gallery paths and opens the
 * gallery.
 */
using System;

public interface IPicker
{
	void Init(Action<bool> onInitComplete);

	void GetAllGalleryImagePaths();

	void OpenGallery();
}
