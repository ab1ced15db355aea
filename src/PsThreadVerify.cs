/*
 * Runs one palm vein verification on a worker thread. It loads the stored template for one user
 * from a data file and turns it into an input BIR. It then calls the BioAPI verify up to
 * NumberOfRetry + 1 times, waiting between attempts and checking the dialog's m_CancelFlg before
 * and after each call. Outcomes collect in a PS_THREAD_RESULT, and every exit path, including
 * failures, ends by handing it to the dialog's Ps_Sample_Apl_CS_EndVerify.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using PalmSecure;
using PalmSecure.util;

// スレッドクラス
namespace ValraRio
{
    /// <summary>
    /// Holds only the verify procedure, which is passed as the thread start method with a
    /// THREAD_PARAM_TBL argument.
    /// </summary>
    class PsThreadVerify : PsThreadBase
    {
        /// <summary>
        /// ベリファイ(スレッド内処理)
        /// </summary>
        /// <param name="obj">THREAD_PARAM_TBL</param>
        public void Ps_Sample_Apl_CS_ThreadProc(Object obj)
        {
            // The argument carries the user id and the owning dialog, whose handle, interface,
            // flags and silhouette buffer are all read from here.
            THREAD_PARAM_TBL clThreadParam = (THREAD_PARAM_TBL)obj;

            // スレッド戻り値
            PS_THREAD_RESULT ret = new PS_THREAD_RESULT();

            // Counts milliseconds slept during the wait between attempts and is reset to zero for
            // each retry.
            uint wait = 0;

            try
            {
                // ReadIni keeps only numeric settings, so this parse does not throw.
                int retryCount = int.Parse(PsFileAccessor.g_clSetting.NumberOfRetry);

                // The user id is recorded first, so EndVerify receives it even when loading fails.
                // The template path is, for example, "<module path>\Data\<sensor type><data
                // type>_<user id>.dat".
                ret.userId.Add(clThreadParam.userId);

                // テンプレートデータ(BIR)の取得
                string filePath = string.Format("{0}\\Data\\{1}{2}_{3}.dat", clThreadParam.dialog.m_ModulePath, PsDataManager.m_sensorType, PsDataManager.m_dataType, clThreadParam.userId);
                FileStream fileObject = null;
                byte[] brData = null;
                DNET_BioAPI_INPUT_BIR clInputBIR = new DNET_BioAPI_INPUT_BIR();
                clInputBIR.Form = PalmSecureConstant.DNET_BioAPI_FULLBIR_INPUT;

                try
                {
                    // FileMode.Open throws if the template file is missing. The message is shown
                    // and the verify ends as failed without an attempt.
                    fileObject = new FileStream(filePath, System.IO.FileMode.Open);
                    // The buffer is sized from the file length, so the whole file is read as one
                    // full BIR.
                    brData = new byte[fileObject.Length];
                    fileObject.Read(brData, 0, brData.Length);
                    // A conversion failure raises PalmSecureException, which is caught separately
                    // to show its error number.
                    clInputBIR.BIR = PalmSecureHelper.convertByteToBIR(brData);
                }
                catch (PalmSecureException e1)
                {
                    // デバイスからのデータ解析に失敗しました
                    MessageBox.Show(e1.Message + "Error No: " + e1.ErrNumber);
                    clThreadParam.dialog.Ps_Sample_Apl_CS_EndVerify(ret);
                    return;
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                    clThreadParam.dialog.Ps_Sample_Apl_CS_EndVerify(ret);
                    return;
                }
                finally
                {
                    // The finally block closes the file on both success and error, and it also
                    // runs after the early returns above.
                    if (fileObject != null)
                    {
                        fileObject.Dispose();
                    }
                }

                // ベリファイ回数分ループ
                for (int retry = 0; retry <= retryCount; retry++)
                {
                    // The attempt number shown is 1-based. With NumberOfRetry 2, the loop makes up
                    // to three attempts, numbered 1 to 3.
                    clThreadParam.dialog.Ps_Sample_Apl_CS_SetWorkMessage(22, retry + 1, 0);

                    // 認証情報取得間隔の待機
                    if (retry > 0)
                    {
                        // リトライ中のガイダンスを表示する。
                        clThreadParam.dialog.Ps_Sample_Apl_CS_SetGuidance(PsFileAccessor.g_clLang.Guidance.RetryTransaction, false, null);

                        // The wait loop sleeps in 100 ms steps, so a cancel is noticed within 0.1
                        // s. With a configured sleep time of 250, it sleeps at wait 0, 100 and
                        // 200, giving 300 ms in total. With a sleep time of 0, it does not sleep.
                        wait = 0; // 任意単位でスリープしたいので0初期化
                        while (!clThreadParam.dialog.m_CancelFlg)
                        {
                            // 0.1 秒単位でスリープする
                            if (wait < clThreadParam.dialog.m_PsFileAcsIni.Ps_Sample_Apl_CS_GetApiIfParamSleepTime())
                            {
                                Thread.Sleep(100);
                                wait += 100;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // キャンセルボタン押下時の処理
                    if (clThreadParam.dialog.m_CancelFlg)
                    {
                        // On a cancel before an attempt, authenticated stays false and EndVerify
                        // still runs after the loop.
                        break;
                    }

                    // retryCnt holds the 0-based index of the last attempt started.
                    ret.retryCnt = retry;

                    //ベリファイ実行
                    int bMaxFRRRequested = 0;
                    int MatchingLevel = PalmSecureConstant.DNET_PvAPI_MATCHING_LEVEL_NORMAL;
                    uint Continuous = PalmSecureConstant.DNET_BioAPI_FALSE;
                    int bFARAchieved = 0;
                    uint Result = 0;
                    int Score = 0;
                    int reserved = 0;
                    int audit_data = 0;

                    try
                    {
                        // ret.result receives the API status code. Result receives the match
                        // outcome, and only that outcome decides authentication.
                        ret.result = clThreadParam.dialog.m_PalmSecureIf.DNET_BioAPI_Verify(
                          clThreadParam.dialog.m_ModuleHandle,	// 生体認証デバイスエンジンハンドル
                          ref bMaxFRRRequested,					// 本人排除率要求
                          ref MatchingLevel,						// 照合レベル
                          ref Continuous,							// 連続照合フラグ
                          clInputBIR,							// 入力BIR
                          ref bFARAchieved,						// 達成した他人受入率
                          ref Result,								// 照合結果(BioAPIBool)
                          ref Score,								// 照合スコア
                          ref reserved,							// 予約
                          null,									// ペイロード(BioAPIData)
                          0,										// タイムアウト(ms)
                          ref audit_data							// 監査データ
                        );
                    }
                    catch (PalmSecureException e1)
                    {
                        // デバイスからの認証結果取得に失敗しました
                        MessageBox.Show(e1.Message + "Error No: " + e1.ErrNumber);
                        // A device exception ends the loop and leaves ret.result as it was before
                        // this call.
                        break;
                    }

                    // キャンセルボタン押下時の処理
                    if (clThreadParam.dialog.m_CancelFlg)
                    {
                        // A cancel during the verify call discards its outcome.
                        break;
                    }

                    // ベリファイ失敗
                    if (ret.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        // 詳細エラー情報取得
                        clThreadParam.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(ret.errInfo);

                        // 詳細メッセージ表示
                        clThreadParam.dialog.Ps_Sample_Apl_CS_ErrorMessage(ret.errInfo);
                        // An API error is not retried. Only a completed verify with no match goes
                        // on to the next attempt.
                        break;
                    }

                    // クロージャ渡し用シルエット情報解放
                    if (ret.info.data != null)
                    {
                        // The stream kept from an earlier attempt is disposed before it is
                        // replaced, so only the latest silhouette copy is held.
                        ret.info.data.Dispose();
                        ret.info.data = null;
                    }

                    // クロージャ渡し用のシルエット保存
                    // スレッドが終了する前に削除すること
                    ret.info.data = new MemoryStream(clThreadParam.dialog.m_SilhouetteInfo.ToArray());

                    // マッチング結果判定
                    if (Result == PalmSecureConstant.DNET_BioAPI_TRUE)
                    {
                        // ベリファイ成功
                        ret.authenticated = true;
                        // A match stops the loop. Without a match, the loop moves on to the next
                        // attempt until the count runs out.
                        break;
                    }
                }

                // ベリファイ
                // スレッド終了
                clThreadParam.dialog.Ps_Sample_Apl_CS_EndVerify(ret);
            }
            catch (Exception e)
            {
                // Catches any other failure, such as a dialog call throwing, and still reports the
                // partial result through EndVerify.
                MessageBox.Show("Generic Error: " + e.Message);
                clThreadParam.dialog.Ps_Sample_Apl_CS_EndVerify(ret);
            }
        }
    }
}
