/// <summary>
/// A word popup was asked for while downloading; after the user's Yes the downloads stop and it opens.
/// </summary>
public class WordExecuter : IInfoExecuter
{
	MainManager manager;
	int mode;

	public WordExecuter(MainManager manager, int mode)
	{
		this.manager = manager;
		this.mode = mode;
	}

	public void ExecuteYes()
	{
		DownloadManager.Instance.CancelAllDownload();
		manager.CancelAllDownload();
		manager.OpenWordPopup(mode);
	}

	public void ExecuteNo() { }
}
