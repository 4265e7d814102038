/// <summary>
/// A lesson whose server version changed: the old folder is dropped and the lesson downloaded again.
/// </summary>
public class UpdateExecuter : IInfoExecuter
{
	UiContents contents;

	public UpdateExecuter(UiContents contents)
	{
		this.contents = contents;
	}

	public void ExecuteYes()
	{
		Util.DeleteFolder(contents.GetSingle().GetContentsPath());
		contents.Download();
	}

	public void ExecuteNo() { }
}
