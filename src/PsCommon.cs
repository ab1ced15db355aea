using System.Collections.Generic;
using System.IO;
using PalmSecure;
using PalmSecure.util;

namespace ValraRio
{
	/// <summary>
	/// Holds no state, and its constructor does nothing.
	/// </summary>
	class PsCommon
	{
		public PsCommon() { }
	}

	public class PS_SILHOUETTE_TBL
    {
		/// <summary>
		/// シルエットデータ
		/// </summary>
		public MemoryStream  data;
        /// <summary>
        /// センサー種類
        /// </summary>
        public int sensorType;
		/// <summary>
		/// データ種類
		/// </summary>
		public int dataType;
		/// <summary>
        /// シルエットファイルを格納するサブディレクトリ
		/// </summary>
		public string subdir;

		/// <summary>
		/// Initializes a new instance of the <see cref="PS_SILHOUETTE_TBL"/> class.
		/// </summary>
		public PS_SILHOUETTE_TBL()
        {
			// data starts null, and readers must check it before use.
			data = null;
			sensorType = 0;
			dataType = 0;
			subdir = "";
        }
	}

	/// <summary>
	/// フレームログテーブル
	/// </summary>
	public class PS_LOG_TBL
    {
		/// <summary>
		/// シルエット
		/// </summary>
        public string silhouette;
        /// <summary>
        /// センサー種類
        /// </summary>
        public int sensorType;
		/// <summary>
		/// データ種類
		/// </summary>
		public int dataType;
		/// <summary>
		/// 認証モード名
		/// </summary>
		public string authenticateMode;
		/// <summary>
		/// 判定
		/// </summary>
		public bool result;
		/// <summary>
		/// リトライ回数
		/// </summary>
		public int retryNum;
		/// <summary>
		/// IDリスト
		/// </summary>
		public List<string> idList;
		/// <summary>
		/// FAR値
		/// </summary>
		public List<int> farAchieved;

		/// <summary>
		/// Initializes a new instance of the <see cref="PS_LOG_TBL"/> class.
		/// </summary>
		public PS_LOG_TBL()
        {
			silhouette = "";
			sensorType = 0;
			dataType = 0;
			authenticateMode = "";
			result = false;
			retryNum = 0;
			// The lists start empty rather than null, so entries can be added without a check.
			idList = new List<string>();
			farAchieved = new List<int>();
        }
	}

	/// <summary>
	/// Passed as the single object argument of a ParameterizedThreadStart, so the thread body must
	/// cast it back.
	/// </summary>
	public class THREAD_PARAM_TBL
    {
		/// <summary>
		/// ダイアログ
		/// </summary>
		public PsWindowMain dialog;
		/// <summary>
		/// ユーザーID
		/// </summary>
		public string userId;

		/// <summary>
		/// Initializes a new instance of the <see cref="THREAD_PARAM_TBL"/> class.
		/// </summary>
		public THREAD_PARAM_TBL()
        {
			// dialog stays null unless assigned before the thread starts.
			dialog = null;
			userId = "";
        }
	}

	/// <summary>
	/// スレッド処理結果テーブル
	/// </summary>
	public class PS_THREAD_RESULT
	{
		/// <summary>
		/// 処理結果コード
		/// </summary>
		public int result;
		/// <summary>
		/// ライブラリのエラー情報
		/// </summary>
		public DNET_PvAPI_ErrorInfo errInfo;
		/// <summary>
		/// 認証結果
		/// </summary>
		public bool authenticated;
		/// <summary>
		/// リトライ回数
		/// </summary>
		public int retryCnt;
		/// <summary>
		/// シルエット情報
		/// </summary>
		public PS_SILHOUETTE_TBL info;
		/// <summary>
		/// FAR値
		/// </summary>
		public List<int> farAchieved;
		/// <summary>
		/// ユーザーIDリスト
		/// </summary>
		public List<string> userId;

		/// <summary>
		/// Initializes a new instance of the <see cref="PS_THREAD_RESULT"/> class.
		/// </summary>
		public PS_THREAD_RESULT()
		{
			result = PalmSecureConstant.DNET_BioAPI_OK;
			// The threads hand errInfo to the library without creating it, so it is created here.
			errInfo = new DNET_PvAPI_ErrorInfo();
			authenticated = false;
			retryCnt = 0;
			info = new PS_SILHOUETTE_TBL();
			farAchieved = new List<int>();
			userId = new List<string>();
		}
	}

	/// <summary>
	/// 処理進行状況メッセージ種別
	/// </summary>
	public enum PS_WRK_MESSAGE
	{
		PS_MESSAGE_ENROLL_START,
		PS_MESSAGE_ENROLL,
		PS_MESSAGE_ENROLL_TEST,
		PS_MESSAGE_IDENTIFY_START,
		PS_MESSAGE_IDENTIFY,
		PS_MESSAGE_VERIFY_START,
		PS_MESSAGE_VERIFY,
		PS_MESSAGE_DELETE,
		PS_MESSAGE_CAPTURE_START,
		PS_MESSAGE_CAPTURE,
	}

	/// <summary>
	/// センサー種類 (SensorName0～SensorName9, SensorNameC の順)
	/// </summary>
	public enum SENSOR_TYPE
	{
		SENSOR_TYPE_A451H = 0,
		SENSOR_TYPE_1100 = 1,
		SENSOR_TYPE_V100D = 2,
		SENSOR_TYPE_V100 = 3,
		SENSOR_TYPE_1200 = 4,
		SENSOR_TYPE_1200B = 5,
		SENSOR_TYPE_S3200 = 6,
		SENSOR_TYPE_S3250 = 7,
		SENSOR_TYPE_S3200_M = 8,
		SENSOR_TYPE_S5250 = 9,
		SENSOR_TYPE_C931 = 12,
	}

	/// <summary>
	/// ガイドモード
	/// </summary>
	public enum PS_GUIDE_MODE
	{
		PS_GUIDE_MODE_01 = 0,
		PS_GUIDE_MODE_26 = 1,
	}

	/// <summary>
	/// サンプルアプリの例外種別
	/// </summary>
	public enum PS_APP_EXCEPTION
	{
		PS_APPEX_BMP_SAVE,
		PS_APPEX_BMPDIR_OPEN,
		PS_APPEX_LOGDIR_OPEN,
		PS_APPEX_LOGFILE_OPEN,
		PS_APPEX_LOGFILE_WRITE,
		PS_APPEX_FILEDIR_OPEN,
		PS_APPEX_FILE_OPEN,
		PS_APPEX_FILE_WRITE,
		PS_APPEX_FILE_DELETE,
		PS_APPEX_FILE_NOTFOUND,
		PS_APPEX_NODATA_FOUND,
		PS_APPEX_GUIDEBMP_LOAD,
		PS_APPEX_SILHOUETTE_LOAD,
		PS_APPEX_SYSTEM_ERROR,
	}

	/// <summary>
	/// 登録画面のラベルID
	/// </summary>
	public enum Dialog_Enroll
	{
		LABEL_WORK_MSG_ATTEMPT = 12,
	}

	/// <summary>
	/// 識別画面のラベルID (照合画面のラベルは 22)
	/// </summary>
	public enum Dialog_Identify
	{
		LABEL_WORK_MSG_NUM_RETRY = 32,
	}
}
