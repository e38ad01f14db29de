// Stand-in for the maker's content library: text resources read from Resources/.
using System.IO;
using System.Text;
using UnityEngine;

public static class Content
{
    /// <summary>
    /// The text of the resource, or null when there is none.
    /// </summary>
    public static string LoadText(string path)
    {
        TextAsset asset = Resources.Load(path) as TextAsset;
        return asset == null ? null : asset.text;
    }
}

public static class TextAssetStreamReader
{
    public static StreamReader Create(string path)
    {
        string text = Content.LoadText(path);
        return text == null ? null : new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
    }
}
