using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using PalmSecure;
using PalmSecure.util;

namespace ValraRio
{
    class PsThreadIdentify : PsThreadBase
    {
        /// <summary>
        /// Loads every stored BIR into one population and identifies a fresh scan against it. It
        /// retries when there is no candidate or the result is ambiguous.
        /// </summary>
        public void Ps_Sample_Apl_CS_ThreadProc(Object obj)
        {

            // 認証リターンコード
            THREAD_PARAM_TBL clThreadParamTbl = (THREAD_PARAM_TBL)obj;
            PS_THREAD_RESULT clThreadResultTBL = new PS_THREAD_RESULT();
            uint pre_wait = 0;
            cleanFile();
            clThreadResultTBL.authenticated = false;

            try
            {
                // 登録ユーザID読み込み
                var list = new List<String>();
                // The list order defines the BIR array index. Candidate.BIRInArray is mapped back
                // through this same list.
                uint userCnt = (uint)clThreadParamTbl.dialog.m_PsDataManager.Ps_Sample_Apl_CS_GetAllUserId(ref list);

                // BIR一覧
                // BIR配列（照合対象の母集団）
                PalmSecure.DNET_BioAPI_BIR[] BIR = new PalmSecure.DNET_BioAPI_BIR[userCnt];
                PalmSecure.DNET_BioAPI_BIR_ARRAY_POPULATION BIRArray = new PalmSecure.DNET_BioAPI_BIR_ARRAY_POPULATION();
                PalmSecure.DNET_BioAPI_IDENTIFY_POPULATION Population = new PalmSecure.DNET_BioAPI_IDENTIFY_POPULATION();

                // BIRをファイルから読み込む
                for (int i = 0; i < userCnt; ++i)
                {
                    String file_name = String.Format("{0}\\Data\\{1}{2}_{3}.dat",
                        "C:\\ProgramData\\CydaLix\\Credential Provider\\Biometric\\PalmSecure",
                        PsDataManager.m_sensorType, PsDataManager.m_dataType, 
                        list[i]);

                    // BIRファイルの読み込み
                    try
                    {
                        // A file that cannot be read is shown and its user left out of both the
                        // list and the population, so the two keep the same order.
                        using (FileStream fs = new FileStream(file_name, FileMode.Open))
                        {
                            byte[] buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            BIR[i] = PalmSecureHelper.convertByteToBIR(buffer);
                        }
                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        list.RemoveAt(i--);
                        userCnt--;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        list.RemoveAt(i--);
                        userCnt--;
                    }
                }
                Array.Resize(ref BIR, (int)userCnt);

                BIRArray.NumberOfMembers = userCnt;
                BIRArray.Members = BIR;

                Population.Type = PalmSecureConstant.DNET_BioAPI_ARRAY_TYPE;
                Population.BIRArray = BIRArray;

                // As in enroll, the loop gives NumberOfRetry + 1 attempts.
                int iLoopCount = int.Parse(PsFileAccessor.g_clSetting.NumberOfRetry);
                for (int iLoop = 0; iLoop <= iLoopCount; iLoop++)
                {
                    // Identify試行回数をダイアログに渡す
                    clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetWorkMessage(
                        (int)Dialog_Identify.LABEL_WORK_MSG_NUM_RETRY,
                        iLoop + 1,
                        0);

                    // Capture処理からのリトライ時はリトライを促すガイダンスを表示する
                    if (iLoop > 0)
                    {
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetGuidance(
                                     PsFileAccessor.g_clLang.Guidance.RetryTransaction,
                                      false,
                                      null);

                        pre_wait = 0;

                        while (!clThreadParamTbl.dialog.m_CancelFlg)
                        {
                            if (pre_wait < clThreadParamTbl.dialog.m_PsFileAcsIni.Ps_Sample_Apl_CS_GetApiIfParamSleepTime())
                            {
                                Thread.Sleep(100);
                                pre_wait = pre_wait + 100;
                            }
                            else
                            {
                                break;
                            }
                        }

                    }
                    // キャンセルされてたらループを抜ける
                    if (clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        break;
                    }

                    // A fresh table for each attempt, so candidates and user ids from a rejected
                    // attempt do not accumulate.
                    clThreadResultTBL = new PS_THREAD_RESULT();

                    // 認証スコア通知プロファイル オン
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_SetProfile(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS_ON,
                            0, 0);
                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                        break;
                    }
                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                        clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    // リトライ回数をダイアログに渡す
                    clThreadResultTBL.retryCnt = iLoop;

                   
                    int bMaxFRRRequested = 0;
                    int MatchingLevel = PalmSecureConstant.DNET_PvAPI_MATCHING_LEVEL_NORMAL;

                    // Continuous=TRUEを設定した場合、センサキャッシュを使う
                    // ダイオード照射による熱の発生を押さえる為に使われる。
                    uint Continuous = PalmSecureConstant.DNET_BioAPI_FALSE;

                    uint bFARAchieved = PalmSecureConstant.DNET_BioAPI_FALSE;
                    uint NumberOfResults = 0;
                    int audit_data = 0;

                    // MaxResults sets the candidate capacity passed to Identify. uint.Parse throws
                    // on a negative or non-numeric value.
                    PalmSecure.DNET_BioAPI_CANDIDATE[] Candidate =
                        new PalmSecure.DNET_BioAPI_CANDIDATE[uint.Parse(PsFileAccessor.g_clSetting.MaxResults)];

                    //結果出力
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_Identify(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            ref bMaxFRRRequested, // 本人排除率要求
                            ref MatchingLevel, // 照合レベル
                            ref Continuous, // 連続照合フラグ
                            Population, // 照合対象の母集団
                            ref bFARAchieved,
                            (uint)Candidate.Length, // 出力する最大識別候補数
                            ref NumberOfResults, // 実際の出力候補数
                            Candidate, // 識別候補配列
                            0, ref audit_data);
                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        break;
                    }
                    // After a cancel, the error is not shown. Execution continues so the score
                    // profile is still switched off, and the cancel check below then ends the
                    // loop.
                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK && !clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                                clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    // 認証スコア通知プロファイル オフ
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_SetProfile(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_SCORE_NOTIFICATIONS_OFF,
                            0, 0);
                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                        break;
                    }

                    // 識別処理中にキャンセルされた
                    if (clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        break;
                    }

                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                              clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    if (clThreadResultTBL.info.data != null)
                    {
                        clThreadResultTBL.info.data.Dispose();
                        clThreadResultTBL.info.data = null;
                    }
                    clThreadResultTBL.info.data = new MemoryStream(clThreadParamTbl.dialog.m_SilhouetteInfo.ToArray());

                    // 認証成功処理

                    if (0 == NumberOfResults) // 認証失敗
                    {
                        // No candidate means no match, so the next attempt is tried.
                        continue;
                    }
                    else
                    {
                        if (NumberOfResults >= 1)
                        {
                            for (int i = 0; i < NumberOfResults; i++)
                            {
                                // BIRInArray indexes the population, which has the same order as
                                // list.
                                clThreadResultTBL.farAchieved.Add((int)Candidate[i].FARAchieved);
                                clThreadResultTBL.userId.Add(list[(int)Candidate[i].BIRInArray]);
                            }

                            // 候補が二つ以上でスコアが近い場合は、認証失敗として処理する
                            if (NumberOfResults > 1 && Math.Abs((int)Candidate[0].FARAchieved - (int)Candidate[1].FARAchieved) < 3000)
                            {
                                continue;
                            }
                        }
                        // With one candidate, or a clear lead, userId[0] is the accepted user.
                        clThreadResultTBL.authenticated = true;
                        break;
                    }
                }

                clThreadParamTbl.dialog.Ps_Sample_Apl_CS_EndIdentify(clThreadResultTBL);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Generic Error: " + ex.Message);
            }

            // Only an authenticated result writes a user id; userId[0] holds the top candidate.
            // Every other outcome writes ERROR.
            if(clThreadResultTBL.authenticated) { saveFile(clThreadResultTBL.userId[0]); }
            else { saveFile("ERROR"); }

            // Runs after the outcome is written, on every path including exceptions.
            clThreadParamTbl.dialog.End();
        }
    }
}
