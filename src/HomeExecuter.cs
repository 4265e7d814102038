/// <summary>
/// Home was pressed while downloading; after the user's Yes the downloads stop and home opens.
/// </summary>
public class HomeExecuter : IInfoExecuter
{
	MainUIManager manager;

	public HomeExecuter(MainUIManager manager)
	{
		this.manager = manager;
	}

	public void ExecuteYes()
	{
		DownloadManager.Instance.CancelAllDownload();
		manager.CancelAllDownload();
		manager.GoToHomeForDownload();
	}

	public void ExecuteNo() { }
}
