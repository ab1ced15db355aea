using System;
using System.Windows.Forms;
using PalmSecure;
using PalmSecure.util;

namespace ValraRio
{
    /// <summary>
    /// スレッド処理(キャンセル)クラス
    /// </summary>
    class PsThreadCancel : PsThreadBase
    {
        /// <summary>
        /// スレッド処理
        /// </summary>
        /// <param name="obj">スレッドのパラメータテーブル</param>
        public void Ps_Sample_Apl_CS_ThreadProc(Object obj)
        {
            THREAD_PARAM_TBL clThreadParamTbl = (THREAD_PARAM_TBL)obj;
            PS_THREAD_RESULT clThreadResultTBL = new PS_THREAD_RESULT();

            try
            {
                // Asks the SDK to abort the operation running on this module handle. The returned
                // code is kept only locally, so a failure code is neither shown nor passed on.
                clThreadResultTBL.result = clThreadParamTbl.dialog.m_PalmSecureIf.DNET_PvAPI_Cancel(
                    clThreadParamTbl.dialog.m_ModuleHandle,
                    clThreadResultTBL.errInfo);
                // Both outcomes simply return. Only an SDK exception produces a message.
                if (clThreadResultTBL.result == PalmSecureConstant.DNET_BioAPI_OK)
                {
                    return;
                }
            }
            catch (PalmSecureException ex)
            {
                MessageBox.Show(ex.Message + "Error No: " + ex.ErrNumber);
            }
            return;
        }
    }
}
