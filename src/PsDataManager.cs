/*
 * Stores registered users as lines of user ID, tab, template file name in one file. Insert reads
 * all entries, replaces the file name of the first entry whose ID matches exactly or appends a new
 * pair, then rewrites the whole file; GetAllUserId returns the IDs in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ValraRio
{
	/// <summary>
	/// 登録ユーザーのデータベース。Data フォルダのテキストファイルに、1行1ユーザー
	/// (ユーザーID タブ テンプレートファイル名) で登録順に記録する。
	/// </summary>
	public class PsDataManager
	{
		/// <summary>
		/// データベースファイル (テンプレートと同じ Data フォルダ)
		/// </summary>
		private const string DB_FILE_PATH = @"C:\ProgramData\CydaLix\Credential Provider\Biometric\PalmSecure\Data\BrideLia.db";

		/// <summary>
		/// センサー種類 (テンプレートファイル名に使う)
		/// </summary>
		public static int m_sensorType = 0;
		/// <summary>
		/// データ種類 (テンプレートファイル名に使う)
		/// </summary>
		public static int m_dataType = 0;

		/// <summary>
		/// ユーザーを登録する。登録済みのユーザーはファイル名を置き換え、1件のまま残す。
		/// </summary>
		public void Ps_Sample_Apl_CS_Insert(string userId, string fileName)
		{
			List<string[]> clEntries = Ps_Sample_Apl_CS_ReadAll();
			string[] clEntry = clEntries.FirstOrDefault(e => e[0] == userId);
			if (clEntry != null)
			{
				// Updated in place, so the entry keeps its position in the rewritten file.
				clEntry[1] = fileName;
			}
			else
			{
				clEntries.Add(new string[] { userId, fileName });
			}

			// File.Create は既存のファイルを切り詰める
			using (StreamWriter clWriter = new StreamWriter(File.Create(DB_FILE_PATH)))
			{
				foreach (string[] e in clEntries)
				{
					clWriter.WriteLine(e[0] + "\t" + e[1]);
				}
			}
		}

		/// <summary>
		/// 登録ユーザーIDを登録順に取得し、件数を返す
		/// </summary>
		public int Ps_Sample_Apl_CS_GetAllUserId(ref List<string> list)
		{
			// Appends without clearing: a list of 2 items with 3 users registered ends with 5
			// items, and 3 is returned.
			List<string> clUserIds = Ps_Sample_Apl_CS_ReadAll().Select(e => e[0]).ToList();
			list.AddRange(clUserIds);
			return clUserIds.Count;
		}

		/// <summary>
		/// データベースを読み込む。まだ無い時は空
		/// </summary>
		private List<string[]> Ps_Sample_Apl_CS_ReadAll()
		{
			List<string[]> clEntries = new List<string[]>();
			try
			{
				// A missing file or folder makes this throw, and the catches below return an empty
				// list; other I/O errors reach the caller.
				using (StreamReader clReader = new StreamReader(new FileStream(DB_FILE_PATH, FileMode.Open)))
				{
					string line;
					while ((line = clReader.ReadLine()) != null)
					{
						clEntries.Add(line.Split('\t'));
					}
				}
			}
			catch (FileNotFoundException)
			{
			}
			catch (DirectoryNotFoundException)
			{
			}
			return clEntries;
		}
	}
}
