/*
 * A debug field test menu kept as the static _i. On waking it resets its menu to map selection and
 * locates a script folder relative to the application root. It then derives user and password
 * GUIDs from the first line of a local user file; when that file is missing or empty, an empty
 * string is hashed instead.
 */
using UnityEngine;
using System.IO;
using Ixrelin.Debug;

namespace Ixrelin.Debug
{
	public class FieldTest : MonoBehaviour
	{

		private enum SelectMenuStep{
			RELESE_MAP_WAIT,
			LOAD_TEST_MAP_WAIT,
			SELECT_MAP, 
			SELECT_SNAPSHOT, 
			FIELD_EXIT,
		}

		private FieldTest.SelectMenuStep _selectMenu;
		private string _selectRegionName;

		private ListGuiLayout _selectRegionLayout = new ListGuiLayout();
		private ListGuiLayout _selectSnapshotLayout = new ListGuiLayout();
		private ListGuiLayout _actionLayout = new ListGuiLayout();
		
		private SpreadsheetGuiLayout _itemLayout = new SpreadsheetGuiLayout();

		private bool _sleep;
		public bool decision;
		
		private string[] _saveDataList;
		
		private string script_root;//相対パス
		private System.Guid passwd;
		private System.Guid userid;

		public void Init(){
			_sleep = false;
			_selectMenu = SelectMenuStep.SELECT_MAP;
			_selectRegionName = string.Empty;
			
			// The path climbs five directories above the root path returned by Api.GetRootPath and
			// then enters the script folder.
			script_root = Ixrelin.App.Api.GetRootPath() + @"../../../../../ixrelin_script/";

			string u = string.Empty;
			// Starts with ../ from script_root, so it resolves to a folder beside the script
			// folder.
			string filepath = script_root + @"../ixrelin_resources/user.txt";
			if ( File.Exists(filepath) )
			{
				StreamReader sr = new StreamReader(new FileStream(filepath,FileMode.Open,FileAccess.Read), System.Text.Encoding.GetEncoding("UTF-8"));
				// ReadLine returns null for an empty file, so ?? keeps u a string for the hashing
				// below.
				u = sr.ReadLine() ?? string.Empty;
				sr.Close();
			}
			_selectRegionLayout.filterString = string.Empty;
			_selectSnapshotLayout.filterString = string.Empty;

			//パスワードだけ分かればよいので ユーザー毎の専用の文字を入れます.
			byte[] c = System.Text.Encoding.UTF8.GetBytes (u);
			System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			// MD5 yields exactly 16 bytes, the length the Guid(byte[]) constructor requires, so
			// any first line maps to a valid GUID.
			byte[] b = md5.ComputeHash( c );
			md5.Clear();
			userid = new System.Guid(b);
			// Both GUIDs come from the same hash bytes, so userid and passwd are equal.
			passwd = new System.Guid(b);


		}


		private void Awake()
		{
			// instanceの保持
			_i = this;
			Init();
		}
		public static FieldTest _i = null;
	}
}
