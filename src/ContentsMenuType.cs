/// <summary>
/// Plain enum of three contents menu kinds, valued 0, 1 and 2.
/// </summary>
public enum ContentsMenuType
{
	Consonant,
	Consists,
	SubjectWord
}
