/// <summary>
/// Holds the Korean user-facing texts as compile-time string constants. They cover a popup title,
/// prompts about interrupting a download and about updated content, camera and name-input notices,
/// a network download failure, the purchase currency, purchase-lock and purchase-restore messages,
/// and the subject and body of an inquiry email. Callers read them directly, and nothing here
/// builds or formats text.
/// </summary>
public class InfoMessage
{
	public const string POPUP_INFO = "알림";

	public const string STOP_DOWNLOAD = "콘텐츠 다운로드를 중지하고 이동하시겠습니까?";

	public const string UPDATE_CONTENTS_INFO = "콘텐츠가 새롭게 변경되었습니다. \n확인을 클릭하면 업데이트가 진행됩니다.";
	public const string CAMERA_INITIALIZING = "카메라 초기화 중입니다.";
	public const string MY_WORD_WRONG_NAME = "인식할 수 없는 문자가 포함되어있습니다. 다시 입력해주세요.";

	#region 네트워크
	public const string DOWNLOAD_EXCEPTION_MESSAGE = "정보를 정상적으로 받아오지 못했습니다. 잠시후에 다시 이용해주세요.";
	#endregion


	#region 구매

	public const string PURCHASE_CURRENCY = "원";
	public const string PURCHASE_LOCK_ON = "구매잠금 상태입니다.\n구매잠금을 OFF로 설정 후 다시 구매해주세요.";
	public const string NO_EXIST_CONTENTS = "삭제할 콘텐츠가 없습니다.";
	public const string EMAIL_TITLE = "[뽀로로 한글박사] 문의하기";
	public const string EMAIL_BODY = "뽀로로 한글박사에 문의하실 내용을 아래에 기재해주세요~~!\n\n이름(필수기재):\n연락 가능한 전화번호(필수기재):\n스토어 아이디:\n사용자 확인코드(삭제 시 문의대응 불가) \n:deviceid\n문의 내용(문의할 내용을 꼭 적어주세요):\n\n\nPackageName:com.melrelia.calreraPororoKor";

	//구매 복원
	public const string PURCHASE_RESTORE_COMPLETE = "구매복원이 완료되었습니다. 콘텐츠를 재다운로드하여 이용하시길 바랍니다.";
	public const string PURCHASE_RESTORE_NO_CONTENTS = "구매한 콘텐츠가 없습니다.";
	#endregion

	public const string NETWORK_CONNECTION_ERROR = "네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.";

	
}
