/*
 * Describes a directory copy as JSON: a source, a destination, a recursive flag, and an error text
 * that starts empty.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class CopyDirectoryParams(string sourceDir, string destinationDir, bool recursive)
{
    public string SourceDir { get; set; } = sourceDir;
    public string DestinationDir { get; set; } = destinationDir;
    public bool Recursive { get; set; } = recursive;
    public string ErrorText { get; set; } = "";

    /// <summary>
    /// Parameterless form, giving empty paths with recursive set to true.
    /// </summary>
    public CopyDirectoryParams() : this("", "", true)
    {
    }
}
