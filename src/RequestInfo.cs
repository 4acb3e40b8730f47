/*
 * Holds one cloud request: the local folder and file name, whether it uploads or downloads, and
 * the isWork flag passed to commit callbacks.
 */
using UnityEngine;

public class RequestInfo
{
    public string  shortPath;
    public string fileName;
    public bool isSaving;
    public bool isWork;

    public RequestInfo(string shortPath, string fileName, bool isSaving, bool isWork = false)
    {
        this.shortPath = shortPath;
        this.fileName = fileName;
        this.isSaving = isSaving;
        this.isWork = isWork;
    }
}
