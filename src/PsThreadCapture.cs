using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using PalmSecure;
using PalmSecure.util;

namespace ValraRio
{
    class PsThreadCapture : PsThreadBase
    {
        /// <summary>
        /// ガイダンスをダイアログのラベルに表示する
        /// デリゲートを介さないとエラーが発生する
        /// </summary>
        /// <param name="msg">ガイダンスメッセージ</param>
        /// <param name="bErr">エラーかどうか</param>
        private delegate void SetGuidanceDelegate(String msg,bool bErr);

        /// <summary>
        /// Takes one verify-purpose scan and writes its BIR to a capture file. Every path that
        /// stays inside the outer try ends at END_OF_FUNC, so the dialog receives the result table.
        /// </summary>
        public void Ps_Sample_Apl_CS_ThreadProc(Object obj)
        {
            THREAD_PARAM_TBL clThreadParamTbl = (THREAD_PARAM_TBL)obj;
            PS_THREAD_RESULT clThreadResultTBL = new PS_THREAD_RESULT();

            try
            {
                //生体関連処理中フラグを立てる
                clThreadParamTbl.dialog.m_CaptureFlg = true;

                // Receives the BIR handle from Capture. GetBIRFromHandle and FreeBIRHandle must be
                // given this same id.
                int bir_handle = 0;
                int purpose = PalmSecureConstant.DNET_BioAPI_PURPOSE_VERIFY;        // 照合用データで取得する
                int subtype = 0;
                int audit_data = 0;

                try
                {
                    //キャプチャーを実行する
                    clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_Capture(
                        clThreadParamTbl.dialog.m_ModuleHandle,
                        purpose,
                        ref bir_handle,
                        subtype,
                        ref audit_data);
                }
                catch (PalmSecureException ex)
                {
                    MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                    clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                    // The goto skips the normal flag reset below, so the in-progress flag has to
                    // be cleared here too.
                    clThreadParamTbl.dialog.m_CaptureFlg = false;
                    goto END_OF_FUNC;
                }

                //生体関連処理中フラグを落とす
                clThreadParamTbl.dialog.m_CaptureFlg = false;

                // DNET_BioAPI_Capture()がキャンセルされた場合は何もしない
                if (clThreadParamTbl.dialog.m_CancelFlg)
                {
                    // Cancel is checked before the result code, so a failure caused by the cancel
                    // is not reported as an error.
                    goto END_OF_FUNC;
                }
                if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                {
                    clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                            clThreadResultTBL.errInfo);
                    clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                    goto END_OF_FUNC;
                }

                // Releases any stream already held before replacing it with the silhouette copy.
                if(clThreadResultTBL.info.data != null)
                {
                    clThreadResultTBL.info.data.Dispose();
                    clThreadResultTBL.info.data = null;
                }

                //シルエット情報を取得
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
                    goto END_OF_FUNC;
                }
                if (clThreadResultTBL.result != PalmSecureConstant.DNET_BioAPI_OK)
                {
                    clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                            clThreadResultTBL.errInfo);
                    clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                    clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_FreeBIRHandle(clThreadParamTbl.dialog.m_ModuleHandle, bir_handle);
                    goto END_OF_FUNC;
                }

                //BIRハンドル開放
                try
                {
                    // The handle is freed only after its BIR has been copied into clBioApiBir. The
                    // BIR is still used below.
                    clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_BioAPI_FreeBIRHandle(
                        clThreadParamTbl.dialog.m_ModuleHandle,
                        bir_handle);
                }
                catch (PalmSecureException ex)
                {
                    MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
                    clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                    goto END_OF_FUNC;
                }

                //キャンセル状態なら何もしない
                if (clThreadParamTbl.dialog.m_CancelFlg)
                {
                    // Cancel is tested again because it may have arrived while the BIR was being
                    // fetched and freed.
                    goto END_OF_FUNC;
                }

                //エラー状態なら後続処理を何もしない
                if (clThreadResultTBL.result  != PalmSecureConstant.DNET_BioAPI_OK)
                {
                    clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_GetErrorInfo(
                            clThreadResultTBL.errInfo);
                    clThreadParamTbl.dialog.Ps_Sample_Apl_CS_ErrorMessage(clThreadResultTBL.errInfo);
                    goto END_OF_FUNC;
                }

                //DATを出力する(BIR)
                //ファイル名-出力したいデータの場所,センサ,登録or照合,ユーザID(.dat)
                String file_name = String.Format("{0}\\CaptureData\\{1}{2}_Capture.dat",clThreadParamTbl.dialog.m_ModulePath,
                       PsDataManager.m_sensorType, PsDataManager.m_dataType);
                // The file name has no user part, so each capture replaces the previous capture
                // file; File.Create truncates an existing file.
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
                        goto END_OF_FUNC;
                    }
                    catch (Exception ex)
                    {
                        // 出力先フォルダがない等でファイルを作れなかった
                        MessageBox.Show(ex.Message);
                        clThreadResultTBL.result = PalmSecureConstant.DNET_BioAPI_ERRCODE_FUNCTION_FAILED;
                        goto END_OF_FUNC;
                    }
                }

            // Reached from every branch above, whether the capture succeeded, failed or was
            // cancelled.
            END_OF_FUNC:
                clThreadParamTbl.dialog.Ps_Sample_Apl_CS_EndCapture(clThreadResultTBL);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
