/*
 * Drives a character's secondary bone physics through a native plugin. Init picks a PhysicsAsset
 * by actor mode and unit data and collects the bone hierarchy. InitPhysics then copies the asset's
 * binaries, plus a table of bone names, parents and matrices, into unmanaged memory shared with a
 * native instance. Each frame, Update restores the bind pose of bones flagged in that shared table
 * and sends wind; LateUpdate writes current bone matrices, runs the native step, copies flagged
 * local poses back and stretches the CharacterController for hip adjustment. Physics groups
 * reported by the native side are switched per layer through a bitmask, and ClearPhysics releases
 * all unmanaged memory.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Loader;
using Ixrelin.Cinema;
using Ixrelin.Renderer;
using AOT;


namespace Ixrelin.Motion
{
    /// <summary>
    /// ExecuteInEditMode makes Update and LateUpdate run in the editor too, so the native step also
    /// runs there once Init has created an instance.
    /// </summary>
    [ExecuteInEditMode]
    public class PhysicsController : MonoBehaviour
    {
        // 視線追跡グループ名
        public const string LookAtPhysicsGroup = "l_look_ik";

        // 足場合わせグループ名
        public const string FootPlacementPhysicsGroup = "f_foot_ik";

        // 股下げグループ名
        public const string HipAdjustmentPhysicsGroup = "f_hip_ik";


        // 通常時に使用するアセット
        public PhysicsAsset physicsAsset = null;


        // 戦闘時に使用するアセット
        public PhysicsAsset battlePhysicsAsset = null;

        // 現在セットアップされているアセット
        private PhysicsAsset currentPhysicsAsset = null;

        // バイナリ情報
        private PhysicsBinary[] physicsBinaries = null;

        // この破生体が影響を及ぼすボーン
        private Transform[] targetTransforms = null;

        // 位置リセットのリクエスト
        private bool requestResetPhysics = false;

        // 初期化時にさかのぼってシミュレートする時間
        private float backSimulateTime = 0.0f;

        // 現在の注視位置指定
        private Transform lookAtTarget = null;

        // デフォルト時のキャラクター中央座標
        private Vector3 defaultCharacterCenter = Vector3.zero;

        // デフォルト時のキャラクター高さ
        private float defaultCharacterHeight = 0.0f;

        /// <summary>
        /// Comma-separated group names from the unit record; InitPhysics disables each one on the
        /// CharaSpec layer. Stays null when no record was found.
        /// </summary>
        private string disablePhysicsGroupNames;


        /// <summary>
        /// Unmanaged table shared with the native instance. It starts with a 16-byte header whose
        /// first int is the bone count, then one 160-byte record per target transform: a 16-byte
        /// ASCII name, four ints with the parent index at +16 and a per-bone flag at +20, a local
        /// TRS matrix at +32 and a local-to-world matrix at +96, all as column-major floats. With 3
        /// bones the table is 16 + 3 × 160 = 496 bytes.
        /// </summary>
        private IntPtr inputOutputBuffer = IntPtr.Zero;

        // input,output情報へのアクセスが遅いようなので。
        private Int64 inputOutputBufferInt64 = 0;

        /// <summary>
        /// Pose of each target transform as captured in InitPhysics, in the same order as
        /// targetTransforms and the buffer records; ResetPose restores it.
        /// </summary>
        private BindTransform[] bindTransforms = null;

        /// <summary>
        /// Keeps the RaycastDelegate alive so the function pointer handed to createPhysicsInstance2
        /// stays valid; it is allocated once in Init and freed in OnDestroy.
        /// </summary>
        private GCHandle raycastHandle;

        /// <summary>
        /// Native instance handle; zero means no physics is set up, and Update and UpdatePhysics
        /// then return at once.
        /// </summary>
        private IntPtr physicsInstancePtr = IntPtr.Zero;

        // 物理演算のオン／オフ
        private bool enablePhysics = true;

        // 破生体が利用する物理グループ情報
        private PhysicsGroup[] physicsGroups = null;

        // UnityEngint.CharacterController
        private CharacterController cc = null;

        // 時間の倍速
        private float timeScale = 1.0f;

        // 基本スケール
        private float baseScale = 1.0f;

        // アクターモード（バトル／シネマ）
        private ActorMode actorMode;

        // カットシーンの処理のタイプ
        private CinemaControllerType cinemaType;

        /// <summary>
        /// Passed to createPhysicsInstance2, so a new value only affects the next InitPhysics; Init
        /// overwrites it from the unit record when one exists.
        /// </summary>
        public float BaseScale
        {
            get
            {
                return this.baseScale;
            }
            set
            {
                this.baseScale = value;
            }
        }

        public ActorMode ActorMode
        {
            get
            {
                return this.actorMode;
            }
        }

        public CinemaControllerType CinemaType
        {
            get
            {
                return this.cinemaType;
            }
        }

        /// <summary>
        /// Stores the mode and cutscene type before InitPhysics, which reads both to decide which
        /// groups to disable for cutscenes. The raycast handle, baseScale and
        /// disablePhysicsGroupNames must all be set before InitPhysics runs, because it passes the
        /// handle's function pointer and the scale to the native side and applies the disabled
        /// names.
        /// </summary>
        public void Init(ActorMode mode, CinemaControllerType type)
        {
            this.actorMode = mode;
            this.cinemaType = type;

            Transform[] transforms = this.GetTransforms();

            if (!this.raycastHandle.IsAllocated)
            {
                RaycastDelegate del = Raycast;
                this.raycastHandle = GCHandle.Alloc(del);
            }

            // The controller's initial center and height become the reference that hip adjustment
            // clamps against and resets to.
            this.cc = base.gameObject.GetComponent<CharacterController>();
            if (this.cc != null)
            {
                this.defaultCharacterCenter = this.cc.center;
                this.defaultCharacterHeight = this.cc.height;
            }

            Character chara = base.gameObject.GetComponent<Character>();
            PhysicsAsset asset = this.physicsAsset;
            // Battle prefers battlePhysicsAsset and falls back to physicsAsset. Cinema keeps
            // physicsAsset unless the character's spec + "_p" resource holds a scriptable entry
            // named after the current event. Any other mode uses physicsAsset.
            switch (this.actorMode)
            {
                case ActorMode.ActorMode_BATTLE:
                    {
                        asset = (this.battlePhysicsAsset != null) ? this.battlePhysicsAsset : this.physicsAsset;
                        break;
                    }
                case ActorMode.ActorMode_CINEMA:
                    {
                        if (chara != null)
                        {
                            AssetBundleManager.assetBundleInfo info = Ixrelin.Loader.Api.GetChrResource(chara.spec + "_p");
                            if (info != null)
                            {
                                GameObject go = (GameObject)info.mainAsset;
                                ScriptableResourceComponent resourceSet = go.GetComponent<ScriptableResourceComponent>();
                                string eventName = Ixrelin.Cinema.Api.GetEventNameOnGame();
                                // The first entry whose name equals the event name wins.
                                for (int index = 0; index < resourceSet.scriptableData.Length; ++index)
                                {
                                    if (resourceSet.scriptableData[index].name == eventName)
                                    {
                                        asset = (PhysicsAsset)resourceSet.scriptableData[index];
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                default:
                    {
                        asset = this.physicsAsset;
                        break;
                    }
            }

            if (chara != null)
            {
                UnitSheet2.UnitRecord data = UnitSheet2.Find(chara.spec);
                if (data != null)
                {
                    this.baseScale = data.GetValue01();
                    this.disablePhysicsGroupNames = data.GetText30();
                }
            }

            this.InitPhysics(asset, transforms);
        }

        /// <summary>
        /// Native raycast callback. The pointer holds 7 floats: origin xyz, ray length, direction
        /// xyz. Only colliders on the "Phy Bg" layer are tested. On a hit, the same 7 floats are
        /// overwritten with hit point xyz, hit distance and normal xyz; on a miss the memory is
        /// left untouched and false is returned. The method reuses the static 32-float scratch
        /// buffer that UpdatePhysics also uses.
        /// </summary>
        [MonoPInvokeCallback(typeof(RaycastDelegate))]
        private static bool Raycast(IntPtr infoPtr)
        {
            float[] buffer = PhysicsController.s_marshelBufferFloat_32;

            Marshal.Copy(infoPtr, buffer, 0, 7);
            Vector3 origin = new Vector3(buffer[0], buffer[1], buffer[2]);
            float rayDistance = buffer[3];
            Vector3 rayDirection = new Vector3(buffer[4], buffer[5], buffer[6]);

            // Shows the full requested ray in the Scene view, whether or not it hits.
            UnityEngine.Debug.DrawLine(origin, origin + rayDirection * rayDistance, Color.cyan);
            RaycastHit info;

            int layerMask = 1 << LayerMask.NameToLayer("Phy Bg");

            bool result = Physics.Raycast(origin, rayDirection, out info, rayDistance, layerMask);
            if (result)
            {
                Vector3 point = info.point;

                buffer[0] = point.x;
                buffer[1] = point.y;
                buffer[2] = point.z;
                buffer[3] = info.distance;

                Vector3 normal = info.normal;
                buffer[4] = normal.x;
                buffer[5] = normal.y;
                buffer[6] = normal.z;

                Marshal.Copy(buffer, 0, infoPtr, 7);
            }

            return result;
        }

        /// <summary>
        /// Byte sizes: the header is four ints, and each bone record is a 16-byte name, 16 bytes of
        /// ints and two 4x4 float matrices (2 × 64), 160 bytes in all.
        /// </summary>
        static int inputOutputHeaderSize = (4 * 4);
        static int inputOutputMatrixSize = (4 * 4 + 4 * 4 + 4 * 4 * 4 * 2);
        /// <summary>
        /// Static scratch buffers shared by every controller; the float buffer holds two 16-float
        /// matrices at once.
        /// </summary>
        static float[] s_marshelBufferFloat_32 = new float[32];
        static int[] s_marshelBufferInt_4 = new int[4];
        static byte[] s_marshelBufferByte_16 = new byte[16];

        /// <summary>
        /// Breadth-first walk from the character's bone root, or from this object's transform when
        /// there is no Character. The list grows while it is iterated, so every parent lands before
        /// its children. InitPhysics relies on that order, because it looks for a parent only among
        /// earlier entries.
        /// </summary>
        private Transform[] GetTransforms()
        {
            List<Transform> list = new List<Transform>(256);

            Character character = base.gameObject.GetComponent<Character>();
            list.Add((character != null) ? character.GetBoneTransformRoot() : base.gameObject.transform);

            for (int index = 0; index < list.Count; ++index)
            {
                Transform tr = list[index];
                for (int childIndex = 0, count = tr.childCount; childIndex < count; ++childIndex)
                {
                    list.Add(tr.GetChild(childIndex));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Rebuilds everything from scratch: ClearPhysics first, then the binaries, the target bone
        /// set, the shared buffer, the native instance and the group table. Returns false when the
        /// asset is null or empty, or when a native call fails; after a native failure all
        /// unmanaged memory is released again.
        /// </summary>
        private bool InitPhysics(PhysicsAsset physicsAsset, Transform[] transforms)
        {
            this.ClearPhysics();

            this.currentPhysicsAsset = physicsAsset;

            if (this.currentPhysicsAsset == null || this.currentPhysicsAsset.physicsAssets.Count == 0)
            {
                return false;
            }

            bool hasAllJoints = false;
            HashSet<string> names = new HashSet<string>();

            // Names are indexed like transforms, so a match at index i selects transforms[i].
            string[] breakNames = new string[transforms.Length];
            for (int index = 0; index < transforms.Length; index++)
            {
                breakNames[index] = transforms[index].name;
            }

            this.physicsBinaries = new PhysicsController.PhysicsBinary[this.currentPhysicsAsset.physicsAssets.Count];
            for (int binaryIndex = 0; binaryIndex < this.physicsBinaries.Length; ++binaryIndex)
            {
                // A null entry leaves its PhysicsBinary zeroed, and both the setup loop and
                // ClearPhysics skip it.
                TextAsset textAsset = this.currentPhysicsAsset[binaryIndex];
                if (textAsset == null)
                {
                    continue;
                }

                // The asset's raw bytes are copied into unmanaged memory that this controller owns
                // until ClearPhysics.
                this.physicsBinaries[binaryIndex].pointer = Marshal.AllocHGlobal((IntPtr)textAsset.GetDataSize());
                textAsset.TransferDataToPtr(this.physicsBinaries[binaryIndex].pointer);

                IntPtr ptr = this.physicsBinaries[binaryIndex].pointer;

                int format = Marshal.ReadInt32(ptr);
                // When the first int matches this format value, the header holds the data offset
                // at +4, the bone count at +8, then one 16-byte zero-padded ASCII bone name per
                // bone from +16. Any other value is itself taken as the data offset, and such a
                // binary makes the controller drive every transform.
                if (format == 5527621)
                {
                    // 新DBとの互換性を残す。
                    this.physicsBinaries[binaryIndex].offset = Marshal.ReadInt32(ptr, 4);

                    int numBones = Marshal.ReadInt32(ptr, 8);
                    for (int boneIndex = 0; boneIndex < numBones; ++boneIndex)
                    {
                        // Advancing before the read skips the 16-byte header on the first pass, so
                        // names are read at +16, +32 and so on.
                        ptr = new IntPtr(ptr.ToInt64() + 4 * 4);
                        Marshal.Copy(ptr, s_marshelBufferByte_16, 0, 16);
                        string boneName = Encoding.ASCII.GetString(s_marshelBufferByte_16, 0, 16).TrimEnd('\0');
                        if (!string.IsNullOrEmpty(boneName))
                        {
                            names.Add(boneName);
                        }
                    }
                }
                else
                {
                    hasAllJoints = true;
                    this.physicsBinaries[binaryIndex].offset = Marshal.ReadInt32(ptr);
                }
            }

            // Only when every binary listed its bones is the set filtered. It is first widened
            // with the immediate parents of listed bones and with "root" and "sk", and the kept
            // transforms stay in breadth-first order. Otherwise, or when no names were listed, all
            // transforms are used.
            if (!hasAllJoints && names.Count > 0)
            {
                for (int index = 0; index < breakNames.Length; ++index)
                {
                    if (names.Contains(breakNames[index]))
                    {
                        Transform tr = transforms[index];
                        if (tr != null && tr.parent != null)
                        {
                            names.Add(tr.parent.name);
                        }
                    }
                }
                names.Add("root");
                names.Add("sk");

                List<Transform> list = new List<Transform>(names.Count);
                for (int index = 0; index < breakNames.Length; ++index)
                {
                    if (names.Contains(breakNames[index]))
                    {
                        list.Add(transforms[index]);
                    }
                }

                this.targetTransforms = list.ToArray();
            }
            else
            {
                this.targetTransforms = transforms;
            }

            // Captured now, before any physics step, so ResetPose can return bones to their setup
            // pose.
            this.bindTransforms = new BindTransform[this.targetTransforms.Length];
            for (int index = 0; index < this.bindTransforms.Length; ++index)
            {
                this.bindTransforms[index].transform = this.targetTransforms[index];
                this.bindTransforms[index].localPosition = this.targetTransforms[index].localPosition;
                this.bindTransforms[index].localRotation = this.targetTransforms[index].localRotation;
                this.bindTransforms[index].localScale = this.targetTransforms[index].localScale;
            }

            // One header plus one record per target bone; see inputOutputBuffer for the layout.
            this.inputOutputBuffer = Marshal.AllocHGlobal(PhysicsController.inputOutputHeaderSize + PhysicsController.inputOutputMatrixSize * this.targetTransforms.Length);
            this.inputOutputBufferInt64 = this.inputOutputBuffer.ToInt64();

            // write input header
            int[] intBuffer = PhysicsController.s_marshelBufferInt_4;
            // Header: bone count, then three zero ints.
            intBuffer[0] = this.targetTransforms.Length;
            intBuffer[1] = intBuffer[2] = intBuffer[3] = 0;
            Marshal.Copy(intBuffer, 0, this.inputOutputBuffer, intBuffer.Length);

            IntPtr localPositionMatrixPtr;

            // write input matrix
            byte[] nameBuffer = PhysicsController.s_marshelBufferByte_16;
            intBuffer = PhysicsController.s_marshelBufferInt_4;
            float[] floatBuffer = PhysicsController.s_marshelBufferFloat_32;
            string[] boneNames = new string[this.targetTransforms.Length];
            for (int index = 0; index < this.targetTransforms.Length; ++index)
            {
                Transform tr = this.targetTransforms[index];
                string boneName = tr.name;
                string parentName = tr.parent.name;
                boneNames[index] = boneName;

                IntPtr ptr = new IntPtr(this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + PhysicsController.inputOutputMatrixSize * index);
                Int64 useInt64Ptr = ptr.ToInt64();
                IntPtr useIntPtr = new IntPtr(useInt64Ptr + (4 * 4));
                localPositionMatrixPtr = new IntPtr(useInt64Ptr + (4 * 4 * 2));

                // write bone name
                Array.Clear(nameBuffer, 0, nameBuffer.Length);
                // Names longer than 16 characters are cut to 16, and the cleared buffer zero-pads
                // shorter ones.
                Encoding.ASCII.GetBytes(boneName, 0, Math.Min(boneName.Length, nameBuffer.Length), nameBuffer, 0);
                Marshal.Copy(nameBuffer, 0, ptr, nameBuffer.Length);

                // write parent info
                int parentIndex = -1;
                // The parent index is the first earlier record with the parent's name, or -1 when
                // the parent is not among the targets.
                for (int searchIndex = 0; searchIndex < index; ++searchIndex)
                {
                    if (boneNames[searchIndex] == parentName)
                    {
                        parentIndex = searchIndex;
                        break;
                    }
                }

                // The other three ints, including the flag at +20, start at zero.
                intBuffer[0] = parentIndex;
                intBuffer[1] = intBuffer[2] = intBuffer[3] = 0;
                Marshal.Copy(intBuffer, 0, useIntPtr, intBuffer.Length);

                // write matrix
                Matrix4x4 localPositionMatrix = Matrix4x4.TRS(tr.localPosition, tr.localRotation, tr.localScale);
                Matrix4x4 transformMatrix = tr.localToWorldMatrix;
                CopyMatrix4x4ToFloatArray(floatBuffer, 0, localPositionMatrix);
                CopyMatrix4x4ToFloatArray(floatBuffer, 16, transformMatrix);
                Marshal.Copy(floatBuffer, 0, localPositionMatrixPtr, floatBuffer.Length);
            }


            // The native side receives the buffer, the base scale and a function pointer to
            // Raycast for its ray queries.
            this.physicsInstancePtr = NativePlugin.createPhysicsInstance2(this.inputOutputBuffer, this.baseScale, Marshal.GetFunctionPointerForDelegate((Delegate)this.raycastHandle.Target));
            if (this.physicsInstancePtr == IntPtr.Zero)
            {
                ClearPhysics();
                return false;
            }

            // Each binary's data starts at its own offset into the copied bytes; any failing setup
            // releases everything.
            for (int index = 0; index < this.physicsBinaries.Length; ++index)
            {
                PhysicsBinary binary = this.physicsBinaries[index];
                if (binary.pointer == IntPtr.Zero)
                {
                    continue;
                }
                IntPtr ptr = new IntPtr(binary.pointer.ToInt64() + binary.offset);
                if (!NativePlugin.setupPhysicsInstance(this.physicsInstancePtr, ptr))
                {
                    ClearPhysics();
                    return false;
                }
            }

            // One PhysicsGroup per native instance, in native index order, so group i is instance
            // i in the start and stop calls. Every group starts with no disabling bits.
            int instanceCount = NativePlugin.getInstanceCount(this.physicsInstancePtr);
            this.physicsGroups = new PhysicsGroup[instanceCount];
            for (int index = 0; index < this.physicsGroups.Length; ++index)
            {
                this.physicsGroups[index].Name = Marshal.PtrToStringAnsi(NativePlugin.getInstanceName(this.physicsInstancePtr, index));
                this.physicsGroups[index].Enable(PhysicsGroupEnableLayer.All, true);
            }

            // Unit data and cutscene rules then set their own layers, which stay independent of
            // the Internal layer that look-at uses.
            if (this.disablePhysicsGroupNames != null)
            {
                this.SetPhysicsGroupEnableEx(this.disablePhysicsGroupNames, PhysicsGroupEnableLayer.CharaSpec, false);
            }

            // Cutscenes other than menu ones turn off look-at, foot placement and hip adjustment
            // on the CutScene layer.
            if (this.actorMode == ActorMode.ActorMode_CINEMA && this.cinemaType != CinemaControllerType.CinemaControllerType_MENU)
            {
                this.SetPhysicsGroupEnable(PhysicsController.LookAtPhysicsGroup, PhysicsGroupEnableLayer.CutScene, false);
                this.SetPhysicsGroupEnable(PhysicsController.FootPlacementPhysicsGroup, PhysicsGroupEnableLayer.CutScene, false);
                this.SetPhysicsGroupEnable(PhysicsController.HipAdjustmentPhysicsGroup, PhysicsGroupEnableLayer.CutScene, false);
            }

            // Reapplies the stored look-at target to the freshly built groups, enabling the
            // look-at group on the Internal layer only if a target exists.
            this.LookAtTarget = this.lookAtTarget;

            return true;
        }

        /// <summary>
        /// Same signature as Raycast; the argument points at the 7-float query described there.
        /// </summary>
        delegate bool RaycastDelegate(IntPtr infoPtr);

        /// <summary>
        /// Runs before LateUpdate each frame. It is skipped when there is no instance, physics is
        /// off, or the scaled delta is zero (for example TimeScale 0); UpdatePhysics then skips
        /// too.
        /// </summary>
        private void Update()
        {
            if (this.physicsInstancePtr == IntPtr.Zero || this.enablePhysics == false)
            {
                return;
            }

            float deltaTime = Ixrelin.App.Api.GetDeltaTimeForBattle() * this.timeScale;
            if (deltaTime == 0.0f)
            {
                return;
            }

            // Address of the per-bone flag at +20 of record 0; record i's flag is read at i × 160
            // from here.
            Int64 src = this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + 4 * 4 + 4;
            for (int index = 0; index < this.targetTransforms.Length; ++index)
            {
                // Bones whose flag is set, or every bone while a reset is pending, go back to
                // their captured bind pose.
                if (!this.requestResetPhysics && Marshal.ReadInt32(new IntPtr(src), PhysicsController.inputOutputMatrixSize * index) == 0)
                {
                    continue;
                }

                this.bindTransforms[index].ResetPose();
            }

            List<WindContext> contexts = WindContext.GetContainer();
            // Only the first wind context is used; without one, wind level 0 along forward is
            // sent.
            Vector3 windDir = (contexts.Count > 0) ? contexts[0].GetDirection() : Vector3.forward;
            float windLevel = (contexts.Count > 0) ? contexts[0].GetLevel() : 0.0f;
            // Ramp taken from the unscaled frame delta and capped at 1: 1/60 s gives 0.5, and 1/30
            // s or longer gives 1.
            float timeScale2 = Mathf.Min(Ixrelin.App.Api.GetDeltaTimeForBattle() * 30.0f, 1.0f);
            // X is negated here and in setLookAtPosition, so both reach the native side in the
            // same convention. The level is rounded to the nearest int, so 2.6 becomes 3.
            NativePlugin.addPhysicsWind(this.physicsInstancePtr, -windDir.x, windDir.y, windDir.z, (int)(windLevel + 0.5f), 1.0f, timeScale2);
        }

        /// <summary>
        /// LateUpdate runs after animation, so the matrices sent to the native step reflect this
        /// frame's animated pose.
        /// </summary>
        private void LateUpdate()
        {
            this.UpdatePhysics();
        }

        /// <summary>
        /// Removes the native instance and frees unmanaged memory before releasing the delegate
        /// handle whose function pointer that instance was given.
        /// </summary>
        private void OnDestroy()
        {
            this.ClearPhysics();
            this.raycastHandle.Free();
        }

        /// <summary>
        /// Per-frame step. It syncs group enable state with the native instances, writes current
        /// bone matrices and clears flags, applies a pending reset and the look-at position, runs
        /// the native update, then copies back flagged bones and adjusts the CharacterController.
        /// </summary>
        private void UpdatePhysics()
        {
            if (this.physicsInstancePtr == IntPtr.Zero || this.enablePhysics == false)
            {
                return;
            }

            float deltaTime = Ixrelin.App.Api.GetDeltaTimeForBattle() * this.timeScale;
            if (deltaTime == 0.0f)
            {
                return;
            }
            // A group counts as enabled only when no layer disables it. Running instances of
            // disabled groups are stopped, and stopped instances of enabled groups are started.
            for (int index = 0; index < this.physicsGroups.Length; ++index)
            {
                if (NativePlugin.isInstanceRunning(this.physicsInstancePtr, index))
                {
                    if (!this.physicsGroups[index].IsEnable(PhysicsGroupEnableLayer.All))
                    {
                        NativePlugin.stopInstance(this.physicsInstancePtr, index);
                    }
                }
                else
                {
                    if (this.physicsGroups[index].IsEnable(PhysicsGroupEnableLayer.All))
                    {
                        NativePlugin.startInstance(this.physicsInstancePtr, index);
                    }
                }
            }

            float[] floatBuffer = PhysicsController.s_marshelBufferFloat_32;

            // Both matrices are refreshed for every bone and every flag is zeroed, so a nonzero
            // flag after the native update marks a bone to write back this frame.
            Int64 src = this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + 4 * 4 + 4;
            for (int index = 0; index < this.targetTransforms.Length; ++index)
            {
                Transform tr = this.targetTransforms[index];

                Matrix4x4 localPositionMatrix = Matrix4x4.TRS(tr.localPosition, tr.localRotation, tr.localScale);
                Matrix4x4 transformMatrix = tr.localToWorldMatrix;
                CopyMatrix4x4ToFloatArray(floatBuffer, 0, localPositionMatrix);
                CopyMatrix4x4ToFloatArray(floatBuffer, 16, transformMatrix);

                int ind = PhysicsController.inputOutputMatrixSize * index;
                Marshal.WriteInt32(new IntPtr(src), ind, 0);
                IntPtr ptr = new IntPtr(this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + ind + (4 * 4 * 2));
                Marshal.Copy(floatBuffer, 0, ptr, floatBuffer.Length);
            }

            // A request from Reset is consumed here once. The native bones are reset with the
            // requested back-simulation time, and the controller is restored to its defaults if
            // hip adjustment is active.
            if (this.requestResetPhysics)
            {
                NativePlugin.resetPhysicsBone(this.physicsInstancePtr, this.backSimulateTime);
                this.requestResetPhysics = false;

                if (this.cc != null && this.cc.enabled == true && this.GetPhysicsGroupEnable(PhysicsController.HipAdjustmentPhysicsGroup, PhysicsGroupEnableLayer.All))
                {
                    this.cc.height = this.defaultCharacterHeight;
                    this.cc.center = this.defaultCharacterCenter;
                }
            }

            if (this.lookAtTarget != null)
            {
                Vector3 target = this.lookAtTarget.position;
                NativePlugin.setLookAtPosition(this.physicsInstancePtr, -target.x, target.y, target.z);
            }

            // Runs the native step with the delta scaled by TimeScale.
            NativePlugin.updatePhysicsBone(this.physicsInstancePtr, deltaTime);

            floatBuffer = s_marshelBufferFloat_32;
            src = this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + 4 * 4 + 4;
            for (int index = 0; index < this.targetTransforms.Length; ++index)
            {
                int ind = PhysicsController.inputOutputMatrixSize * index;
                if (Marshal.ReadInt32(new IntPtr(src), ind) == 0)
                {
                    continue;
                }
                // Only the first 16 floats at +32, the local matrix, are read back. Translation
                // comes from elements 12–14 and rotation is rebuilt from the 3x3 part, so
                // localScale never changes here.
                IntPtr transformMatrixPtr = new IntPtr(this.inputOutputBufferInt64 + PhysicsController.inputOutputHeaderSize + ind + (4 * 4 * 2));
                Marshal.Copy(transformMatrixPtr, floatBuffer, 0, 4 * 4);

                Transform tr = this.targetTransforms[index];
                tr.localPosition = new Vector3(floatBuffer[12], floatBuffer[13], floatBuffer[14]);
                tr.localRotation = floatArrayToQuaternion(floatBuffer);
            }

            // With hip adjustment active, a move of at least 0.01 shifts the object by the full
            // distance, grows the height by half of it and lowers the center by half, each clamped
            // to 0.5–1.5 times its default. Example: default height 2, center y 1 and distance
            // -0.2 give height 1.9, center y 1.1 and a 0.2 drop of the object. Without hip
            // adjustment the defaults are restored every frame.
            if (this.cc != null && this.cc.enabled == true)
            {
                if (this.GetPhysicsGroupEnable(PhysicsController.HipAdjustmentPhysicsGroup, PhysicsGroupEnableLayer.All))
                {
                    float distance = NativePlugin.getHipMoveDistance(this.physicsInstancePtr);
                    if (Mathf.Abs(distance) >= 0.01f)
                    {
                        float height = this.cc.height;
                        Vector3 center = this.cc.center;
                        float defaultCharacterHeightMin = this.defaultCharacterHeight / 2.0f;
                        float defaultCharacterHeightMax = this.defaultCharacterHeight + defaultCharacterHeightMin;
                        float defaultCharacterCenterMin = this.defaultCharacterCenter.y / 2.0f;
                        float defaultCharacterCenterMax = this.defaultCharacterCenter.y + defaultCharacterCenterMin;

                        height += distance / 2.0f;
                        this.cc.height = Mathf.Clamp(height, defaultCharacterHeightMin, defaultCharacterHeightMax);

                        center.y -= distance / 2.0f;
                        this.cc.center = new Vector3(center.x, Mathf.Clamp(center.y, defaultCharacterCenterMin, defaultCharacterCenterMax), center.z);

                        base.transform.position += new Vector3(0, distance, 0);
                    }
                }
                else
                {
                    this.cc.height = this.defaultCharacterHeight;
                    this.cc.center = this.defaultCharacterCenter;
                }
            }
        }

        /// <summary>
        /// Each pointer is zeroed after release, so repeated calls do nothing and the Update guards
        /// see no instance. The native instance is removed before the buffer it was created with is
        /// freed.
        /// </summary>
        private void ClearPhysics()
        {
            if (this.physicsBinaries != null)
            {
                for (int index = 0; index < this.physicsBinaries.Length; ++index)
                {
                    PhysicsBinary binary = this.physicsBinaries[index];
                    if (binary.pointer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(binary.pointer);
                    }
                }
                this.physicsBinaries = null;
            }

            if (this.physicsInstancePtr != IntPtr.Zero)
            {
                NativePlugin.removePhysicsBone(this.physicsInstancePtr);
                this.physicsInstancePtr = IntPtr.Zero;
            }

            if (this.inputOutputBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.inputOutputBuffer);
                this.inputOutputBuffer = IntPtr.Zero;
            }
        }

        public void Reload()
        {
            this.Reload(this.currentPhysicsAsset);
        }

        public void Reload(PhysicsAsset physicsAsset)
        {
        }

        /// <summary>
        /// Only records the request; the next Update restores all bind poses, and the next
        /// UpdatePhysics calls resetPhysicsBone with this time.
        /// </summary>
        public void Reset(float time)
        {
            this.requestResetPhysics = true;
            this.backSimulateTime = time;
        }

        /// <summary>
        /// Restores every captured bone pose immediately, without touching native state.
        /// </summary>
        public void ResetPose()
        {
            for (int index = 0; index < this.bindTransforms.Length; ++index)
            {
                this.bindTransforms[index].ResetPose();
            }
        }

        /// <summary>
        /// Multiplies the frame delta passed to updatePhysicsBone; 0 pauses physics entirely.
        /// </summary>
        public float TimeScale
        {
            get
            {
                return this.timeScale;
            }
            set
            {
                this.timeScale = value;
            }
        }

        /// <summary>
        /// Setting a target enables the look-at group on the Internal layer, and null disables it.
        /// Before InitPhysics the setter only stores the value, which InitPhysics applies later.
        /// </summary>
        public Transform LookAtTarget
        {
            get
            {
                return this.lookAtTarget;
            }
            set
            {
                this.lookAtTarget = value;
                this.SetPhysicsGroupEnable(PhysicsController.LookAtPhysicsGroup, PhysicsGroupEnableLayer.Internal, (this.lookAtTarget != null));
            }
        }

        public int PhysicsGroupCount
        {
            get
            {
                return (this.physicsGroups != null) ? this.physicsGroups.Length : 0;
            }
        }

        public string GetPhysicsGroupName(int index)
        {
            return this.physicsGroups[index].Name;
        }

        /// <summary>
        /// Only the first group with the given name changes; unknown names are ignored, and so are
        /// calls made before groups exist.
        /// </summary>
        public void SetPhysicsGroupEnable(string name, PhysicsGroupEnableLayer layer, bool enable)
        {
            if (this.physicsGroups != null)
            {
                for (int index = 0; index < this.physicsGroups.Length; ++index)
                {
                    if (this.physicsGroups[index].Name == name)
                    {
                        this.physicsGroups[index].Enable(layer, enable);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Entries are split on commas without trimming, so "a, b" looks up " b".
        /// </summary>
        public void SetPhysicsGroupEnableEx(string names, PhysicsGroupEnableLayer layer, bool enable)
        {
            string[] members = names.Split(',');
            for (int i = 0; i < members.Length; i++)
            {
                this.SetPhysicsGroupEnable(members[i], layer, enable);
            }
        }

        public void SetPhysicsGroupEnable(int index, PhysicsGroupEnableLayer layer, bool enable)
        {
            if (this.physicsGroups != null)
            {
                this.physicsGroups[index].Enable(layer, enable);
            }
        }

        /// <summary>
        /// Returns false when groups are not built or the name is not found, so without a hip group
        /// the controller is kept at its defaults.
        /// </summary>
        public bool GetPhysicsGroupEnable(string name, PhysicsGroupEnableLayer layer)
        {
            if (this.physicsGroups != null)
            {
                for (int index = 0; index < this.physicsGroups.Length; ++index)
                {
                    if (this.physicsGroups[index].Name == name)
                    {
                        return this.physicsGroups[index].IsEnable(layer);
                    }
                }
            }
            return false;
        }

        public bool GetPhysicsGroupEnable(int index, PhysicsGroupEnableLayer layer)
        {
            return (this.physicsGroups != null) ? this.physicsGroups[index].IsEnable(layer) : false;
        }

        /// <summary>
        /// Per-group enable state held as a byte of disabling layer bits; a group is enabled on a
        /// layer only while none of that layer's bits are set. Because layers are independent,
        /// disabling via CutScene and Internal and then enabling CutScene still leaves the group
        /// disabled.
        /// </summary>
        struct PhysicsGroup
        {
            private byte disable;

            public string Name
            {
                get;
                set;
            }

            public void Enable(PhysicsGroupEnableLayer layer, bool enable)
            {
                if (!enable)
                {
                    this.disable |= (byte)layer;
                }
                else
                {
                    this.disable &= (byte)~layer;
                }
            }

            public bool IsEnable(PhysicsGroupEnableLayer layer)
            {
                return ((this.disable & (byte)layer) == 0);
            }
        }

        /// <summary>
        /// Unmanaged copy of one binary plus the offset where its data for setupPhysicsInstance
        /// starts; a zero pointer marks a skipped entry.
        /// </summary>
        struct PhysicsBinary
        {
            public IntPtr pointer;
            public int offset;
        }

        struct BindTransform
        {
            public Transform transform;
            public Vector3 localPosition;
            public Quaternion localRotation;
            public Vector3 localScale;

            public void ResetPose()
            {
                if (this.transform != null)
                {
                    this.transform.localPosition = this.localPosition;
                    this.transform.localRotation = this.localRotation;
                    this.transform.localScale = this.localScale;
                }
            }
        }

        /// <summary>
        /// Rebuilds a rotation from the column-major 3x3 part written by CopyMatrix4x4ToFloatArray
        /// (mat[col*4+row]). The branch is chosen by the trace or the largest diagonal element.
        /// Identity: trace 3, S 4, result (0,0,0,1).
        /// </summary>
        private static Quaternion floatArrayToQuaternion(float[] mat)
        {
            float qw, qx, qy, qz;

            float tr = mat[0] + mat[5] + mat[10];

            // if the trace of the matrix is greater than zero, perform an "instant" calculation
            if (tr > 0)
            {
                float S = Mathf.Sqrt(tr + 1.0f) * 2.0f; // S=4*qw
                qw = 0.25f * S;
                qx = (mat[6] - mat[9]) / S;
                qy = (mat[8] - mat[2]) / S;
                qz = (mat[1] - mat[4]) / S;
            }
            else if ((mat[0] > mat[5]) & (mat[0] > mat[10]))
            {
                float S = Mathf.Sqrt(1.0f + mat[0] - mat[5] - mat[10]) * 2.0f; // S=4*qx
                qw = (mat[6] - mat[9]) / S;
                qx = 0.25f * S;
                qy = (mat[4] + mat[1]) / S;
                qz = (mat[8] + mat[2]) / S;
            }
            else if (mat[5] > mat[10])
            {
                float S = Mathf.Sqrt(1.0f + mat[5] - mat[0] - mat[10]) * 2.0f; // S=4*qy
                qw = (mat[8] - mat[2]) / S;
                qx = (mat[4] + mat[1]) / S;
                qy = 0.25f * S;
                qz = (mat[9] + mat[6]) / S;
            }
            else
            {
                float S = Mathf.Sqrt(1.0f + mat[10] - mat[0] - mat[5]) * 2.0f; // S=4*qz
                qw = (mat[1] - mat[4]) / S;
                qx = (mat[8] + mat[2]) / S;
                qy = (mat[9] + mat[6]) / S;
                qz = 0.25f * S;
            }

            return new Quaternion(qx, qy, qz, qw);
        }

        /// <summary>
        /// Writes in column-major order, element [col*4+row], so indices 12–14 hold the translation
        /// column.
        /// </summary>
        private void CopyMatrix4x4ToFloatArray(float[] array, int index, Matrix4x4 matrix)
        {
            array[index + 0] = matrix.m00;
            array[index + 1] = matrix.m10;
            array[index + 2] = matrix.m20;
            array[index + 3] = matrix.m30;
            array[index + 4] = matrix.m01;
            array[index + 5] = matrix.m11;
            array[index + 6] = matrix.m21;
            array[index + 7] = matrix.m31;
            array[index + 8] = matrix.m02;
            array[index + 9] = matrix.m12;
            array[index + 10] = matrix.m22;
            array[index + 11] = matrix.m32;
            array[index + 12] = matrix.m03;
            array[index + 13] = matrix.m13;
            array[index + 14] = matrix.m23;
            array[index + 15] = matrix.m33;
        }
    }
}
