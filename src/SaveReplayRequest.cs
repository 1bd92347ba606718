/// <summary>
/// Backend "SaveReplay": records where the uploaded replay of a battle lies.
/// </summary>
public class SaveReplayRequest : Request
{
	public SaveReplayRequest(string battleId, string replayFileName, int replaySizeInBytes) : base("SaveReplay")
	{
		AddAttribute("battleId", battleId);
		AddAttribute("replayFileName", replayFileName);
		AddAttribute("replaySizeInBytes", replaySizeInBytes);
	}
}
