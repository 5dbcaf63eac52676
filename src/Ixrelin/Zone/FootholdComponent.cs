/*
 * Holds the data a field foothold object carries: map set number and name, BGM name, start
 * sequence index, sequence names and rail camera data. A runtime-created flag and an entering
 * sequence list are set only through accessors.
 */
using UnityEngine;
using System;

namespace Ixrelin.Zone
    {
        /// <summary>
        /// フィールドにおいている足場
        /// </summary>
        public class FootHoldComponent : MonoBehaviour
        {
            /// <summary>
            /// These fields are private and not marked for serialization, so Unity does not save
            /// them with the scene, and they start at their defaults on every instance.
            /// </summary>
            bool _create_runtime = false;	// 実行時に生成された足場かどうか
            int[] _enterActionSequence = null;	// 入場演出グループ番号列リスト
            public int mapset = 0;				// マップセット番号

            // マップセット名
            public string mapset_name = String.Empty;

            // 足場に設定できる項目を追加
            public string bgm = String.Empty;
            public int startSequenceIndex = -1;
            public string[] Sequence = null;
            public Ixrelin.Field.RailCameraDataSet railCamera = null;

            public void SetCreateRuntime(bool b)
            {
                _create_runtime = b;
            }

            public bool IsCreateRuntime()
            {
                return _create_runtime;
            }

            public int[] EnterActoinSequence
            {
                get
                {
                    // Returns the stored array itself, so callers that modify it change the
                    // component's list.
                    return this._enterActionSequence;
                }
                set
                {
                    this._enterActionSequence = value;
                }
            }
        }
    }
