/*
 * Serializable record of one saved work, exposed as an IViewableImage: id, timestamp, completion,
 * photo and 3D flags, and a filter id.
 */
using System;

[Serializable]
public class SavedWorkInfo : IViewableImage
{
    public SavedWorkInfo(string id, DateTime dateTime, bool completed, bool isPhoto, int filterId, bool is3D)
    {
        Id = id;
        DateTime = dateTime;
        Completed = completed;
        IsPhoto = isPhoto;
        FilterId = filterId;
        Is3D = is3D;
        // Every new record starts with IsCloudUpdated false; the constructor takes no argument for
        // it.
        IsCloudUpdated = false;
    }

    public string Id { get; set; }
    public DateTime DateTime { get; set; }
    public bool Completed { get; set; }
    public bool IsPhoto { get; set; }
    public bool Is3D { get; set; }
    public int FilterId { get; set; }
    public bool IsCloudUpdated { get; set; }
}
