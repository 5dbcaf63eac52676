/*
 * Registers per-device rendering settings and picks one for the running device. AddConsoleInfo
 * stores the first entry for each device string in a static dictionary and chains later entries
 * with the same string onto that head's console_next, in the order they were added. GetConsoleInfo
 * finds a head by exact key or by substring match on the device parts. It then walks the head and
 * its chain in order and returns the first entry whose match pattern is empty, or whose pattern,
 * run on the opengl string, yields numbers below its threshold list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Ionic.Zlib;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	public class ConsoleInfo
	{
		// デバイス
		public string device;
		/// <summary>
		/// Part of device before the first colon, or the whole device when it has no colon.
		/// </summary>
		public string device1;
		/// <summary>
		/// Part after the first colon, or empty; text after a second colon is dropped. When
		/// non-empty, it must also occur in the device2 argument for a substring match.
		/// </summary>
		public string device2;
		// マッチ先
		public string match;
		// 比較値
		public string match_value;
		// クオリティ
		public string quality;
		// ターゲット
		public string target;
		// 影用シェーダー
		public string shader;
		// エコ設定
		public bool EcoMode;
		// 常時ダイナミックライト( trueが常時、falseがロード後にセットされる)
		public bool dlight;
		// テクスチャ解像度( fault:1, half:0.5, quarter:0.25 )
		public float resolution;
		// 被写界深度フィルタ
		public bool DepthOfField;
		// Vignetteフィルタ
		public bool Vignette;
		// Glareフィルタ
		public bool glare;
		// 影
		public bool shadow;
		// 影解像度
		public float shadow_resolution;
		// アンチエイリアス
		public bool antialias;
		// カラーコレクション
		public bool corr;
		// 防御円フィルタ
		public bool proof;
		// フォグ
		public bool fog;
		// 部分線形
		public bool dibu;
		// 縦解像度
		public int vertical_resolution;
		// テクスチャ解像度( fault:1, half:0.5, quarter:0.25 )
		public float resolution2;
		// 被写界深度フィルタ
		public bool AltDepthOfField;
		// Vignetteフィルタ
		public bool AltVignette;
		// Glareフィルタ
		public bool glare2;
		// 影
		public bool shadow2;
		// 影解像度
		public float shadow_resolution2;
		// アンチエイリアス
		public bool antialias2;
		// カラーコレクション
		public bool corr2;
		// 防御円フィルタ
		public bool proof2;
		// フォグ
		public bool fog2;
		// 部分線形
		public bool dibu2;

		// 子ども
		public List<ConsoleInfo> console_next = new List<ConsoleInfo> ();

		// コンソール情報
		static Dictionary<string,ConsoleInfo> console_list = new Dictionary<string, ConsoleInfo> ();

		// コンソール情報の設定チェック
		public static bool IsSetuped ()
		{
			// True once any AddConsoleInfo call has run; entries are never removed.
			return (console_list.Count > 0) ? true : false;
		}
		
		// コンソール情報を追加する
		public static void AddConsoleInfo (string device, string match, string match_value, string quality, string target, string shader, bool eco, bool dlight, float resolution, bool dof, bool vig, bool glare, bool shadow, float shadow_resolution, bool antialias, bool corr, bool proof, bool fog, bool dibu, int vertical_resolution, float resolution2, bool dof2, bool vig2, bool glare2, bool shadow2, float shadow_resolution2, bool antialias2, bool corr2, bool proof2, bool fog2, bool dibu2)
		{
			ConsoleInfo info = new ConsoleInfo ();
			info.device = device;
			info.device1 = device;
			info.device2 = string.Empty;
			string[] cols = info.device.Split (new char[]{ ':' });
			if (cols.Length >= 2) {
				info.device1 = cols [0];
				info.device2 = cols [1];
			}
			info.match = match;
			info.match_value = match_value;
			info.quality = quality;
			info.target = target;
			info.shader = shader;
			info.EcoMode = eco;
			info.dlight = dlight;
			info.resolution = resolution;
			info.DepthOfField = dof;
			info.Vignette = vig;
			info.glare = glare;
			info.shadow = shadow;
			info.shadow_resolution = shadow_resolution;
			info.antialias = antialias;
			info.corr = corr;
			info.proof = proof;
			info.fog = fog;
			info.dibu = dibu;
			info.vertical_resolution = vertical_resolution;
			info.resolution2 = resolution2;
			info.AltDepthOfField = dof2;
			info.AltVignette = vig2;
			info.glare2 = glare2;
			info.shadow2 = shadow2;
			info.shadow_resolution2 = shadow_resolution2;
			info.antialias2 = antialias2;
			info.corr2 = corr2;
			info.proof2 = proof2;
			info.fog2 = fog2;
			info.dibu2 = dibu2;

			// Only the head entry's console_next is filled; chained entries keep empty lists.
			if (!console_list.ContainsKey (device)) {
				console_list.Add (device, info);
			} else {
				console_list [device].console_next.Add (info);
			}
		}

		// コンソール情報を取得する
		public static ConsoleInfo GetConsoleInfo (string device, string opengl, string device2 = null)
		{
			bool match_console = false;
			if (console_list.ContainsKey (device)) {
				match_console = true;
			} else {
				foreach (string key in console_list.Keys) {
					ConsoleInfo wk_info = console_list [key];
					// Fallback: the first head in dictionary enumeration whose device1 occurs
					// inside the given device wins, unless device2 is passed and that head's
					// non-empty device2 does not occur in it.
					if (device.Contains (wk_info.device1)) {
						if (device2 != null && wk_info.device2 != string.Empty && !device2.Contains (wk_info.device2)) {
							continue;
						}
						match_console = true;
						device = key;
						break;
					}
				}
			}
			if (match_console) {
				List<ConsoleInfo> tmp_list = new List<ConsoleInfo> ();
				tmp_list.Add (console_list [device]);
				foreach (ConsoleInfo tmp_info in console_list[device].console_next) {
					tmp_list.Add (tmp_info);
				}
				foreach (ConsoleInfo tmp_info in tmp_list) {
					// An empty pattern accepts unconditionally, so entries after it in the chain
					// are never reached.
					if (tmp_info.match == string.Empty) {
						return tmp_info;
					} else {
						Regex regex = new Regex (tmp_info.match, RegexOptions.Singleline | RegexOptions.IgnoreCase);
						// A pattern that does not match moves straight on to the next entry.
						Match m = regex.Match (opengl);
						if (m.Success) {
							// Compares captured groups value1, value2, ... against the
							// colon-separated thresholds as a version, first part first. E.g.
							// thresholds "3:1" with captures 3 and 0 tie on the first part, then 0
							// < 1 returns this entry; captures 4 and 0 stop at 4 > 3 and move to
							// the next entry.
							string[] tmp_values = tmp_info.match_value.Split (new char[]{ ':' });
							for (int i = 0; i < tmp_values.Length; i++) {
								int value1 = 0;
								// A missing group yields an empty string, which fails to parse and
								// counts as 0; a non-numeric threshold also counts as 0.
								string tmp_str = m.Groups ["value" + (i + 1).ToString ()].Value;
								int.TryParse(tmp_str, out value1);
								int value2 = 0;
								int.TryParse(tmp_values[i], out value2);
								// A threshold at or below -1000 skips that part, so it neither
								// accepts nor rejects.
								if( value2 <= -1000 ) {
									continue;
								}
								// If every part ties, the loop ends without returning and the next
								// entry is tried, so equal values do not match.
								if (value1 < value2) {
									return tmp_info;
								} else if (value1 > value2) {
									break;
								}
							}
						}
					}
				}
				// The device was found, but no entry accepted the opengl string.
				return null;
			}
			return null;
		}
	}
}
