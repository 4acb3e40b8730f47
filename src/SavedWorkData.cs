/*
 * Defines a saved picture's record: its id, image info, encoded preview, completion flag and
 * filter id. ISavedWorkData exposes a read-only view, which BuildWorkbook reads for the preview
 * bytes. SavedWorkData fills its values through Init, and SetFile later replaces the id.
 * SavedWorkData3D adds nothing beyond its type.
 */
using System;

public interface ISavedWorkData
{
    string Id { get; }
    ImageInfo ImageInfo { get; }
    // Encoded (PNG) progress picture.
    byte[] Preview { get; }
    bool Completed { get; }
    int FilterId { get; }
}

[Serializable]
public class SavedWorkData : ISavedWorkData
{
    /// <summary>
    /// Stored by Init but not read in this class.
    /// </summary>
    private int m_version;

    public SavedWorkData(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
    public ImageInfo ImageInfo { get; private set; }
    public byte[] Preview { get; private set; }
    public bool Completed { get; private set; }
    /// <summary>
    /// The only property with a public setter.
    /// </summary>
    public int FilterId { get; set; }

    public void Init(ImageInfo imageInfo, byte[] preview, int version, bool completed)
    {
        ImageInfo = imageInfo;
        Preview = preview;
        m_version = version;
        Completed = completed;
    }

    // The save's file id (SavedWorksList.GetPathToSave).
    public void SetFile(string id)
    {
        // Overwrites the id given to the constructor.
        Id = id;
    }
}

[Serializable]
public class SavedWorkData3D : SavedWorkData
{
    public SavedWorkData3D(string id) : base(id)
    {
    }
}
