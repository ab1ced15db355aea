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
    class PsThreadEnroll : PsThreadBase
    {
        /// <summary>
        /// ガイダンスをダイアログのラベルに表示する
        /// デリゲートを介さないとエラーが発生する
        /// </summary>
        /// <param name="msg">ガイダンスメッセージ</param>
        /// <param name="bErr">エラーかどうか</param>
        private delegate void SetGuidanceDelegate(String msg, bool bErr);

        /// <summary>
        /// Each attempt enrolls a template and then verifies it against two fresh scans. Only when
        /// both scans match is the BIR written to file and registered. An enrollment mismatch
        /// restarts from a new enroll, up to NumberOfRetry + 1 attempts.
        /// </summary>
        public void Ps_Sample_Apl_CS_ThreadProc(Object obj)
        {
            THREAD_PARAM_TBL clThreadParamTbl = (THREAD_PARAM_TBL)obj;
            PS_THREAD_RESULT clThreadResultTBL = new PS_THREAD_RESULT();
            cleanFile();
            // Stays false unless a verify scan matches. The final outcome written below depends on
            // it.
            clThreadResultTBL.authenticated = false;

            try
            {
                int bir_handle = 0;
                int score = 0;

                var far = new List<int>();

                // ReadIni keeps only numeric settings, so int.Parse does not throw here. The loop
                // runs iLoopCount + 1 times, so a setting of 2 gives 3 attempts.
                int iLoopCount = int.Parse(PsFileAccessor.g_clSetting.NumberOfRetry);
                uint pre_wait = 0;

                for (int iLoop = 0; iLoop <= iLoopCount; iLoop++)
                {
                    // Capture処理からのリトライ時はリトライを促すガイダンスを表示する
                    if (iLoop > 0)
                    {
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetGuidance(
                              PsFileAccessor.g_clLang.Guidance.RetryTransaction,
                              false,
                              null);

                        // Waits in 100 ms steps up to the configured sleep time, checking cancel
                        // at every step. With 250, pre_wait goes 0, 100, 200, 300, which is three
                        // sleeps.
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

                    // The enroll-in-progress flag is set only around the Enroll call and is
                    // cleared on both its exit paths.
                    clThreadParamTbl.dialog.m_EnrollFlg = true;

                    // リトライ回数をダイアログに渡す
                    clThreadResultTBL.retryCnt = iLoop;

                    int audit_data = 0;

                    try
                    {
                        //登録の実行
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_Enroll(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            PalmSecureConstant.DNET_BioAPI_PURPOSE_VERIFY, null, ref bir_handle,
                            null, 0, ref audit_data);

                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                        clThreadParamTbl.dialog.m_EnrollFlg = false;
                        break;
                    }
                    // This reset also covers the normal path. The catch above clears the flag
                    // itself before breaking.
                    clThreadParamTbl.dialog.m_EnrollFlg = false;

                    // DNET_BioAPI_Enroll()がキャンセルされていたら終了
                    if (clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        break;
                    }

                    //エラーならスレッド処理強制終了
                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                            clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    //認証結果の一致度を取得
                    score = (int)clThreadParamTbl.dialog.m_NotifiedScore;

                    //シルエット情報を取得
                    if (clThreadResultTBL.info.data != null)
                    {
                        clThreadResultTBL.info.data.Dispose();
                        clThreadResultTBL.info.data = null; 
                    }
                    clThreadResultTBL.info.data = new MemoryStream(clThreadParamTbl.dialog.m_SilhouetteInfo.ToArray());


                    //BIR取得
                    PalmSecure.DNET_BioAPI_BIR clBioApiBir = new PalmSecure.DNET_BioAPI_BIR();
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_GetBIRFromHandle(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            bir_handle,
                            clBioApiBir
                            );
                       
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
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_FreeBIRHandle(clThreadParamTbl.dialog.m_ModuleHandle, bir_handle);
                        break;
                    }

                    //BIRハンドル開放
                    try
                    {
                        // The handle is freed here. The BIR stays in clBioApiBir for the verify
                        // calls and the file write.
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_FreeBIRHandle(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            bir_handle);
                    }
                    catch (PalmSecureException ex)
                    {
                        MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                        clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                        break;
                    }
                    //キャンセル状態なら処理を抜ける
                    if (clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        break;
                    }

                    //エラー状態なら後続処理を何もしない
                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                        clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    //認証スコア通知プロファイルオン
                    try
                    {
                        // Score notifications and inverse-sense capture are switched on only for
                        // the two test verifications. Both are switched off again after the verify
                        // loop.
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

                    //逆センス撮像プロファイルオン
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_SetProfile(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE_ON,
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

                    // loop marks a verify mismatch. far is cleared so that the average covers only
                    // this attempt's scores.
                    bool loop = false;
                    far.Clear();

                    // 認証作業繰り返し
                    for (int iAtmpt = 0; iAtmpt < 2; iAtmpt++)
                    {
                        // 最初の認証作業はGuidanceを表示する
                        // 認証作業からのリトライ時はリトライを促すガイダンスを表示する
                        if (iAtmpt == 0)
                        {
                            clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetGuidance(
                                PsFileAccessor.g_clLang.Guidance.EnrollmentTest,
                                false,
                                null);
                        }
                        else
                        {
                            clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetGuidance(
                                PsFileAccessor.g_clLang.Guidance.RetryTransaction,
                                false,
                                null);
                        }

                        // 認証作業回数をダイアログに渡す
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_SetWorkMessage(
                            (int)Dialog_Enroll.LABEL_WORK_MSG_ATTEMPT,
                            iAtmpt + 1,
                            0);

                        // Same 100 ms stepped pause as before a retry. It gives the user time to
                        // present the palm again.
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

                        // キャンセルされてたらループを抜ける
                        if (clThreadParamTbl.dialog.m_CancelFlg)
                        {
                            break;
                        }

                        // 属性値
                        int bMaxFRRRequested                                = 0;
                        int MatchingLevel                                   = PalmSecureConstant.DNET_PvAPI_MATCHING_LEVEL_NORMAL;
                        uint Continuous                                     = PalmSecureConstant.DNET_BioAPI_FALSE;
                        PalmSecure.DNET_BioAPI_INPUT_BIR InputBIR           = new PalmSecure.DNET_BioAPI_INPUT_BIR();
                        InputBIR.Form                                       = PalmSecureConstant.DNET_BioAPI_FULLBIR_INPUT;
                        InputBIR.BIR                                        = clBioApiBir;

                        // 結果
                        int bFARAchieved                                    = 0;
                        uint Result                                         = 0;
                        int Score                                           = 0;
                        int reserved                                        = 0;

                        try
                        {
                            clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_Verify(
                                clThreadParamTbl.dialog.m_ModuleHandle,
                                ref bMaxFRRRequested,
                                ref MatchingLevel,
                                ref Continuous,
                                InputBIR,
                                ref bFARAchieved,
                                ref Result,
                                ref Score,
                                ref reserved,
                                null, 0, ref audit_data);
                        }
                        catch (PalmSecureException ex)
                        {
                            MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                            clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                            break;
                        }

                        // ベリファイ処理中にキャンセルされた時は処理を抜ける
                        if (clThreadParamTbl.dialog.m_CancelFlg)
                        {
                            break;
                        }

                        //エラーならスレッド処理強制終了
                        if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                        {
                            clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                                clThreadResultTBL.errInfo);
                            clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                            break;
                        }

                        //認証失敗なら
                        if (Result != PalmSecureConstant.DNET_BioAPI_TRUE)
                        {
                            // A mismatch discards any earlier pass in this attempt and requests a
                            // fresh enroll.
                            clThreadResultTBL.authenticated = false;
                            loop = true; // 処理を抜ける
                            break;
                        }

                        clThreadResultTBL.authenticated = true;
                        // The score is kept only for matching scans.
                        far.Add(Score);
                    }

                    // プロファイルOFFで上書きされる前にベリファイ結果を保持する
                    int iVerifyResult = clThreadResultTBL.result;

                    // スコア通知プロファイルOFF
                    try
                    {
                        // This runs after the verify loop however it ended. It overwrites
                        // clThreadResultTBL.result.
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
                    if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                            clThreadResultTBL.errInfo);
                        clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                        break;
                    }

                    //逆センス撮像プロファイルオフ
                    try
                    {
                        clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_SetProfile(
                            clThreadParamTbl.dialog.m_ModuleHandle,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE,
                            PalmSecureConstant.DNET_PvAPI_PROFILE_CAPTURE_INV_SENSE_OFF,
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

                    // 認証作業中にキャンセルされたら未登録なので失敗とする
                    if (clThreadParamTbl.dialog.m_CancelFlg)
                    {
                        clThreadResultTBL.authenticated = false;
                        break;
                    }

                    // ベリファイがエラーで抜けてきた場合も未登録なので失敗とする
                    if (iVerifyResult != PalmSecureConstant.DNET_BioAPI_OK)
                    {
                        clThreadResultTBL.authenticated = false;
                        break;
                    }

                    // ベリファイ失敗で抜けてきた場合は次の処理（BIRをファイルに
                    // 出力して正常終了）を行なわない
                    if (loop)
                    {
                        // Skips the file and database write and starts the next enroll attempt.
                        continue;
                    }

                    // far平均
                    int farsum = 0;
                    for(int i = 0; i < far.Count(); i++)
                    {
                        farsum += far[i];
                    }
                    if ( far.Count() > 0 ){
                        farsum = farsum / far.Count();
                    }
                    clThreadResultTBL.farAchieved.Add(farsum);

                    //BIRを出す
                    //ファイル名-出力したいデータの場所,センサ,登録or照合,ユーザID(.dat)

                    String file_name = String.Format("{0}\\Data\\{1}{2}_{3}.dat", 
                        "C:\\ProgramData\\CydaLix\\Credential Provider\\Biometric\\PalmSecure",
                        PsDataManager.m_sensorType, PsDataManager.m_dataType, 
                        clThreadParamTbl.userId);

                    using (MemoryStream clMemStr = new MemoryStream())
                    {
                        try
                        {
                            byte[] bir_bytes = PalmSecureHelper.convertBIRToByte(clBioApiBir);
                            clMemStr.Write(bir_bytes, 0, bir_bytes.Length);
                            using (BinaryWriter clBinWri = new BinaryWriter(File.Create(file_name)))
                            {
                                clBinWri.Write(clMemStr.ToArray());
                            }
                        }
                        catch (PalmSecureException ex)
                        {
                            MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                            clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                            break;
                        }
                    }

                    //BIRをDBに書き込む
                    clThreadParamTbl.dialog.m_PsDataManager.Ps_Sample_Apl_CS_Insert(
                        clThreadParamTbl.userId, file_name);

                    // ここで正常終了
                    break;
                }
                // Reached after every break from the retry loop. It is skipped only when an
                // exception reaches the outer catch.
                clThreadParamTbl.dialog.Ps_Sample_Apl_CS_EndEnroll(clThreadResultTBL, score);
            }

            catch(Exception e)
            {
                MessageBox.Show("Generic Error: " + e.Message);
                clThreadResultTBL.authenticated = false;
            }

            // Written after the dialog update. A run that ends on an exception or a cancel records
            // ERROR.
            if(clThreadResultTBL.authenticated) { saveFile("SUCCESS"); } 
            else { saveFile("ERROR"); }

            clThreadParamTbl.dialog.End();
        }
    }
}
