/*
 * Starts background worker threads and writes a text message to one fixed file under ProgramData.
 * cleanFile and saveFile build the same path and create the file if it is absent. cleanFile leaves
 * the file empty, and saveFile replaces its whole content with the given message. Neither method
 * creates the folder, so a missing folder makes the file calls throw.
 */
using System;
using System.Threading;
using System.IO;

namespace ValraRio
{
	class PsThreadBase
	{
		/// <summary>
		/// 出力先フォルダ
		/// </summary>
		private const string OUTPUT_FILE_PATH = @"C:\ProgramData\CydaLix\Credential Provider";

		/// <summary>
		/// スレッド
		/// </summary>
        private Thread trd = null;

		/// <summary>
		/// バックグラウンドスレッドを開始
		/// </summary>
		public void Ps_Sample_Apl_CS_StartThread(ParameterizedThreadStart threadDelegate, THREAD_PARAM_TBL Param = null)
		{
			//バックグラウンドスレッド初期化
			trd = new Thread(threadDelegate);
			// A background thread does not keep the process alive, so it is stopped once all
			// foreground threads end.
			trd.IsBackground = true;

			//スレッド開始
			trd.Start(Param);

		}

		public void cleanFile() {
			//PalmSecureOutputファイルパス
			string outputFilePath = String.Format(@"{0}\safe_space.swi", OUTPUT_FILE_PATH);
			//ファイルが存在していない時にファイルを作る
			if (!System.IO.File.Exists(outputFilePath))
			{
				// Closing the stream returned by Create releases its handle before WriteAllText
				// opens the file again.
				System.IO.File.Create(outputFilePath).Close();
			}

			System.IO.File.WriteAllText(outputFilePath, string.Empty);
		}
		/// <summary>
		/// 引数で値を受け取りファイルに書き込みを行う
		/// </summary>
		public void saveFile(string msg)
		{
			//PalmSecureOutputファイルパス
			string outputFilePath = String.Format(@"{0}\safe_space.swi", OUTPUT_FILE_PATH);
			//ファイルが存在していない時にファイルを作る
			if (!System.IO.File.Exists(outputFilePath))
			{
				System.IO.File.Create(outputFilePath).Close();
			}

			// WriteAllText overwrites rather than appends, so the file only ever holds the most
			// recent message.
			System.IO.File.WriteAllText(outputFilePath, msg);
		}


	}
}
