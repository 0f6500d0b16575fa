using System.IO;
using SimpleJSON;

/// <summary>
/// Reads and writes the JSON files of the streaming assets folder.
/// </summary>
public static class FileIOUtil
{
    public static JSONNode ReadJsonFromFile(string path)
    {
        return JSON.Parse(File.ReadAllText(path));
    }

    public static void WriteJsonToFile(string path, JSONNode node)
    {
        File.WriteAllText(path, node.ToString());
    }
}
