/*
 * Creates one instance per class name found in the executing assembly's Ixrelin.Script namespace,
 * keyed by simple class name, then runs a named public method on the stored instance by
 * reflection. Initialize must run first: until then execScript finds no class and returns -1, and
 * a second Initialize throws from Dictionary.Add on the first repeated name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixrelin.ScriptApi
{
	public class CSharpVm
	{
		private Dictionary<string, object > 		scripts = new Dictionary<string, object>();
		private string 		scriptNameSpace = "Ixrelin.Script";

		public CSharpVm ()
		{
		}

		//	共有インスタンス
		public static CSharpVm Instance = new CSharpVm();
		
		//	初期化
		public void Initialize()
		{
			var ienums = GetClasses (scriptNameSpace);
			
			foreach (var item in ienums) {
				// アセンブリからネームスペース指定で型取得
				var type = Type.GetType(scriptNameSpace + "." + item);
				
				// nullチェック
				if (type == null) {
					// Nested types report this namespace but need an Outer+Inner name, so
					// Type.GetType returns null for them and they are skipped.
					continue;
				}
				
				// 型からインスタンス生成
				var obj = Activator.CreateInstance(type);
				
				// クラス名に紐づけてインスタンスを登録
				scripts.Add(item, obj); 
			}
			

		}
		//	クラス一覧の取得
		private static List<string> GetClasses(string nameSpace)
		{
			// 実行中のアセンブラ
			var assembly = Assembly.GetExecutingAssembly();
			
			// クラス一覧取得
			var classNames = new List<string>();
			foreach (var type in assembly.GetTypes())
			{
				if (type.Namespace == nameSpace)
				{
					classNames.Add(type.Name);

				}
			}
			
			var methods = new List<string>();
			
			foreach (var className  in classNames)
			{
				
				methods.Add(className);
			}
			return methods;
		}
		
		//	スクリプトの実行
		public object execScript(string className, string methodName, object[] arg)
		{
			if (!scripts.ContainsKey (className)) {
				// A boxed int -1 signals an unknown class or method, which a caller cannot tell
				// apart from a script method that itself returns -1.
				return ((int)-1);
			}
			// アセンブリからネームスペース指定で型取得
			var type = Type.GetType(scriptNameSpace + "." + className);
			var invokeObj = scripts [className];
			
			// メソッド名に紐づくメソッド情報取得
			var method = type.GetMethod(methodName);

			if (method == null) {
				return ((int)-1);
			}
			
			// メソッドの実行
			return method.Invoke (invokeObj, arg);
		}
	}
}
