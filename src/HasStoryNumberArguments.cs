/// <summary>
/// Scene arguments that may send the player through a short story scene first.
/// </summary>
public interface HasStoryNumberArguments
{
    int? storyNumber { get; set; }
    string NextSceneForShortStoryScene { get; set; }
    string lastBackground { get; set; }
}
