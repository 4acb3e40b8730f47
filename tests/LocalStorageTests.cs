/*
 * Checks that game data survives local storage: a class saved to a file under the persistent data
 * path and loaded back, string lists and booleans in player prefs across a reload, and Crypt
 * undoing itself. The other tests check that a missing or broken save file gives null and logs one
 * error each. They also check an async save read back through a stream, and concurrent async saves
 * of one file where every load must see one whole save. Last come defaults for absent prefs keys
 * and Crypt on bytes and strings in different encodings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Serialization;
using UnityEngine;
using Xunit;

public class LocalStorageTests : GameTest
{
    /// <summary>
    /// Serializable so the Serializer can write it. Colors starts as an empty list because the
    /// collection initialiser in the tests calls Add on the existing list, which would throw on
    /// null.
    /// </summary>
    [Serializable]
    private class Work
    {
        public string Id;
        public List<int> Colors = new List<int>();
    }

    [Fact]
    public void J27_LocalStorage()
    {
        string file = Path.Combine(Application.persistentDataPath, "work.sav");
        Serializer.SaveToFile(file, new Work { Id = "pic1", Colors = { 3, 5 } });
        Work loaded = Serializer.LoadFromFile<Work>(file);
        Assert.Equal("pic1", loaded.Id);
        Assert.Equal(new[] { 3, 5 }, loaded.Colors);

        PlayerPrefsWrapper.SetStringList("opened", new List<string> { "a", "b" });
        PlayerPrefsWrapper.SetBool("hide", true);
        // The reads come after a Reload, so the string list and the bool must survive it.
        PlayerPrefs.Reload();
        Assert.Equal(new[] { "a", "b" }, PlayerPrefsWrapper.GetStringList("opened"));
        Assert.True(PlayerPrefsWrapper.GetBool("hide"));

        // Crypt must change the text once and give it back when run on its own result.
        string secret = CryptoScript.Crypt("settings");
        Assert.NotEqual("settings", secret);
        Assert.Equal("settings", CryptoScript.Crypt(secret));
    }

    [Fact]
    public void Serializer_MissingOrBrokenFile_GivesDefaultAndLogs()
    {
        string file = Path.Combine(Application.persistentDataPath, "broken.sav");
        // The file does not exist yet here; the second load meets three bytes that are no valid
        // save. Each gives null and logs one error, which makes the two errors counted below.
        Assert.Null(Serializer.LoadFromFile<Work>(file));
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        Assert.Null(Serializer.LoadFromFile<Work>(file));
        Assert.Equal(2, Debug.Errors.Count);
    }

    [Fact]
    public void Serializer_AsyncSaveAndStreamLoad()
    {
        string file = Path.Combine(Application.persistentDataPath, "async.sav");
        Serializer.SaveToFileAsync(file, new Work { Id = "later" });
        // SaveToFileAsync returns before writing. This waits up to five seconds for the file to
        // have content, and the sleep gives the write time to go past its first bytes.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && new FileInfo(file).Length > 0, 5000));
        Thread.Sleep(100);
        using (FileStream stream = File.OpenRead(file))
        {
            Assert.Equal("later", Serializer.LoadFromStream<Work>(stream).Id);
        }
    }

    // Two async saves of one file ran at once, and loads read the file while they wrote it, all with the file open
    // for the others: a load met a save half written, and the saves mixed their bytes. Being a race, it is run ten
    // times.
    [Fact]
    public void Serializer_AsyncSavesOfOneFile_LoadsMeetWholeSaves()
    {
        string file = Path.Combine(Application.persistentDataPath, "async.sav");
        // An existing save, so loads early in each round find a whole old work rather than no
        // file.
        Serializer.SaveToFile(file, new Work { Id = "old" });
        for (int round = 0; round < 10; round++)
        {
            // Ten million entries make each write long enough for the two saves and the loads to
            // overlap.
            Serializer.SaveToFileAsync(file, new Work { Id = "first", Colors = Enumerable.Repeat(1, 10000000).ToList() });
            Serializer.SaveToFileAsync(file, new Work { Id = "last" + round, Colors = Enumerable.Repeat(2, 10000000).ToList() });
            Work loaded = null;
            // The spin goes on while a load returns the old save, the first save or an earlier
            // round's last. It stops on this round's last save, or on a null load, which the next
            // assert then fails.
            Assert.True(SpinWait.SpinUntil(() => (loaded = Serializer.LoadFromFile<Work>(file)) == null || loaded.Id == "last" + round, 10000));
            Assert.NotNull(loaded);
            // Only twos: a file mixing the first save's ones into the last save would fail here.
            Assert.Equal(new[] { 2 }, loaded.Colors.Distinct());
        }
    }

    [Fact]
    public void PlayerPrefsWrapper_EmptyAndClearedValues()
    {
        // An absent key reads as an empty list and as false. A null list leaves no key, and Clear
        // removes ints too, which then read as zero.
        Assert.Empty(PlayerPrefsWrapper.GetStringList("none"));
        Assert.False(PlayerPrefsWrapper.GetBool("none"));
        PlayerPrefsWrapper.SetStringList("none", null);
        Assert.False(PlayerPrefsWrapper.Exists("none"));
        PlayerPrefsWrapper.SetInt("count", 4);
        PlayerPrefsWrapper.Clear();
        Assert.Equal(0, PlayerPrefsWrapper.GetInt("count"));
    }

    [Fact]
    public void CryptoScript_EncodingForms()
    {
        // The byte overload takes an encoding, and its string undoes with the string overload
        // given the same encoding. Without an encoding, a string and its UTF-8 bytes must crypt
        // alike.
        byte[] bytes = Encoding.Unicode.GetBytes("дом");
        string crypted = CryptoScript.Crypt(bytes, Encoding.Unicode);
        Assert.Equal("дом", CryptoScript.Crypt(crypted, Encoding.Unicode));
        Assert.Equal(CryptoScript.Crypt("abc"), CryptoScript.Crypt(Encoding.UTF8.GetBytes("abc")));
    }
}
