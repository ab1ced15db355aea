using System.Collections.Generic;
using System.IO;

namespace ValraRio
{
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
}
