/// <summary>
/// The action behind a Yes/No popup; HomeExecuter, UpdateExecuter and WordExecuter each do nothing
/// on No.
/// </summary>
public interface IInfoExecuter
{
	void ExecuteYes();
	void ExecuteNo();
}
