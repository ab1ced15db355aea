/*
 * Dialog that opens the palm sensor when shown, loads the language and settings files, and hands
 * itself to a worker for enrollment or identification according to the first argument. Workers
 * report back through the public methods, which marshal to the UI thread with Invoke where needed,
 * and close the dialog with End. The sensor callback updates the guidance label and stores the
 * latest silhouette and score in public fields for the workers. Cancel sets m_CancelFlg and starts
 * a cancel worker; the flag makes each End method show its cancel text. Closing the dialog closes
 * the sensor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PalmSecure;
using PalmSecure.util;

namespace ValraRio
{
	/// <summary>
	/// メイン画面。起動引数 (IDENTIFY、または ENROLL とユーザーID) の処理をスレッドで実行し、
	/// スレッドが終わると閉じる。
	/// </summary>
	public class PsWindowMain : Form
	{
		/// <summary>
		/// ライブラリ
		/// </summary>
		public PalmSecureIf m_PalmSecureIf = new PalmSecureIf();
		/// <summary>
		/// センサーのモジュールハンドル
		/// </summary>
		public uint m_ModuleHandle = 0;
		/// <summary>
		/// キャンセルボタン押下フラグ
		/// </summary>
		public bool m_CancelFlg = false;
		/// <summary>
		/// 登録処理中フラグ
		/// </summary>
		public bool m_EnrollFlg = false;
		/// <summary>
		/// キャプチャー処理中フラグ
		/// </summary>
		public bool m_CaptureFlg = false;
		/// <summary>
		/// コールバックで通知された認証スコア
		/// </summary>
		public uint m_NotifiedScore = 0;
		/// <summary>
		/// コールバックで通知されたシルエット
		/// </summary>
		public MemoryStream m_SilhouetteInfo = new MemoryStream();
		/// <summary>
		/// 設定ファイル
		/// </summary>
		public PsFileAccessorIni m_PsFileAcsIni = new PsFileAccessorIni();
		/// <summary>
		/// 登録ユーザーのデータベース
		/// </summary>
		public PsDataManager m_PsDataManager = new PsDataManager();
		/// <summary>
		/// 実行ファイルのフォルダ
		/// </summary>
		public string m_ModulePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

		/// <summary>
		/// 言語ファイル
		/// </summary>
		private PsFileAccessorLang m_PsFileAcsLang = new PsFileAccessorLang();
		/// <summary>
		/// 起動引数
		/// </summary>
		private string[] m_Args;

		private Label m_LabelSensor;
		private Label m_LabelGuideMode;
		private Label m_LabelWorkMessage;
		private Label m_LabelGuidance;
		private PictureBox m_PictureGuidance;
		private Button m_ButtonCancel;

		/// <summary>
		/// スレッドから画面を更新するためのデリゲート
		/// </summary>
		private delegate void SetGuidanceDelegate(String msg, bool bErr, Image image);
		private delegate void SetWorkMessageDelegate(int label, int n, int total);

		/// <summary>
		/// Arguments are read only on Load: element 0 picks the job and, for ENROLL, element 1 is
		/// the user ID; an array too short for that throws IndexOutOfRangeException there.
		/// </summary>
		public PsWindowMain(string[] args)
		{
			m_Args = args;
			InitializeComponent();
		}

		/// <summary>
		/// Control names are set so that lookups such as Controls["m_LabelGuidance"] find them; the
		/// Load and FormClosed handlers registered here open and close the sensor.
		/// </summary>
		private void InitializeComponent()
		{
			m_LabelSensor = new Label { Name = "m_LabelSensor", Location = new Point(12, 12), Size = new Size(200, 20) };
			m_LabelGuideMode = new Label { Name = "m_LabelGuideMode", Location = new Point(220, 12), Size = new Size(200, 20) };
			m_LabelWorkMessage = new Label { Name = "m_LabelWorkMessage", Location = new Point(12, 40), Size = new Size(408, 20) };
			m_LabelGuidance = new Label { Name = "m_LabelGuidance", Location = new Point(12, 68), Size = new Size(408, 40) };
			m_PictureGuidance = new PictureBox { Name = "m_PictureGuidance", Location = new Point(12, 116), Size = new Size(408, 160), SizeMode = PictureBoxSizeMode.Zoom };
			m_ButtonCancel = new Button { Name = "m_ButtonCancel", Location = new Point(320, 288), Size = new Size(100, 28) };
			m_ButtonCancel.Click += new EventHandler(m_ButtonCancel_Click);

			Controls.AddRange(new Control[] { m_LabelSensor, m_LabelGuideMode, m_LabelWorkMessage, m_LabelGuidance, m_PictureGuidance, m_ButtonCancel });
			ClientSize = new Size(432, 328);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Load += new EventHandler(PsWindowMain_Load);
			FormClosed += new FormClosedEventHandler(PsWindowMain_FormClosed);
		}

		/// <summary>
		/// 画面表示時の初期化と処理スレッドの開始
		/// </summary>
		private void PsWindowMain_Load(object sender, EventArgs e)
		{
			// 言語ファイル・設定ファイルの読込。失敗時は既定値のまま続行する
			try
			{
				m_PsFileAcsLang.Ps_Sample_Apl_CS_Read(m_ModulePath);
			}
			catch (Exception)
			{
			}
			try
			{
				m_PsFileAcsIni.Ps_Sample_Apl_CS_Read(m_ModulePath);
			}
			catch (Exception)
			{
			}

			Text = PsFileAccessor.g_clLang.MainDialog.Title;
			m_ButtonCancel.Text = PsFileAccessor.g_clLang.MainDialog.Cancel;

			// センサーのオープンとコールバック登録
			int iSensorType = 0;
			// The module handle written here is passed to every later sensor call, including the
			// close in FormClosed.
			m_PalmSecureIf.DNET_PvAPI_Open(ref m_ModuleHandle, ref iSensorType);
			m_PalmSecureIf.DNET_PvAPI_SetCallback(m_ModuleHandle, new DNET_PvAPI_Callback(Ps_Sample_Apl_CS_Callback));

			// テンプレートファイル名に使う種類
			PsDataManager.m_sensorType = iSensorType;
			// GExtendedMode and, below, GuideMode must be decimal integer strings; int.Parse
			// throws otherwise, and no catch covers these lines. Being static, the two types apply
			// to every PsDataManager in the process.
			PsDataManager.m_dataType = int.Parse(PsFileAccessor.g_clSetting.GExtendedMode);

			m_LabelSensor.Text = m_PsFileAcsLang.Ps_Sample_Apl_CS_GetSensorName(iSensorType);
			m_LabelGuideMode.Text = m_PsFileAcsLang.Ps_Sample_Apl_CS_GetGuideModeName(int.Parse(PsFileAccessor.g_clSetting.GuideMode));

			// The table hands this dialog to the worker so it can call the public methods here;
			// userId is filled only for enrollment.
			THREAD_PARAM_TBL clThreadParamTbl = new THREAD_PARAM_TBL();
			clThreadParamTbl.dialog = this;

			// Only an exact, case-sensitive "ENROLL" enrolls; any other first argument, such as
			// "enroll" or "VERIFY", runs identification.
			if ("ENROLL".Equals(m_Args[0]))
			{
				m_LabelWorkMessage.Text = m_PsFileAcsLang.Ps_Sample_Apl_CS_GetWorkMessage(PS_WRK_MESSAGE.PS_MESSAGE_ENROLL_START);
				clThreadParamTbl.userId = m_Args[1];
				PsThreadEnroll clThread = new PsThreadEnroll();
				clThread.Ps_Sample_Apl_CS_StartThread(clThread.Ps_Sample_Apl_CS_ThreadProc, clThreadParamTbl);
			}
			else
			{
				m_LabelWorkMessage.Text = m_PsFileAcsLang.Ps_Sample_Apl_CS_GetWorkMessage(PS_WRK_MESSAGE.PS_MESSAGE_IDENTIFY_START);
				PsThreadIdentify clThread = new PsThreadIdentify();
				clThread.Ps_Sample_Apl_CS_StartThread(clThread.Ps_Sample_Apl_CS_ThreadProc, clThreadParamTbl);
			}
		}

		/// <summary>
		/// 画面を閉じた時はセンサーをクローズする
		/// </summary>
		private void PsWindowMain_FormClosed(object sender, FormClosedEventArgs e)
		{
			m_PalmSecureIf.DNET_PvAPI_Close(m_ModuleHandle);
		}

		/// <summary>
		/// キャンセルボタン押下
		/// </summary>
		private void m_ButtonCancel_Click(object sender, EventArgs e)
		{
			// Set before the cancel worker starts, so whatever result the job then reports,
			// SetComplete shows the cancel text; nothing in this class clears the flag.
			m_CancelFlg = true;

			THREAD_PARAM_TBL clThreadParamTbl = new THREAD_PARAM_TBL();
			clThreadParamTbl.dialog = this;
			PsThreadCancel clThread = new PsThreadCancel();
			clThread.Ps_Sample_Apl_CS_StartThread(clThread.Ps_Sample_Apl_CS_ThreadProc, clThreadParamTbl);
		}

		/// <summary>
		/// ライブラリからの通知 (ガイダンス、シルエット、認証スコア)
		/// </summary>
		private void Ps_Sample_Apl_CS_Callback(uint Message, int Value, byte[] Silhouette)
		{
			// Runs on whichever thread the library calls it from. Guidance text goes through
			// SetGuidance, which marshals to the UI thread; silhouette and score are only stored.
			// Other message codes are ignored.
			switch (Message)
			{
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_GUIDANCE:
					Ps_Sample_Apl_CS_SetGuidance(Ps_Sample_Apl_CS_GetGuidanceMessage(Value), false, null);
					break;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_SILHOUETTE:
					// Emptying first keeps only the latest silhouette; after Write the position is
					// at the end of the data, so a reader has to seek to 0 before reading.
					m_SilhouetteInfo.SetLength(0);
					m_SilhouetteInfo.Write(Silhouette, 0, Silhouette.Length);
					break;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_SCORE:
					m_NotifiedScore = (uint)Value;
					break;
			}
		}

		/// <summary>
		/// ガイダンスコードの文言を取得
		/// </summary>
		private string Ps_Sample_Apl_CS_GetGuidanceMessage(int iGuid)
		{
			// Codes without a case give an empty string, which clears the guidance label.
			GuidanceData clGuidance = PsFileAccessor.g_clLang.Guidance;

			switch (iGuid)
			{
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_START:
					return clGuidance.NOTIFY_CAP_GUID_START;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_NO_HANDS:
					return clGuidance.NOTIFY_CAP_GUID_NO_HANDS;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_CAPTURING:
					return clGuidance.NOTIFY_CAP_GUID_CAPTURING;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_PHASE_END:
					return clGuidance.NOTIFY_CAP_GUID_PHASE_END;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_BADIMAGE:
					return clGuidance.NOTIFY_CAP_GUID_BADIMAGE;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_MOVING:
					return clGuidance.NOTIFY_CAP_GUID_MOVING;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_LESSINFO:
					return clGuidance.NOTIFY_CAP_GUID_LESSINFO;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_RIGHT:
					return clGuidance.NOTIFY_CAP_GUID_RIGHT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_LEFT:
					return clGuidance.NOTIFY_CAP_GUID_LEFT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_DOWN:
					return clGuidance.NOTIFY_CAP_GUID_DOWN;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_UP:
					return clGuidance.NOTIFY_CAP_GUID_UP;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_FAR:
					return clGuidance.NOTIFY_CAP_GUID_FAR;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_NEAR:
					return clGuidance.NOTIFY_CAP_GUID_NEAR;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_PITCH_DOWN:
					return clGuidance.NOTIFY_CAP_GUID_PITCH_DOWN;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_PITCH_UP:
					return clGuidance.NOTIFY_CAP_GUID_PITCH_UP;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_ROLL_RIGHT:
					return clGuidance.NOTIFY_CAP_GUID_ROLL_RIGHT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_ROLL_LEFT:
					return clGuidance.NOTIFY_CAP_GUID_ROLL_LEFT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_YAW_RIGHT:
					return clGuidance.NOTIFY_CAP_GUID_YAW_RIGHT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_YAW_LEFT:
					return clGuidance.NOTIFY_CAP_GUID_YAW_LEFT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_ADJUST_LIGHT:
					return clGuidance.NOTIFY_CAP_GUID_ADJUST_LIGHT;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_ADJUST_NG:
					return clGuidance.NOTIFY_CAP_GUID_ADJUST_NG;
				case PalmSecureConstant.DNET_PvAPI_NOTIFY_CAP_GUID_ROUND:
					return clGuidance.NOTIFY_CAP_GUID_ROUND;
				default:
					return "";
			}
		}

		/// <summary>
		/// ガイダンスを表示する。スレッドからの呼び出しは画面のスレッドで実行する
		/// </summary>
		public void Ps_Sample_Apl_CS_SetGuidance(String msg, bool bErr, Image image)
		{
			// From another thread, Invoke runs this same method on the UI thread and blocks the
			// caller until it finishes; in that call InvokeRequired is false, so the controls are
			// set there.
			if (InvokeRequired)
			{
				Invoke(new SetGuidanceDelegate(Ps_Sample_Apl_CS_SetGuidance), msg, bErr, image);
				return;
			}
			m_LabelGuidance.Text = msg;
			// Errors show in red, anything else in the normal text colour; a null image clears the
			// picture.
			m_LabelGuidance.ForeColor = bErr ? Color.Red : SystemColors.ControlText;
			m_PictureGuidance.Image = image;
		}

		/// <summary>
		/// 処理進行状況を表示する。n と total はメッセージの {0} と {1} に入る
		/// </summary>
		public void Ps_Sample_Apl_CS_SetWorkMessage(int label, int n, int total)
		{
			if (InvokeRequired)
			{
				Invoke(new SetWorkMessageDelegate(Ps_Sample_Apl_CS_SetWorkMessage), label, n, total);
				return;
			}

			PS_WRK_MESSAGE iWrkMessage;
			// Maps a screen label code to its message; a code not listed returns and leaves the
			// text unchanged.
			switch (label)
			{
				case (int)Dialog_Enroll.LABEL_WORK_MSG_ATTEMPT:
					iWrkMessage = PS_WRK_MESSAGE.PS_MESSAGE_ENROLL_TEST;
					break;
				case (int)Dialog_Identify.LABEL_WORK_MSG_NUM_RETRY:
					iWrkMessage = PS_WRK_MESSAGE.PS_MESSAGE_IDENTIFY;
					break;
				// 照合画面のラベル (PsThreadVerify)
				case 22:
					iWrkMessage = PS_WRK_MESSAGE.PS_MESSAGE_VERIFY;
					break;
				default:
					return;
			}
			// For a message such as "Try {0} of {1}", n = 2 and total = 3 give "Try 2 of 3"; a
			// message using {2} or higher throws FormatException.
			m_LabelWorkMessage.Text = String.Format(m_PsFileAcsLang.Ps_Sample_Apl_CS_GetWorkMessage(iWrkMessage), n, total);
		}

		/// <summary>
		/// ライブラリのエラー情報を表示する
		/// </summary>
		public void Ps_Sample_Apl_CS_ErrorMessage(DNET_PvAPI_ErrorInfo errInfo)
		{
			// The code is printed as 8 upper-case hex digits, so 259 shows as 0x00000103.
			string strMessage = String.Format("{0}: {1}\n{2}: 0x{3:X8}\n{4}: {5}",
				m_PsFileAcsLang.Ps_Sample_Apl_CS_GetApiErrorLevel(), errInfo.ErrorLevel,
				m_PsFileAcsLang.Ps_Sample_Apl_CS_GetApiErrorCode(), errInfo.ErrorCode,
				m_PsFileAcsLang.Ps_Sample_Apl_CS_GetApiErrorDetail(), errInfo.ErrorDetail);
			// Unlike the other public methods this does not marshal; the box is shown on the
			// calling thread, which waits until it is closed.
			MessageBox.Show(strMessage, m_PsFileAcsLang.Ps_Sample_Apl_CS_GetApiErrorTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// 登録終了
		/// </summary>
		public void Ps_Sample_Apl_CS_EndEnroll(PS_THREAD_RESULT result, int score)
		{
			CompleteMessageData clMsg = PsFileAccessor.g_clLang.CompleteMessage;
			Ps_Sample_Apl_CS_SetComplete(result.authenticated, clMsg.EnrollCancel, clMsg.EnrollOk, clMsg.EnrollNg);
		}

		/// <summary>
		/// 識別終了。成功時は userId[0] が本人
		/// </summary>
		public void Ps_Sample_Apl_CS_EndIdentify(PS_THREAD_RESULT result)
		{
			CompleteMessageData clMsg = PsFileAccessor.g_clLang.CompleteMessage;
			// userId[0] is read only on success, so a failed or cancelled identification may carry
			// no IDs.
			string strOk = result.authenticated ? String.Format(clMsg.IdentifyOk, result.userId[0]) : "";
			Ps_Sample_Apl_CS_SetComplete(result.authenticated, clMsg.IdentifyCancel, strOk, clMsg.IdentifyNg);
		}

		/// <summary>
		/// 照合終了
		/// </summary>
		public void Ps_Sample_Apl_CS_EndVerify(PS_THREAD_RESULT result)
		{
			CompleteMessageData clMsg = PsFileAccessor.g_clLang.CompleteMessage;
			// Both texts are formatted before SetComplete chooses one, so userId[0] is read even
			// on failure or cancel and must exist then.
			Ps_Sample_Apl_CS_SetComplete(result.authenticated, clMsg.VerifyCancel,
				String.Format(clMsg.VerifyOk, result.userId[0]), String.Format(clMsg.VerifyNg, result.userId[0]));
		}

		/// <summary>
		/// キャプチャー終了
		/// </summary>
		public void Ps_Sample_Apl_CS_EndCapture(PS_THREAD_RESULT result)
		{
			CompleteMessageData clMsg = PsFileAccessor.g_clLang.CompleteMessage;
			// Capture success is the result code equal to DNET_BioAPI_OK, not the authenticated
			// flag the other End methods use.
			Ps_Sample_Apl_CS_SetComplete(result.result == PalmSecureConstant.DNET_BioAPI_OK, clMsg.CaptureCancel, clMsg.CaptureOk, clMsg.CaptureNg);
		}

		/// <summary>
		/// 処理結果を表示する (キャンセル、成功、失敗)
		/// </summary>
		private void Ps_Sample_Apl_CS_SetComplete(bool bOk, string strCancel, string strOk, string strNg)
		{
			// Cancel wins over the result: a job cancelled after it succeeded still shows the
			// cancel text. Only failures are shown in red.
			if (m_CancelFlg)
			{
				Ps_Sample_Apl_CS_SetGuidance(strCancel, false, null);
			}
			else if (bOk)
			{
				Ps_Sample_Apl_CS_SetGuidance(strOk, false, null);
			}
			else
			{
				Ps_Sample_Apl_CS_SetGuidance(strNg, true, null);
			}
		}

		/// <summary>
		/// 画面を閉じる。スレッドからの呼び出しは画面のスレッドで実行する
		/// </summary>
		public void End()
		{
			// Close raises FormClosed, which closes the sensor; for the form given to
			// Application.Run it also ends the message loop.
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(End));
				return;
			}
			Close();
		}
	}
}
