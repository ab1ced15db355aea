/*
 * Holds the application's display strings and settings as XML-serializable classes with built-in
 * defaults, and reads them from files in a PalmSecure subfolder of a module path. Reading the
 * language file replaces the static LangData as a whole, but only when deserialization succeeds.
 * Reading the settings file first resets the static settings to defaults, then copies over only
 * the values that pass a null, empty and range check. PsFileAccessorLang maps enum or int codes to
 * strings in whatever LangData is current, returning "" for codes it does not handle. Both caches
 * are static, so every instance sees the result of the last read.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace ValraRio
{
	/// <summary>
	/// XML操作
	/// </summary>
	public class LangData
    {
		/// <summary>
		/// XmlSerializer creates these objects through their constructors, so field initializers
		/// run and any section missing from the language file keeps these built-in texts instead of
		/// becoming null.
		/// </summary>
		public MainDialogData MainDialog = new MainDialogData();
		public GuidanceData Guidance = new GuidanceData();
		public CompleteMessageData CompleteMessage = new CompleteMessageData();
		public ConfirmMessageData ConfirmMessage = new ConfirmMessageData();
		public ErrorMessageData ErrorMessage = new ErrorMessageData();		
	}
	
	/// <summary>
	/// The SensorName fields line up with SENSOR_TYPE values 0 to 9; SensorNameC is for value 12,
	/// and Ps_Sample_Apl_CS_GetSensorName does the mapping.
	/// </summary>
	public class MainDialogData
	{
		// 画面表示
		public string Title = "BrideLia";
		public string Cancel = "Cancel";

		// センサー名
		public string SensorName0 = "A451H";
		public string SensorName1 = "1100";
		public string SensorName2 = "V100D";
		public string SensorName3 = "V100";
		public string SensorName4 = "1200";
		public string SensorName5 = "1200B";
		public string SensorName6 = "S3200";
		public string SensorName7 = "S3250";
		public string SensorName8 = "S3200 M";
		public string SensorName9 = "S5250";
		public string SensorNameC = "C931";

		// ガイドモード名
		public string GuideMode0 = "Guide Mode 01";
		public string GuideMode1 = "Guide Mode 26";
	}

	/// <summary>
	/// The NOTIFY_CAP_GUID fields are read by name from the language file; any field whose element
	/// is absent keeps the English default below.
	/// </summary>
	public class GuidanceData
	{		
		// 認証時処理
		public string NOTIFY_CAP_GUID_BADIMAGE = "Please move your hand away from the sensor.";
		public string NOTIFY_CAP_GUID_MOVING = "Don't move your hand.";
		public string NOTIFY_CAP_GUID_LESSINFO = "With your fingers spread, place your hand at the correct position again.";

		// バーガイド
		public string NOTIFY_CAP_GUID_RIGHT = "Move your hand slightly to the left.";
		public string NOTIFY_CAP_GUID_LEFT = "Move your hand slightly to the right.";
		public string NOTIFY_CAP_GUID_DOWN = "Move your hand slightly away from you.";
		public string NOTIFY_CAP_GUID_UP = "Move your hand slightly toward you.";
		public string NOTIFY_CAP_GUID_FAR = "Your hand is too far from the sensor.";
		public string NOTIFY_CAP_GUID_NEAR = "Place your hand slightly further from the sensor.";

		public string NOTIFY_CAP_GUID_CAPTURING = "Now saving... Please don't move your hand.";

		public string NOTIFY_CAP_GUID_PITCH_DOWN = "Lay your hand flat.";
		public string NOTIFY_CAP_GUID_PITCH_UP = "Lay your hand flat.";

		public string NOTIFY_CAP_GUID_ROLL_RIGHT = "Lay your hand flat.";
		public string NOTIFY_CAP_GUID_ROLL_LEFT = "Lay your hand flat.";

		public string NOTIFY_CAP_GUID_YAW_RIGHT = "Place your hand parallel to the sensor.";
		public string NOTIFY_CAP_GUID_YAW_LEFT = "Place your hand parallel to the sensor.";

		public string NOTIFY_CAP_GUID_ADJUST_LIGHT = "Tyring to capture again. Please don't move your hand.";
		public string NOTIFY_CAP_GUID_ADJUST_NG = "Tyring to capture again. Please don't move your hand.";

		public string NOTIFY_CAP_GUID_PHASE_END = "Now authenticating...";
		public string NOTIFY_CAP_GUID_NO_HANDS = "Place your hand.";
		public string NOTIFY_CAP_GUID_ROUND = "Please flatten the hand, and bring it closer to the sensor a little.";
		public string NOTIFY_CAP_GUID_START = "Starg capturing.";


		// 通知系文言
		public string IllegalId = "Enter a valid user.";
		public string RegistId = "This user already exists.";
		public string MaxOver = "Reached maximum number of enrollment. After deleting a data, please try again.";
		public string AdminMaxOver = "An administrator has already been enrolled. After deleting it, please try again.";
		public string SelectId = "Select your own ID.";

		public string Unregist = "No data exists.";
		public string UnregistId = "This user does not exist.";

		public string RetryTransaction = "Please re-place a hand for a retry.";
		public string EnrollmentTest = "Please re-place a hand for enrollment test.";

		// GUI用
		public string WorkEnrollStart = "Enrollment";
		/// <summary>
		/// Holds two format placeholders; Ps_Sample_Apl_CS_GetWorkMessage returns it unformatted,
		/// so whoever displays it supplies both values.
		/// </summary>
		public string WorkEnroll = "Enrollment ( {0} / {1} )";
		/// <summary>
		/// Only one placeholder here; the total of 2 is fixed in the text itself.
		/// </summary>
		public string WorkEnrollTest = "Enrollment Test ( {0} / 2 )";

		public string WorkIdentifyStart = "Identification";
		public string WorkIdentify = "Identification";

		public string WorkVerify = "Verification";
		public string WorkVerifyStart = "Verification";

		public string WorkCaptureStart = "Capture";
		public string WorkCapture = "Capture ( {0} / {1} )";

		public string WorkDelete = "Deletion";
	}
	
	public class CompleteMessageData
	{
		public string EnrollOk = "You have successfully been enrolled.";
		public string EnrollNg = "Enrollment have failed.";
		public string EnrollRetry = "You have successfully been enrolled.But quality is low.";

		public string Delete = "Selected data has been deleted.";

		/// <summary>
		/// {0} is a placeholder for a name, filled in by whoever displays the text.
		/// </summary>
		public string VerifyOk = "You are {0}.";
		public string VerifyNg = "You are NOT {0}.";

		public string IdentifyOk = "You are {0}.";
		public string IdentifyNg = "Invalid credentials.";

		public string CaptureOk = "You have successfully been capture.";
		public string CaptureNg = "Capture have failed.";

		public string EnrollCancel = "The operation has been canceled.";
		public string VerifyCancel = "The operation has been canceled.";
		public string IdentifyCancel = "The operation has been canceled.";
		public string CaptureCancel = "The operation has been canceled.";
	}
	
	public class ConfirmMessageData
	{
		public string Delete = "Are you sure you want to delete the selected ID?";
	}

	public class ErrorMessageData
	{
		public string LibErrorTitle = "PalmSecure Library Error.";
		public string LibErrorLevel = "Error Level";
		public string LibErrorCode = "Error Code";
		public string LibErrorDetail = "Error Detail";

		public string AplErrorTitle = "Sample Application Error";
		public string AplErrorBmpSave = "Failed to save the silhouette log.";
		public string AplErrorBmpDirOpen = "Failed to access the silhouette directory.";
		public string AplErrorLogDirOpen = "Failed to access the log directory.";
		public string AplErrorLogFileOpen = "Failed to open the log file.";
		public string AplErrorLogFileWrite = "Failed to write the log file.";

		public string AplErrorFileDirOpen = "Failed to access the authentication data directory.";
		public string AplErrorFileOpen = "Failed to open the authentication data file.";
		public string AplErrorFileWrite = "Failed to write the authentication data file.";
		public string AplErrorFileDelete = "Failed to delete the authentication data file.";
		public string AplErrorDataFileNotFound = "The authentication data file cannot be found.";
		/// <summary>
		/// Shares its default text with AplErrorDataFileNotFound, but the separate field lets a
		/// language file word the two cases differently.
		/// </summary>
		public string AplErrorNoData = "The authentication data file cannot be found.";
		public string AplErrorGuideBmpLoad = "Failed to read the BMP guidance image.";
		public string AplErrorsilhouetteLoad = "Failed to read the silhouette image.";
		public string AplErrorSystemError = "An internal error occurred.Application will abort.";		
	}

	/// <summary>
	/// Every setting is kept as a string, even the numeric ones, so values are checked by parsing
	/// in Ps_Sample_Apl_CS_ReadIni and parsed again where they are used.
	/// </summary>
	public class SettingData
	{
		public string ApplicationKey = "YOUR_APPLICATION_KEY";
		public string GuideMode = "0";
		public string GExtendedMode = "1";
		public string MaxResults = "2";
		public string NumberOfRetry = "2";
		public string LogMode = "1";
		public string LogFolderPath = "Log";
		public string SilhouetteMode = "1";
		public string SleepTime = "1000";
		public string EnableCapture = "1";		
	}

	public class PsFileAccessor
	{
		/* 言語ファイルデータ */
		public static LangData g_clLang = new LangData();
		/// <summary>
		/// Static, like g_clLang, so a read through any PsFileAccessor instance changes the
		/// settings every other class sees.
		/// </summary>
		public static SettingData g_clSetting = new SettingData(); 		// in.xml情報

		/// <summary>
		/// XMLを読み込み
		/// </summary>
		public void Ps_Sample_Apl_CS_ReadLang(String strFileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(LangData));
			FileStream fs = null;
			try
			{
				// FileMode.Open requires the file to exist; a missing file throws here and goes to
				// the catch.
				fs = new FileStream(strFileName, FileMode.Open);
				// The assignment happens only after Deserialize returns, so on any failure
				// g_clLang keeps its previous or default contents.
				g_clLang = (LangData)serializer.Deserialize(fs);
			}
			catch (Exception exp)
			{
				// The user sees the reason before the exception is rethrown, so the caller still
				// gets the failure.
				System.Windows.Forms.MessageBox.Show("Exception: " + exp.Message);
				throw exp;
			}
			finally
			{
				// The stream is released whether deserialization succeeded or threw.
				if (fs != null) fs.Dispose();
			}
		}

		public void Ps_Sample_Apl_CS_ReadIni(string strFileName)
		{
			// Resetting first means a value rejected below falls back to its default rather than
			// keeping one from an earlier read. If the file then fails to open, the reset has
			// already happened.
			g_clSetting = new SettingData();
			XmlSerializer serializer = new XmlSerializer(typeof(SettingData));
			FileStream fs = null;
			SettingData clSetting = null;
			try
			{
				fs = new FileStream(strFileName, FileMode.Open);
				// Elements missing from the file keep the SettingData defaults in clSetting, so
				// each check below also sees them.
				clSetting = (SettingData)serializer.Deserialize(fs);
			}
			catch (Exception exp)
			{
				// Unlike Ps_Sample_Apl_CS_ReadLang, no message box is shown; the exception goes
				// straight to the caller and none of the copies below run.
				throw exp;
			}
			finally
			{
				if (fs != null) fs.Dispose();
			}
		
		    // Only null is rejected, so an empty ApplicationKey element overwrites the default.
		    if (clSetting.ApplicationKey != null)
		    {
		        g_clSetting.ApplicationKey = clSetting.ApplicationKey;
		    }
		    // A value that is not a number, such as "on", or one beyond int range fails TryParse and
		    // keeps its default; the later settings are still read.
		    if ((clSetting.GuideMode != null) && (clSetting.GuideMode != "") && int.TryParse(clSetting.GuideMode, out int iGuideMode) && (0 <= iGuideMode) && (iGuideMode <= 1))
		    {
		        g_clSetting.GuideMode = clSetting.GuideMode;
		    }
		    if ((clSetting.GExtendedMode != null) && (clSetting.GExtendedMode != "") && int.TryParse(clSetting.GExtendedMode, out int iGExtendedMode) && (0 <= iGExtendedMode) && (iGExtendedMode <= 1))
		    {
		        g_clSetting.GExtendedMode = clSetting.GExtendedMode;
		    }
		    // The range is 1 to 30: "30" is kept, while "0" or "31" leaves the default "2".
		    if ((clSetting.MaxResults != null) && (clSetting.MaxResults != "") && int.TryParse(clSetting.MaxResults, out int iMaxResults) && (0 < iMaxResults) && (iMaxResults < 31))
		    {
		        g_clSetting.MaxResults = clSetting.MaxResults;
		    }
		    // There is no upper bound here; "-1" fails the check and "2" stays.
		    if ((clSetting.NumberOfRetry != null) && (clSetting.NumberOfRetry != "") && int.TryParse(clSetting.NumberOfRetry, out int iNumberOfRetry) && (0 <= iNumberOfRetry))
		    {
		        g_clSetting.NumberOfRetry = clSetting.NumberOfRetry;
		    }
		    if ((clSetting.LogMode != null) && (clSetting.LogMode != "") && int.TryParse(clSetting.LogMode, out int iLogMode) && (0 <= iLogMode) && (iLogMode <= 1))
		    {
		        g_clSetting.LogMode = clSetting.LogMode;
		    }
		    // The folder path is copied as written, with no check that it exists or is valid.
		    if ((clSetting.LogFolderPath != null) && (clSetting.LogFolderPath != ""))
		    {
		        g_clSetting.LogFolderPath = clSetting.LogFolderPath;
		    }
		    if ((clSetting.SilhouetteMode != null) && (clSetting.SilhouetteMode != "") && int.TryParse(clSetting.SilhouetteMode, out int iSilhouetteMode) && (0 <= iSilhouetteMode) && (iSilhouetteMode <= 1))
		    {
		        g_clSetting.SilhouetteMode = clSetting.SilhouetteMode;
		    }
		    // int.TryParse and uint.Parse use the same default number style, so any value kept
		    // here is a non-negative int that Ps_Sample_Apl_CS_GetApiIfParamSleepTime can parse as
		    // uint.
		    if ((clSetting.SleepTime != null) && (clSetting.SleepTime != "") && int.TryParse(clSetting.SleepTime, out int iSleepTime) && (0 <= iSleepTime))
		    {
		        g_clSetting.SleepTime = clSetting.SleepTime;
		    }
		    // Any non-negative integer is kept, not just 0 or 1; for example, "5" is stored as is.
		    if ((clSetting.EnableCapture != null) && (clSetting.EnableCapture != "") && int.TryParse(clSetting.EnableCapture, out int iEnableCapture) && (0 <= iEnableCapture))
		    {
		        g_clSetting.EnableCapture = clSetting.EnableCapture;
		    }
		}
	}
	
	public class PsFileAccessorIni
	{
		/// <summary>
		/// Read from the PalmSecure subfolder of the module path, beside the language file.
		/// </summary>
		public const string PS_FILENAME = "BrideLia.ini";
		/// <summary>
		/// 設定ファイルを読込
		/// </summary>
		public void Ps_Sample_Apl_CS_Read(string m_ModulePath)
		{
			// 設定ファイルを読み込みます
			PsFileAccessor clFAcc = new PsFileAccessor();
			// Any exception from Ps_Sample_Apl_CS_ReadIni reaches the caller, with the settings
			// already reset to defaults.
			clFAcc.Ps_Sample_Apl_CS_ReadIni(m_ModulePath + "\\PalmSecure\\" + PS_FILENAME);
		}

		/// <summary>
		/// リトライ前の待機時間(ms)を取得
		/// </summary>
		public uint Ps_Sample_Apl_CS_GetApiIfParamSleepTime()
		{
			// Reads the current static setting on each call, so it reflects the most recent ini
			// read, or "1000" if none succeeded.
			return uint.Parse(PsFileAccessor.g_clSetting.SleepTime);
		}
	}
	
	public class PsFileAccessorLang
	{
		/// <summary>
		/// Read from the PalmSecure subfolder of the module path. For example, "C:\App" gives
		/// "C:\App\PalmSecure\BrideLia.lang".
		/// </summary>
		public const string PS_FILENAME = "BrideLia.lang";
		/// <summary>
		/// 言語ファイルを読込
		/// </summary>
		public void Ps_Sample_Apl_CS_Read(string m_ModulePath)
		{
			// 言語ファイルを読み込みます
			PsFileAccessor clFAcc = new PsFileAccessor();
			// A read failure shows a message box inside Ps_Sample_Apl_CS_ReadLang and is then
			// rethrown to this method's caller.
			clFAcc.Ps_Sample_Apl_CS_ReadLang(m_ModulePath + "\\PalmSecure\\" + PS_FILENAME);
		}
				
		/// <summary>
		/// 処理進行状況メッセージを取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetWorkMessage(PS_WRK_MESSAGE iGuid)
		{
			// Returns the raw text, placeholders included; for example, PS_MESSAGE_ENROLL gives
			// "Enrollment ( {0} / {1} )" until it is formatted.
			string strWorkMessageText = "";

			switch (iGuid)
			{
				case PS_WRK_MESSAGE.PS_MESSAGE_ENROLL_START:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkEnrollStart;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_ENROLL:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkEnroll;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_ENROLL_TEST:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkEnrollTest;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_IDENTIFY_START:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkIdentifyStart;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_IDENTIFY:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkIdentify;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_VERIFY_START:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkVerifyStart;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_VERIFY:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkVerify;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_DELETE:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkDelete;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_CAPTURE_START:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkCaptureStart;
					break;
				case PS_WRK_MESSAGE.PS_MESSAGE_CAPTURE:
					strWorkMessageText = PsFileAccessor.g_clLang.Guidance.WorkCapture;
					break;
				default:
					// Reached only by a value cast from outside the enum's defined members.
					return "";
			}

			return strWorkMessageText;
		}

		/// <summary>
		/// It takes an int rather than SENSOR_TYPE, so raw codes can be passed. Codes 10 and 11
		/// have no enum member and return "", while 12 returns SensorNameC.
		/// </summary>
		public string Ps_Sample_Apl_CS_GetSensorName(int sensorType)
		{
			string sensorNameText = "";

			switch (sensorType)
			{
				case (int)SENSOR_TYPE.SENSOR_TYPE_A451H:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName0;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_1100:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName1;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_V100D:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName2;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_V100:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName3;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_1200:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName4;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_1200B:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName5;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_S3200:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName6;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_S3250:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName7;
					break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_S3200_M:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName8;
					break;
                case (int)SENSOR_TYPE.SENSOR_TYPE_S5250:
                    sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorName9;
                    break;
				case (int)SENSOR_TYPE.SENSOR_TYPE_C931:
					sensorNameText = PsFileAccessor.g_clLang.MainDialog.SensorNameC;
					break;
				default :
					sensorNameText = "";
					break;
			}

			return sensorNameText;
		}

		/// <summary>
		/// The GuideMode setting accepts only 0 or 1, the same two codes named here; any other int
		/// gives "".
		/// </summary>
		public string Ps_Sample_Apl_CS_GetGuideModeName(int guideMode)
		{
			string guideModeText = "";

			switch (guideMode)
			{
				case (int)PS_GUIDE_MODE.PS_GUIDE_MODE_01:
					guideModeText = PsFileAccessor.g_clLang.MainDialog.GuideMode0;

					break;

				case (int)PS_GUIDE_MODE.PS_GUIDE_MODE_26:
					guideModeText = PsFileAccessor.g_clLang.MainDialog.GuideMode1;
					break;

				default :
					guideModeText = "";
					break;
			}

			return guideModeText;
		}

		/// <summary>
		/// サンプルアプリのエラーメッセージタイトルを取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetSampleErrorTitle()
		{
			return PsFileAccessor.g_clLang.ErrorMessage.AplErrorTitle;
		}

		/// <summary>
		/// サンプルアプリのエラーメッセージを取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetSampleErrorMsg(PS_APP_EXCEPTION ex)
		{
			// Each PS_APP_EXCEPTION member has a case, so the default applies only to values cast
			// from outside the enum.
			string ErrorMessage;

			switch(ex)
			{
				case PS_APP_EXCEPTION.PS_APPEX_BMP_SAVE:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorBmpSave;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_BMPDIR_OPEN:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorBmpDirOpen;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_LOGDIR_OPEN :
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorLogDirOpen;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_LOGFILE_OPEN :
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorLogFileOpen;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_LOGFILE_WRITE:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorLogFileWrite;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_FILEDIR_OPEN:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorFileDirOpen;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_FILE_OPEN:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorFileOpen;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_FILE_WRITE:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorFileWrite;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_FILE_DELETE:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorFileDelete;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_FILE_NOTFOUND:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorDataFileNotFound;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_NODATA_FOUND:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorNoData;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_GUIDEBMP_LOAD:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorGuideBmpLoad;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_SILHOUETTE_LOAD:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorsilhouetteLoad;
					break;
				case PS_APP_EXCEPTION.PS_APPEX_SYSTEM_ERROR:
					ErrorMessage = PsFileAccessor.g_clLang.ErrorMessage.AplErrorSystemError;
					break;
				default:
					ErrorMessage = "";
					break;
			}
			return ErrorMessage;
		}

		/// <summary>
		/// ライブラリのエラーメッセージタイトルを取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetApiErrorTitle()
		{
			// The four library error getters return labels, not error details; the actual level,
			// code and detail values are shown alongside them elsewhere.
			return PsFileAccessor.g_clLang.ErrorMessage.LibErrorTitle;
		}

		/// <summary>
		/// ライブラリのエラー情報のレベル名の取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetApiErrorLevel()
		{
			return PsFileAccessor.g_clLang.ErrorMessage.LibErrorLevel;
		}
		
		/// <summary>
		/// ライブラリのエラーコード名の取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetApiErrorCode()
		{
			return PsFileAccessor.g_clLang.ErrorMessage.LibErrorCode;
		}
		
		/// <summary>
		/// ライブラリのエラー情報のエラー詳細名の取得
		/// </summary>
		public string Ps_Sample_Apl_CS_GetApiErrorDetail()
		{
			return PsFileAccessor.g_clLang.ErrorMessage.LibErrorDetail;
		}
	}			
}
